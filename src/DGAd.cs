/// <summary>
/// Ad placements, native ads and bottom banners ("bbanner"); the native side is DGAd_Android.
/// </summary>
public static class DGAd
{
    /// <summary>
    /// Crosses to Java as its int value (see DGAd_Android.DoPresentAnimation).
    /// </summary>
    public enum NativeAnimation
    {
        /// <summary>
        /// These numbers cross to Java as ints and must keep their values.
        /// </summary>
        None = 0,
        Default = 1,
        Bottom = 2,
    }

    public static void Launch()
    {
        DGAd_Android.Launch();
    }

    public static void EnablePlacement(string placement, bool enable)
    {
        DGAd_Android.EnablePlacement(placement, enable);
    }

    public static bool HasNativeAd()
    {
        return DGAd_Android.HasNativeAd();
    }

    public static void SetNativeAdRect(float x, float y, float w, float h)
    {
        DGAd_Android.SetNativeAdRect(x, y, w, h);
    }

    public static void ShowNativeAd(string theme, string token)
    {
        DGAd_Android.ShowNativeAd(theme, token);
    }

    public static void HideNativeAd(bool cleanup)
    {
        DGAd_Android.HideNativeAd(cleanup);
    }

    public static bool HasBbanner(string placement)
    {
        return DGAd_Android.HasBbanner(placement);
    }

    public static void ShowBbanner(string token, float x, float y, float w, float h, string placement, bool opengl)
    {
        // The native call takes placement before the rect, unlike this method's parameter order.
        DGAd_Android.ShowBbanner(token, placement, x, y, w, h, opengl);
    }

    public static void HideBbanner(string placement, bool clean)
    {
        DGAd_Android.HideBbanner(placement, clean);
    }

    public static void ResumeBbanner(string placement)
    {
        DGAd_Android.ResumeBbanner(placement);
    }
}

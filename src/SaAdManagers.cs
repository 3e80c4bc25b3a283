using UnityEngine;

/// <summary>
/// The game's ad front: rewarded videos, full-screen ads at fixed points of the game, native ads
/// and banners. Availability comes from the native ad side; when it has no ad, the Get* calls
/// report none and the Show* calls return false, so the callers' no-ad paths run and no video
/// result is ever sent.
/// </summary>
public class SaAdManagers
{
    public delegate void OnVideoAdCallback(bool result);
    public event OnVideoAdCallback eventVideoAdResult;

    private static SaAdManagers instance = null;

    public static SaAdManagers GetInstance()
    {
        if (instance == null)
        {
            instance = new SaAdManagers();
        }
        return instance;
    }

    public static void ShowBanner(bool show, bool top, string token)
    {
        DDJni.ShowAD(show, top, token);
    }

    #region video

    /// <summary>
    /// Returns false when no video is ready. The result arrives later through eventVideoAdResult.
    /// </summary>
    public bool ShowVideoAd(string token)
    {
        if (!DGAd_Android.IsVideoOnlyReady())
        {
            return false;
        }
        Platform.UnityMessenger.eventRewardedVideoResult -= OnRewardedVideoResult;
        Platform.UnityMessenger.eventRewardedVideoResult += OnRewardedVideoResult;
        DGAd_Android.ShowVideoOnly(token);
        return true;
    }

    public bool ShowRebornAd(string token)
    {
        return ShowVideoAd(token);
    }

    public SaAdType GetRebornAd()
    {
        return DGAd_Android.IsVideoOnlyReady() ? SaAdType.RewardedVideo : SaAdType.None;
    }

    /// <summary>
    /// A video, or with alternative grades set an interstitial in its place; Invalid when neither
    /// is ready.
    /// </summary>
    public SaAdType GetVideoOnlyAd(uint alternative)
    {
        if (DGAd_Android.IsVideoOnlyReady())
        {
            return SaAdType.RewardedVideo;
        }
        if (alternative != 0 && DDJni.IsInterstritialReady())
        {
            return SaAdType.Interstitial;
        }
        return SaAdType.Invalid;
    }

    private void OnRewardedVideoResult(bool result)
    {
        Platform.UnityMessenger.eventRewardedVideoResult -= OnRewardedVideoResult;
        if (null != eventVideoAdResult)
        {
            eventVideoAdResult(result);
        }
    }

    #endregion

    #region full screen

    /// <summary>
    /// An interstitial, or with alternative grades set a native ad in its place.
    /// </summary>
    public SaAdType GetWinFullAd(uint alternative, out bool needPlay)
    {
        SaAdType type = SaAdType.None;
        if (DDJni.IsInterstritialReady())
        {
            type = SaAdType.Interstitial;
        }
        else if (alternative != 0 && DGAd_Android.HasNativeAd())
        {
            type = SaAdType.Native;
        }
        needPlay = type != SaAdType.None;
        return type;
    }

    public SaAdType GetAdBoosterFullAd()
    {
        return DDJni.IsInterstritialReady() ? SaAdType.Interstitial : SaAdType.None;
    }

    public bool ShowWinFullAd(int adId, int levelId = 0)
    {
        return ShowFullAd(adId, levelId);
    }

    public bool ShowAdBoosterFullAd(int adId, int levelId)
    {
        return ShowFullAd(adId, levelId);
    }

    public bool ShowInnerGameQuitFullAd(int adId, int levelId)
    {
        return ShowFullAd(adId, levelId);
    }

    /// <summary>
    /// No full-screen ad for players who bought no-ads. Each try is reported with whether it
    /// showed.
    /// </summary>
    private bool ShowFullAd(int adId, int levelId)
    {
        if (DDJni.IsIAPNoAD())
        {
            return false;
        }
        bool shown = DDJni.IsInterstritialReady();
        if (shown)
        {
            DDJni.ShowInterstritial(DGSta.GetToken(adId, levelId));
        }
        DGSta.OnAdPresent(adId, DGSta.AdType.Interstitial, shown);
        return shown;
    }

    #endregion

    #region native

    public bool ShowNativeAD(Rect rect, string theme, string token, string tag, DGAd.NativeAnimation animation, float duration)
    {
        if (!DGAd.HasNativeAd())
        {
            return false;
        }
        DGAd.SetNativeAdRect(rect.x, rect.y, rect.width, rect.height);
        DGAd.ShowNativeAd(theme, token);
        DGAd_Android.DoPresentAnimation(animation, duration);
        return true;
    }

    public void HideNativeAD()
    {
        DGAd.HideNativeAd(true);
    }

    #endregion
}

/*
 * Passes ad calls from C# to static methods of one Android Java class through Unity's JNI bridge,
 * and keeps no state of its own. Each method opens a new AndroidJavaClass for javaClassPath, makes
 * one CallStatic with its arguments in the same order, returns the Java result where there is one,
 * and disposes the handle when the using block ends. Unity picks the Java overload from the C#
 * argument types (string, bool, int, long, float), and the return type from the generic argument.
 * A parameter type changed here must therefore be matched on the Java side, or the call fails at
 * runtime.
 */
using UnityEngine;

public class DGAd_Android
{
    /// <summary>
    /// Fully qualified Java class name that every method resolves. It is looked up again on every
    /// call, so a wrong name shows up only when a method first runs.
    /// </summary>
    private const string javaClassPath = "com.cocos2d.fendetec.template.DDJni";

    public static void Launch()
    {
        // The using block releases the Java class reference right after the call. Nothing is
        // cached between calls, so each method pays for a fresh class lookup.
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("launcheEcpm");
        }
    }

    public static void SetAutoLaunch(bool autoLaunch)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            // autoLaunch crosses as a Java boolean, so the Java method must take a single boolean
            // parameter.
            unityPlayer.CallStatic("setAutoLaunchEcpm", autoLaunch);
        }
    }

    /// <summary>
    /// placement goes as a Java String and enable as a boolean, in that order. Swapping them here
    /// would make Unity look for a different Java signature.
    /// </summary>
    public static void EnablePlacement(string placement, bool enable)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("enableEcpmPlacement", placement, enable);
        }
    }

    /// <summary>
    /// intervalMs is a C# long, so the Java method is resolved with a long parameter. An int passed
    /// by a caller widens to long before it reaches this call.
    /// </summary>
    public static void OverrideSchedualInterval(long intervalMs)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("overrideSchedualInterval", intervalMs);
        }
    }

    /// <summary>
    /// placement then saturation is resolved as a (String, long) Java signature.
    /// </summary>
    public static void OverridePlacementSaturation(string placement, long saturation)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("overridePlacementSaturation", placement, saturation);
        }
    }

    /// <summary>
    /// The argument order here is grades then placement, the reverse of the placement-first order
    /// used by the other interstitial methods. The Java boolean is returned directly.
    /// </summary>
    public static bool HasInterstitialWithGrades(long grades, string placement)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasInterstitialWithGrades", grades, placement);
        }
    }

    /// <summary>
    /// Unlike the interstitial query, this takes only grades and no placement, so it resolves a
    /// single-long Java signature.
    /// </summary>
    public static bool HasRewardedVideoWithGrades(long grades)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasRewardedVideoWithGrades", grades);
        }
    }

    public static bool HasNativeAdWithGrades(long grades)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasNativeAdWithGrades", grades);
        }
    }

    /// <summary>
    /// A boolean query with no arguments. Like the other Has and Is methods, it runs synchronously
    /// on the calling thread and returns the Java value.
    /// </summary>
    public static bool IsVideoOnlyReady()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("isVideoOnlyReady");
        }
    }

    public static void ShowVideoOnly(string token)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("showVideoOnly", token);
        }
    }

    public static bool HasADMobInterstitialOnly(string placement)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasADMobInterstitialOnly", placement);
        }
    }

    public static void ShowADMobInterstitialOnly(string token, string placement)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("showADMobInterstitialOnly", token, placement);
        }
    }

    /// <summary>
    /// This uses the same Java method name as the single-argument overload above, but the extra
    /// long makes Unity look up a (String, long) signature. Both Java overloads must exist for both
    /// C# overloads to work.
    /// </summary>
    public static bool HasADMobInterstitialOnly(string placement, long platforms)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasADMobInterstitialOnly", placement, platforms);
        }
    }

    /// <summary>
    /// The three-argument form resolves a (String, String, long) overload of
    /// showADMobInterstitialOnly, distinct from the two-string form above.
    /// </summary>
    public static void ShowADMobInterstitialOnly(string token, string placement, long platforms)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("showADMobInterstitialOnly", token, placement, platforms);
        }
    }

    public static bool HasNativeAd()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasNativeAd");
        }
    }

    public static bool HasNativeAdEcpm()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasNativeAdEcpm");
        }
    }

    public static bool HasNativeAdSpread()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasNativeAdSpread");
        }
    }

    public static bool HasNativeAdExit()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasNativeAdExit");
        }
    }

    public static bool HasNativeAdExitEcpm()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasNativeAdExitEcpm");
        }
    }

    public static bool HasNativeAdExitSpread()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasNativeAdExitSpread");
        }
    }

    /// <summary>
    /// Four floats are passed as Java floats in x, y, w, h order. Nothing here converts their units
    /// or origin before they cross.
    /// </summary>
    public static void SetNativeAdRect(float x, float y, float w, float h)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("setNativeAdRect", x, y, w, h);
        }
    }

    /// <summary>
    /// Same four-float layout as SetNativeAdRect, sent to a separate Java method.
    /// </summary>
    public static void SetNativeAdRectExit(float x, float y, float w, float h)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("setNativeAdRectExit", x, y, w, h);
        }
    }

    public static void ShowNativeAd(string theme, string token)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("showNativeAd", theme, token);
        }
    }

    /// <summary>
    /// The enum is cast to its underlying int before crossing, so the Java side receives only the
    /// number. Renumbering DGAd.NativeAnimation members changes what is sent. The float duration
    /// passes unchanged.
    /// </summary>
    public static void DoPresentAnimation(DGAd.NativeAnimation animation, float durtaion)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("doPresentAnimation", (int)animation, durtaion);
        }
    }

    /// <summary>
    /// This parameterless overload calls the no-argument Java showNativeAdExit. It is separate from
    /// the (theme, token) overload that follows.
    /// </summary>
    public static void ShowNativeAdExit()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("showNativeAdExit");
        }
    }

    public static void ShowNativeAdExit(string theme, string token)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("showNativeAdExit", theme, token);
        }
    }

    /// <summary>
    /// cleanup is forwarded as-is as a Java boolean. No cleanup happens on the C# side.
    /// </summary>
    public static void HideNativeAd(bool cleanup)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("hideNativeAd", cleanup);
        }
    }

    public static void HideNativeAdExit(bool cleanup)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("hideNativeAdExit", cleanup);
        }
    }

    public static bool HasNativeAdX()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasNativeAdX");
        }
    }

    public static bool HasNativeAdXEcpm()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasNativeAdXEcpm");
        }
    }

    public static bool HasNativeAdXSpread()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasNativeAdXSpread");
        }
    }

    /// <summary>
    /// pos is sent as the int value of SaAnchorPos, so, as with DoPresentAnimation, renumbering
    /// that enum changes what the Java side receives.
    /// </summary>
    public static void ShowNativeAdX(string theme, string token, SaAnchorPos pos)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("showNativeAdX", theme, token, (int)pos);
        }
    }

    /// <summary>
    /// Takes no arguments, so it names no specific ad to close.
    /// </summary>
    public static void CloseNativeAdX()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("closeNativeAdX");
        }
    }

    public static bool IsAdPresent()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("isAdPresent");
        }
    }

    /// <summary>
    /// Keyed by a placement string, the same key that ShowBbanner, HideBbanner and ResumeBbanner
    /// take.
    /// </summary>
    public static bool HasBbanner(string placement)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            return unityPlayer.CallStatic<bool>("hasBbanner", placement);
        }
    }

    /// <summary>
    /// Seven arguments are passed in this exact order as (String, String, float, float, float,
    /// float, boolean). Reordering or retyping any of them changes the Java signature Unity looks
    /// for.
    /// </summary>
    public static void ShowBbanner(string token, string placement, float x, float y, float w, float h, bool opengl)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("showBbanner", token, placement, x, y, w, h, opengl);
        }
    }

    /// <summary>
    /// clean crosses as a boolean after the placement string, resolving a (String, boolean)
    /// signature.
    /// </summary>
    public static void HideBbanner(string placement, bool clean)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("hideBbanner", placement, clean);
        }
    }

    /// <summary>
    /// Takes only the placement key, the same one used with ShowBbanner and HideBbanner.
    /// </summary>
    public static void ResumeBbanner(string placement)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass(javaClassPath))
        {
            unityPlayer.CallStatic("resumeBbanner", placement);
        }
    }
}

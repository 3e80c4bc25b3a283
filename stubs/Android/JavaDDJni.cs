// Stand-in for the native Java ad class com.cocos2d.fendetec.template.DDJni that DGAd_Android calls through
// AndroidJavaClass: a rewarded video is always ready and, once shown, is reported watched to the end (videoDismiss "1")
// to the UnityMessenger once it has played (3 s of game time); native ads and bottom banners are recorded as shown, nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[JavaClass("com.cocos2d.fendetec.template.DDJni")]
public static class JavaDDJni
{
    public static bool NativeAdShown { get; private set; }
    public static readonly HashSet<string> BbannersShown = new HashSet<string>();

    const float VideoSeconds = 3f;

    static bool isVideoOnlyReady() { return true; }

    static void showVideoOnly(string token)
    {
        Platform.UnityMessenger.StartCoroutine(VideoWatched());
    }

    // The video plays for a few seconds of game time, as a short rewarded ad does.
    static IEnumerator VideoWatched()
    {
        yield return new WaitForSeconds(VideoSeconds);
        Platform.UnityMessenger.videoDismiss("1");
    }

    static bool hasNativeAd() { return true; }
    static void showNativeAd(string theme, string token) { NativeAdShown = true; }
    static void hideNativeAd(bool cleanup) { NativeAdShown = false; }

    static bool hasBbanner(string placement) { return true; }
    static void showBbanner(string token, string placement, float x, float y, float w, float h, bool opengl) { BbannersShown.Add(placement); }
    static void hideBbanner(string placement, bool clean) { BbannersShown.Remove(placement); }
    static void resumeBbanner(string placement) { BbannersShown.Add(placement); }
}

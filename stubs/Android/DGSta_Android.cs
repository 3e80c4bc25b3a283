// Stand-in for the native Android analytics SDK behind DGSta: a device without the SDK - every report is dropped, counters read 0, ad tokens are local placeholders, no network.
using UnityEngine;

public static class DGSta_Android
{
    public static string GetStaAppVersion() { return Application.version; }
    public static string GetPlatform() { return "android"; }
    public static bool ShouldTrackAD() { return false; }
    public static void Start(string appId) { }
    public static void Start(string appId, string deviceId, string abtest, string version, string extra) { }
    public static void OnAppDidEnterBackground() { }
    public static void OnAppDidEnterForeground() { }
    public static int GetAppOpenTimes() { return 0; }
    public static int GetAppOpenDays() { return 0; }
    public static string GetRemotePushToken() { return string.Empty; }
    public static void UploadRemotePushToken(string token) { }
    public static string GetLaunchNotification() { return string.Empty; }
    public static void ClientPushAwoke(DGSta.NoticeType type, double time, double awakeTime) { }
    public static void SetIsPay(bool isPay) { }
    public static void OnPay(float value, int payId, int levelId, DGSta.IapType type, string extra) { }

    /// <summary>
    /// The placeholder names the ad position and level, e.g. "token_3_12".
    /// </summary>
    public static string GetToken(int adId, int levelId) { return "token_" + adId + "_" + levelId; }

    public static void OnAdShow(string token) { }
    public static void OnAdClick(string token) { }
    public static void OnAdCompleted(string token) { }
    public static bool OnShowBanner(string token, bool isHBanner) { return false; }
    public static bool OnBannerLoaded(string token, bool isHBanner) { return false; }
    public static void OnHideBanner(bool isHBanner) { }
    public static void OnShowUI(int adId, bool iap, int levelId) { }
    public static void OnClickUI(int adId, bool iap, int levelId) { }
    public static void OnAdPresent(int adId, DGSta.AdType adType, bool shown) { }
    public static void OnAdPresent(string token, DGSta.AdType adType, bool shown) { }
    public static void OnPage(string pageId) { }
    public static void OnConsume(DGSta.GameConsume type, float value, int levelId) { }
    public static void OnConsumeProp(int propId, int num, int levelId) { }
    public static void OnPlayLevel(int levelId, string extra) { }
    public static void OnLevelEnd(int levelId, bool passed, int moves, string extra) { }
    public static void OnQuitLevel(int levelId, string extra) { }
    public static void OnUserReviews(string text, int stars, int levelId) { }
    public static void OnActivity(int activityId, DGSta.ActivityOp op, int count, int day, int levelId, string extra) { }
    public static void OnEvent(int eventId, int levelId, string extra) { }
    public static void OnUserData(string json) { }
    public static void OnEventModelEnter(string model, string extra) { }
    public static void OnEventModelLeave(string model, string extra) { }
    public static void OnEventModelAward(string model, string extra) { }
    public static void OnFBLogin(int levelId) { }
    public static void OnFBLogout() { }
    public static void OnFBSpread(string appVersion) { }
    public static void OnFBSendGives(int num, int levelId) { }
    public static void OnFBRequestHearts(int num, int levelId) { }
    public static void OnFBAcceptHearts(int num, int levelId) { }
    public static void OnFBMessengerInvites(int sourceId, bool completed, int levelId) { }
    public static void OnFBInvites() { }
}

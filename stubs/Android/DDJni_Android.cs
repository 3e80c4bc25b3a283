// Stand-in for the native Android side of DDJni (ads, billing, alerts, device info; notifications and store pages in
// DDJni_Android.Notifications.cs): a device without the native SDK - no ad is ever available, purchases never succeed, no network.
using System;
using System.Globalization;
using UnityEngine;

public static partial class DDJni_Android
{
    // Banners and interstitials: nothing to show.
    public static void ShowAD(bool show, bool top, int tracker, string token) { }
    public static void ShowAD(float hBannerDuration, bool show, bool top, int tracker, string nToken, string hToken) { }
    public static float GetAdHeight() { return 0f; }
    public static bool IsInterstritialReady() { return false; }
    public static bool IsInterstritialOnlyReady() { return false; }
    public static bool IsRewardedInterstritialOnlyReady() { return false; }
    public static void CacheInterstritialOnly() { }
    public static void CacheRewardedInterstritialOnly() { }
    public static void ShowInterstritial(string token) { }
    public static void ShowInterstritialOnly(string token) { }
    public static void ShowRewardedInterstritialOnly(string token) { }
    public static bool IsCBVideoReady() { return false; }
    public static void ShowCBVideo(string videoToken, string intersititalToken) { }
    public static bool HasCBInterstitial() { return false; }
    public static void CacheCBInterstritial() { }
    public static void LoadChartBoost(string token) { }
    public static bool HasChartboostOnly() { return false; }
    public static void ShowChartboostOnly(string token) { }
    public static void ShowStartInterstitial(string token) { }
    public static void CacheStartInterstitial() { }
    public static bool HasFendetecInterstitialOnly() { return false; }
    public static void ShowFendetecInterstitialOnly() { }
    public static bool HasInterstitial() { return false; }
    public static void ShowInterstitial(string token) { }
    public static void CacheInterstitial() { }
    public static void ShowStickee(FendetecGameShowStickeePosition position, string token) { }
    public static void CacheStickee() { }
    public static void HideStickee() { }
    public static bool HasMore() { return false; }
    public static void ShowMore(string token) { }
    public static void CacheMore() { }
    public static void SetInnerNativeTokens(string exitToken, string pauseToken) { }
    public static void SetPauseInterstitialToken(string pauseToken) { }
    public static void SetWillShowPauseInterstitial(bool bShow) { }
    public static void SetStartupInterstitialToken(string token) { }
    public static void SetWillShowStartupInterstitial(bool bShow) { }
    public static bool HasTapjoyRewards() { return false; }
    public static void CacheTapjoyRewards() { }
    public static void ShowTapjoyRewards() { }
    public static void EnableTapjoyRewards(bool enabled) { }
    public static void TapjoyActionComplete(string actionId) { }

    // The native side answers the back key with the exit prompt (without an exit ad): the game's
    // AndroidExitPanel, once.
    public static void OnBackPressed()
    {
        if (AndroidExitPanel.Current == null)
        {
            DG.UIDialog.NewInstance(SaResourcesLoader.GetInstance().LoadAsset<GameObject>(SaConst.kAssetBundlePublicUI, "AndroidExitPanel"));
        }
    }
    public static bool IsChargingBoostOpen() { return false; }
    public static void ShowChargingBoostAlert() { }
    public static void OpenChargingBoostDirectly() { }

    // Billing: no store, so no-ads is never owned and a purchase always ends as failed.
    public static bool IsIAPNoAD() { return false; }
    public static bool IsIAPSupported() { return false; }
    public static void Startpurchase(string pid)
    {
        if (Platform.UnityMessenger != null)
        {
            Platform.UnityMessenger.productPurchaseFailed(pid);
        }
    }
    public static void Restore() { }
    public static void ValidateIAPIds(string ids) { }

    public static void LogEvent(string eventId) { }

    // Alerts, progress and store pages have no native UI here.
    public static void ShowSystemAlert(string title, string message, string ok) { }
    public static void ShowSystemAlert(string title, string message, string cancel, string others, string tag) { }
    public static void ShowProgress(string message) { }
    public static void DismissProgress() { }
    public static void ShowPrivacyPolicy() { }
    public static void ShowLoadingIndicator() { }
    public static void HideLoadingIndicator() { }
    public static bool IsAppInstalled(string bundleId) { return false; }

    // Device information.
    public static string GetAppVersion() { return Application.version; }
    public static string GetAppId() { return Application.identifier; }
    public static string GetDeviceId() { return SystemInfo.deviceUniqueIdentifier; }
    public static string GetCountryCode() { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
    public static string GetLanguageCode() { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName; }

    // No native time service: the device clock, Unix seconds.
    public static bool IsTimeAvailable() { return false; }
    public static double GetServerTime() { return Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds); }
}

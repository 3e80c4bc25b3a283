// Stand-in for the native Android side of DDJni (ads, billing, alerts, device info; notifications and store pages in
// DDJni_Android.Notifications.cs): a device without a store or ad network - interstitials show and close on the next frame, banners are
// only recorded, purchases fail (but for a test's PayNextPurchase), no network. Rewarded videos and native ads: JavaDDJni.cs.
using System;
using System.Globalization;
using UnityEngine;

public static partial class DDJni_Android
{
    // Banners are recorded as shown, nothing drawn; an interstitial is always ready, shown, and closed on the next frame.
    public static bool BannerShown { get; private set; }
    public static int InterstitialsShown { get; private set; }
    public static void ShowAD(bool show, bool top, int tracker, string token) { BannerShown = show; }
    public static void ShowAD(float hBannerDuration, bool show, bool top, int tracker, string nToken, string hToken) { BannerShown = show; }
    public static float GetAdHeight() { return 0f; }
    public static bool IsInterstritialReady() { return true; }
    public static bool IsInterstritialOnlyReady() { return false; }
    public static bool IsRewardedInterstritialOnlyReady() { return false; }
    public static void CacheInterstritialOnly() { }
    public static void CacheRewardedInterstritialOnly() { }
    public static void ShowInterstritial(string token)
    {
        InterstitialsShown++;
        Platform.UnityMessenger.interstitialDidShow(token);
        Platform.UnityMessenger.StartCoroutine(InterstitialClosed(token));
    }
    // The close comes back from the device on a later frame, after the caller has started to listen for it.
    static System.Collections.IEnumerator InterstitialClosed(string token)
    {
        yield return null;
        Platform.UnityMessenger.onInterstitialDismissed(token);
    }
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

    // Billing: no store, so no-ads is never owned and a purchase always ends as failed - except the one purchase after
    // a test sets PayNextPurchase, which succeeds (the switch is then off again).
    public static bool PayNextPurchase;
    public static bool IsIAPNoAD() { return false; }
    public static bool IsIAPSupported() { return false; }
    public static void Startpurchase(string pid)
    {
        bool paid = PayNextPurchase;
        PayNextPurchase = false;
        if (Platform.UnityMessenger != null)
        {
            Platform.UnityMessenger.StartCoroutine(PurchaseEnded(pid, paid));
        }
    }

    // The store answers on a later frame, after the game has recorded the pending purchase.
    static System.Collections.IEnumerator PurchaseEnded(string pid, bool paid)
    {
        yield return null;
        if (paid)
        {
            Platform.UnityMessenger.productPurchaseSucceeded(pid);
        }
        else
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

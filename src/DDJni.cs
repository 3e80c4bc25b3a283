/*
 * Exposes native Android services as static methods, most of them forwarding straight to
 * DDJni_Android so game code goes through this one class. The wrapper adds a few rules of its own:
 * banners and the startup interstitial are suppressed when Platform.IsNoADs() reports no ads,
 * regular interstitials and stickee ads are skipped when IsIAPNoAD() reports true, and the last
 * banner request is recorded in the static banner field. When ads are off, the startup
 * interstitial call raises the messenger's close event itself so code waiting on that event still
 * continues. ShowInterstritialAuto picks between Chartboost and another interstitial at random,
 * and the iPad, iPhone X and GetSafetyArea queries return fixed values here.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DG;

public class DDJni {
    
    //----------------------------------------------------------------------
    // Banners
    //----------------------------------------------------------------------

    public static DDBannerData banner;

    //----------------------------------------------------------------------

    public static void ShowAD(bool show, bool top, string token, int tracker = 0) {
        // The no-ads check only turns a show into a hide; a hide request always goes through, so
        // an existing banner can still be removed after ads are switched off.
        if(show && Platform.IsNoADs()) {
            show = false;
        }
        // The state is recorded after suppression, so banner.visible reads false whenever no-ads
        // blocked the show; only this overload updates the banner record.
        banner.visible = show;
        banner.top = top;
        banner.token = token;
        banner.tracker = tracker;
        // The native call takes tracker before token, the reverse of this method's parameter
        // order.
        DDJni_Android.ShowAD(show, top, tracker, token);
    }

    /// <summary>
    /// Applies the same no-ads suppression and passes both tokens and hBannerDuration on, but
    /// leaves the static banner record untouched.
    /// </summary>
    public static void ShowAD (float hBannerDuration, bool show, bool top, int tracker, string nToken, string hToken) {
        if(show && Platform.IsNoADs()) {
            show = false;
        }
        DDJni_Android.ShowAD (hBannerDuration, show, top, tracker, nToken, hToken);
    }

    public static float GetAdHeight() {
        // The native height is multiplied by the UI scale factor, so a height of 50 at a scale
        // factor of 2 is reported as 100.
        return DDJni_Android.GetAdHeight() * DG.Utils.GetUIScaleFactor();
    }
    
    //----------------------------------------------------------------------
    // Interstitials user
    //----------------------------------------------------------------------
    
    public static bool IsInterstritialReady() {
        return DDJni_Android.IsInterstritialReady();
    }
    
    public static bool IsInterstritialOnlyReady() {
        return DDJni_Android.IsInterstritialOnlyReady();
    }

    public static bool IsRewardedInterstritialOnlyReady() {
        return DDJni_Android.IsRewardedInterstritialOnlyReady();
    }

    public static void CacheInterstritialOnly() {
        DDJni_Android.CacheInterstritialOnly();
    }

    public static void CacheRewardedInterstritialOnly() {
        DDJni_Android.CacheRewardedInterstritialOnly();
    }

    public static void ShowInterstritial(string token) {
        DDJni_Android.ShowInterstritial(token);
    }
    
    public static void ShowInterstritialOnly(string token) {
        DDJni_Android.ShowInterstritialOnly(token);
    }

    public static void ShowRewardedInterstritialOnly(string token) {
        DDJni_Android.ShowRewardedInterstritialOnly(token);
    }

    public static bool IsCBVideoReady() {
        return DDJni_Android.IsCBVideoReady();
    }

    public static void ShowCBVideo(string videoToken, string intersititalToken) {
        DDJni_Android.ShowCBVideo(videoToken, intersititalToken);
    }

    public static bool HasCBInterstitial() {
        return DDJni_Android.HasCBInterstitial();
    }

    public static void CacheCBInterstritial() {
        DDJni_Android.CacheCBInterstritial ();
    }

    public static void LoadChartBoost(string token) {
        DDJni_Android.LoadChartBoost(token);
    }

    //----------------------------------------------------------------------
    // Notifications
    //----------------------------------------------------------------------

    public static void GotoRateApp() {
        DDJni_Android.GotoRateApp();
    }

    /// <summary>
    /// Returns nothing; CRUnityMessenger has onQueryNotificatonSetting, which turns a string into
    /// the boolean raised on eventQueryNotificatonSetting.
    /// </summary>
    public static void QueryNotificationSetting() {
        DDJni_Android.QueryNotificationSetting();
    }

    public static void DoNotificationAuthorization() {
        DDJni_Android.DoNotificationAuthorization();
    }

    /// <summary>
    /// Body comes before title, matching the native call's order; seconds and nid are passed
    /// through unchanged.
    /// </summary>
    public static void SetNotification(string body, string title, int seconds, int nid) {
        DDJni_Android.SetNotification(body, title, seconds, nid);
    }

    public static void CancelNotification(int nid) {
        DDJni_Android.CancelNotification(nid);
    }

    //----------------------------------------------------------------------
    // Interstitials Startup
    //----------------------------------------------------------------------

    public static bool HasChartboostOnly() {
        return DDJni_Android.HasChartboostOnly();
    }
    public static void ShowChartboostOnly(string token) {
        DDJni_Android.ShowChartboostOnly(token);
    }

    /// <summary>
    /// With ads off nothing is shown, and the close callback is raised at once with the same token,
    /// so eventStartInterstitialDidClose subscribers carry on as if an ad had been shown and
    /// closed; the token defaults to an empty string.
    /// </summary>
    public static void ShowStartInterstitial(string token = "") {
        if (Platform.IsNoADs() == false) {
            DDJni_Android.ShowStartInterstitial(token);
        } else {
            Platform.UnityMessenger.startInterstitialDidClose(token);
        }
    }
    /// <summary>
    /// Gated on IsIAPNoAD, not on the Platform.IsNoADs check that ShowStartInterstitial makes, so
    /// caching and showing the startup interstitial depend on different checks.
    /// </summary>
    public static void CacheStartInterstitial() {
        // no need to display ads for paid user
        if (IsIAPNoAD())
            return;
        DDJni_Android.CacheStartInterstitial();
    }

    // ==========================================================
    // For CrossPromotion
    // ==========================================================
    public static bool HasFendetecInterstitialOnly() {
        return DDJni_Android.HasFendetecInterstitialOnly();
    }
    public static void ShowFendetecInterstitialOnly() {
        DDJni_Android.ShowFendetecInterstitialOnly();
    }

    //----------------------------------------------------------------------
    // Interstitials
    //----------------------------------------------------------------------

    public static bool HasInterstitial() {
        return DDJni_Android.HasInterstitial();
    }
    /// <summary>
    /// Unlike ShowInterstritial above, with its different spelling, this method makes the IsIAPNoAD
    /// check and returns silently when it is true.
    /// </summary>
    public static void ShowInterstitial(string token) {
        // no need to display ads for paid user
        if (IsIAPNoAD())
            return;
        DDJni_Android.ShowInterstitial(token);
    }
    /// <summary>
    /// The same IsIAPNoAD check keeps caching from loading an ad that ShowInterstitial would refuse
    /// to show.
    /// </summary>
    public static void CacheInterstitial() {
        if (IsIAPNoAD())
            return;
        DDJni_Android.CacheInterstitial();
    }

    //----------------------------------------------------------------------
    // Stickee
    //----------------------------------------------------------------------

    public static void ShowStickee(FendetecGameShowStickeePosition position, string token) {
        // Showing and caching are gated, but HideStickee is not, so a stickee already on screen
        // can still be hidden.
        if (IsIAPNoAD()) 
            return;
        DDJni_Android.ShowStickee(position, token);
    }
    public static void CacheStickee() {
        if (IsIAPNoAD()) 
            return;
        DDJni_Android.CacheStickee();
    }
    public static void HideStickee() {
        DDJni_Android.HideStickee();
    }

    //----------------------------------------------------------------------
    // More Game
    //----------------------------------------------------------------------
    
    public static bool HasMore() {
        return DDJni_Android.HasMore();
    }
    public static void ShowMore(string token) {
        DDJni_Android.ShowMore(token);
    }
    public static void CacheMore() {
        DDJni_Android.CacheMore();
    }
    
    //----------------------------------------------------------------------
    // Back Button
    //----------------------------------------------------------------------
    
    public static void OnBackPressed() {
        DDJni_Android.OnBackPressed();
    }
    
    //----------------------------------------------------------------------
    // ChargingBoost
    //----------------------------------------------------------------------
    
    public static bool IsChargingBoostOpen() {
        return DDJni_Android.IsChargingBoostOpen();
    }

    public static void ShowChargingBoostAlert() {
        DDJni_Android.ShowChargingBoostAlert();
    }
    public static void OpenChargingBoostDirectly() {
        DDJni_Android.OpenChargingBoostDirectly();
    }

    //----------------------------------------------------------------------
    // Billing
    //----------------------------------------------------------------------
    
    public static bool IsIAPNoAD() {
        return DDJni_Android.IsIAPNoAD();
    }

    public static bool IsIAPSupported() {
        return DDJni_Android.IsIAPSupported();
    }

    /// <summary>
    /// Set by Startpurchase and Restore before their native calls; this class only ever sets it to
    /// true, never back to false.
    /// </summary>
    public static bool isPausedByApp = false;
    
    public static void Startpurchase(string pid) {
        isPausedByApp = true;
        DDJni_Android.Startpurchase(pid);
    }

    public static void Restore() {
        isPausedByApp = true;
        DDJni_Android.Restore();
    }

    public static void ValidateIAPIds(List<string> ids) {
        // Joins the ids with "|" and no trailing separator: ["a","b","c"] becomes "a|b|c", a
        // single id is sent as is, an empty list sends an empty string, and a null list throws on
        // Count.
        string idString = string.Empty;
        for(int i = 0; i != ids.Count; ++i) {
            idString += ids[i];
            if(i < ids.Count - 1) {
                idString += "|";
            }
        }
        DDJni_Android.ValidateIAPIds(idString);
    }



    //----------------------------------------------------------------------
    // Firebase AppMeasurement
    //----------------------------------------------------------------------

    public static void LogEvent(string eventId) {
        DDJni_Android.LogEvent(eventId);
    }

    //----------------------------------------------------------------------
    // Tapjoy
    //----------------------------------------------------------------------

    public static bool HasTapjoyRewards() {
        return DDJni_Android.HasTapjoyRewards();
    }
    public static void CacheTapjoyRewards() {
        DDJni_Android.CacheTapjoyRewards();
    }
    public static void ShowTapjoyRewards() {
        DDJni_Android.ShowTapjoyRewards();

    }
    public static void EnableTapjoyRewards(bool enabled) {
        DDJni_Android.EnableTapjoyRewards(enabled);

    }
    public static void TapjoyActionComplete(string actionId) {
        DDJni_Android.TapjoyActionComplete(actionId);
    }

    //----------------------------------------------------------------------
    // Fendetec API
    //----------------------------------------------------------------------

    public static void ShowSystemAlert(string title, string message, string ok) {
        DDJni_Android.ShowSystemAlert(title, message, ok);
    }

    public static void ShowSystemAlert(string title, string message, string cancel, string tag, string others = "") {
        // The native call takes others before tag, the reverse of this signature; others defaults
        // to an empty string.
        DDJni_Android.ShowSystemAlert(title, message, cancel, others, tag);
    }
    
    //----------------------------------------------------------------------
    // App Environments
    //----------------------------------------------------------------------
    
    public static string GetAppVersion() {
        return DDJni_Android.GetAppVersion();
    }
    public static string GetAppId() {
        return DDJni_Android.GetAppId();
    }
    public static string GetDeviceId() {
        return DDJni_Android.GetDeviceId();
    }
    public static string GetCountryCode() {
        return DDJni_Android.GetCountryCode();
    }
    public static string GetLanguageCode() {
        return DDJni_Android.GetLanguageCode();
    }

    //----------------------------------------------------------------------
    // Show Progress
    //----------------------------------------------------------------------

    public static void ShowProgress(string message) {
        DDJni_Android.ShowProgress(message);
    }
    
    public static void DismissProgress() {
        DDJni_Android.DismissProgress();
    }

    //----------------------------------------------------------------------
    // Safety Area
    //----------------------------------------------------------------------

    public static bool IsIpad() {
        // Always false in this class.
        return false;
    }
    
    public static bool IsIphoneX() {
        return false;
    }

    /// <summary>
    /// Always an all-zero Rect, whatever scaled is.
    /// </summary>
    public static Rect GetSafetyArea(bool scaled = true) {
        return new Rect (0f, 0f, 0f, 0f);
    }
    
    //----------------------------------------------------------------------
    // Random Interstitial (ChartBoost or Others)
    //----------------------------------------------------------------------

    public static void ShowInterstritialAuto(string cbToken, string interToken) {
        // cbRate is the share of calls that try Chartboost first, read from SaAppConfig: 0 skips
        // Chartboost entirely, and 1 never falls back to the other interstitial.
        float cbRate = SaAppConfig.GetCBInterstitialRate();
        var bCheckCB = !Mathf.Approximately(cbRate, 0);
        // When Chartboost is in play but nothing is cached, a cache request is made; this call
        // does not wait for it, so HasCBInterstitial below can still be false.
        if (bCheckCB && !HasCBInterstitial()) {
            CacheCBInterstritial();
        }

        // Random.Range with float bounds can return both 0 and 1.
        float f = UnityEngine.Random.Range (0f, 1f);
        // A draw at or about equal to cbRate counts as a hit: with cbRate 0.3, f = 0.2 picks
        // Chartboost and f = 0.5 does not.
        var bCBShow = bCheckCB && (f < cbRate || Mathf.Approximately(f, cbRate));
        // The return keeps a Chartboost show from being followed by a second interstitial.
        if (bCBShow && HasCBInterstitial()) {
            LoadChartBoost(cbToken);
            return;
        }

        // When cbRate is 1 and Chartboost was not ready, nothing is shown; for any lower rate the
        // other interstitial is the fallback, so cbRate 0.3 with f = 0.5 shows it through
        // ShowInterstritialOnly.
        if (!Mathf.Approximately (cbRate, 1)) {
            ShowInterstritialOnly(interToken);
        }
    }

    //----------------------------------------------------------------------
    // Privacy Policy
    //----------------------------------------------------------------------

    public static void ShowPrivacyPolicy() { DDJni_Android.ShowPrivacyPolicy(); }

    //----------------------------------------------------------------------
    // Android native LoadingIndicator
    //----------------------------------------------------------------------

    public static void ShowLoadingIndicator() { DDJni_Android.ShowLoadingIndicator(); }

    //----------------------------------------------------------------------

    public static void HideLoadingIndicator() { DDJni_Android.HideLoadingIndicator(); }

    //----------------------------------------------------------------------
    // Time API
    //----------------------------------------------------------------------

    //----------------------------------------------------------------------

    public static bool IsTimeAvailable() { return DDJni_Android.IsTimeAvailable(); }

    //----------------------------------------------------------------------

    public static double GetServerTime() { return DDJni_Android.GetServerTime(); }

    //----------------------------------------------------------------------
    // Sa API

    // ----------------------------------------------------------------------

    public static void SetInnerNativeTokens(string exitToken, string pauseToken) {
        DDJni_Android.SetInnerNativeTokens(exitToken, pauseToken);
    }

    //----------------------------------------------------------------------
    // Sa API
    // ----------------------------------------------------------------------    

    public static void SetPauseInterstitialToken(string pauseToken) {
        DDJni_Android.SetPauseInterstitialToken(pauseToken);
    }

    public static void SetWillShowPauseInterstitial(bool bShow) {
        DDJni_Android.SetWillShowPauseInterstitial(bShow);
    }


    //----------------------------------------------------------------------
    // Sa API

    // ----------------------------------------------------------------------

    public static void SetStartupInterstitialToken(string token) {
        DDJni_Android.SetStartupInterstitialToken(token);
    }

    //----------------------------------------------------------------------
    // Sa API

    //----------------------------------------------------------------------

    public static void SetWillShowStartupInterstitial(bool bShow) {
        DDJni_Android.SetWillShowStartupInterstitial(bShow);
    }

    //----------------------------------------------------------------------

    public static void DoInitSdk() {
        // only ios
    }

    //----------------------------------------------------------------------

    //----------------------------------------------------------------------
    //
    //  APP Store
    //
    //----------------------------------------------------------------------

    public static bool IsAppInstalled(string bundleId) { return DDJni_Android.IsAppInstalled(bundleId); }

    //----------------------------------------------------------------------

    public static void CacheAppStore(string appId) {
        // only ios
    }

    //----------------------------------------------------------------------

    public static void GotoAppStore(string appId) {
         DDJni_Android.GotoAppStore(appId);
    }

}

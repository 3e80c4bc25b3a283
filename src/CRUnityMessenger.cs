/*
 * Receives callbacks as single string arguments, the form Unity's SendMessage delivers to a
 * component method by name, and republishes them as C# events for game code to subscribe to.
 * Almost every handler checks for subscribers and drops the callback silently when there are none;
 * the Tapjoy currency handler logs an error instead. A few handlers convert the string first: JSON
 * payloads are parsed with LitJson, "true" and "1"/"2" codes become booleans, and a numeric string
 * becomes an int. Apart from the static test event and the quit flag, every event belongs to the
 * instance, so subscribers must attach to the component that receives the messages.
 */
using System;
using UnityEngine;
using LitJson;
using DG;

public class CRUnityMessenger : MonoBehaviour {

    /// <summary>
    /// Set by OnApplicationQuit and never cleared in this class, so other code can read it to tell
    /// that the application has begun shutting down.
    /// </summary>
    public static bool applicationIsQuitting = false;

    /// <summary>
    /// Shared signature for most events here: the string from the caller is passed on unchanged.
    /// </summary>
    public delegate void OnUnityMessenger(string message);
    
    public delegate void OnUnityMessengerBool(bool result);
    public delegate void OnSystemAlertDidDismiss(string tag, string button);

    /// <summary>
    /// Static, unlike the other events, so it can be subscribed to without a reference to the
    /// messenger component.
    /// </summary>
    public static event OnUnityMessenger sTestEventMessage;
    public void onTestMessage(string message)
    {
        // The null check is the no-subscriber case; invoking a null event delegate would throw
        // NullReferenceException, and every handler below repeats this guard.
        if(sTestEventMessage != null)
        {
            sTestEventMessage(message);
        }
    }

    //----------------------------------------------------------------------
    // Other Share Delegates
    //----------------------------------------------------------------------

    public event OnUnityMessenger eventEcpmDidLaunch;
    public void onEcpmLaunched(string message)
    {
        if (eventEcpmDidLaunch != null)
        {
            eventEcpmDidLaunch(message);
        }
    }

    /// <summary>
    /// Raised with the tag and button values taken out of a JSON payload rather than with the raw
    /// string.
    /// </summary>
    public event OnSystemAlertDidDismiss eventSystemAlert;
    public void systemAlertDidDismiss(string message)
    {
        // Payloads of two characters or fewer, such as "{}", are ignored; the length test runs
        // only when a subscriber exists, and a null message would then throw on Length.
        if (eventSystemAlert != null && message.Length > 2)
        {
            // The payload is expected to be a JSON object carrying "tag" and "button" fields.
            var jd = JsonMapper.ToObject(message);
            string tag = JsonHelper.GetString(jd, "tag");
            string button = JsonHelper.GetString(jd, "button");

            eventSystemAlert(tag, button);
        }
    }

    public event OnUnityMessenger eventWillPresentNotification;
    public void willPresentNotification(string notification)
    {
        if (eventWillPresentNotification != null)
        {
            eventWillPresentNotification(notification);
        }
    }

    public event OnUnityMessenger eventDidReceiveNotification;
    public void didReceiveNotification(string notification)
    {
        if (eventDidReceiveNotification != null)
        {
            eventDidReceiveNotification(notification);
        }
    }

    public event OnUnityMessengerBool eventQueryNotificatonSetting;
    public void onQueryNotificatonSetting(string setting)
    {
        if (eventQueryNotificatonSetting != null)
        {
            // Only the exact, case-sensitive string "true" yields true; "True", "1" or an empty
            // string all give false, and a null string would throw.
            eventQueryNotificatonSetting(setting.Equals("true"));
        }
    }

    public event OnUnityMessengerBool eventRewardedVideoResult;
    /// <summary>
    /// Maps a dismissal code to a reward flag: "1" raises true, "2" raises nothing, and any other
    /// value, for example "0", raises false.
    /// </summary>
    public void videoDismiss(string type)
    {
        // A "2" code returns before the subscriber check, so no result event is raised for it at
        // all.
        if ("2" == type)
        {
            return;
        }

        if (eventRewardedVideoResult != null)
        {
            eventRewardedVideoResult("1" == type);
        }
    }

    //----------------------------------------------------------------------
    // Interstitial Share Delegates
    //----------------------------------------------------------------------

    public event OnUnityMessenger eventInterstitialDismissed;
    public void onInterstitialDismissed(string token)
    {
        if (eventInterstitialDismissed != null)
        {
            eventInterstitialDismissed(token);
        }
    }

    public event OnUnityMessenger eventNativeXDismissed;
    public void onNativeXDismissed(string token)
    {
        if (eventNativeXDismissed != null)
        {
            eventNativeXDismissed(token);
        }
    }

    public event OnUnityMessenger eventStartInterstitialDidClose;
    /// <summary>
    /// The argument is still forwarded to subscribers despite its name; DDJni.ShowStartInterstitial
    /// calls this method directly with its own token when ads are off.
    /// </summary>
    public void startInterstitialDidClose(string unused)
    {
        if (eventStartInterstitialDidClose != null)
        {
            eventStartInterstitialDidClose(unused);
        }
    }

    public event OnUnityMessenger eventStartInterstitialDidShow;
    public void startInterstitialDidShow(string token)
    {
        if (eventStartInterstitialDidShow != null)
        {
            eventStartInterstitialDidShow(token);
        }
    }

    public event OnUnityMessenger eventStartInterstitialDidClick;
    public void startInterstitialDidClick(string token)
    {
        if (eventStartInterstitialDidClick != null)
        {
            eventStartInterstitialDidClick(token);
        }
    }

    public event OnUnityMessenger eventInterstitialDidShow;
    public void interstitialDidShow(string token)
    {
        if (eventInterstitialDidShow != null)
        {
            eventInterstitialDidShow(token);
        }
    }

    public event OnUnityMessenger eventInterstitialDidClick;
    public void interstitialDidClick(string token)
    {
        if (eventInterstitialDidClick != null)
        {
            eventInterstitialDidClick(token);
        }
    }

    public event OnUnityMessenger eventStickeeDidShow;
    public void stickeeDidShow(string token)
    {
        if (eventStickeeDidShow != null)
        {
            eventStickeeDidShow(token);
        }
    }

    public event OnUnityMessenger eventStickeeDidClick;
    public void stickeeDidClick(string token)
    {
        if (eventStickeeDidClick != null)
        {
            eventStickeeDidClick(token);
        }
    }

    public event OnUnityMessenger eventMoreDidShow;
    public void moreDidShow(string token)
    {
        if (eventMoreDidShow != null)
        {
            eventMoreDidShow(token);
        }
    }

    public event OnUnityMessenger eventMoreDidClick;
    public void moreDidClick(string token)
    {
        if (eventMoreDidClick != null)
        {
            eventMoreDidClick(token);
        }
    }

    //----------------------------------------------------------------------
    // Iab Share Delegates
    //----------------------------------------------------------------------

    public delegate void OnIabRestoreFinished(string[] skus);
    public event OnIabRestoreFinished eventIabRestoreFinished;
    public void productRestoreSucceeded(string pids)
    {
        if (eventIabRestoreFinished != null)
        {
            // The pids string is turned into an array by JsonHelper.ToArray before subscribers see
            // it.
            eventIabRestoreFinished(JsonHelper.ToArray(pids));
        }
    }

    /// <summary>
    /// Purchase success and failure share one event; subscribers tell them apart by the error
    /// argument.
    /// </summary>
    public delegate void OnIabPurchaseFinished(string sku, string error);
    public event OnIabPurchaseFinished eventIabPurchaseFinished;
    public void productPurchaseSucceeded(string pid)
    {
        if (eventIabPurchaseFinished != null)
        {
            // A null error marks success.
            eventIabPurchaseFinished(pid, null);
        }
    }

    public void productPurchaseFailed(string pid)
    {
        if (eventIabPurchaseFinished != null)
        {
            // Failure always reports the literal "failed" as the error, alongside the product id.
            eventIabPurchaseFinished(pid, "failed");
        }
    }

    public delegate void OnIabValidateFinished(string iapPrices);
    public event OnIabValidateFinished eventIabValidateFinished;
    public void productValidateSucceeded(string iapPrices)
    {
        if(eventIabValidateFinished != null)
        {
            eventIabValidateFinished(iapPrices);
        }
    }

    //----------------------------------------------------------------------
    // Tapjoy Delegates
    //----------------------------------------------------------------------

    public delegate void OnFreeCurrency(int value);
    /// <summary>
    /// Unlike the string events, this one receives the currency amount already parsed to an int.
    /// </summary>
    public event OnFreeCurrency eventTapjoyAddCurrency;
    public event OnUnityMessenger eventTapjoyContentReady;
    public event OnUnityMessenger eventTapjoyContentDidAppear;
    public event OnUnityMessenger eventTapjoyContentDidDisappear;

    public void tapjoyContentIsReady(string placement)
    {
        if (eventTapjoyContentReady != null)
        {
            eventTapjoyContentReady(placement);
        }
    }

    public void tapjoyContentDidAppear(string placement)
    {
        if (eventTapjoyContentDidAppear != null)
        {
            eventTapjoyContentDidAppear(placement);
        }
    }

    public void tapjoyContentDidDisappear(string placement)
    {
        if (eventTapjoyContentDidDisappear != null)
        {
            eventTapjoyContentDidDisappear (placement);
        }
    }

    public void addTapjoyCurrency(string value)
    {
        if(eventTapjoyAddCurrency != null)
        {
            // int.Parse throws FormatException for text such as "10.5" and OverflowException for
            // values beyond the Int32 range, such as "3000000000".
            eventTapjoyAddCurrency(int.Parse(value));
        } else {
            // The one handler that reports a missing subscriber instead of ignoring it, so
            // currency arriving with nothing attached shows up in the log.
            Debug.LogError("addTapjoyCurrency is missing!");
        }
    }

    //----------------------------------------------------------------------
    // Facebook Delegates        
    //----------------------------------------------------------------------

    public delegate void OnPlatformLogin(string token);
    public delegate void OnPlatformFriends(string friends);
    public delegate void OnPlatformShare(string result);
    public delegate void OnPlatformAppInvite(string result);
    public delegate void OnPlatformGameRequest(string result);
    public delegate void OnPlatformGraphRequest(string result);
    public delegate void OnPlatformPromotionCode(string code);

    /// <summary>
    /// Each Facebook callback below forwards its string unchanged to the matching event; no parsing
    /// happens here.
    /// </summary>
    public event OnPlatformLogin eventPlatformLogin;
    public event OnPlatformFriends eventPlatformFriends;
    public event OnPlatformShare eventPlatformShare;
    public event OnPlatformAppInvite eventPlatformAppInvite;
    public event OnPlatformGameRequest eventPlatformGameRequest;
    public event OnPlatformGraphRequest eventPlatformGraphRequest;
    public event OnPlatformPromotionCode eventPlatformPromotionCode;

    public void onFBLogin(string token)
    {
        if (eventPlatformLogin != null)
        {
            eventPlatformLogin(token);
        }
    }

    public void onFBFriends(string friends)
    {
        if (eventPlatformFriends != null)
        {
            eventPlatformFriends(friends);
        }
    }

    public void onFBShare(string result)
    {
        if (eventPlatformShare != null)
        {
            eventPlatformShare(result);
        }
    }

    public void onFBAppInvite(string result)
    {
        if (eventPlatformAppInvite != null)
        {
            eventPlatformAppInvite(result);
        }
    }

    public void onFBGameRequest(string result)
    {
        if (eventPlatformGameRequest != null)
        {
            eventPlatformGameRequest(result);
        }
    }

    public void onFBGraphRequest(string result)
    {
        if (eventPlatformGraphRequest != null)
        {
            eventPlatformGraphRequest(result);
        }
    }

    public void onFBPromotionCode(string code)
    {
        if (eventPlatformPromotionCode != null)
        {
            eventPlatformPromotionCode(code);
        }
    }

    //----------------------------------------------------------------------
    public event OnUnityMessenger eventBannerDidLoad;

    public void adDidShow(string token)
    {
    }

    public void adDidClick(string token)
    {
    }

    /// <summary>
    /// Only banner loads reach subscribers, through eventBannerDidLoad; adDidShow and adDidClick
    /// above accept their callback and do nothing with it.
    /// </summary>
    public void adDidLoad(string token)
    {
        if (eventBannerDidLoad != null)
        {
            eventBannerDidLoad(token);
        }
    }

    //----------------------------------------------------------------------
    // Firebase Share Delegates
    //----------------------------------------------------------------------

    public delegate void OnFirShortUrl(string url);
    /// <summary>
    /// The match type arrives as an integer in JSON and is cast to DGFirebase.MatchType before
    /// subscribers see it.
    /// </summary>
    public delegate void OnFirDynamicLink(DGFirebase.MatchType matchType, string url);

    public event OnFirShortUrl eventFirebaseShortUrl;
    public event OnFirDynamicLink eventFirebaseDynamicLink;

    public void onFirebaseShortUrl(string url)
    {
        if (eventFirebaseShortUrl != null)
        {
            eventFirebaseShortUrl(url);
        }
    }
    public void onFirebaseDynamicLink(string json)
    {
        // The JSON is parsed only when someone is subscribed, so callbacks with no listener do no
        // parsing.
        if (eventFirebaseDynamicLink != null)
        {
            var jd = JsonMapper.ToObject(json);
            // A payload that is not a JSON object, or lacks either "matchType" or "url", is
            // dropped without raising the event.
            if (jd == null || !jd.IsObject || !jd.ContainsKey("matchType") || !jd.ContainsKey("url")) {
                return;
            }

            string url = JsonHelper.GetString(jd, "url");
            int match = JsonHelper.GetInt(jd, "matchType");

            // A C# enum cast does not check the range, so an integer matching no MatchType member
            // is passed on as an unnamed enum value.
            eventFirebaseDynamicLink((DGFirebase.MatchType)match, url);
        }
    }

    //----------------------------------------------------------------------
    // Misc Share Delegates
    //----------------------------------------------------------------------

    void OnApplicationQuit()
    {
        // Unity calls OnApplicationQuit on the component before the application exits, which is
        // where the static flag is raised.
        applicationIsQuitting = true;
    }

    /// <summary>
    /// Private, yet still reachable by name through Unity's SendMessage, which also invokes
    /// non-public methods; Application.Quit has no effect when running in the Editor.
    /// </summary>
    void onAppQuit()
    {
        Application.Quit();
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// App life cycle, on the persistent "Global" prefab. Its Start takes the game from the first
/// scene to the map: after one frame (so the other persistent objects made by SaInit have run
/// their Start) it hooks the native purchase and notification callbacks, loads the data tables,
/// starts the tasks and loads "TaskMap" through SaLoadingTransition. Pausing and resuming the app
/// are passed on to analytics and to the tasks.
/// </summary>
public class SaAppMgr : MonoBehaviour
{
    public const string kMapScene = "TaskMap";

    public static void SavePrefs()
    {
        PlayerPrefs.Save();
    }

    public static bool IsLowEndDevice()
    {
        return BridgeMgr.IsLowEndDevice();
    }

    IEnumerator Start()
    {
        yield return null;
        Launch();
    }

    void Launch()
    {
        Platform.UnityMessenger.eventIabPurchaseFinished += OnIabPurchaseFinished;
        Platform.UnityMessenger.eventQueryNotificatonSetting += SaPush.OnQueryNotificationSetting;
        DDJni.QueryNotificationSetting();

        UIJsonDatasMgr.GetInstance().loadJsonData();
        UIDatasMgr.GetInstance().PreloadAllDatas();
        UIIAPDataMgr.GetInstance().PreloadAllDatas();

        UITasksMgr.GetInstance().OnStart();
        UITasksMgr.GetInstance().OnCheckPushRetain();

        // The map plays its launch sequence (no level-up effects) on this first entry.
        UIUserDatasMgr.GetInstance().SetMapIsEnterFromStart(true);
        SaLoadingTransition.GetInstance().TransitionSceneAsync(kMapScene);
    }

    void OnDestroy()
    {
        if (Platform.UnityMessenger != null)
        {
            Platform.UnityMessenger.eventIabPurchaseFinished -= OnIabPurchaseFinished;
            Platform.UnityMessenger.eventQueryNotificatonSetting -= SaPush.OnQueryNotificationSetting;
        }
    }

    /// <summary>
    /// error is null on success; the purchase is then delivered.
    /// </summary>
    void OnIabPurchaseFinished(string sku, string error)
    {
        if (error == null)
        {
            UIIAPDataMgr.GetInstance().OnIapPurchased(sku);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            DGSta.OnAppDidEnterBackground();
            UITasksMgr.GetInstance().OnEnterBackground();
            SavePrefs();
        }
        else
        {
            DGSta.OnAppDidEnterForeground();
            UITasksMgr.GetInstance().OnRestart();
            UITasksMgr.GetInstance().OnCheckPushRetain();
        }
    }
}

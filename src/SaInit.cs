/*
 * Bootstraps the game when this scene awakes. It wires platform and bridge implementations once
 * and finds each persistent manager object by name, instantiating it only if absent. It then
 * configures ad tokens and, on the first statistics start, picks and persists an AB version,
 * starts statistics and switches ad placements off according to config and purchase state. The
 * object names set here, such as Global and LoadingTransition, are what later GameObject.Find
 * lookups depend on.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SaInit : MonoBehaviour
{
	//游戏中必备的预制件
	public GameObject prefabGlobal;//全局管理单例
    public GameObject prefabModule;
    public GameObject prefabSFX;//音频管理器
	public GameObject prefabLoadingTransition;//游戏加载面板
    public GameObject prefabBridge;

    void Awake()
    {
		Debug.unityLogger.logEnabled = false;

        // Guarded by Platform.isInited, so re-entering this scene does not re-run platform setup
        // or replace the bridge implementations.
        if (!Platform.isInited)
        {
            Platform.Init();

            Application.targetFrameRate = 60;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            SaModule.moduleImp = SaModuleImp.Imp;
            BridgeMgr.Instance.UIBridgeImp = SaUIBridgeImp.Instance;
            BridgeMgr.Instance.SpineBridgeImp = BridgeSpineImp.Instance;
            BridgeMgr.Instance.GameBridgeImp = SaGameBridgeImp.Instance;
        }

        //游戏中必备的预制件(全局管理单例)
        GameObject bridgeGameObj = GameObject.Find("Bridge");
        // Each manager object is reused if one already exists under its name; otherwise it is
        // created and marked DontDestroyOnLoad, so returning to this scene does not duplicate it.
        if (null == bridgeGameObj)
        {
            bridgeGameObj = Instantiate(prefabBridge) as GameObject;
            bridgeGameObj.name = "Bridge";
            DontDestroyOnLoad(bridgeGameObj);
        }

        //游戏中必备的预制件(全局管理单例)
        GameObject globalGameObj = GameObject.Find("Global");
		if (null == globalGameObj)
		{
	        globalGameObj = Instantiate(prefabGlobal) as GameObject;
	        globalGameObj.name = "Global";
	        DontDestroyOnLoad (globalGameObj);

	        //绑定体力管理器
	        globalGameObj.AddComponent<SaTimerMgr>();
	        globalGameObj.AddComponent<SaRecovery>();
	        globalGameObj.AddComponent<DG.Network>();
			// Relies on SaRecovery.Current referring to the component just added; recovery is
			// configured with a cap of 5 and a period of 1800 seconds, reading and reporting its
			// state through SaGameData rather than holding it.
			SaRecovery.Current.maxTimes = 5;
			SaRecovery.Current.recorveySecs = 1800;
	        SaRecovery.Current.timesDelegate = SaGameData.ShareInstance.GetTimes;
	        SaRecovery.Current.nextTimeStampDelegate = SaGameData.ShareInstance.GetNextTimeStamp;
	        SaRecovery.Current.eventTimesChanged += SaGameData.ShareInstance.OnTimesChanged;
	        SaRecovery.Current.eventNextTimeStampChanged += SaGameData.ShareInstance.OnNextTimeStampChanged;
		}

        // The module prefab is optional; leaving it unset skips the SaModule object entirely.
        if (null != prefabModule)
        {
            //模块加载管理器单例
            GameObject moduleGameObj = GameObject.Find("SaModule");
            if (null == moduleGameObj)
            {
                moduleGameObj = Instantiate(prefabModule) as GameObject;
                moduleGameObj.name = "SaModule";
                DontDestroyOnLoad(moduleGameObj);
            }
        }

        //游戏中必备的预制件(音频管理器)
        GameObject sfxGameObj = GameObject.Find("SFX");
		if (null == sfxGameObj)
		{
			sfxGameObj = Instantiate (prefabSFX) as GameObject;
	        sfxGameObj.name = "SFX";
			DontDestroyOnLoad (sfxGameObj);
		}

		//游戏加载面板
		GameObject loadingGameObj = GameObject.Find ("LoadingTransition");
		if (null == loadingGameObj) {
			loadingGameObj = Instantiate (prefabLoadingTransition) as GameObject;
			loadingGameObj.name = "LoadingTransition";
			DontDestroyOnLoad (loadingGameObj);
		}

        // 初始token
        string pauseToken = DGSta.GetToken(SaToken.PauseFullScreen);
        // Interstitial and native tokens are pushed to the native side on every Awake, not only on
        // the first statistics start.
        DDJni.SetPauseInterstitialToken(pauseToken);
        string startupToken = DGSta.GetToken(SaToken.StartupFullScreen);
        DDJni.SetStartupInterstitialToken(startupToken);

        // 初始原生广告token
        string exitNativeToken = DGSta.GetToken(SaToken.NativeExitNative);
        string pauseNativeToken = DGSta.GetToken(SaToken.NativePauseNative);
        DDJni.SetInnerNativeTokens(exitNativeToken, pauseNativeToken);

        if (!DGSta.IsStarted())
		{
            // 加载资源AB版本
            string abVersion = PlayerPrefs.GetString("ab_version", string.Empty);
            // On first launch a version is picked at random, weighted by the config values, e.g.
            // {A:70, B:30} gives rates [70,30]. The rates are built in key order, so each index
            // maps back to its key. The choice is saved, so later launches keep it.
            if (string.IsNullOrEmpty(abVersion))
            {
                Dictionary<string, int> abVersions = SaGameConfig.GetABVersionOriginal();
                List<string> abVersionIndex = new List<string>(abVersions.Keys);
                int[] rates = new int[abVersionIndex.Count];
                for (int i = 0; i < abVersionIndex.Count; i++)
                {
                    rates[i] = abVersions[abVersionIndex[i]];
                }

                int index = DG.Utils.RandomIndex(rates);
                abVersion = abVersionIndex[index];
                PlayerPrefs.SetString("ab_version", abVersion);
                PlayerPrefs.Save();
            }
            else
            {
                Dictionary<string, string> changeVersions = SaGameConfig.GetABVersionChange();
                // Later launches may move a stored version to a new one through the config's
                // change table; versions not listed there stay as they are.
                if (null != changeVersions && changeVersions.ContainsKey(abVersion))
                {
                    abVersion = changeVersions[abVersion];
                    PlayerPrefs.SetString("ab_version", abVersion);
                    PlayerPrefs.Save();
                }
            }

            // 启动统计服务
            if (SaFBData.Current.Account.MaxLevel > 1)
            {
                DGSta.Start("YOUR_STA_APP_ID", SaFBData.Current.Account.UserId, abVersion, string.Empty, string.Empty);
            }
            else
            {
    			// Accounts with MaxLevel 1 or less also send the OS and device model as a JSON
    			// extra parameter.
    			JsonData exParas = new JsonData();
	            exParas["os_info"] = SystemInfo.operatingSystem;
	            exParas["os_type"] = SystemInfo.deviceModel;
    			DGSta.Start("YOUR_STA_APP_ID", SaFBData.Current.Account.UserId, abVersion, string.Empty, exParas.ToJson());
            }
			// Because && binds tighter than ||, placements are disabled in three cases: the AB
			// version has no ads and its pass-ad switch is off; it has ads and its switch is off;
			// or the no-ad purchase is active, whatever the version.
			if ((!DGSta.ABVersionHasAd() && !SaGameConfig.GetPassADNoAdVersionIsOpen()) || (DGSta.ABVersionHasAd() && !SaGameConfig.GetPassADAdVersionIsOpen() || DDJni.IsIAPNoAD()) ) {
				DGAd.EnablePlacement("banner_0", false);
				DGAd.EnablePlacement("bbanner_0", false);
				DGAd.EnablePlacement("native_0", false);
                DGAd.EnablePlacement("fullscreen_0", false);
                DGAd.EnablePlacement("fullscreen_1", false);
			}
			DDJni.EnableTapjoyRewards(false);
			// fullscreen_1 is disabled on every first start, regardless of the condition above.
			DGAd.EnablePlacement("fullscreen_1", false);
            if (BridgeMgr.IsNoAdsDevice())
            {
                DGAd.EnablePlacement("banner_0", false);
                DGAd.EnablePlacement("bbanner_0", false);
                DGAd.EnablePlacement("native_0", false);
                DGAd.EnablePlacement("fullscreen_0", false);
                DGAd.EnablePlacement("fullscreen_1", false);
                DGAd.EnablePlacement("rewardedvideo_0", false);
            }	
            SaGameConfig.OnAppLaunch();
        }
	}

	void Start () {

	}
}

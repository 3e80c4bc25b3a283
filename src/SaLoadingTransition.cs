/*
 * Drives scene changes behind a fading loading overlay. TransitionSceneAsync records the target
 * scene and callbacks, chooses an icon, fades the overlay in and starts loading 0.3 seconds later.
 * Game scenes first preload asset bundles and then load; other scenes unload game bundles, keeping
 * the last level bundle, and load directly. Update fires the first callback once progress reaches
 * 0.8, and LoadingSceneCompleted runs the second callback, fades out and calls OnEnter on the new
 * scene's roots. Only one transition is tracked at a time, since the scene name and callbacks live
 * in single fields.
 */
using UnityEngine;
using System;
using DG;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SaLoadingTransition : MonoBehaviour {
	public GameObject loadImgObject;
	public GameObject loadImgObject_2;

	public GameObject loadImgIcon;
	public GameObject loadImgText;

    public Sprite NormalImage;
    public Sprite PropImage;
    public GameObject safeArea;
    //------------------------------
    public delegate void TransitionFinishedCallback();

	public enum TransitionType
	{
		LoadingAnimation,
		None		
	}

	/// <summary>
	/// Finds the object by the name SaInit gives it; if no such object exists, the GetComponent
	/// call throws.
	/// </summary>
	static public SaLoadingTransition GetInstance()
	{
		SaLoadingTransition saLoadingTransition = GameObject.Find("LoadingTransition").GetComponent<SaLoadingTransition>();
		return saLoadingTransition;
	}


	void Update() {
        // finishedCallback fires at most once, when an Update frame sees progress at or above 0.8
        // before the load completes; LoadingSceneCompleted and Cancel both clear it.
        if (null != sceneLoadingOperation && sceneLoadingOperation.progress >= 0.8f && finishedCallback != null)
        {
            finishedCallback();
            finishedCallback = null;
            sceneLoadingOperation = null;
        }
	}

	// Use this for initialization
	void Start () {
		this.ShowLoading(false);
		// The int literal binds to the private float overload, not the bool one, so the overlay
		// starts fully transparent with no tween.
		AlphaChage (0);
        if (TConst.DisplayFPS)
        {
            FPSDisplay fpsDisplay = GetComponent<FPSDisplay>();
            if (null != fpsDisplay)
            {
                fpsDisplay.enabled = true;
            }
        }
	}

	private void ShowLoading(bool isShow = false)
	{
		this.loadImgObject.SetActive(isShow);
		loadImgObject_2.SetActive(isShow);
		this.loadImgIcon.SetActive (isShow);
		loadImgText.SetActive (isShow);
		safeArea.SetActive(isShow);

		// Sizes the safeArea strip to the gap below the safe rect, e.g. canvas height 2436 and
		// safe yMax 2370 give a height of 66; offsetMin.x is used as its width.
		if (isShow && DDJni.IsIphoneX())
		{
			Rect safearea = DDJni.GetSafetyArea(true);
			int safebottom = (int)(Utils.GetCanvasSize().y - safearea.yMax);
			RectTransform rtSafeArea = safeArea.GetComponent<RectTransform>();
			rtSafeArea.sizeDelta = new Vector2(rtSafeArea.offsetMin.x, safebottom);
		}		
	}

	public void AlphaChage(bool scaleBig = false)
	{
		if (scaleBig == false)
		{
            
            // iTween calls the float AlphaChage by name on every step, driving alpha from 1 to 0
            // over 0.3 seconds, and ThisCallBack then hides the overlay; the fade-in below has no
            // completion call and leaves the overlay shown.
            iTween.ValueTo (this.gameObject, iTween.Hash (
				"from", 1,
				"to", 0,
				"onupdatetarget", this.gameObject,
				"onupdate", "AlphaChage",
				"easeType", "easeInOutSine",
				"time", 0.3f,
				"oncomplete","ThisCallBack"
			));
		}
		else
		{
			iTween.ValueTo (this.gameObject, iTween.Hash (
				"from", 0,
				"to", 1,
				"onupdatetarget", this.gameObject,
				"onupdate", "AlphaChage",
				"easeType", "easeInOutSine",
				"time", 0.3f
			));
		}
		
	}

	private void AlphaChage(float t)
	{
		Color loadImgColor = loadImgObject.GetComponent<Image>().color;
		loadImgObject.GetComponent<Image>().color = new Color(loadImgColor.r, loadImgColor.g, loadImgColor.b, t);;
		loadImgObject_2.GetComponent<Image>().color = new Color(loadImgColor.r, loadImgColor.g, loadImgColor.b, t);
		Color loadImgIconColor = loadImgIcon.GetComponent<Image>().color;
		loadImgIcon.GetComponent<Image>().color = new Color(loadImgIconColor.r, loadImgIconColor.g, loadImgIconColor.b, t);
		Color loadImgTextColor = loadImgText.GetComponent<Image>().color;
		loadImgText.GetComponent<Image>().color = new Color(loadImgTextColor.r, loadImgTextColor.g, loadImgTextColor.b, t);
	}

	private void ThisCallBack()
	{
		this.ShowLoading (false);
	}


	private void RefreshIcon(int index)
	{
		// Cycles through three icon sprites, e.g. index 7 gives ui_loading_dongwu_1.
		int animationIndex = (index) % 3;
		loadImgIcon.GetComponent<RectTransform>().sizeDelta =  new Vector2(426f,398f);
		loadImgIcon.transform.GetComponent<Image>().sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>("loading", "ui_loading_dongwu_"+animationIndex);
	}	

	private string newSceneName;
	private TransitionType currentTransitionType;
    private TransitionFinishedCallback finishedCallback;
    private TransitionFinishedCallback newSceneDoneCallback;

	public void TransitionSceneAsync(string newScene, TransitionType transitionType = TransitionType.LoadingAnimation, TransitionFinishedCallback callback = null, TransitionFinishedCallback callback2 = null)
	{
	    newSceneName = newScene;
		currentTransitionType = transitionType;
		finishedCallback = callback;
        newSceneDoneCallback = callback2;

		if (TransitionType.LoadingAnimation == transitionType) {
			// Regular devices load icon sprites from the loading bundle. Low-end devices use the
			// inspector sprites NormalImage and PropImage. For the TimeScore and DropCollect
			// modes, low-end devices only resize the icon and keep whatever sprite it already has.
			if(!SaAppMgr.IsLowEndDevice())
			{
				if (UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.TimeScore || UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.DropCollect)
				{
					loadImgIcon.GetComponent<RectTransform>().sizeDelta =  new Vector2(368f, 318f);
                	loadImgIcon.transform.GetComponent<Image>().sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>("loading", "ui_classic_loading");
				}
				else
				{
					bool showProp = false;
					BrPropId brPropId = UITaskStartGameTools.Current.GetGameStartAdTool(ref showProp);
					if(showProp)
					{
						loadImgIcon.GetComponent<RectTransform>().sizeDelta =  new Vector2(426f, 398f);
						loadImgIcon.transform.GetComponent<Image>().sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>("loading", "ui_loading_dongwu_3");
					}
					else
					{
						loadImgIcon.GetComponent<RectTransform>().sizeDelta =  new Vector2(426f, 398f);
						loadImgIcon.transform.GetComponent<Image>().sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>("loading", "ui_loading_dongwu_2");
					}
				}
			}else
			{
				if (UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.TimeScore || UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.DropCollect)
				{
					loadImgIcon.GetComponent<RectTransform>().sizeDelta =  new Vector2(368f, 318f);
				}
				else
				{
					bool showProp = false;
					BrPropId brPropId = UITaskStartGameTools.Current.GetGameStartAdTool(ref showProp);
					if(showProp)
					{
						loadImgIcon.GetComponent<RectTransform>().sizeDelta =  new Vector2(298f, 300f);
						loadImgIcon.transform.GetComponent<Image>().sprite =  PropImage;
					}else
					{
						loadImgIcon.GetComponent<RectTransform>().sizeDelta =  new Vector2(298f, 300f);
						loadImgIcon.transform.GetComponent<Image>().sprite = NormalImage;
					}
				}
			}
            ShowLoading(true);
			AlphaChage(true);
			// The 0.3 second delay matches the fade-in, so loading starts once the overlay is
			// opaque; Cancel removes this pending call.
			Invoke ("LoadingSceneAsync", 0.3f);
		} else if (transitionType == TransitionType.None) {
			LoadingSceneAsync ();
		}
	}

	public void Cancel() {
		// Undoes a pending or running transition. It drops the delayed start and the preload
		// subscription, fades the overlay out, unloads the target scene if it is already loaded,
		// and clears every stored callback so none fires later.
		CancelInvoke ("LoadingSceneAsync");
		ABMgr.Current.eventPreload -= BundlesDidPreload;
		AlphaChage (false);
		if (null != newSceneName)
		{
			if (SceneManager.GetSceneByName(newSceneName).isLoaded)
			{
				SceneManager.UnloadSceneAsync(newSceneName);
			}
			newSceneName = null; 
		}
        sceneLoadingOperation = null;
        finishedCallback = null;
        newSceneDoneCallback = null;
    }

    private AsyncOperation sceneLoadingOperation;
    private int nShowCnt = 0;

    private void FinishSceneLoading()
	{
		List<GameObject> rootObjects = new List<GameObject>();
		SceneManager.GetActiveScene ().GetRootGameObjects (rootObjects);
		foreach (GameObject root in rootObjects) {
			Component[] components = root.GetComponents<Component>();
			foreach (Component component in components)
			{
				// Only the first LoadingTransitionDelegate component on each root receives
				// OnEnter; the break leaves the inner loop only, so every root is still visited.
				if (typeof(LoadingTransitionDelegate).IsAssignableFrom(component.GetType())) {
					(component as LoadingTransitionDelegate).OnEnter ();
					break;
				}
			}
		}
	}

	private void LoadingSceneAsync()
    {
        // Refresh iap information.
        UIIAPDataMgr.GetInstance().ValidateIAPIds();
        // DGAd.Launch runs only when the highest stage reached is exactly 3.
        if (UIUserDatasMgr.getMaxStageLevel() == 3)
        {
			DGAd.Launch();
        }

        if (BridgeMgr.IsGameScene(newSceneName)){

            string[] preloadResources = BridgeMgr.Instance.GameBridgeImp.GetPreloadResources();
            if (null != preloadResources && preloadResources.Length > 0)
            {
                // Remembers the first preloaded bundle whose name starts with glevel. The static
                // field keeps it across transitions until another game-scene load finds one, so
                // the next non-game load can keep that bundle.
                ABMgr.PreLoadBundles(preloadResources);
                for(int i =0; i < preloadResources.Length; ++i)
                {
                    string bundle = ABMgr.Current.GetBundleName(preloadResources[i]);
                    if (null != bundle && bundle.StartsWith("glevel"))
                    {
                        lastLevelBundle = bundle;
                        break;
                    }
                }
            }
            // Subscribed before the Game scope preload starts, so the event is caught even if it
            // is raised during that call.
            ABMgr.Current.eventPreload += BundlesDidPreload;
            ABMgr.PreLoadBundles(Scope.Game);
        }
		else
		{
            // The reserve delegate is set only for the duration of this unload, so that
            // lastLevelBundle survives it; resetting it right after leaves other unloads
            // unaffected.
            ABMgr.Current.delegateReserved = BundleShouldReserved;
            ABMgr.UnLoadBundles(Scope.Game, false);
            ABMgr.Current.delegateReserved = null;
            AsyncOperation async = SceneManager.LoadSceneAsync(newSceneName);
	        async.completed += LoadingSceneCompleted<AsyncOperation>;
            sceneLoadingOperation = async;
        }
	}

    private void BundlesDidPreload()
    {
        // Unsubscribes first, so the handler runs once per transition. Above stage level 5 the
        // universal game UI bundle is also preloaded; otherwise the list is empty and the scene
        // load starts from the loader's completion callback.
        ABMgr.Current.eventPreload -= BundlesDidPreload;

        List<string> assetBundles = new List<string>();
        if (UIUserDatasMgr.getMaxStageLevel() > 5)
        {
            assetBundles.Add(SaConst.kAssetBundleGameUIUniversal);
        }

        SaResourcesLoader.GetInstance().PreloadMutipleAssetBundlesAsync(assetBundles, delegate () {
            AsyncOperation async = SceneManager.LoadSceneAsync(newSceneName);
            async.completed += LoadingSceneCompleted<AsyncOperation>;
            sceneLoadingOperation = async;
        });
    }

    static private string lastLevelBundle; // For GameScene, to confirm level resources reserved at unload.
    private bool BundleShouldReserved(string bundle)
    {
        if(null != lastLevelBundle)
        {
            if (bundle == lastLevelBundle)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The type parameter named AsyncOperation shadows UnityEngine.AsyncOperation; the
    /// subscriptions above supply the Unity type. The scene-done callback runs once before the
    /// overlay fades out and the new scene's roots get OnEnter.
    /// </summary>
    public void LoadingSceneCompleted<AsyncOperation>(AsyncOperation res)
    {
        sceneLoadingOperation = null;
        finishedCallback = null;

        if (null != newSceneDoneCallback) {
            newSceneDoneCallback();
            newSceneDoneCallback = null;
        }
        newSceneName = null;
		if (currentTransitionType == TransitionType.LoadingAnimation) {
			AlphaChage(false);
			Invoke("FinishSceneLoading",0f);
		} else if (currentTransitionType == TransitionType.None) {
			Invoke("FinishSceneLoading",0f);
		}
	}
}

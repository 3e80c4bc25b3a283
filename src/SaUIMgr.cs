/*
 * Keeps one reachable panel manager in the static Current and routes every panel request through
 * OpenPanel, which loads the prefab by bundle and name and wraps it in a UIDialog. Each Show
 * method then sets callbacks and data on the returned component. Callers such as the level bridge
 * pass the next step of their flow as those callbacks, so one panel's closing opens the next.
 * Login and the collect fly are the only asynchronous paths here: Login waits on an SaFBData
 * event, and the collect fly runs as a coroutine on this object. The sound, account and reward
 * helpers only forward to SaSFX, SaFBData, SaUiRewardMgr and SaRewardMgr, so those singletons must
 * already exist when they are called.
 */
using System.Collections;
using UnityEngine;
using DG;
using Ixberex;

/// <summary>
/// Central panel manager on the persistent "Global" object. Every Show*/show* method loads the
/// panel prefab named after the panel's class (IAP panels: "IAPPanel") from the public UI bundle,
/// or from the daily-task bundle for daily events, instantiates it under UIDialog.currentParent
/// and hands the arguments to the panel's own fields before its Start runs. Sounds go to SaSFX;
/// RefreshUI tells the top bars (refreshUI listeners) that coins, hearts or stars changed.
/// </summary>
public class SaUIMgr : MonoBehaviour
{
    /// <summary>
    /// Listeners get the kind of value that changed and the amount handed to RefreshUI, passed on
    /// unchanged.
    /// </summary>
    public delegate void RefreshUIDelegate(RefreshUIType uiType, int add);
    /// <summary>
    /// Gets the dialog that OpenUIDiglog opened, or null when that id has no case there.
    /// </summary>
    public delegate void OnDialogOpened(GameObject dialog);

    /// <summary>
    /// Top bars subscribe here; RefreshUI raises the event, and nothing happens while it has no
    /// subscriber.
    /// </summary>
    public event RefreshUIDelegate refreshUI;

    /// <summary>
    /// The instance whose Awake ran last; Current returns null before any Awake and after that
    /// instance is destroyed.
    /// </summary>
    static SaUIMgr sCurrent = null;

    public static SaUIMgr Current
    {
        get { return sCurrent; }
    }

    /// <summary>
    /// A second instance that wakes later takes over Current from the first one.
    /// </summary>
    void Awake()
    {
        sCurrent = this;
    }

    /// <summary>
    /// Clears Current only if this instance still holds it. Destroying an older duplicate after a
    /// newer one woke therefore leaves the newer one reachable.
    /// </summary>
    void OnDestroy()
    {
        if (sCurrent == this)
        {
            sCurrent = null;
        }
    }

    #region loading
    /// <summary>
    /// Every panel goes through here. pop is passed straight to UIDialog.NewInstance; the panels
    /// that are not dialogs pass false, and all the other panels use the default true. The instance
    /// is returned so callers can fetch the panel script.
    /// </summary>
    GameObject OpenPanel(string bundle, string prefabName, bool pop = true)
    {
        GameObject prefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>(bundle, prefabName);
        return UIDialog.NewInstance(prefab, null, pop);
    }

    /// <summary>
    /// Public UI bundle with pop true. Callers read fields on the result at once, so the prefab
    /// must carry a T component.
    /// </summary>
    T OpenPanel<T>(string prefabName) where T : Component
    {
        return OpenPanel(SaConst.kAssetBundlePublicUI, prefabName).GetComponent<T>();
    }

    /// <summary>
    /// The same as the public version, but loads from the daily-task bundle, as the daily event
    /// panels need.
    /// </summary>
    T OpenDailyPanel<T>(string prefabName) where T : Component
    {
        return OpenPanel(SaConst.kAssetBundleDailyTask, prefabName).GetComponent<T>();
    }
    #endregion

    #region sounds
    /// <summary>
    /// These wrappers read SaSFX.Current on each call, so they need the SaSFX object alive.
    /// </summary>
    public void PlayButtonSound() { SaSFX.Current.PlayButtonSound(); }
    public void PlayCloseSound() { SaSFX.Current.PlayButtonClose(); }
    public void PlayPoPSound() { SaSFX.Current.PlayDialogPop(); }
    public void PlayRetrySound() { SaSFX.Current.PlayRetrySound(); }
    public void PlayWinSound() { SaSFX.Current.PlayWinSound(); }
    public void PlayLoseSound() { SaSFX.Current.PlayLoseSound(); }
    public void PlayGameSound(string clipName, float volume) { SaSFX.Current.PlaySound(clipName, volume); }

    /// <summary>
    /// A null clip plays the default background music.
    /// </summary>
    public void AudioPlay(AudioClip clip) { SaSFX.Current.PlayMusic(clip); }
    /// <summary>
    /// The clip argument is ignored: the music currently playing stops.
    /// </summary>
    public void AudioStop(AudioClip clip) { SaSFX.Current.StopMusic(); }
    /// <summary>
    /// The clip argument is ignored here as well; SaSFX.StopSound decides which sounds stop.
    /// </summary>
    public void SoundStop(AudioClip clip) { SaSFX.Current.StopSound(); }
    #endregion

    #region top bar and account
    /// <summary>
    /// Called after coins, hearts or stars change, so the bars can update or animate by the amount.
    /// </summary>
    public void RefreshUI(RefreshUIType uiType, int add)
    {
        if (refreshUI != null)
        {
            refreshUI(uiType, add);
        }
    }

    /// <summary>
    /// The first successful login opens the connect reward (ConnectFbSuccessPanel, once per account).
    /// </summary>
    public void Login()
    {
        // Removing before adding keeps a single subscription, so repeated Login calls cannot open
        // the reward panel more than once per event.
        SaFBData.Current.eventLoginAccount -= OnLoginReward;
        SaFBData.Current.eventLoginAccount += OnLoginReward;
        SaFBData.Current.Login();
    }

    /// <summary>
    /// Handles the first login result after each Login call, then stops listening.
    /// </summary>
    void OnLoginReward(bool success)
    {
        // Unsubscribes on failure too, so a later login that does not go through Login is ignored
        // here.
        SaFBData.Current.eventLoginAccount -= OnLoginReward;
        // The panel opens only for a successful login on an account whose IsLoginRewards is still
        // false.
        if (success && !SaFBData.Current.Account.IsLoginRewards)
        {
            OpenPanel<ConnectFbSuccessPanel>("ConnectFbSuccessPanel");
        }
    }

    public void Logout() { SaFBData.Current.Logout(); }

    /// <summary>
    /// Grants a server reward: lives go to the hearts, other props to the local props; the reward is
    /// then claimed on the server.
    /// </summary>
    public void welcomeBackReward(SaReward reward)
    {
        // Each prop is granted by kind. For example, with 3 hearts and a Life prop of 2, SetHeart
        // receives 5; any other prop is stored through SaveLocalRewardProp.
        foreach (BrProp prop in reward.props)
        {
            if (prop.propId == BrPropId.Life)
            {
                UIUserDatasMgr.SetHeart(SaGameData.ShareInstance.Hearts + prop.propNum, false);
            }
            else
            {
                SaUiRewardMgr.Current.SaveLocalRewardProp(prop, false);
            }
        }
        // The server claim by rewardId comes only after every prop has been granted locally.
        SaRewardMgr.Instance.GetReward(reward.rewardId);
    }

    public void showWelcomeBackPanel(SaReward reward, OnDialogDismiss dismiss)
    {
        // InitPanel gets the reward before the dismiss callback is set.
        WelcomeBackPanel panel = OpenPanel<WelcomeBackPanel>("WelcomeBackPanel");
        panel.InitPanel(reward);
        panel.delegateDismiss = dismiss;
    }
    #endregion

    #region fly icons
    /// <summary>
    /// One prop icon flies from the given point to the top bar.
    /// </summary>
    public void ShowGetCoinsFlyCoinsIconToTop(Vector3 from, Vector3 to, BrPropId propId)
    {
        // Each call creates a fresh icon, which moves to the top bar through SetCoinsFly.
        IconFlyLinerAni fly = NewFlyIcon("IconFlyLinerAni");
        fly.iconindex = propId;
        fly.SetCoinsFly(from, to);
    }

    public void ShowGetLifeFlyLifeIconToTop(Vector3 from, Vector3 to)
    {
        // Lives use the coin fly path, with the Life prop id choosing the icon.
        ShowGetCoinsFlyCoinsIconToTop(from, to, BrPropId.Life);
    }

    /// <summary>
    /// One icon per collection (prefab "CollectFlyIcon_" + taskName) flies 0.1 s after the
    /// previous; flyOver runs when the last one lands, or at once when nothing was collected.
    /// </summary>
    public void ShowGetCollectBonusFlyIcon(Vector3 from, Vector3 to, int collects, string taskName, FlyAniOver flyOver)
    {
        // The coroutine runs on this object, so destroying the manager stops any icons not yet
        // spawned.
        StartCoroutine(CollectFly(from, to, collects, "CollectFlyIcon_" + taskName, flyOver));
    }

    /// <summary>
    /// With collects 3, icons spawn at 0, 0.1 and 0.2 s, and only the third carries the finish
    /// callback. The loop also waits after the last icon, so the coroutine ends at about 0.3 s.
    /// With collects 0 the loop is skipped and flyOver runs during the StartCoroutine call, before
    /// any frame passes.
    /// </summary>
    IEnumerator CollectFly(Vector3 from, Vector3 to, int collects, string prefabName, FlyAniOver flyOver)
    {
        for (int i = 0; i < collects; i++)
        {
            IconFlyLinerAni fly = NewFlyIcon(prefabName);
            // Only the last icon reports landing, so earlier icons arriving do not call flyOver.
            if (i == collects - 1)
            {
                // The null check sits inside the lambda, so a null flyOver is allowed.
                fly.animationFinish = () => { if (flyOver != null) flyOver(); };
            }
            // SetCoinsFly is called after animationFinish is set, so the icon already has the
            // callback when the flight starts.
            fly.SetCoinsFly(from, to);
            yield return new WaitForSeconds(0.1f);
        }
        // Covers zero and negative counts, where no icon spawned and no finish callback would ever
        // fire.
        if (collects <= 0 && flyOver != null)
        {
            flyOver();
        }
    }

    /// <summary>
    /// The icon's SetCoinsFly places it at its start.
    /// </summary>
    IconFlyLinerAni NewFlyIcon(string prefabName)
    {
        // Fly icons do not go through UIDialog; they are plain instances on the scaled canvas.
        GameObject prefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>(SaConst.kAssetBundlePublicUI, prefabName);
        GameObject go = Instantiate(prefab);
        // With worldPositionStays false, the prefab's local layout is kept under the canvas.
        go.transform.SetParent(CRScaleCanvas.Canvas, false);
        return go.GetComponent<IconFlyLinerAni>();
    }
    #endregion

    #region common
    /// <summary>
    /// The dark guide overlay (BlackPanelShowAni with an "Image" child); it does not pause the game.
    /// </summary>
    public GameObject showBackPanel()
    {
        // Opened with pop false.
        return OpenPanel(SaConst.kAssetBundlePublicUI, "GuidanceTutorial", false);
    }

    /// <summary>
    /// A system alert: cancel is the button text ("OK" when empty), tag comes back with the
    /// dismiss message and others are extra buttons.
    /// </summary>
    public void ShowCommonPanel(string message, string title, string cancel, string tag, string others)
    {
        // A null or empty cancel becomes "OK", and a null others becomes an empty string, so the
        // native call never gets null for those two.
        DDJni.ShowSystemAlert(title, message, string.IsNullOrEmpty(cancel) ? "OK" : cancel, tag, others ?? string.Empty);
    }

    /// <summary>
    /// The rating and feedback dialog: feedBackCall hears the stars and text submitted, cancelCall the dialog closing.
    /// </summary>
    public void ShowFeedBack(CanCelFeedBackCallFun cancelCall, FeedBackCallFun feedBackCall)
    {
        FeedBackPanel panel = OpenPanel<FeedBackPanel>("FeedBackPanel");
        panel.cancelCall = cancelCall;
        panel.feedBackCall = feedBackCall;
    }

    public void OpenUIDiglog(eUIDialogID dialogId, OnDialogOpened opened)
    {
        // Stays null for any id without a case, and opened is still called with that null.
        GameObject dialog = null;
        switch (dialogId)
        {
            case eUIDialogID.SettingDialog:
                dialog = OpenPanel(SaConst.kAssetBundlePublicUI, "SettingPanel");
                break;
        }
        if (opened != null)
        {
            opened(dialog);
        }
    }

    public void showActivityTestPanel()
    {
        OpenPanel<ActivityTestPanel>("ActivityTestPanel");
    }

    public void showNewElementPanel(NewGainInfo info, GameObject item, Transform endObj, ButtonOnClickCallBack buttonOnClick)
    {
        ShowNewElementPanel panel = OpenPanel<ShowNewElementPanel>("ShowNewElementPanel");
        panel.type = info.type;
        panel.titleText = info.title;
        panel.helpText = info.instruction;
        panel.buttonText = info.button;
        panel.isShare = info.isShare;
        panel.isUpdate = info.isUpdate;
        panel.hasLight = info.hasLight;
        panel.endObj = endObj;
        // The panel gets its own copy of item, and a null item stays null.
        panel.getItem = item != null ? Instantiate(item) : null;
        panel.buttonOnClick = buttonOnClick;
    }
    #endregion

    #region game
    /// <summary>
    /// closeCall is how the bridge goes on to the task intro once the goals have been shown.
    /// </summary>
    public void ShowGameTargetPannel(Close closeCall)
    {
        // Not a dialog (no destroy event), so it is opened without pausing the game.
        OpenPanel(SaConst.kAssetBundlePublicUI, "GameStartTargetPanel", false).GetComponent<GameStartTargetPanel>().closeCall = closeCall;
    }

    public void showPausePanel(ResumeCallback resume, RestartCallback restart, EndGameCallback endGame)
    {
        PausePanel panel = OpenPanel<PausePanel>("PausePanel");
        panel.resumeCallback = resume;
        panel.restartCallback = restart;
        panel.endGameCallback = endGame;
    }

    /// <summary>
    /// The level bridge passes null for playOn and only reacts to the end-game choice.
    /// </summary>
    public void showLoadOutPanel(Callback endGame, Callback playOn)
    {
        LoadOutPanel panel = OpenPanel<LoadOutPanel>("LoadOutPanel");
        panel.endGameCallBack = endGame;
        panel.playOnGameCallBack = playOn;
    }

    public void ShowExitConfirmPanel(Callback payOn, Callback close)
    {
        ExitConfirmPanel panel = OpenPanel<ExitConfirmPanel>("ExitConfirmPanel");
        panel.payOnCall = payOn;
        panel.closeCall = close;
    }

    /// <summary>
    /// The bridge passes the buy-continue handler as replay and its give-up handler as close.
    /// </summary>
    public void SetContinueSuccedPanel(Succeed replay, VoidCallBack close)
    {
        // Not a dialog (no destroy event), so it is opened without pausing the game.
        ContinueGamePanel panel = OpenPanel(SaConst.kAssetBundlePublicUI, "ContinueGamePanel", false).GetComponent<ContinueGamePanel>();
        panel.replayCallback = replay;
        panel.closeCall = close;
    }

    /// <summary>
    /// The level bridge sets isQuit to true after a confirmed quit and to false after a give-up or
    /// failure.
    /// </summary>
    public void ShowGameRetryPannel(Callback replay, Callback close, bool isQuit)
    {
        FB_GameRetryPanel panel = OpenPanel<FB_GameRetryPanel>("FB_GameRetryPanel");
        panel.replayCallback = replay;
        panel.closeCallback = close;
        panel.isQuit = isQuit;
    }

    /// <summary>
    /// The same level number goes to the panel and to its inner score board, so both show the same
    /// level.
    /// </summary>
    public void SetGameTaskFBPanel(VoidCallBack close, int level)
    {
        FB_GameTaskPanel panel = OpenPanel<FB_GameTaskPanel>("FB_GameTaskPanel");
        panel.closeCall = close;
        // curLevel is set before the inner board is reached; both are assignments made right after
        // the panel is created.
        panel.curLevel = level;
        // The level's score board inside the panel.
        panel.fbPannelObj.GetComponent<FB_LevelScoreRankPannel>().gameLevel = level;
    }

    /// <summary>
    /// InitPanel receives the result values before the callbacks are set.
    /// </summary>
    public void showGameAccountFBPanel(int starNum, int score, bool firstPlay, Succeed continueCall, VoidCallBack close)
    {
        GameAccountAdPanel panel = OpenPanel<GameAccountAdPanel>("GameAccountAdPanel");
        panel.InitPanel(starNum, score, firstPlay);
        panel.continueCallback = continueCall;
        panel.closeCallback = close;
    }

    /// <summary>
    /// The level bridge calls this with hasNative false after a normal win.
    /// </summary>
    public void showWinGetCrownPanel(VoidCallBack close, bool hasNative)
    {
        ShowWinGetCrown panel = OpenPanel<ShowWinGetCrown>("ShowWinGetCrown");
        panel.closeCall = close;
        panel.hasNative = hasNative;
    }

    public void ShowGetCrownTipPannel(Callback close)
    {
        OpenPanel<GetCrownTipPanel>("GetCrownTipPanel").closeCall = close;
    }

    public void ShowClassicEndPanel(ClassicEndPanel.ClassicEndPanelChanel back, ClassicEndPanel.ClassicEndPanelConinue next)
    {
        ClassicEndPanel panel = OpenPanel<ClassicEndPanel>("ClassicEndPanel");
        panel.Chanelcall = back;
        panel.Continuecall = next;
    }

    public void ShowContinueClassicPanel(ContinueClassicPanel.ContinueClassicChanel cancel, ContinueClassicPanel.ContinueClassicAdd add)
    {
        ContinueClassicPanel panel = OpenPanel<ContinueClassicPanel>("ContinueClassicPanel");
        panel.Chanelcall = cancel;
        panel.Addcall = add;
    }
    #endregion

    #region lives, coins and shop
    public void SetAskMoreLivePanel(VoidCallBack close)
    {
        OpenPanel<BuyLivesPanel>("BuyLivesPanel").closeCall = close;
    }

    public void ShowInfinityLifePanel(bool isLevelUp, int level, PanelCloseCallBack enterTask, PanelCloseCallBack close)
    {
        InfinityLifeIntroductionPanel panel = OpenDailyPanel<InfinityLifeIntroductionPanel>("InfinityLifeIntroductionPanel");
        panel.isLevelUp = isLevelUp;
        panel.curLevel = level;
        panel.enterTask = enterTask;
        panel.callback = close;
    }

    /// <summary>
    /// The coin shop: not a dialog (no destroy event), so it is opened without pausing the game.
    /// </summary>
    UIIAPPanel OpenShop(SaStaIapPageId pageId)
    {
        // pop false, like the other panels that are not dialogs. pageId is set right after so the
        // shop knows where it was opened from.
        UIIAPPanel panel = OpenPanel(SaConst.kAssetBundlePublicUI, "IAPPanel", false).GetComponent<UIIAPPanel>();
        panel.pageId = pageId;
        return panel;
    }

    public void showIAPPanel(SaStaIapPageId pageId)
    {
        // The plain shop with no close callback.
        OpenShop(pageId);
    }

    /// <summary>
    /// AddGoldReserve is called after the page id and the close callback are in place.
    /// </summary>
    public void showGoldReservePanel(CloseCallBack close, SaStaIapPageId pageId)
    {
        UIIAPPanel panel = OpenShop(pageId);
        panel.closeCallBack = close;
        panel.AddGoldReserve();
    }

    public void showSalePanel(CloseCallBack close, SaStaIapPageId pageId)
    {
        SalePanel panel = OpenPanel<SalePanel>("SalePanel");
        panel.callback = close;
        panel.pageId = pageId;
    }

    public void showMonthCardPanel(CloseCallBack close, SaStaIapPageId pageId)
    {
        MonthCardPanel panel = OpenPanel<MonthCardPanel>("MonthCardPanel");
        panel.callback = close;
        panel.pageId = pageId;
    }

    public void showMonthCardGetAwardPanel(UIMonthCardData vipData, bool isMapEnter, CloseCallBack close)
    {
        MonthCardGetAwardPanel panel = OpenPanel<MonthCardGetAwardPanel>("MonthCardGetAwardPanel");
        panel.vipData = vipData;
        panel.isMapEnter = isMapEnter;
        panel.callback = close;
    }

    public void showBuyIAPNewPlayerPanelContent(BuyIAPNewPlayerCallBack callback, SaStaIapPageId pageId)
    {
        BuyIAPNewPlayerPanelContent content = OpenPanel<BuyIAPNewPlayerPanelContent>("BuyIAPNewPlayerPanelContent");
        content.pageId = pageId;
        content.showBuyIAPNewPlayerPanel(callback);
    }

    public void showIAPBuyCompletePanel(UIIAPData iapData, BuyIAPNewPlayerCallBack callback)
    {
        IAPBuyCompletePanel panel = OpenPanel<IAPBuyCompletePanel>("IAPBuyCompletePanel");
        panel.SetIAPData(iapData);
        panel.CallBack = callback;
    }

    /// <summary>
    /// The purchase-complete panel for coins bought outside the shop list: the gold reserve when
    /// fromReserve, otherwise a plain coin pack.
    /// </summary>
    public void showIAPGoldPanel(int coins, bool fromReserve)
    {
        // Both branches build a UIIAPData subtype that carries only the coin count.
        UIIAPData iapData;
        if (fromReserve)
        {
            UIIAPDataGoldReserve reserve = new UIIAPDataGoldReserve();
            reserve.coinNum = coins;
            iapData = reserve;
        }
        else
        {
            UIIAPDataNormal normal = new UIIAPDataNormal();
            normal.coinNum = coins;
            iapData = normal;
        }
        // No callback is passed, so closing the panel triggers nothing further here.
        showIAPBuyCompletePanel(iapData, null);
    }

    public void showSupremeBuyCompletePanel(UIIAPData iapData, SupremeBuyCompeleteCallback callback)
    {
        SupremeBuyCompletePanel panel = OpenPanel<SupremeBuyCompletePanel>("SupremeBuyCompletePanel");
        panel.SetIAPData(iapData);
        panel.callback = callback;
    }

    public void showVideoGetRewardPanel(int num, BrPropId propId, OnDialogDismiss dismiss)
    {
        VideoGetRewardPanel panel = OpenPanel<VideoGetRewardPanel>("VideoGetRewardPanel");
        panel.toolNum = num;
        panel.prodId = propId;
        panel.delegateDismiss = dismiss;
    }

    public void showInviteGetRewardPanel(int num, BrPropId propId, OnDialogDismiss dismiss)
    {
        InviteGetRewardPanel panel = OpenPanel<InviteGetRewardPanel>("InviteGetRewardPanel");
        panel.toolNum = num;
        panel.prodId = propId;
        panel.delegateDismiss = dismiss;
    }

    public void showFreeCoinPanel(FreeCoinPanel.OnWatchVideoFinished finished, OnDialogDismiss dismiss)
    {
        FreeCoinPanel panel = OpenPanel<FreeCoinPanel>("FreeCoinPanel");
        panel.onWatchVideoFinished = finished;
        panel.delegateDismiss = dismiss;
    }

    public void showEndFreeCoinPanel(EndFreeCoinPanel.OnWatchVideoFinished finished, OnDialogDismiss dismiss, int coins, bool isBigBanner)
    {
        EndFreeCoinPanel panel = OpenPanel<EndFreeCoinPanel>("EndFreeCoinPanel");
        panel.onWatchVideoFinished = finished;
        panel.delegateDismiss = dismiss;
        panel.m_coins = coins;
        panel.m_isBigBanner = isBigBanner;
    }

    public void showUpdateCompletePanel(UpdateCompleteCallback callback)
    {
        OpenPanel<UpdateCompletePanel>("UpdateCompletePanel").callback = callback;
    }
    #endregion

    #region rewards and chests
    public void showDailyAwardPanel(Succeed succeed, VoidCallBack close)
    {
        ClaimDailyBonusPanel panel = OpenPanel<ClaimDailyBonusPanel>("ClaimDailyBonusPanel");
        panel.succeed = succeed;
        panel.closeCall = close;
        // The day after the last claimed one (kLoadDayCount, saved by the claim), day 1 again after day 7.
        panel.loadDaysCurentCount = PlayerPrefs.GetInt("kLoadDayCount") % 7 + 1;
        int itemId, itemNum;
        // The panel's prop is set only when the config has a bonus for that day; otherwise it
        // keeps its prefab defaults.
        if (SaGameConfig.GetDailyBonusOfDay(panel.loadDaysCurentCount, out itemId, out itemNum, UIUserDatasMgr.getDailyCliamTimes()))
            panel.SetProInfo((BrPropId)itemId, itemNum);
    }

    public void ShowGetChestPanel(GameObject box, int level, GetBoxover boxOver)
    {
        GetChestPanel panel = OpenPanel<GetChestPanel>("GetChestPanel");
        panel.box = box;
        panel.curlevel = level;
        panel.getBoxOver = boxOver;
    }

    /// <summary>
    /// Information panel about the pet chest; no script of its own is configured.
    /// </summary>
    public void ShowPetChestPanel()
    {
        // Opened untyped, since nothing is handed to the panel.
        OpenPanel(SaConst.kAssetBundlePublicUI, "PetChestPanel");
    }

    public void ShowPetPrizesPanel(PetPrizesPanelCall call)
    {
        OpenPanel<PetPrizesPanel>("PetPrizesPanel").call = call;
    }

    public void ShowLuckyWheelPanel(LuckyWheelPanelCall call)
    {
        OpenPanel<LuckyWheelPanel>("LuckyWheelPanel").call = call;
    }

    public void showAwadBoxPanel(Vector3 showPos, int count, int buttonId)
    {
        GetAwadBoxPanel panel = OpenPanel<GetAwadBoxPanel>("GetAwadBoxPanel");
        panel.showPos = showPos;
        panel.posListCount = count;
        panel.buttonId = buttonId;
    }

    public void showGetAwadPanel(BrProp prop, int index, CloseCallBack close)
    {
        GetAwadPanel panel = OpenPanel<GetAwadPanel>("GetAwadPanel");
        panel.prop = prop;
        panel.index = index;
        panel.callback = close;
    }

    public void showGetInfiLevelBombHVPanel(BrProp prop, CloseCallBack close)
    {
        // Comes from the daily-task bundle, unlike the plain award panel.
        GetInfiLevelBombHVPanel panel = OpenDailyPanel<GetInfiLevelBombHVPanel>("GetInfiLevelBombHVPanel");
        panel.prop = prop;
        panel.callback = close;
    }

    public void SetUITask7DayGetChestPanel(CloseCallBack close)
    {
        // Only a close callback is handed over.
        OpenPanel<UITask7DayGetChestPanel>("UITask7DayGetChestPanel").closeCallBack = close;
    }

    public void SetUITaskCardDayGetChestPanel(CloseCallBack close, int cardId)
    {
        UITaskCardDayGetChestPanel panel = OpenPanel<UITaskCardDayGetChestPanel>("UITaskCardDayGetChestPanel");
        panel.closeCallBack = close;
        panel.showCardId = cardId;
    }

    public void ShowBoxActivityPanel(CloseCallBack close, bool isShowClose)
    {
        BoxActivityPanel panel = OpenPanel<BoxActivityPanel>("BoxActivityPanel");
        panel.closeCallBack = close;
        panel.isShowClose = isShowClose;
    }

    public void ShowCardActivityPanel(CloseCallBack close, bool isShowClose)
    {
        CardActivityPanel panel = OpenPanel<CardActivityPanel>("CardActivityPanel");
        panel.closeCallBack = close;
        panel.isShowClose = isShowClose;
    }

    public void showCollectionDonutsPanel(PanelCloseCallBack close)
    {
        OpenPanel<CollectionDonutsPanel>("CollectionDonutsPanel").callback = close;
    }
    #endregion

    #region daily events
    public void ShowDailyActivitiesListPanel(SaStaIapPageId pageId, DailyTasksListPanel.BuyCallBack coinCall, DailyTasksListPanel.BuyCallBack videoCall, DailyTasksListPanel.CancelCallBack close)
    {
        // The daily list gets separate callbacks for a coin buy, a video, and closing.
        DailyTasksListPanel panel = OpenDailyPanel<DailyTasksListPanel>("DailyTasksListPanel");
        panel.pageId = pageId;
        panel.coinCallback = coinCall;
        panel.videoCallback = videoCall;
        panel.closeCallback = close;
    }

    public void showDailyActivitiesPanel(SaStaIapPageId pageId, IsSkipCallBack skip, IsSkipCallBack notSkip)
    {
        DailyActivitesPanel panel = OpenDailyPanel<DailyActivitesPanel>("DailyActivitesPanel");
        panel.pageId = pageId;
        panel.skipCall = skip;
        panel.notSkipCall = notSkip;
    }

    public void showCoinActivitesPanel(SaStaIapPageId pageId, IsSkipCallBack skip, IsSkipCallBack notSkip)
    {
        TheBonusActivitesPanel panel = OpenDailyPanel<TheBonusActivitesPanel>("TheBonusActivitesPanel");
        panel.pageId = pageId;
        panel.skipCall = skip;
        panel.notSkipCall = notSkip;
    }

    public void showInfiLevelBombHVPanel(bool isLevelUp, CloseCallBack close)
    {
        InfiLevelBombHVPanel panel = OpenDailyPanel<InfiLevelBombHVPanel>("InfiLevelBombHVPanel");
        panel.isLevelUp = isLevelUp;
        panel.closeCallback = close;
    }

    public void showInfiTimeBombAreaPanel(CloseCallBack close)
    {
        OpenDailyPanel<InfiTimeBombAreaPanel>("InfiTimeBombAreaPanel").closeCallback = close;
    }

    public void showInfiTimeBombColorPanel(CloseCallBack close)
    {
        OpenDailyPanel<InfiTimeBombColorPanel>("InfiTimeBombColorPanel").closeCallback = close;
    }

    public void showInfiTimeBombHVPanel(CloseCallBack close)
    {
        OpenDailyPanel<InfiTimeBombHVPanel>("InfiTimeBombHVPanel").closeCallback = close;
    }

    public void ShowWinningStreakRacePanel(CloseCallBack close, bool isGameEndShow)
    {
        // isGameEndShow tells the panel whether it opens at the end of a level rather than from
        // the map.
        WinningStreakRacePanel panel = OpenDailyPanel<WinningStreakRacePanel>("WinningStreakRacePanel");
        panel.closeCallBack = close;
        panel.isGameEndShow = isGameEndShow;
    }

    public void ShowWinningStreakMotorbikePanel(CloseCallBack close, bool isGameEndShow)
    {
        WinningStreakMotorbikePanel panel = OpenDailyPanel<WinningStreakMotorbikePanel>("WinningStreakMotorbikePanel");
        panel.closeCallBack = close;
        panel.isGameEndShow = isGameEndShow;
    }

    public void ShowWinningStreakRaceAnimation(CloseCallBack close)
    {
        OpenDailyPanel<WinningStreakRaceAnimation>("WinningStreakRaceAnimation").closeCallBack = close;
    }

    public void ShowWinningStreakMotorbikeAnimation(CloseCallBack close)
    {
        OpenDailyPanel<WinningStreakMotorbikeAnimation>("WinningStreakMotorbikeAnimation").closeCallBack = close;
    }

    /// <summary>
    /// The flight streak has no panel or animation among the game's scripts (the daily list offers
    /// it from level 25), so there is nothing to show and the flow goes on; a flight not entered
    /// yet is entered, as the other streaks' panels do on Start.
    /// </summary>
    public void ShowWinningStreakFlightPanel(CloseCallBack close, bool isGameEndShow)
    {
        // A task step of 0 means the flight task has not been entered yet, so it is entered here.
        if (UITaskWinningStreakFlight.Current.GetTaskStep() == 0)
        {
            UITaskWinningStreakFlight.Current.EnterTask();
        }
        // close runs synchronously, before this method returns, so the caller's next step starts
        // right away.
        if (close != null)
        {
            close();
        }
    }

    public void ShowWinningStreakFlightAnimation(CloseCallBack close)
    {
        // Delegates with isGameEndShow false, a value the flight panel method does not read.
        ShowWinningStreakFlightPanel(close, false);
    }
    #endregion

    #region rankings and social
    /// <summary>
    /// The two flags default to false, so callers from the map can pass only the callback.
    /// </summary>
    public void showStarsRankingPanel(CloseCallBack close, bool isGameEndShow = false, bool isIconClickShow = false)
    {
        StarsRankingPanel panel = OpenPanel<StarsRankingPanel>("StarsRankingPanel");
        panel.closeCallBack = close;
        panel.isGameEndShow = isGameEndShow;
        panel.isIconClickShow = isIconClickShow;
    }

    public void showNewStarsRankingPanel(CloseCallBack close, bool isGameEndShow, bool isIconClickShow)
    {
        NewStarsRankingPanel panel = OpenPanel<NewStarsRankingPanel>("NewStarsRankingPanel");
        panel.closeCallBack = close;
        panel.isGameEndShow = isGameEndShow;
        panel.isIconClickShow = isIconClickShow;
    }

    public void showBombsRankingPanel(CloseCallBack close, bool isGameEndShow, bool isIconClickShow)
    {
        BombsRankingPanel panel = OpenPanel<BombsRankingPanel>("BombsRankingPanel");
        panel.closeCallBack = close;
        panel.isGameEndShow = isGameEndShow;
        panel.isIconClickShow = isIconClickShow;
    }

    public void showElementsRankingPanel(CloseCallBack close, bool isGameEndShow, bool isIconClickShow)
    {
        ElementsRankingPanel panel = OpenPanel<ElementsRankingPanel>("ElementsRankingPanel");
        panel.closeCallBack = close;
        panel.isGameEndShow = isGameEndShow;
        panel.isIconClickShow = isIconClickShow;
    }

    public void showRankingExplainPanell(RankingExplainPanel.RankingExplainStatus status, CloseCallBack close)
    {
        RankingExplainPanel panel = OpenPanel<RankingExplainPanel>("RankingExplainPanel");
        panel.status = status;
        panel.closeCallBack = close;
    }

    public void ShwoCrownRanking(SaRank[] ranks, int rank, OnDialogDismiss dismiss)
    {
        // The panel gets the whole rank list together with the player's own rank.
        CrownRanking panel = OpenPanel<CrownRanking>("CrownRanking");
        panel.RanksData = ranks;
        panel.Rank = rank;
        panel.delegateDismiss = dismiss;
    }

    public void ShowLevelRankingBox(OnDialogDismiss dismiss)
    {
        OpenPanel<FB_LevelRankingPanel>("FB_LevelRankingPanel").delegateDismiss = dismiss;
    }

    public void showOverRankingPanel(SaRank self, SaRank friend, VoidCallBack close)
    {
        overRankingPanel panel = OpenPanel<overRankingPanel>("overRankingPanel");
        // The ranking data goes in through intRankingInfo before the close callback is set.
        panel.intRankingInfo(self, friend);
        panel.closeCall = close;
    }

    public void showPlayWithPalsPanel(Succeed succeed, CloseCallBack close)
    {
        playWithPals panel = OpenPanel<playWithPals>("playWithPals");
        panel.succeed = succeed;
        panel.closeCall = close;
    }

    public void ShowFbInviteFriendsTipPanel(CloseCallBack close)
    {
        // The callback goes into the panel's close field.
        OpenPanel<FacebookInvitePanel>("FacebookInvitePanel").close = close;
    }

    public void showChooseHeadIconPanel(ChooseHeadIconFinishCallback finished)
    {
        OpenPanel<ChooseHeadIconPanel>("ChooseHeadIconPanel").saveFinishCallback = finished;
    }

    public void showChoicePetPanel(closeBack close)
    {
        OpenPanel<ChoicePetPanel>("ChoicePetPanel").close = close;
    }
    #endregion
}

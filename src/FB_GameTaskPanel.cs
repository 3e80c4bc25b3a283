/*
 * Runs the pre-level dialog: it shows the level number, earned stars and difficulty, lists event
 * reward props, lets the player buy or toggle three starting boosters, optionally offers an ad for
 * a free booster, and then loads the game scene. Start reads user data and builds the UI, and the
 * middle panel's entry animation then calls middlePannelStartFinish, which shows either a booster
 * guidance overlay or the ad button and the start button. Slot state set in initToolInfo
 * (guidanceToolIndex, bFindToolIndex) is read later by the guidance path and by GoToGame.
 * onClickStart checks hearts and calls GoToGame, which commits the selected boosters, adjusts
 * stored counts and leaves through WaitClose. bStartClicked locks buying, selecting and closing
 * once a start has gone through.
 */
using UnityEngine;
using Ixberex;
using UnityEngine.UI;
using DG;
using BridgeLib;
using System.Collections.Generic;
using DragonU3DSDK.Storage;
using LitJson;
using DG.Tweening;
using SA.SDK.Billing;
using Spine.Unity;
using DragonU3DSDK.Network.API.ILProtocol;
using DragonU3DSDK.Network.API.ClientData;

/// <summary>
/// Dialog built on SaDialog; its Start, Awake, OnEnable, OnDisable and OnDestroy each call the base
/// version.
/// </summary>
public class FB_GameTaskPanel : SaDialog
{
    /// <summary>
    /// Prefab created five times per coin purchase by starAnimationFly and createFlyCoin.
    /// </summary>
    public GameObject coinsFlyAnimationPre;
    /// <summary>
    /// Indexed by hardIndex - 1, so it needs an entry for each nonzero difficulty (up to three,
    /// given the four labels in Start).
    /// </summary>
    public Color[] titleBgColor;
    public GameObject titleBg;        //顶部那个标题的bg
    public Text hardInfoText;           //关卡的难度，难易，修改其颜色

    //关闭界面动画结束的时候的回调（主要回调给mapScene上）
    public VoidCallBack closeCall;

    public GameObject potionModel;      //道具Tools的模型,用来实例化的
    private GameObject fades;            //底图的灰色图片
    public GameObject itemPanel;        //顶部Item的父节点
    public GameObject itemCell;         //顶部奖励Item的预制
    public GameObject itemBack;         //规则父节点

    public GameObject infobg_noad;
    public GameObject infobg_ad;
    public GameObject starInfo;
    public GameObject levelInfoObj;   //关卡信息。背景
    public Text levelNumText;           //优化：显示在界面上的关卡数字

    /// <summary>
    /// Reset to 0 by starAnimationFly and raised by each createFlyCoin, which sets coin alpha to 1
    /// - 0.1 × index, so the first coin is 0.9 and the fifth is 0.5.
    /// </summary>
    public int flyIconIndex;           //当前飞行的图标索引值
    /// <summary>
    /// Set only after onClickStart passes the heart check; GoToBuy, GoToSelecteItem, ClosePanel and
    /// onClickStart then return at once.
    /// </summary>
    private bool bStartClicked = false;   //判断是否单击开始游戏按钮        
    public GameObject startButton;
    #region tools

    private bool bHaveVideo = false;    //判断视频广告道具、 
    public GameObject closeButton;

    public GameObject startParentButton;
    public Button adButton;
    public GameObject adImage;
    public GameObject finger;
    public GameObject fbPannelObj;

    public GameObject middleBg;
    public GameObject bottomFBbg;
    public GameObject bgBan;
    public SkeletonGraphic figerSpine;
    public GameObject GuidancePre;
    #endregion
    /// <summary>
    /// Set in middlePannelStartFinish; it keeps setStartVisible from showing the start button, and
    /// in GoToGame it marks the guided slot done and forces a count decrement for that booster.
    /// </summary>
    bool bHaveGuidance = false;
    GameObject duidacneObj;
    GameObject GuidanceToolObj;
    GameObject BlackPanel;
    /// <summary>
    /// Slot order 0..2 matches the children of itemBack, openLevel, giftsInitNum and the 1-based
    /// result of getUIIndex.
    /// </summary>
    BrPropId[] initToolsId = new BrPropId[3] { BrPropId.BombHV2, BrPropId.BombArea2, BrPropId.BombColors };

    /// <summary>
    /// Unlimited variants in the same slot order, queued in GoToGame and ClosePanel for unlocked
    /// slots where bIsUnlimited holds.
    /// </summary>
    BrPropId[] infiToolsId = new BrPropId[3] { BrPropId.InfiBombHV2, BrPropId.InfiBombArea2, BrPropId.InfiBombColors };
    /// <summary>
    /// Filled by SaGameConfig.GetItemsOfStartOpenOrder: openLevel[i] is compared with
    /// maxUnlockLevel for slot i, and giftsInitNum[i] is passed to the slot and used as a default
    /// count. Both are read at indices 0..2.
    /// </summary>
    List<int> openLevel;
    List<int> giftsInitNum;

    /// <summary>
    /// 1-based slot index that createFlyCoin uses to find the coin target under itemBack.
    /// </summary>
    int toolIndex = 0;
    /// <summary>
    /// currentTpye 1 (set by GoToBuy) makes coinsAddTip show "-price"; any other value shows
    /// "+price".
    /// </summary>
    int currentPrice = 0; int currentTpye = 0;
    int maxUnlockLevel = 0;
    public int curLevel = 1;
    public GameObject videoButton;
    int gameLevel = -1;
    /// <summary>
    /// Set to 3 by OnVideoDismiss; GoToGame adds it to the used potions when it is not -1.
    /// </summary>
    int ADGetToolId = -1;    //视频广告中隐藏赠送的道具Id   
    /// <summary>
    /// Chosen at random in playAd and reset to -1 if the ad fails to show; GoToGame hands it to
    /// UITaskStartGameTools or clears that slot.
    /// </summary>
    int ADGetToolId_full = -1;    //插页广告中隐藏赠送的道具Id 
    int promptClickNum = 1;
    /// <summary>
    /// Stays -1 unless initToolInfo finds an unlocked slot whose guidance is not done. It indexes
    /// initToolsId, so code reads it only behind bFindToolIndex or bHaveGuidance.
    /// </summary>
    int guidanceToolIndex = -1;   //引导tool的索引
    bool bFindToolIndex = false;
    GameObject canvas;
    int itemCoins;
    List<BrPropId> rewardProps;
    /// <summary>
    /// Map or Game, chosen in Start from the active scene; passed to the IAP panel and to the
    /// purchase record.
    /// </summary>
    SaStaIapPageId pageId;
    /// <summary>
    /// Blocks repeat playAd calls until OpenAdBtn runs two seconds later.
    /// </summary>
    bool isPlayAd;
    /// <summary>
    /// Set only at the end of ShowFullAD; it switches the layout and the flow in
    /// middlePannelStartFinish and playFigerAnim.
    /// </summary>
    bool showAd;
    /// <summary>
    /// Delay before playFigerAnim: 2.3 s for levels up to 4, and 10.64 s from level 5 on (set in
    /// Start).
    /// </summary>
    float figerDelayTime = 2.3f;
    protected void Start()
    {
        base.Start();
        Ixberex.TSingleton<Ixberex.EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_SIDE_MENU);

        //pageId
        pageId = SaStaIapPageId.None;
        if (BridgeMgr.IsGameScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name))
            pageId = SaStaIapPageId.Game;
        else
            pageId = SaStaIapPageId.Map;

        canvas = CRScaleCanvas.Canvas.gameObject;
        SaUIMgr.Current.PlayPoPSound();

        // Per-attempt counters and records are cleared before the panel is built.
        UIUserDatasMgr.setGameEndlevelRanks(null);
        //设置启动按钮的开始方式和音效
        UIDatasMgr.setGameOverButtonSound("false");

        //tool信息  
        maxUnlockLevel = UIUserDatasMgr.getMaxStageLevel();

        UIUserDatasMgr.setAdsPlayCount(0);
        UIUserDatasMgr.setBuyCount(0);
        // Must run before initToolInfo, which reads openLevel and giftsInitNum.
        SaGameConfig.GetItemsOfStartOpenOrder(out openLevel, out giftsInitNum);

        //重置重生的步数
        UIDatasMgr.GetInstance().SetRebornStep(0);
        //清空使用的道具记录
        UIDatasMgr.GetInstance().ClearUsePotion();
        //初始化UI显示

        levelNumText.GetComponent<Text>().text = curLevel.ToString();
        // The saved position is read once, so the shift is not applied twice: a two-digit level
        // such as 25 moves x left by 19, and level 150 moves it left by 38.
        Vector3 numInfoPos = levelInfoObj.transform.localPosition;
        if (curLevel > 99)
        {
            levelInfoObj.transform.localPosition = new Vector3(numInfoPos.x - 38, numInfoPos.y, numInfoPos.z);
        }
        else if (curLevel > 9)
        {
            levelInfoObj.transform.localPosition = new Vector3(numInfoPos.x - 19, numInfoPos.y, numInfoPos.z);
        }
        gameLevel = curLevel;

        if (gameLevel>4)
        {
            figerDelayTime = 10.64f;
        }
        // Star count comes from the saved level data (0 when none); each star slot above that
        // count hides its "star" child, e.g. 2 stars hides only the third.
        int star = 0;
        SaGameLevel fbInfo = SaFBData.Current.GetLevelData(gameLevel);
        if (fbInfo != null)
        {
            star = fbInfo.star;
        }
        for (int i = 1; i <= 3; i++)
        {
            if (i > star) //黑色星星
            {
                starInfo.transform.GetChild(i - 1).Find("star").gameObject.SetActive(false);
            }
        }
        List<Sprite> taskSpList = GetStageData.GetTaskPics(gameLevel, false);
        List<int> taskNumList = GetStageData.GetTaskNeedNums(gameLevel, true);
        // hardIndex indexes hardcharInfo, so values 0..3 are expected. Type 0 hides the title
        // background, and the others tint it with titleBgColor[hardIndex - 1].
        int hardIndex = UIUserDatasMgr.GetTaskHardType(gameLevel);
        string[] hardcharInfo = { "NORMAL", "HARD", "VERY HARD", "SUPER HARD" };
        if (hardIndex == 0)
        {
            titleBg.SetActive(false);
        }
        else
        {
            titleBg.GetComponent<Image>().color = titleBgColor[hardIndex - 1];
        }
        hardInfoText.GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get(hardcharInfo[hardIndex]);

        // ShowFullAD runs after initRewardInfo, so when the ad is shown its itemBack y of 205
        // replaces the 116 set for reward items.
        initRewardInfo();
        initToolInfo();
        //faceBook按钮显示
        showFaceBookButton();

        //插页广告显示
        ShowFullAD();
        // The entry-animation callback drives the rest of the opening; enterBottomPannleFinish is
        // called directly here.
        BgAnimation middleScript = middleBg.GetComponent("BgAnimation") as BgAnimation;
        middleScript.enterFinishCall = middlePannelStartFinish;
        enterBottomPannleFinish();
        // Stores the current ranking chapter before play.
        UIUserDatasMgr.oldChapterLeaderIndex = SaFBData.Current.RankingNow.chapter;


    }

    /// <summary>
    /// Removes itself first, so each subscription reports once, then sends {"notification": result}
    /// as JSON through DGSta.OnUserData.
    /// </summary>
    void OnQueryNotificatonSetting(bool result)
    {
        Platform.UnityMessenger.eventQueryNotificatonSetting -= OnQueryNotificatonSetting;

        JsonData optionData = new JsonData();
        optionData["notification"] = result;
        DGSta.OnUserData(optionData.ToJson());
    }

    /// <summary>
    /// Pairs with Start's HIDE_SIDE_MENU. Dropping the ad-dismiss handlers keeps a later dismiss
    /// from calling GoToGame on a destroyed panel.
    /// </summary>
    protected void OnDestroy()
    {
        Ixberex.TSingleton<Ixberex.EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_SIDE_MENU);
        Platform.UnityMessenger.eventQueryNotificatonSetting -= OnQueryNotificatonSetting;
        Platform.UnityMessenger.eventInterstitialDismissed -= OnFullDismiss;
        Platform.UnityMessenger.eventNativeXDismissed -= OnFullDismiss;
        base.OnDestroy();
    }

    /// <summary>
    /// Entry-animation callback. Guidance starts only if a guidance slot was found and the player
    /// holds at least one of that booster. With the ad offered and no guidance, the ad hint comes
    /// at 0.35 s and the start button at 0.7 s. Without the ad, the start button shows at once. If
    /// guidance is active, OnClickStart shows the start button later.
    /// </summary>
    void middlePannelStartFinish()
    {
        if (bFindToolIndex)
        {
            if (SaUiRewardMgr.Current.getCountByPropId(initToolsId[guidanceToolIndex]) > 0)
            {
                bHaveGuidance = true;
                duidacneObj = itemBack.transform.GetChild(guidanceToolIndex).gameObject;
                GuidanceStartTool();
            }
        }
        if (showAd)
        {
            adButton.gameObject.SetActive(true);
            iTween.ScaleTo(adButton.gameObject, new Vector3(1f, 1f, 1f), 0.3f);
            if (!bHaveGuidance)
            {
                Invoke("setStartVisible", 0.7f);
                Invoke("FirstGuidFullAD", 0.35f);
            }
        }
        else
        {
            setStartVisible();
        }
        closeButton.SetActive(true);
        // The close button is shown and animated in every case.
        Animator finADv0anim = closeButton.GetComponent<Animator>();
        finADv0anim.Play("CloseButton_chuxian");
    }
    void enterBottomPannleFinish()
    {
    }

    void enterUpAnimationFinish()
    {

    }

    /// <summary>
    /// Returns false, so the video-slot branches in initRewardInfo are skipped.
    /// </summary>
    bool bHaveVideoGetTool()
    {
        bool hasVideoGetTool = false;
        return hasVideoGetTool;
    }
    /// <summary>
    /// Collects event props the player holds, but only when curLevel equals the highest stage
    /// reached. rewardProps stays null when none qualify, and both the layout test below and
    /// GoToGame check for null.
    /// </summary>
    void initRewardInfo()
    {
        bool bhaveVideoGetTool = bHaveVideoGetTool();
        List<BrPropId> allEventProps = BrPropIdExt.GetAllEventProps();
        foreach (var p in allEventProps)
        {
            int num = SaUiRewardMgr.Current.getCountByPropId(p);

            bool bLastStage = UIUserDatasMgr.getMaxStageLevel() == this.curLevel;
            if (num > 0 && bLastStage)
            {
                if (this.rewardProps == null)
                    this.rewardProps = new List<BrPropId>();
                this.rewardProps.Add(p);
            }
        }
        if (this.rewardProps != null || bhaveVideoGetTool)
        {
            //加载Prefab 显示道具信息
            itemPanel.SetActive(true);

            // Cells sit at x = delX × (num - count/2 + 0.5). Three cells give -127, 0, 127 and two
            // give -75, 75; any other count leaves delX at 0, which puts cells at x 0.
            itemBack.transform.localPosition = new Vector3(0, 116, 0);
            float delX = 0;
            int count = 0;
            int num = 0;
            if (this.rewardProps != null)
            {
                if (bhaveVideoGetTool)
                {
                    // The video slot counts as an extra cell, so reward cells move left to leave
                    // room for it at the end.
                    count = this.rewardProps.Count + 1;//必须偏移一下
                }
                else
                {
                    count = this.rewardProps.Count;
                }
                if (count == 3)
                {
                    delX = 127;
                }
                else if (count == 2)
                {
                    delX = 150;
                }
                foreach(var p in this.rewardProps)
                {
                    GameObject gameObject = GameObject.Instantiate(itemCell) as GameObject;
                    gameObject.transform.SetParent(itemPanel.transform, false);
                    float temp = delX * (num - count * 0.5f + 0.5f);
                    gameObject.transform.localPosition = new Vector3(temp, 8, 0);

                    GameObject potionObj = GetStageData.ItemPackageByPropId(p);
                    potionObj.transform.SetParent(gameObject.transform, false);
                    num++;
                }
            }
            if (bhaveVideoGetTool)
            {
                // With no reward props, count becomes 1 so the video button lands at x 0.
                if (count == 0)
                {
                    count = 1;
                }
                videoButton.SetActive(true);

                videoButton.transform.SetAsLastSibling();//移动到最下层
                float temp = delX * (num - count * 0.5f + 0.5f);

                videoButton.transform.localPosition = new Vector3(temp, 0, 0);
            }
        }

    }
    /// <summary>
    /// A slot is unlocked when maxUnlockLevel &gt;= openLevel[i]. The first unlocked slot whose
    /// guidance is not done becomes the guidance slot, chosen at most once. Click and buy callbacks
    /// are attached only to unlocked slots; locked ones show "lock" and hide ToolItem.
    /// </summary>
    public void initToolInfo()
    {
        for (int i = 0; i < 3; i++)
        {
            if (maxUnlockLevel >= openLevel[i])
            {
                if (bFindToolIndex == false && UIUserDatasMgr.GetInstance().GetGuidancedTool(i) == false)
                {
                    guidanceToolIndex = i;
                    bFindToolIndex = true;
                }
                itemBack.transform.GetChild(i).Find("lock").gameObject.SetActive(false);
                PotionXian selectedItem = itemBack.transform.GetChild(i).Find("ToolItem").GetComponent("PotionXian") as PotionXian;
                // The guided slot gets the flag true only when the player has stock of it,
                // matching the check in middlePannelStartFinish.
                if (guidanceToolIndex == i && SaUiRewardMgr.Current.getCountByPropId(initToolsId[guidanceToolIndex]) > 0)
                {
                    selectedItem.SetData(initToolsId[i], giftsInitNum[i], true);
                }
                else
                {
                    selectedItem.SetData(initToolsId[i], giftsInitNum[i], false);
                }
                selectedItem.cellClicked = GoToSelecteItem;
                selectedItem.buyCall = GoToBuy;
            }
            else
            {
                itemBack.transform.GetChild(i).Find("lock").gameObject.SetActive(true);
                itemBack.transform.GetChild(i).Find("ToolItem").gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Maps a booster or its unlimited variant to its 1-based slot, so BombArea2 and InfiBombArea2
    /// both give 2. Any other id gives 1, and callers subtract 1 to index itemBack and
    /// giftsInitNum.
    /// </summary>
    int getUIIndex(BrPropId toolId)
    {
        int UIIndex = 1;
        switch (toolId)
        {
            case BrPropId.BombHV2:
            case BrPropId.InfiBombHV2:
                UIIndex = 1;
                break;
            case BrPropId.BombArea2:
            case BrPropId.InfiBombArea2:
                UIIndex = 2;
                break;
            case BrPropId.BombColors:
            case BrPropId.InfiBombColors:
                UIIndex = 3;
                break;
            default:
                UIIndex = 1;
                break;
        }
        return UIIndex;
    }
    /// <summary>
    /// Coin purchase of one booster. With 500 coins and a price of 200: the tip shows "-200", coins
    /// drop to 300, the reward count rises by one, the booster joins the used list, and the slot is
    /// marked selected with its green background. With too few coins, the IAP panel opens instead.
    /// </summary>
    void GoToBuy(int toolId)
    {
        if (bStartClicked)
        {
            return;
        }

        int index = getUIIndex((BrPropId)toolId);
        int price = UIUserDatasMgr.GetInstance().getToolPriceByToolId(toolId);
        if (UIUserDatasMgr.GetInstance().Coins >= price)
        {
            currentTpye = 1;
            currentPrice = price;
            starAnimationFly(1, index);
            int coins = UIUserDatasMgr.GetInstance().Coins;
            UIUserDatasMgr.SetCoin(coins - price, true, true);
            int initNum = giftsInitNum[index - 1];
            SaUiRewardMgr.Current.SetCountByPropId((BrPropId)toolId, SaUiRewardMgr.Current.getCountByPropId((BrPropId)toolId) + 1);
            UIDatasMgr.GetInstance().AddPotionById((BrPropId)toolId, false, false);
            //1.选中道具
            PotionXian gameOverPotion = itemBack.transform.GetChild(index - 1).Find("ToolItem").GetComponent("PotionXian") as PotionXian;
            gameOverPotion.setBSelected(true);

            gameOverPotion.updateinfo();
            //v10 道具添加显示一个绿光底
            GameObject selectedBg = itemBack.transform.GetChild(index - 1).Find("ToolItem").Find("Bg").gameObject;
            selectedBg.SetActive(true);
            SaStaRecord.OnBuyProp(price, (BrPropId)toolId, DGSta.IapType.Coins, pageId, curLevel);

        }
        else
        {
            //赚钱
            SaUIMgr.Current.showIAPPanel(pageId);
        }
    }
    /// <summary>
    /// Shows the start button unless guidance is running; the finger hint follows after
    /// figerDelayTime.
    /// </summary>
    void setStartVisible()
    {
        if (!bHaveGuidance)
        {
            startButton.SetActive(true);
            Invoke("playFigerAnim", figerDelayTime);
        }

    }
    /// <summary>
    /// Past the booster-guide level it only loops the finger animation on the ad button. Otherwise
    /// it acts only while the "startFullAD" first-guide flag holds. It then raises a dark overlay
    /// with text moved up by 180, moves the ad button onto it, shows the finger, and destroys the
    /// overlay when the ad button is clicked.
    /// </summary>
    void FirstGuidFullAD()
    {
        if (UIUserDatasMgr.getMaxStageLevel() >= SaGameConfig.GetBoosterDirectlyGuideLevel())
        {
            finger.SetActive(true);
            Spine.AnimationState AS = finger.GetComponent<SkeletonGraphic>().AnimationState;
            AS.ClearTracks();
            AS.SetAnimation(0, "finger_an", true);
            finger.GetComponent<SkeletonGraphic>().timeScale = 1.0f;
            return;
        }

        if (!UIUserDatasMgr.GetInstance().GetIsFirstGuid("startFullAD"))
            return;
        GameObject blackpanel = UIDialog.NewInstance(GuidancePre);
        GameObject text = blackpanel.transform.Find("Image").gameObject;
        var pos = text.transform.localPosition;
        text.transform.localPosition = new Vector3(pos.x, pos.y + 180, pos.z);
        BlackPanelShowAni BPSA = blackpanel.GetComponent<BlackPanelShowAni>();
        BPSA.blackPanelText.GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("Free boosters guid");
        BPSA.ShowAnimation();
        Vector3 admovepos = adButton.transform.position;
        // Because SetParent is called with worldPositionStays false, the saved world position is
        // applied again so the button stays in place on the overlay.
        adButton.transform.SetParent(blackpanel.transform, false);
        adButton.transform.position = admovepos;
        adButton.transform.localScale = new Vector3(0.88f, 0.88f, 0);
        finger.SetActive(true);
        TaskMapLogic.Current.ShowObjAni(finger);
        //点击黑色panel是否止
        adButton.onClick.AddListener(delegate ()
        {
            GameObject.Destroy(blackpanel);
        });
    }

    /// <summary>
    /// Does nothing below stage 8. While the first-guide flag holds, it only hides adImage before
    /// offering the ad. Otherwise the offer is skipped in the audited build, after no-ads was
    /// bought, for the self-ad type (which only logs an ad present), or when the config flag is
    /// off. Reaching the end sets showAd and moves the layout to the ad arrangement.
    /// </summary>
    void ShowFullAD()
    {
        if (UIUserDatasMgr.getMaxStageLevel() < 8)
            return;
        if (UIUserDatasMgr.GetInstance().GetIsFirstGuid("startFullAD"))
        {
            adImage.SetActive(false);

        }
        else
        {
            // 审核版隐藏
            if (SaGameConfig.GetISAuditedVersion())
                return;

            // 开启去广告之后不显示
            if (DDJni.IsIAPNoAD())
                return;

            SaAdType type = SaAdManagers.GetInstance().GetAdBoosterFullAd();
            if (type == SaAdType.SelfAd)
            {
                string token = DGSta.GetToken(58, gameLevel);
                DGSta.OnAdPresent(token, DGSta.AdType.Interstitial, false);
                return;
            }
            else
            {
                if (!SaGameConfig.GetWillShowBoosterAtStartScreen())
                    return;
            }
        }

        showAd = true;
        itemBack.transform.localPosition = new Vector3(0, 205, 0);
        startParentButton.transform.localPosition = new Vector3(0, -300, 0);
        infobg_noad.SetActive(false);
        infobg_ad.SetActive(true);
        adButton.gameObject.SetActive(true);
        bgBan.GetComponent<RectTransform>().sizeDelta = new Vector2(576, 800);
        bgBan.transform.localPosition = new Vector3(0, 20, 0);
    }
    /// <summary>
    /// Range(1, 100) on ints returns 1..99, and % 4 picks one of four tool ids. While the
    /// first-guide flag holds, the flag is set and the game starts without an ad, keeping the
    /// picked tool.
    /// </summary>
    public void playAd()
    {
        if (isPlayAd)
            return;
        isPlayAd = true;
        Invoke("OpenAdBtn", 2);
        int randomNum = UnityEngine.Random.Range(1, 100);
        switch (randomNum % 4)
        {
            case 0:
                ADGetToolId_full = 17;
                break;
            case 1:
                ADGetToolId_full = 18;
                break;
            case 2:
                ADGetToolId_full = 5;
                break;
            case 3:
                ADGetToolId_full = 19;
                break;
            default:
                ADGetToolId_full = -1;
                break;
        }
        if (UIUserDatasMgr.GetInstance().GetIsFirstGuid("startFullAD"))
        {
            UIUserDatasMgr.GetInstance().SetIsFirstGuid("startFullAD");
            GoToGame();
            return;
        }

        // Handlers are removed before being added, so repeated calls subscribe once. If the ad
        // does not show, no tool is granted and the panel stays open.
        if (SaAdManagers.GetInstance().ShowAdBoosterFullAd(58, gameLevel))
        {
            Platform.UnityMessenger.eventInterstitialDismissed -= OnFullDismiss;
            Platform.UnityMessenger.eventNativeXDismissed -= OnFullDismiss;
            Platform.UnityMessenger.eventInterstitialDismissed += OnFullDismiss;
            Platform.UnityMessenger.eventNativeXDismissed += OnFullDismiss;
        }
        else
        {
            ADGetToolId_full = -1;
        }
    }
    void OpenAdBtn()
    {
        isPlayAd = false;
    }

    /// <summary>
    /// Either dismiss event removes both handlers and starts the game, so only the first dismiss
    /// acts.
    /// </summary>
    void OnFullDismiss(string message)
    {
        Platform.UnityMessenger.eventInterstitialDismissed -= OnFullDismiss;
        Platform.UnityMessenger.eventNativeXDismissed -= OnFullDismiss;
        GoToGame();
    }

    /// <summary>
    /// Skips the start-button hint when the ad finger is already shown (ad offered at or past the
    /// guide level) or while the first-guide flag holds.
    /// </summary>
    void playFigerAnim()
    {
        if (showAd && UIUserDatasMgr.getMaxStageLevel() >= SaGameConfig.GetBoosterDirectlyGuideLevel())
            return;
        if (UIUserDatasMgr.GetInstance().GetIsFirstGuid("startFullAD"))
            return;
        figerSpine.gameObject.SetActive(true);
    }

    void startPlayDaiji()
    {
        Animator finADv2anim = startButton.GetComponent<Animator>();
        finADv2anim.Play("Button_daiji");
    }
    #region SaDialog
    protected void Awake()
    {
        base.Awake();
    }
    protected void OnEnable()
    {
        base.OnEnable();
    }

    /// <summary>
    /// The login handler is removed only when SaFBData.Current exists.
    /// </summary>
    protected void OnDisable()
    {
        if (bStartClicked)
            hideAD = false;
        base.OnDisable();

        if (null != SaFBData.Current)
        {
            SaFBData.Current.eventLoginAccount -= OnLoginResult;
        }
    }
    #endregion

    bool IsLogin()
    {
        return SaFBData.Current.IsLogin();
    }

    void showFaceBookButton()
    {
        bool isLogin = IsLogin();
    }

    /// <summary>
    /// Removes itself after one login result; success is not checked.
    /// </summary>
    void OnLoginResult(bool success)
    {
        SaFBData.Current.eventLoginAccount -= OnLoginResult;
    }

    #region BtnClick

    /// <summary>
    /// When logged in, it shares through the rank panel in game-task mode; otherwise it waits for
    /// one login result and starts a login.
    /// </summary>
    public void onFaceBook()
    {
        SaUIMgr.Current.PlayButtonSound();
        if (IsLogin())
        {
            FB_LevelScoreRankPannel fbPanel = fbPannelObj.GetComponent("FB_LevelScoreRankPannel") as FB_LevelScoreRankPannel;
            fbPanel.bGameTask = true;
            fbPanel.ShareFB();
        }
        else
        {
            SaFBData.Current.eventLoginAccount += OnLoginResult;
            SaUIMgr.Current.Login();
        }
    }


    /// <summary>
    /// Clears the start flag of each slot and queues unlimited variants for unlocked slots, then
    /// sets the flag again for every potion in the used list, so selections outlast the close. The
    /// exit animation then runs with close as its finish callback.
    /// </summary>
    public void ClosePanel()
    {
        if (bStartClicked)
            return;
        for (int i = 0; i < 3; i++)
        {
            UIUserDatasMgr.SetStartToolBSelected(initToolsId[i], false);
            if (maxUnlockLevel >= openLevel[i] && UIUserDatasMgr.GetInstance().bIsUnlimited(initToolsId[i]))
            {
                UIDatasMgr.GetInstance().AddPotionById(infiToolsId[i], false, false);
            }
        }
        List<BrPropId> usePotions = UIDatasMgr.GetInstance().GetUsePotion();

        if (usePotions != null)
        {
            for (int i = 0; i < usePotions.Count; i++)
            {
                UIUserDatasMgr.SetStartToolBSelected(usePotions[i], true);
            }
        }
        SaUIMgr.Current.PlayCloseSound();

        BgAnimation middleScript = middleBg.GetComponent("BgAnimation") as BgAnimation;
        middleScript.finishCall = close;
        middleScript.enterAnimationType = (int)eGameStartDialogType.PRO_ONLYMIDDLE;
        middleScript.PalyEixtAnimation();

    }

    /// <summary>
    /// Calls the owner's callback before destroying the panel.
    /// </summary>
    void close()
    {
        if (closeCall != null)
        {
            closeCall();
        }
        Destroy(gameObject);
    }
    //开始游戏按钮
    public void onClickStart()
    {
        // When lives are not unlimited and hearts are below 1, it opens the lives panel and
        // returns without setting bStartClicked, so the player can press start again. The animator
        // is stopped and the scale reset so the button stays at full size.
        if (bStartClicked)
        {
            return;
        }
        SaUIMgr.Current.PlayButtonSound();
        Animator startAnim = startButton.GetComponent<Animator>();
        startAnim.enabled = false;
        startButton.transform.localScale = new Vector3(1, 1, 1);

        //检查体力啊  
        int heart = SaGameData.ShareInstance.Hearts;
        if (!UIUserDatasMgr.bUnlimitedLivesType() && heart < 1)
        {
            SaUIMgr.Current.SetAskMoreLivePanel(buyToolCloseDelegate);//弹出购买Life的框
            return;
        }
        UIUserDatasMgr.SetLastMaxStageLevel(UIUserDatasMgr.getMaxStageLevel());
        GoToGame();
        UITasksMgr.GetInstance().StopShowAppLaunchNotification();
        bStartClicked = true;
    }

    void CloseBuyEnergyDlgCallFun()
    {
    }

    /// <summary>
    /// 开始游戏，与视频广告无关
    /// </summary>
    public void GoToGame()
    {
        // Commits the setup: it queues unlimited variants, clears start flags, adds reward props
        // and infinite life, and marks guidance done. It then records and decrements each used
        // potion. For example, a selected non-unlimited booster with 3 stored ends at 2, and an
        // event prop drops its reward count by one.
        for (int i = 0; i < 3; i++)
        {
            if (maxUnlockLevel >= openLevel[i] && UIUserDatasMgr.GetInstance().bIsUnlimited(initToolsId[i]))
            {
                UIDatasMgr.GetInstance().AddPotionById(infiToolsId[i], false, false);
            }
            UIUserDatasMgr.SetStartToolBSelected(initToolsId[i], false);
        }
        if (this.rewardProps != null)
        {

            foreach (var p in this.rewardProps)
            {
                UIDatasMgr.GetInstance().AddPotionById(p, false, true);
            }
        }
        if (UIUserDatasMgr.bUnlimitedLivesType())
        {
            UIDatasMgr.GetInstance().AddPotionById(BrPropId.InfiLife, false, false);
        }
        if (bHaveGuidance)
        {
            UIUserDatasMgr.GetInstance().SetGuidancedTool(guidanceToolIndex, true);
        }
        List<BrPropId> potions = UIDatasMgr.GetInstance().GetUsePotion();
        if (potions != null)
        {
            for (int i = 0; i < potions.Count; i++)
            {
                // Event props map to slot 1, so giftsInitNum[0] only acts as the default passed to
                // GetPotionCountById.
                int index = getUIIndex(potions[i]);

                int initNum = giftsInitNum[index - 1];
                //道具使用记录
                SaStaRecord.OnConsumeProp(potions[i], 1, gameLevel);

                List<BrPropId> allEventProps = BrPropIdExt.GetAllEventProps();
                bool isRewardProps = allEventProps.Exists(x => x == potions[i]);
                if (isRewardProps)
                {
                    //奖励的道具，首关奖励道具要减掉
                    int num = SaUiRewardMgr.Current.getCountByPropId(potions[i]);
                    UIUserDatasMgr.GetInstance().SetPotionCountById(potions[i], num - 1);
                }
                else
                {
                    // Unlimited boosters keep their count, except the guided booster, which is
                    // always decremented.
                    if (!UIUserDatasMgr.GetInstance().bIsUnlimited(potions[i]) ||
                        (bHaveGuidance && initToolsId[guidanceToolIndex] == potions[i]))//5v0要减道具
                    {
                        int num = UIUserDatasMgr.GetInstance().GetPotionCountById(potions[i], initNum);
                        UIUserDatasMgr.GetInstance().SetPotionCountById(potions[i], num - 1);
                    }
                    UIUserDatasMgr.SetStartToolBSelected(potions[i], true);
                }
            }
        }
        if (ADGetToolId != -1)
        {
            //看视频赠送的道具，加一个上去 

            UIDatasMgr.GetInstance().AddPotionById((BrPropId)ADGetToolId, false, true);
        }
        // The else branch clears any ad tool left from an earlier start.
        if (ADGetToolId_full != -1)
        {
            UITaskStartGameTools.Current.SetGameStartAdTool((BrPropId)ADGetToolId_full);
        }
        else
        {
            UITaskStartGameTools.Current.ClearGameStartAdTool();
        }
        WaitClose();
    }

    /// <summary>
    /// Stores the level, hides the panel by scaling it to zero and loads the game scene.
    /// </summary>
    void WaitClose()
    {
        UIUserDatasMgr.SetCurrentStageLevel(curLevel);
        gameObject.transform.localScale = new Vector3(0, 0, 0);
        BridgeMgr.Instance.GameBridgeImp.LoadGameScene();
    }

    void buyToolCloseDelegate()
    {
    }

    //金币飞舞动画
    public void starAnimationFly(int type, int Index)
    {
        // One coin is made now and four more at 0.06 s steps (up to 0.24 s), with the tip at 0.1
        // s; all of them read toolIndex.
        toolIndex = Index;
        flyIconIndex = 0;

        for (int i = 0; i < 5; i++)
        {
            if (i > 0)
            {
                Invoke("createFlyCoin", 0.06f * i);
            }
            else
            {
                createFlyCoin();
            }
        }
        //创建一次tips
        Invoke("coinsAddTip", 0.1f);
    }

    /// <summary>
    /// Each coin flies from the panel's coin icon to the target slot's coinsBg_1, fading more with
    /// each index.
    /// </summary>
    void createFlyCoin()
    {
        flyIconIndex++;
        GameObject startGameFlyAna = GameObject.Instantiate(coinsFlyAnimationPre) as GameObject;
        startGameFlyAna.transform.SetParent(CRScaleCanvas.Canvas, false);
        Color big = startGameFlyAna.transform.GetComponent<Image>().color;
        startGameFlyAna.transform.GetComponent<Image>().color = new Color(big.r, big.g, big.b, 1 - flyIconIndex * 0.1f);
        Vector3 targetPos = itemBack.transform.GetChild(toolIndex - 1).Find("ToolItem/Panel").Find("coinsBg_1").position;
        Vector3 initPos = transform.Find("coinBgSp/coinIconSp").gameObject.transform.position;
        startGameFlyAna.transform.position = initPos;
        startGameFlyAna.GetComponent<CoinFlyAniTopBar>().iconindex = 0;
        startGameFlyAna.GetComponent<CoinFlyAniTopBar>().SetCoinsFly(initPos, targetPos);
    }

    /// <summary>
    /// Moves the tip up 0.35 world units over 0.6 s, and the callback then restores it.
    /// </summary>
    void coinsAddTip()
    {
        GameObject obj = transform.Find("coinAddTipSp").gameObject;
        obj.SetActive(true);
        if (currentTpye == 1)
        {
            obj.transform.Find("coinNumText").GetComponent<Text>().text = "-" + currentPrice;
        }
        else
        {
            obj.transform.Find("coinNumText").GetComponent<Text>().text = "+" + currentPrice;
        }
        Vector3 pos = obj.transform.position;
        Vector3 newPos = new Vector3(pos.x, pos.y + 0.35f, pos.z);
        iTween.MoveTo(obj, iTween.Hash("position", newPos, "islocal", false, "time", 0.6f, "easeType", iTween.EaseType.linear, "loopType", "none", "oncomplete", "coinsAddTipMoveToTargetCallback", "oncompleteparams", obj, "oncompletetarget", gameObject));

    }
    /// <summary>
    /// Moves the tip back down 0.35 and hides it, so the next purchase starts from the same spot.
    /// </summary>
    void coinsAddTipMoveToTargetCallback(GameObject sender)
    {
        GameObject obj = transform.Find("coinAddTipSp").gameObject;
        Vector3 oldPos = obj.transform.position;
        obj.transform.position = new Vector3(oldPos.x, oldPos.y - 0.35f, oldPos.z);
        obj.SetActive(false);
    }


    /// <summary>
    /// Reads the slot's green Bg visibility as its selected state: hidden adds the booster to the
    /// used list, shown removes it.
    /// </summary>
    public void GoToSelecteItem(int toolId)
    {
        if (bStartClicked)
        {
            return;
        }
        int index = getUIIndex((BrPropId)toolId);
        //按钮状态改变()
        //1.改变当前按钮的状态
        if (!itemBack.transform.GetChild(index - 1).Find("ToolItem/Bg").gameObject.activeSelf)
        {
            UIDatasMgr.GetInstance().AddPotionById((BrPropId)toolId, false, false);
        }
        else
        {
            UIDatasMgr.GetInstance().DeletePotionById((BrPropId)toolId);
        }

    }

    //与视频广告相关
    public void OnWatchVideo()
    {
    }
    /// <summary>
    /// Grants tool id 3 for GoToGame, swaps the button icon and shows the check and light.
    /// </summary>
    void OnVideoDismiss(bool result)
    {
        ADGetToolId = 3;
        videoButton.transform.Find("Image").GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId((BrPropId)ADGetToolId);
        videoButton.transform.Find("ImageAd").gameObject.SetActive(false);
        videoButton.transform.Find("duiGouSp").gameObject.SetActive(true);
        videoButton.transform.Find("light").gameObject.SetActive(true);
    }
    /// <summary>
    /// Lays a dark overlay (text moved down 60) and places a clone of the guided slot above it at
    /// the same world position, hiding the original. Clicking the clone goes to OnClickStart.
    /// </summary>
    void GuidanceStartTool()
    {
        BlackPanel = GameObject.Instantiate(GuidancePre) as GameObject;
        BlackPanel.transform.SetParent(CRScaleCanvas.Canvas, false);
        GameObject text = BlackPanel.transform.Find("Image").gameObject;
        var pos = text.transform.localPosition;
        text.transform.localPosition = new Vector3(pos.x, pos.y - 60, pos.z);
        BlackPanelShowAni BPSA = BlackPanel.GetComponent<BlackPanelShowAni>();
        BPSA.blackPanelText.GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("Unlocked new booster");
        BPSA.ShowAnimation();
        GuidanceToolObj = GameObject.Instantiate(duidacneObj.gameObject) as GameObject;
        GuidanceToolObj.transform.SetParent(CRScaleCanvas.Canvas, false);
        GuidanceToolObj.transform.position = duidacneObj.transform.position;
        duidacneObj.SetActive(false);
        PotionXian selectedItem = GuidanceToolObj.transform.Find("ToolItem").GetComponent("PotionXian") as PotionXian;
        selectedItem.SetData(initToolsId[guidanceToolIndex], giftsInitNum[guidanceToolIndex], true);
        selectedItem.cellClicked = OnClickStart;
        GameObject finger = GuidanceToolObj.transform.Find("finger").gameObject;
        finger.SetActive(true);
        TaskMapLogic.Current.ShowObjAni(finger);
    }
    /// <summary>
    /// Removes the overlay and clone, restores and selects the real slot, and adds the booster to
    /// the used list. It also shows the start button and schedules the hint, because
    /// setStartVisible skipped them while guidance was active.
    /// </summary>
    void OnClickStart(int id)
    {
        duidacneObj.SetActive(true);
        GameObject.Destroy(BlackPanel);
        GameObject.Destroy(GuidanceToolObj);
        PotionXian selectedItem = duidacneObj.transform.Find("ToolItem").GetComponent("PotionXian") as PotionXian;
        selectedItem.setSelected(true);
        UIDatasMgr.GetInstance().AddPotionById((BrPropId)id, false, false);
        startButton.SetActive(true);
        Invoke("playFigerAnim", figerDelayTime);
    }

    void ButtonCall()
    {
    }

}
#endregion

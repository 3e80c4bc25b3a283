/*
 * Runs the end-of-level result dialog: score and best score, a star animation on a Spine skeleton,
 * and a choice between continuing, closing, buying the safe-box coins or taking free coins. Start
 * reads stage data, picks the ad type, works out the box's coins before this level's star bonuses
 * and poses the star animation paused on its first frame. When the background enter animation
 * finishes, the star animation resumes and a banner is shown. Its "wz" event then reveals the
 * buttons through buyButtonDisplay, which runs again after a purchase, a free-coin claim or a
 * video reward. Both exit buttons play the background exit animation, whose finish runs closeObj.
 */
using UnityEngine;
using DG;
using DGCommon;
using DG.Tweening;
using Spine;
using Spine.Unity;
using System;
using UnityEngine.UI;
public class GameAccountAdPanel : SaDialog
{
    public GameObject bgObj;
    public GameObject nextAllInfoObj;
    public GameObject nextBtObj;
    public GameObject buyBtObj;
    [HideInInspector]
    public long BestScoreCount = 0;
    [HideInInspector]
    public int myScoreCount = 0;
    public Text levelNumText;
    public Text bestScoreArtText;
    public Text myScoreArtText;
    public Succeed continueCallback;
    public VoidCallBack closeCallback;
    public SkeletonGraphic banZiSpine;
    public GameObject closeButton;
    public GameObject nextfigerSpine;
    public Animator loadBgAnim;
    public Button freeBtn;
    public Sprite[] nextSpr;
    public GameObject nativeAd;
    /// <summary>
    /// Set by InitPanel; Start raises values below 1 to 1, so the lowest animation picked is
    /// "animation_star_1".
    /// </summary>
    private int istarNum = 0;
    /// <summary>
    /// Box storage without the last star bonuses, e.g. storage 500 with bonuses of 30 and 20 gives
    /// 450.
    /// </summary>
    private int boxInitCoinsNum = 0;
    private int buyCoins = 0;
    /// <summary>
    /// Set by the two exit buttons before the exit animation; closeObj uses it to pick which
    /// callback runs.
    /// </summary>
    private bool bCloseExit = false;
    private bool loginOrNot = false;
    private int gameLevel = 0;
    private SaAdType adType = SaAdType.Invalid;
    /// <summary>
    /// Delay before the finger hint on the next button; Start sets it to 10.64 above level 4 and 1
    /// otherwise.
    /// </summary>
    private float figerDelayTime = 2.3f;
    protected override void Start()
    {
        base.Start();
        SaUIMgr.Current.PlayWinSound();
        // Must run before the level check below, because it is what sets gameLevel.
        initScoreInfo();
        if (gameLevel > 4)
        {
            figerDelayTime = 10.64f;
        }
        else
        {
            figerDelayTime = 1f;
        }
        if (istarNum < 1)
        {
            istarNum = 1;
        }
        // When a video ad is available and the free button is allowed, the layout is drawn with
        // zero coins, so the buy button stays hidden unless the openable threshold is zero or
        // less.
        adType = SaAdManagers.GetInstance().GetVideoOnlyAd(SaGameConfig.GetAlternativeInterstitial());
        if (adType != SaAdType.Invalid)
        {
            if (UITaskEndGameCoins.Current.IsShowFreeButton() == true)
            {
                buyButtonDisplay(0, false);
            }
        }
        var starToBonus = UITaskSafeBox.GetLastStarToBonus();
        int addCoins = 0;
        for (int i = 0; i < starToBonus.Count; i++)
        {
            addCoins += starToBonus[i].coins;
        }
        boxInitCoinsNum = UITaskSafeBox.GetCurrentStorage() - addCoins;
        playStarDwon();
        // OnEvent reacts to the "wz" and "jump" events of the star animation.
        banZiSpine.AnimationState.Event += OnEvent;
        BgAnimation tempBg = bgObj.GetComponent("BgAnimation") as BgAnimation;
        tempBg.enterFinishCall = enterBgAnimationFinish;
        // Removed again in OnDestroy, so a purchase finishing after the dialog is gone does not
        // reach it.
        UIIAPDataMgr.GetInstance().eventPurchaseSuccessed += OnPurchaseSuccessed;
    }
    void playBgShake()
    {
        loadBgAnim.enabled = true;
        loadBgAnim.Play("UI_loadfbBgImage");
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        UIIAPDataMgr.GetInstance().eventPurchaseSuccessed -= OnPurchaseSuccessed;
    }
    void PalyExit()
    {
        BgAnimation tempBg = bgObj.GetComponent("BgAnimation") as BgAnimation;
        tempBg.finishCall = closeObj;
        tempBg.enterAnimationType = 0;
        tempBg.PalyEixtAnimation();
    }
    void enterBgAnimationFinish()
    {
        // Resumes the star animation that playStarDwon paused; its "wz" event later shows the
        // buttons.
        banZiSpine.AnimationState.TimeScale = 1;
        RectTransform rectTransform =  this.nativeAd.transform as RectTransform;
        // The banner is placed over the screen rectangle of the nativeAd object.
        Rect rect =  SaUI.ToScreenRect(rectTransform);
        string token=  DGSta.GetToken(70, -1);
        DGAd.ShowBbanner(token,rect.x, rect.y, rect.width, rect.height,"bbanner_0", true);
    }

    void playStarDwon()
    {
        // The animation name is built from the star count, e.g. 3 stars gives "animation_star_3".
        string AnimationName = "animation_star_" + istarNum;
        banZiSpine.AnimationState.SetAnimation(0, AnimationName, false);
        banZiSpine.AnimationState.TimeScale = 0; //暂停动画
        // Applies the first frame while the time scale is 0, so the skeleton shows its starting
        // pose until the enter animation ends.
        banZiSpine.AnimationState.Update(0);
    }
    //spine 动画 播放的事件
    void OnEvent(TrackEntry trackEntry, Spine.Event e)
    {
        string evName = e.Data.Name;
        if ("wz" == evName)
        {
            buttonStartDisplay();
        }
        else if ("jump" == evName)
        {
            SaSFX.Current.PlayStar1();
        }
    }
    /// <summary>
    /// Must be called before Start runs, since Start reads the star count and score set here.
    /// </summary>
    public void InitPanel(int starNum,int score , bool hasCrown)
    {
        istarNum = starNum;
        myScoreCount = score;
    }
    void initScoreInfo()
    {
        loginOrNot = SaFBData.Current.IsLogin();

        gameLevel = UIUserDatasMgr.GetCurrentStageLevel();
        BestScoreCount = UIUserDatasMgr.getLevelMaxScore(gameLevel);
        if (myScoreCount > BestScoreCount)
        {
            BestScoreCount = myScoreCount;
        }
        // Appends the level number to the label text already in the prefab.
        levelNumText.text += " " + gameLevel.ToString();
        bestScoreArtText.text = BestScoreCount.ToString();
        myScoreArtText.text = myScoreCount.ToString();
    }

    public void nextButtonCallBack()
    {
        SaUIMgr.Current.PlayButtonSound();
        bCloseExit = false;
        exitAnimationPlay();
    }

    public void closeButtonCallBack()
    {
        SaUIMgr.Current.PlayCloseSound();
        bCloseExit = true;
        exitAnimationPlay();
    }

    void exitAnimationPlay()
    {
		DGAd.HideBbanner("bbanner_0", true);
        BgAnimation tempBg = bgObj.GetComponent("BgAnimation") as BgAnimation;
        // closeObj runs only once the exit animation has finished, which then destroys the dialog.
        tempBg.finishCall = closeObj;
        tempBg.enterAnimationType = 0;
        tempBg.PalyEixtAnimation();
    }

    void buySucced()
    {
        // Uses buyCoins captured at click time, not the storage at the moment of success.
        SaUIMgr.Current.showIAPGoldPanel(buyCoins, true);
        UITaskSafeBox.SetIsFirstEnterFull(true);
        UITaskSafeBox.SetCoinsIsCollect();
        int showNum = UITaskSafeBox.GetCurrentStorage();
        // Passing true hides the free button, so the layout falls back to the buy or next buttons.
        buyButtonDisplay(showNum, true);
    }

    private void OnPurchaseSuccessed(UIIAPData iapData)
    {
        buySucced();
    }

    public void onBuyButtonCallBack()
    {
        SaUIMgr.Current.PlayButtonSound();
        // Recorded so that buySucced reports the same amount that was priced into the purchase.
        buyCoins = UITaskSafeBox.GetCurrentStorage();
        UIIAPDataGoldReserve iapData = UIIAPDataMgr.GetInstance().GetGoldReserveIAP() as UIIAPDataGoldReserve;
        iapData.pageId = SaStaIapPageId.Game;
        iapData.coinNum = buyCoins;
        // Registered as pending before the platform purchase starts; success comes back through
        // eventPurchaseSuccessed.
        UIIAPDataMgr.GetInstance().AddPurchasingIAP(iapData);
        DDJni.Startpurchase(iapData.iapId);
        SaStaRecord.TDOnChargeRequest(iapData.iapId, iapData.price, null);
    }

    public void OnFreeClick()
    {
        SaUIMgr.Current.showEndFreeCoinPanel(
            (int coins) =>
            {
                // After the free coins are granted, the layout is redrawn with the free button
                // hidden.
                buyButtonDisplay(boxInitCoinsNum, true);
            }, null, 100, true);
    }
    void OpenFreeButton()
    {
        freeBtn.interactable = true;
    }
    void OnVideoDismiss(bool result)
    {
        // Unsubscribes at once so that each video result is handled a single time.
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        if (result == true)
        {
            SaUIMgr.Current.showVideoGetRewardPanel(100, BrPropId.Coins, (UIDialog dialog, string btn) =>
            {
				DGAd.ResumeBbanner("bbanner_0");
                buyButtonDisplay(boxInitCoinsNum, true);
            });  
        }
    }

    void closeObj()
    {
        // Continue only runs when next was pressed and a continue callback is set; next pressed
        // with no continue callback falls through to closeCallback.
        if (bCloseExit == false && continueCallback != null)
        {
            continueCallback();
        }
        else if (closeCallback != null)
        {
            closeCallback();
        }

        GameObject.Destroy(gameObject);
    }
    void buttonStartDisplay()
    {
        closeButton.SetActive(true);
        Animator closeFinger = closeButton.GetComponent<Animator>();
        closeFinger.Play("CloseButton_chuxian");
        buyButtonDisplay(boxInitCoinsNum);
    }
    void buyButtonDisplay(int currentCoinsNum, bool isShowFree = false)
    {

        // A true isShowFree hides the free button, as does the free offer being turned off.
        if (isShowFree || !UITaskEndGameCoins.Current.IsShowFreeButton())
        {
            freeBtn.gameObject.SetActive(false);
        }
        else
        {
            if (adType == SaAdType.Invalid)
            {
                // With no video ad available, an ad-present record is sent and the free button
                // stays hidden.
                string nativeAdPath = DGSta.GetToken(49, -1);
                DGSta.OnAdPresent(nativeAdPath, DGSta.AdType.Rewardedvideo, false);
                freeBtn.gameObject.SetActive(false);
            }
            else
            {
                freeBtn.gameObject.SetActive(true);
            }
            
        }

        // The buy button appears only when the coins reach the openable threshold and the free
        // button is hidden; the next group moves to x 110 to make room, and the finger hint is
        // removed.
        if (currentCoinsNum >= UITaskSafeBox.GetOpenableCoins() && freeBtn.gameObject.activeSelf==false)
        {
            Vector3 tempNextAllInfo = nextAllInfoObj.transform.localPosition;
            nextAllInfoObj.transform.localPosition = new Vector3(110, tempNextAllInfo.y, tempNextAllInfo.z);
            buyBtObj.SetActive(true);
            buyBtObj.transform.localScale = new Vector3(1, 1, 1);

            Animator nextAnimator = nextBtObj.GetComponent<Animator>();
            nextAnimator.enabled = false;
            nextBtObj.transform.localScale = new Vector3(1, 1, 1);
            Destroy(nextfigerSpine);
        }
        else
        {
            Vector3 tempNextAllInfo = nextAllInfoObj.transform.localPosition;
            // With no buy button, the next group is centered and its looping animation is
            // re-enabled.
            nextAllInfoObj.transform.localPosition = new Vector3(0, tempNextAllInfo.y, tempNextAllInfo.z);
            buyBtObj.SetActive(false);
            Animator nextAnimator = nextBtObj.GetComponent<Animator>();
            nextAnimator.enabled = true;
            if (nextfigerSpine != null && nextfigerSpine.activeSelf == false)
            {
                // The hint is scheduled only if it still exists and is not already showing.
                Invoke("startNextFigerAnima", figerDelayTime);
            }
        }
        // The free button overrides the earlier position with x -110 and switches the next sprite,
        // so nextSpr needs at least two entries.
        if (freeBtn.gameObject.activeSelf)
        {
            Vector3 tempNextAllInfo = nextAllInfoObj.transform.localPosition;
            nextAllInfoObj.transform.localPosition = new Vector3(-110, tempNextAllInfo.y, tempNextAllInfo.z);

            nextBtObj.GetComponent<Image>().sprite = nextSpr[1];
            Animator nextAnimator = nextBtObj.GetComponent<Animator>();
            nextAnimator.enabled = false;
            nextBtObj.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            nextBtObj.GetComponent<Image>().sprite = nextSpr[0];
        }
    }


    private void startNextFigerAnima()
    {
        // The hint may have been destroyed by the buy layout after this Invoke was scheduled.
        if (nextfigerSpine != null)
        {
            nextfigerSpine.SetActive(true);
        }

    }

}
/// <summary>
/// Serializable pair linking a GameAccountPanel type to its prefab, so the pair can be set in the
/// Inspector.
/// </summary>
[System.Serializable]
public class GameAccountPanelPrefab
{
    public GameAccountPanel.Type type;
    public GameObject prefab;
}

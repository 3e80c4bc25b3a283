/*
 * Shows the daily bonus reward dialog: once the background's enter animation finishes, reward
 * icons fly in, then the claim, video and share controls appear. Claiming grants the prop, saves
 * the day count and claim time, flies icons toward the map's top bar, then plays the exit
 * animation. That animation's finish callback reports success or close and destroys the panel. A
 * rewarded video, or the guided tap shown when no claim time is stored, doubles bonusNum before it
 * is claimed. selectedState records which button ended the dialog, and bFullAnimaFly blocks claim
 * and video taps once the claim flight starts.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG;
using UnityEngine.U2D;

public class ClaimDailyBonusPanel : SaDialog
{
    public delegate void CellClicked();

    public CellClicked cellClicked;
    public Succeed succeed;
    public VoidCallBack closeCall;
    public GameObject getButtonObj;
    public GameObject lightSpine;
    public GameObject starAnimationPre;
    public GameObject toolInAnimationPre;
    public GameObject middleInPannelObj;
    public GameObject bgPannelObjObj;
    public Text buttonText;
    public GameObject ToolObj;
    public Toggle toggle;
    public GameObject videoIconObj;
    public Sprite[] videoIcon;

    /// <summary>
    /// Copy of bonusPropId taken when a flight starts; the fly helpers read it instead of
    /// bonusPropId.
    /// </summary>
    private BrPropId PropIndex;
    /// <summary>
    /// Normal until a button is pressed; closePannel reads it to choose between succeed and
    /// closeCall.
    /// </summary>
    private clickType selectedState;
    /// <summary>
    /// Icons launched so far in the fly-in and claim flights; each icon's alpha is 1 minus a tenth
    /// of its count.
    /// </summary>
    private int flyIconIndex;
    private int claimsflyIconIndex;
    private bool bCailmed;
    [HideInInspector]
    public int bonusNum;
    /// <summary>
    /// Streak day of this claim; saved under kLoadDayCount, and day 7 advances the daily claim
    /// counter.
    /// </summary>
    public int loadDaysCurentCount = 1;


    private GameObject canvas;
    public GameObject videoButton;
    public Text bonusNumText;

    private bool bFullAnimaFly = false;
    private GameObject BlackPanel;

    /// <summary>
    /// Size of the current flight; createFlyCoin compares its running count to this to find the
    /// last icon.
    /// </summary>
    private int flyIconTotalNum = 1;
    [HideInInspector]
    public BrPropId bonusPropId = BrPropId.InfiLife;

    /// <summary>
    /// Set to the panel that last started a rewarded video.
    /// </summary>
    public static MonoBehaviour videoSender = null;
    /// <summary>
    /// World position the fly-in icons start from before travelling to ToolObj.
    /// </summary>
    public Vector3 preToolPt = Vector3.zero;
    private Vector3 NewPos = Vector3.zero;

    private GameObject mapButton;
    private bool IsGuidance = false;
    private GameObject finger;

    /**
     * Start
     */
    protected void Start()
    {
        base.Start();

        canvas = CRScaleCanvas.Canvas.gameObject;
        selectedState = clickType.Normal;
        SaUIMgr.Current.PlayPoPSound();

        ToolObj.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(bonusPropId);
        bonusNumText.text = "x" + bonusNum;

        // ToolObj stays hidden until ToolDisplay, half a second into the fly-in, so the flying
        // icons appear to land in it.
        ToolObj.SetActive(false);

        BgAnimation Bga = bgPannelObjObj.GetComponent("BgAnimation") as BgAnimation;
        // The rest of the sequence starts only when the enter animation reports it has finished.
        Bga.enterFinishCall = new AnimationFinish(enterAnimationFinish);
       
    }


    public void OnExit()
    {
    }

    /**
     * OnDestroy
     */
    protected void OnDestroy()
    {
        base.OnDestroy();
        // Removes the ad handler if the panel is destroyed while a video result is still pending.
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;

    }

    /**
     * 打开动画播放完成回调
     */
    void enterAnimationFinish()
    {
        ToolIconsFlyIn();
        // The five-icon fly-in launches its last icon at 0.4 s, so the buttons appear after it.
        Invoke("ButtonSetVisble", 1.0f);
    }

    /**
     * 关闭回调
     */
    public void closeCallBack()
    {
        // Once claim, OK or error has set the state, or a close is already running, further close
        // taps are ignored.
        if (selectedState != clickType.Normal)
        {
            return;
        }
        selectedState = clickType.Close;

        SaUIMgr.Current.PlayCloseSound();
        BgAnimation Bga = bgPannelObjObj.GetComponent("BgAnimation") as BgAnimation;
        Bga.finishCall = new AnimationFinish(closePannel);

        Bga.PalyEixtAnimation();
    }
    /**
     * ButtonSetVisble
     */
    void ButtonSetVisble()
    {
        toggle.gameObject.SetActive(SaShare.IsOn());
        lightSpine.SetActive(true);
        getButtonObj.SetActive(true);

        string strLoad = UIUserDatasMgr.getLatestLoadTime();
        videoButton.SetActive(true);

        // No stored claim time counts as the first claim: the video button gets a guided overlay,
        // and tapping it doubles the reward without an ad.
        if (strLoad == string.Empty)
        {
            IsGuidance = true;
            GuidanceVideo();
        }

        if (bCailmed == true)
        {
            buttonText.text = "OK";
        }
        if (toggle.gameObject.activeSelf)
        {
            // The listener is detached while isOn is restored from the saved value, so restoring
            // it does not write back through OnToggleValueChanged.
            toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
            toggle.isOn = SaShare.IsCheck(SaShare.Id.Others);
            toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }
    }
    void OnToggleValueChanged(bool value)
    {
        SaShare.SetCheck(SaShare.Id.Others, value);
    }
    /**
     * 关闭动画播放完成回调
     */
    void closePannel()
    {
        // Claim reports succeed; Close, OK and Error all report closeCall.
        if (selectedState == clickType.Claim)
        {
            if (succeed != null)
                succeed();
        }
        else
        {
            if (closeCall != null)
                closeCall();
        }

        // Claim and OK both come from the claim button, so sharing needs that button plus a
        // visible, checked toggle.
        if (selectedState == clickType.Claim || selectedState == clickType.OK)
        {
            if (toggle.gameObject.activeSelf && toggle.isOn)
            {
                SaShare.DailyBonus();
            }
        }
        Destroy(this.gameObject);

    }

    /**
     * 领取回调
     */
    public void getCallBack()
    {
        if (bFullAnimaFly)
            return;

        SaUIMgr.Current.PlayButtonSound();
        // The state starts as OK, becomes Error when server time is invalid, and becomes Claim
        // only for an unclaimed reward with valid time; OK and Error just play the exit animation.
        selectedState = clickType.OK;
        if (!SaTime.Current.IsTimeValid)
            selectedState = clickType.Error;

        if ((false == bCailmed) && SaTime.Current.IsTimeValid)
        {
            selectedState = clickType.Claim;
            collectTool();
            PlayerPrefs.SetInt("kLoadDayCount", loadDaysCurentCount);
            // A week's last day claimed: the weeks after it take the config's second list.
            if (loadDaysCurentCount == 7)
            {
                UIUserDatasMgr.setDailyCliamTimes(UIUserDatasMgr.getDailyCliamTimes() + 1);
            }
            SaAppMgr.SavePrefs();
            
            // ButtonSetVisble later tests this stored value against the empty string to detect a
            // first claim.
            UIUserDatasMgr.setLatestLoadTime(SaTime.Current.ServerTime.ToString());

            // The exit animation waits for this flight; for props outside Life, InfiLife and Coins
            // it starts at once.
            ClaimStarAnimationFly();

            SaPush.SetDailyBonusPush(false);
        }
        else
        {
            BgAnimation Bga = bgPannelObjObj.GetComponent("BgAnimation") as BgAnimation;
            Bga.finishCall = new AnimationFinish(closePannel);
            Bga.PalyEixtAnimation();
        }

    }
    void collectTool()
    {
        // Lives go straight into the heart count; every other prop, including InfiLife, goes
        // through the reward manager.
        if (bonusPropId == BrPropId.Life)
        {
            int hearts = SaGameData.ShareInstance.Hearts;
            UIUserDatasMgr.SetHeart(hearts + bonusNum, false);
        }
        else
        {
            BrProp myReward = new BrProp();
            myReward.propId = bonusPropId;
            myReward.propNum = bonusNum;

            SaUiRewardMgr.Current.SaveLocalRewardProp(myReward, false);

            if (bonusPropId == BrPropId.Coins)
            {
                // statistics
                SaStaRecord.TDOnReward(bonusNum, "dailybonus");
            }
        }
    }


    //领取后动画
    public void ClaimStarAnimationFly()
    {
        // From here on, claim and video taps are ignored until the panel closes.
        bFullAnimaFly = true;
        PropIndex = bonusPropId;
        claimsflyIconIndex = 0;
        if (PropIndex == BrPropId.Life || PropIndex == BrPropId.InfiLife || PropIndex == BrPropId.Coins)
        {
            flyIconTotalNum = 5;
            // For example, coins launch icons at 0, 0.1, 0.2, 0.3 and 0.4 s.
            for (int i = 0; i < flyIconTotalNum; i++)
            {

                if (i > 0)
                    Invoke("createFlyCoin", 0.1f * i);
                else
                    createFlyCoin();
            }
        }
        else
            collectAnimationFinish();

    }
    //道具飞入动画
    public void ToolIconsFlyIn()
    {
        PropIndex = bonusPropId;
        flyIconIndex = 0;
        if (PropIndex == BrPropId.Life || PropIndex == BrPropId.InfiLife || PropIndex == BrPropId.Coins)
        {
            flyIconTotalNum = 5;
            for (int i = 0; i < flyIconTotalNum; i++)
            {
                if (i > 0)
                    Invoke("ToolFlyIn", 0.1f * i);
                else
                    ToolFlyIn();
            }
        }
        else
            ToolFlyIn();


        Invoke("ToolDisplay", 0.5f);
    }
    void ToolFlyIn()
    {
        flyIconIndex++;
        GameObject ToolFly = GameObject.Instantiate(toolInAnimationPre);
        ToolFly.transform.SetParent(CRScaleCanvas.Canvas, false);
        Color old = ToolFly.transform.GetComponent<Image>().color;
        // flyIconIndex is incremented first, so the five icons get alpha 0.9, 0.8, 0.7, 0.6 and
        // 0.5.
        ToolFly.transform.GetComponent<Image>().color = new Color(old.r, old.g, old.b, 1 - (flyIconIndex * 0.1f));

        // The prop id is handed to the fly component as its int value.
        ToolFly.GetComponent<CoinFlyAniTopBar>().iconindex = (int)PropIndex;
        ToolFly.GetComponent<CoinFlyAniTopBar>().scaleF = 0.8f;
        ToolFly.transform.position = preToolPt;
        NewPos = ToolObj.transform.position;
        ToolFly.GetComponent<CoinFlyAniTopBar>().SetCoinsFly(preToolPt, NewPos);
    }
    void ToolDisplay()
    {
        ToolObj.SetActive(true);
    }

    void createFlyCoin()
    {
        claimsflyIconIndex++;
        GameObject CoinFly = GameObject.Instantiate(starAnimationPre);
        CoinFly.transform.SetParent(CRScaleCanvas.Canvas, false);

        Vector3 from = ToolObj.transform.position;
        Vector3 to = new Vector3(0, 0, 0);
        Color old = CoinFly.transform.GetComponent<Image>().color;
        CoinFly.transform.GetComponent<Image>().color = new Color(old.r, old.g, old.b, 1 - (claimsflyIconIndex * 0.1f));

        // Lives fly to the map's energy display and coins to its coin display; other props go to
        // middleInPannelObj.
        if (PropIndex == BrPropId.Life || PropIndex == BrPropId.InfiLife)
            to = TaskMapPanel.Current.TempEnergyObj.transform.position;
        else if (PropIndex == BrPropId.Coins)
            to = TaskMapPanel.Current.TempCoinObj.transform.position;
        else
            to = middleInPannelObj.transform.position;

        CoinFly.transform.position = from;

        CoinFly.GetComponent<IconFlyLinerAni>().iconindex = PropIndex;
        CoinFly.GetComponent<IconFlyLinerAni>().SetCoinsFly(from, to);

        // Only the icon whose count equals the total gets the finish handler, so the exit starts
        // once, after the last icon lands.
        if (flyIconTotalNum == claimsflyIconIndex)
            CoinFly.GetComponent<IconFlyLinerAni>().animationFinish = collectAnimationFinish;
    }

    void collectAnimationFinish()
    {
        //领取道具后，领取完成
        BgAnimation Bga = bgPannelObjObj.GetComponent("BgAnimation") as BgAnimation;
        Bga.finishCall = new AnimationFinish(closePannel);
        Bga.PalyEixtAnimation();
    }

    /// <summary>
    /// The argument is ignored; the handler only plays the button sound.
    /// </summary>
    public void OnCheckShare(bool _ununsed = false)
    {
        SaUIMgr.Current.PlayButtonSound();
    }

    /// <summary>
    /// Start builds the icon and count text from these values, so this must run before Start.
    /// </summary>
    public void SetProInfo(BrPropId Id, int nums)
    {
        bonusPropId = Id;
        bonusNum = nums;

    }


    public void OnWatchVideo()
    {
        if (bFullAnimaFly)
            return;

        SaSFX.Current.PlayButtonSound();

        // During the first-claim guide the reward is doubled directly and the overlay removed,
        // with no ad shown.
        if (IsGuidance)
        {
            OnVideoDismiss(true);
            OnClickStart();
            return;
        }

        string token = DGSta.GetToken(TokenName.DailyBonus, -1);

        if (SaAdManagers.GetInstance().ShowVideoAd(token))
        {
            videoSender = this;

            // The button stays disabled for two seconds or until the result arrives; removing
            // before adding keeps a single subscription across repeated attempts.
            videoButton.GetComponent<Button>().interactable = false;
            Invoke("OpenVideoButton", 2.0f);
            SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
            SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
        }
    }
    void OpenVideoButton()
    {
        videoButton.GetComponent<Button>().interactable = true;
    }
    void OnVideoDismiss(bool result)
    {
        // Cancels the pending re-enable and re-enables the button at once, then unsubscribes, so
        // each subscription handles one result; OnDestroy also unsubscribes if the panel goes first.
        CancelInvoke("OpenVideoButton");
        OpenVideoButton();

        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        if (result)
        {
            // On success the video button hides and the claim button moves to x = 0.
            videoButton.SetActive(false);
            Vector3 vec = getButtonObj.transform.localPosition;
            getButtonObj.transform.localPosition = new Vector3(0, vec.y, vec.z);
            // For example, 25 becomes 50; collectTool reads this doubled value when the reward is
            // claimed.
            bonusNum = bonusNum * 2;
            numTextScale();
        }
    }
    void numTextScale()
    {
        // The text grows to scale 6 before the new number is shown; the reset then shows it in
        // yellow and settles it to scale 3.
        iTween.ScaleTo(bonusNumText.gameObject, iTween.Hash("x", 6f, "y", 6f,
         "time", 0.6f, "easeType", "easeInBack", "oncomplete", "numTextScaleReset", "oncompletetarget", this.gameObject));
    }
    void numTextScaleReset()
    {
        bonusNumText.GetComponent<Text>().color = new Color32(255, 255, 15, 255);
        bonusNumText.text = "x" + bonusNum;
        iTween.ScaleTo(bonusNumText.gameObject, iTween.Hash("x", 3f, "y", 3f,
           "time", 0.6f, "easeType", "easeOutElastic"));

    }

    void GuidanceVideo()
    {
        BlackPanel = SaUIMgr.Current.showBackPanel();
        BlackPanelShowAni BPsa = BlackPanel.GetComponent<BlackPanelShowAni>();
        // The overlay is placed inside the background panel, so the panel's exit animation carries
        // it.
        BlackPanel.transform.SetParent(bgPannelObjObj.transform, false);
        BPsa.ShowAnimation();

        string infotitle = I2.Loc.ScriptLocalization.Get("Congratulations You get a chance to double your reward");
        BPsa.SetTextInfo(infotitle);

        GameObject ChestClone1 = BlackPanel.transform.Find("Image").gameObject;
        Vector3 animationinitiaPV3 = ChestClone1.transform.localPosition;
        // Lifts the overlay's Image child 480 units above where it was.
        ChestClone1.transform.localPosition = new Vector3(animationinitiaPV3.x, animationinitiaPV3.y + 480.0f, animationinitiaPV3.z);

        finger = BPsa.finger;
        // The finger sits under the video button, a quarter of the button's width from its pivot
        // horizontally.
        float centerX = videoButton.GetComponent<RectTransform>().rect.width / 4;
        finger.transform.SetParent(videoButton.transform);
        finger.transform.localPosition = new Vector3(centerX, 0.0f, 0);
        BPsa.ShowFinger();

        // Unity UI draws later siblings on top, so this keeps the icon and video button above
        // earlier siblings in their parents.
        ToolObj.transform.SetAsLastSibling();
        videoButton.transform.SetAsLastSibling();
    }
    void OnClickStart()
    {
        // The finger was reparented under the video button, so destroying the overlay leaves it
        // behind; it is hidden separately.
        Destroy(BlackPanel);
        if (finger != null) {
            finger.SetActive(false);
        }
        mapButton = null;
    }

}

/*
 * Shows a prize wheel for the crown bonus and pays out the prize it lands on. Start skins the
 * buttons, fills each wheel slot from the crown bonus lists, then either spins at once when the
 * bonus is ready or shows a prompt with a confirm button. Spinning runs through chained iTween
 * value tweens: a speed-up, a repeating constant-speed loop, then, when stop is pressed, a
 * computed deceleration that lands on the slot at wantID; meanwhile Update feeds the wheel angle
 * to the lamps. After landing, the award appears with collect and double-by-video buttons, and
 * each close method hands DisGameObject to BgAnimation as its finish callback, which fires the
 * callback field and destroys the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Ixberex;
using I2.Loc;

public class LuckyWheelPanel : MonoBehaviour
{

	/// <summary>
	/// Invoked once from DisGameObject when the panel closes, then cleared so it cannot run a
	/// second time.
	/// </summary>
	public LuckyWheelPanelCall call;
    public GameObject wheel;
    public GameObject centre;
    public GameObject[] awardImage;
    public GameObject textPanel;
    public GameObject stopBtn;
    public GameObject closeButton;
    public GameObject sureButton;
    public GameObject getButton;
    public GameObject getButtonToggle;
    public GameObject rewardedButton;
    public GameObject rewardedButtonImage;
    public GameObject rewardButtonNum;
    public GameObject blackPanel;
    public GameObject[] awardImageText;
    public GameObject award;
    public GameObject bgImage;
    public GameObject lightArea;
    public GameObject awardText;
    /// <summary>
    /// Stays true until the first constant-speed loop starts, so the stop button pops in only once.
    /// </summary>
    private bool isLoop = true;
    /// <summary>
    /// Set by StopRotation; a RotationLoop pass that sees it passes an empty oncomplete name, so no
    /// further loop is scheduled.
    /// </summary>
    private bool isStop;
    /// <summary>
    /// Wheel rotation captured when stop is pressed; each deceleration frame rotates from this
    /// fixed start rather than from the current rotation, so the landing angle does not depend on
    /// frame timing.
    /// </summary>
    private Quaternion startRotation;
    /// <summary>
    /// Degrees the wheel still turns after the stop press; it also sets how long the deceleration
    /// lasts.
    /// </summary>
    private float stopRotation;
    /// <summary>
    /// While true, Update drives the lamp animation from the wheel angle; ClosePanel clears it.
    /// </summary>
    private bool isStart;
    /// <summary>
    /// Current spin rate in degrees per second, ramped from 0 to 150 by WheelRotationChange and
    /// kept at 150 by LoopRo.
    /// </summary>
    private float speed;
    private float nowRotation;
    /// <summary>
    /// Index of the prize in the crown bonus arrays, read in Start before any spin, so the stop
    /// point is fixed in advance and does not depend on when stop is pressed.
    /// </summary>
    private int wantID;
    /// <summary>
    /// Prize being awarded: filled by StopAwardAni, doubled by the video paths, saved by DisPanel.
    /// </summary>
    private BrProp stopBrProp;
    private GameObject canvas;
	private GameObject toggleGO;
    /// <summary>
    /// Lazily caches getButtonToggle; stays null if that inspector field is empty.
    /// </summary>
    private GameObject ToggleObject
    {
        get
        {
            if ( null == toggleGO)
            {
                toggleGO = getButtonToggle;
            }
            return toggleGO;
        }
    }

    public Text[] allText;
    private TaskMapLogic logic;

    public GameObject toggleBg;
    public GameObject checkmark;
    /// <summary>
    /// True when StopAwardAni finds task 1000 finished zero times; Video then doubles the prize
    /// without showing an ad.
    /// </summary>
    private bool isFirstGetAwad;
    private GameObject finger;
    private GameObject backPanel;
	void Start ()
    {

        // DisGameObject sends the matching SHOW message, so a close that skips it would leave the
        // side menu hidden.
        TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_SIDE_MENU);
		logic = TaskMapLogic.Current;
		// Sprites are looked up by name in the current TaskMapLogic; the single snSS state is
		// shared by the rewarded, stop and sure buttons.
		transform.GetComponent<Animator>().runtimeAnimatorController = logic.GetAniSpriteByName();
        getButton.GetComponent<Image>().sprite = logic.GetFeatureSpriteByName("ui_sz_1");
        SpriteState getSS = new SpriteState();
        getSS.disabledSprite = logic.GetFeatureSpriteByName("ui_sz_9");
        getSS.pressedSprite = logic.GetFeatureSpriteByName("ui_sz_2");
        getButton.GetComponent<Button>().spriteState = getSS;

        SpriteState snSS = new SpriteState();
        snSS.disabledSprite = logic.GetFeatureSpriteByName("ui_sz_9");
        snSS.pressedSprite = logic.GetFeatureSpriteByName("ui_sz_6");
        rewardedButton.GetComponent<Image>().sprite = logic.GetFeatureSpriteByName("ui_sz_5");
        rewardedButton.GetComponent<Button>().spriteState = snSS;
        rewardedButtonImage.GetComponent<Image>().sprite = logic.GetFeatureSpriteByName("ui_bfbq_2");
        rewardButtonNum.GetComponent<Image>().sprite = logic.GetFeatureSpriteByName("ui_anniuziti_reward"); 

        
        stopBtn.GetComponent<Image>().sprite = logic.GetFeatureSpriteByName("ui_sz_5");
        stopBtn.GetComponent<Button>().spriteState = snSS;
        sureButton.GetComponent<Image>().sprite = logic.GetFeatureSpriteByName("ui_sz_5");
        sureButton.GetComponent<Button>().spriteState = snSS;


        closeButton.GetComponent<Image>().sprite = logic.GetFeatureSpriteByName("ui_rwgb_1");
        SpriteState c = new SpriteState();
        c.disabledSprite = logic.GetFeatureSpriteByName("ui_rwgb_2");
        closeButton.GetComponent<Button>().spriteState = c;

        toggleBg.GetComponent<Image>().sprite = logic.GetFeatureSpriteByName("ui_pingfen_xiaokuang");
        checkmark.GetComponent<Image>().sprite = logic.GetFeatureSpriteByName("ui_fbfasongxiaoxi_duihao");

        // InitWheel indexes the crown bonus lists by slot, so they must be at least as long as
        // awardImage.
        InitWheel();

        canvas = CRScaleCanvas.Canvas.gameObject;
        wantID = UITaskCollectCrowns.GetCrownBonusIndex();
      
        // With sharing off the toggle is hidden, so the activeSelf check below skips wiring it,
        // and DisPanel checks IsOn again before reading it.
        if (!SaShare.IsOn())
        {
            ToggleObject.SetActive(false);
        }

        if (ToggleObject.activeSelf)
        {
            UnityEngine.UI.Toggle toggle = ToggleObject.GetComponent<UnityEngine.UI.Toggle>();
            toggle.isOn = SaShare.IsCheck(SaShare.Id.Others);
            toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

		string a = string.Format(ScriptLocalization.Get("Crowns from levels to open style1"),UITaskCollectCrowns.GetCrownTarget());
		string b = string.Format(ScriptLocalization.Get("Crowns from levels to open style2"),UITaskCollectCrowns.GetCrownTarget());
		textPanel.transform.GetChild(0).GetComponent<Text>().text = a;
		textPanel.transform.GetChild(1).GetComponent<Text>().text = b;
        // Invoke and iTween call methods by name, so renaming SceleButton, WheelRotation or any
        // onupdate target breaks silently.
        Invoke("SceleButton",0.1f);
        
        
        // When the bonus is ready the spin starts after 0.1 s with prompt and confirm button
        // hidden; otherwise Start never spins the wheel.
        if (UITaskCollectCrowns.GetCrownBonusIsReady()) //达到总数奖励
        {
            Invoke("WheelRotation", 0.1f);              //转动转盘
            textPanel.SetActive(false);                 //提示语关闭
            sureButton.SetActive(false);                //确认按钮关闭
        }
        else
        {
            textPanel.SetActive(true);
            sureButton.SetActive(true);
            // Same layering StopAwardAni applies after a spin: centre moves under the wheel
            // keeping its world position, and the black panel goes last so it draws after its
            // siblings.
            centre.transform.SetParent(wheel.transform, true);
            blackPanel.transform.SetAsLastSibling();
            blackPanel.SetActive(true);

            // The confirm button pops in 0.1 s after the close button starts.
            Invoke("ShowSureButton", 0.2f);
        }
    }

    private void OnToggleValueChanged(bool value)
    {
        SaShare.SetCheck(SaShare.Id.Others, value);
    }

    //初始化转盘
    private void InitWheel()
    {
        // Slot i shows prop GetCrownBonus()[i] with amount GetCrownBonusNums()[i]; props that
        // IsInfinity accepts read as minutes, so 15 becomes "15min", others read like "x3".
        for (int i = 0; i != awardImage.Length; i++)
        {
            
            // Low-end devices get the normal sprite, all others the HD one.
            if (SaAppMgr.IsLowEndDevice())
            {
                awardImage[i].GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(UITaskCollectCrowns.GetCrownBonus()[i]);
            }
            else
            {
                awardImage[i].GetComponent<Image>().sprite = GetStageData.GetHDToolSpriteByPropId(UITaskCollectCrowns.GetCrownBonus()[i]);

            }
            if (BrPropIdExt.IsInfinity(UITaskCollectCrowns.GetCrownBonus()[i]))
            {
                awardImageText[i].GetComponent<Text>().text = UITaskCollectCrowns.GetCrownBonusNums()[i] + "min";
            }
            else
            {
                awardImageText[i].GetComponent<Text>().text = "x" + UITaskCollectCrowns.GetCrownBonusNums()[i];
            }
        }
    }

    // Update is called once per frame

	void Update()
    {
        if (isStart) //开始旋转，出发灯动画
        {
            // eulerAngles gives z in 0..360, which each LampChapter receives unchanged.
            Quaternion rot = wheel.transform.localRotation;
            Vector3 euler = rot.eulerAngles;
            LihgtRotation(euler.z);
        }
    }
    //显示和关闭按钮动画
    private void ShowSureButton()
    {
        // iTween calls the onupdate method by name on this object with each tweened value, here
        // scaling the confirm button from 0 to 1.
        iTween.ValueTo(sureButton, iTween.Hash("from", 0, "to", 1, "time", 0.8, "easeType", "easeOutBack", "onupdate", "SureButtonChange", "onupdatetarget", this.gameObject));
    }
    private void CloseSureButton()
    {
        iTween.ValueTo(sureButton, iTween.Hash("from", 1, "to", 0, "time", 0.8, "easeType", "easeQutQuad", "onupdate", "SureButtonChange", "onupdatetarget", this.gameObject));
    }

    private void SureButtonChange(float t)
    {
        sureButton.transform.localScale = new Vector3(t, t, t);
    }

    private void SceleButton()
    {
        iTween.ValueTo(closeButton, iTween.Hash("from", 0, "to", 1, "time", 0.8, "easeType", "easeOutBack", "onupdate", "ButtonChange", "onupdatetarget", this.gameObject));
    }

    /// <summary>
    /// name picks which scaler receives the 1-to-0 values: "ButtonChange" shrinks the close button,
    /// "StopButtonChange" the stop button, though the tween always runs on closeButton.
    /// </summary>
    private void CloseButton(string name)
    {
        iTween.ValueTo(closeButton, iTween.Hash("from", 1, "to", 0, "time", 0.5, "easeType", "easeQutQuad", "onupdate", name, "onupdatetarget", this.gameObject));
    }

    private void ButtonChange(float t)
    {
        closeButton.transform.localScale = new Vector3(t, t, t);
    }

    private void StopButtonChange(float t)
    {
        stopBtn.transform.localScale = new Vector3(t, t, t);
    }
    //转盘结束后的呈现动画
    public void StopAwardAni()
    {
        // Reached 1.2 s after the wheel stops, through WaitClosePanel.
        SaSFX.Current.PlayButtonSound();
        centre.transform.SetParent(wheel.transform, true);
        blackPanel.transform.SetAsLastSibling();
        blackPanel.SetActive(true); 

        ItweenUI getButtonAni=getButton.GetComponent<ItweenUI>();
        getButtonAni.ScaleChange(0,1,"easeOutBack",0.5f,0f);
        ItweenUI rewardedButtonAni = rewardedButton.GetComponent<ItweenUI>();
        rewardedButtonAni.ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
        // First-time path: shows the tutorial overlay, lifts it by a quarter of the canvas height,
        // sets the finger on the rewarded button at a quarter of its width along x, and moves
        // award and rewarded button to last sibling so they draw after their siblings.
        if (UITasksMgr.GetInstance().GetTaskFinishedTimes(1000) == 0)
        {
            isFirstGetAwad=true;
            backPanel = SaUIMgr.Current.showBackPanel();
            backPanel.transform.SetParent(bgImage.transform,false);
            BlackPanelShowAni blackPanelShowAni = backPanel.GetComponent<BlackPanelShowAni>();
            string text=ScriptLocalization.Get("Congratulations You get a chance to double your reward");
            blackPanelShowAni.SetTextInfo(text);
            blackPanelShowAni.ShowAnimation();
            finger=blackPanelShowAni.finger;
            Vector3 tempPos = blackPanelShowAni.blackPanel.transform.localPosition;
            float offY = CRScaleCanvas.Canvas.gameObject.GetComponent<RectTransform>().rect.height / 4;
            blackPanelShowAni.blackPanel.transform.localPosition = new Vector3(tempPos.x, offY, tempPos.z);
            float offX = rewardedButton.GetComponent<RectTransform>().rect.width / 4;
            finger.transform.SetParent(rewardedButton.transform);
            finger.transform.localPosition=new Vector3(offX,0,0);
            blackPanelShowAni.ShowFinger();
            award.transform.SetAsLastSibling();
            rewardedButton.transform.SetAsLastSibling();
        }
        
        // The prize is built from wantID, the same index the stop tween landed on.
        stopBrProp = default(BrProp);
        stopBrProp.propId = UITaskCollectCrowns.GetCrownBonus()[wantID];
        stopBrProp.propNum = UITaskCollectCrowns.GetCrownBonusNums()[wantID];
        
        if (SaAppMgr.IsLowEndDevice())
        {
            award.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(stopBrProp.propId);
        }
        else
        {
            award.GetComponent<Image>().sprite = GetStageData.GetHDToolSpriteByPropId(stopBrProp.propId);
        }
        if (BrPropIdExt.IsInfinity(stopBrProp.propId))
        {
            awardText.GetComponent<Text>().text = stopBrProp.propNum + "min";
        }
        else
        {
            awardText.GetComponent<Text>().text = "x" + stopBrProp.propNum;
        }
        ItweenUI awardAni=award.GetComponent<ItweenUI>();
        // The award icon grows to 0.8, not 1; later doubling animates only the text.
        awardAni.ScaleChange(0,0.8f,"easeOutBack",0.8f,0);
    }
    //关闭面板
    public void DisPanel()
    {
        // Disabled first so a second tap cannot save the reward twice.
        getButton.GetComponent<Button>().interactable=false;

        // Only coin prizes are reported to SaStaRecord, with "luckyspin" as the source.
        if (stopBrProp.propId==BrPropId.Coins)
        {
            SaStaRecord.TDOnReward(stopBrProp.propNum,"luckyspin");
        }
        SaSFX.Current.PlayButtonSound();
        SaUiRewardMgr.Current.SaveLocalRewardProp(stopBrProp, false);
        UITaskCollectCrowns.SetCrownBonusIsCollect();
        UITaskCollectCrownsButton currenButton=UITaskCollectCrowns.Current.currentTaskButton.GetComponent<UITaskCollectCrownsButton>();
        currenButton.RreshFillState();
        // Loops the button animation when the remaining crowns already reach the next target,
        // plays it once otherwise.
        if (UITaskCollectCrowns.GetRemainderCrowns() >= UITaskCollectCrowns.GetCrownTarget())
        {
            currenButton.BgAnimation.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_18_1", true);
        }
        else
        {
            currenButton.BgAnimation.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_18_2", false);
        }
        currenButton.RefreshOpenTintText(UITaskCollectCrowns.GetRemainderCrowns());
        if (SaShare.IsOn() && ToggleObject.GetComponent<Toggle>().isOn)
        {
            SaShare.LuckySpin();
        }

        ItweenUI getButtonAni = getButton.GetComponent<ItweenUI>();
        getButtonAni.ScaleChange(1, 0, "linear", 0.5f, 0);
        // After a double the rewarded button has already been tweened down, so this exact-scale
        // check skips shrinking it again.
        if (rewardedButton.transform.localScale.x==1)
        {
            ItweenUI rewardedButtonAni = rewardedButton.GetComponent<ItweenUI>();
            rewardedButtonAni.ScaleChange(1, 0, "linear", 0.5f, 0);
        }

        BgAnimation bgCompomnent=bgImage.GetComponent<BgAnimation>();
        bgCompomnent.enterAnimationType=1;
        bgCompomnent.enterFinishCall=DisGameObject;     //退出动画完成的回调函数
        // The background slides to half the canvas height below the origin before DisGameObject
        // runs.
        float offY = CRScaleCanvas.Canvas.gameObject.GetComponent<RectTransform>().rect.height / 2;
        bgCompomnent.PostionYChange(bgImage.transform.localPosition.y,-offY,"easeInBack",0.6f,0.3f,"time");
        Animator ani=GetComponent<Animator>();
        ani.SetBool("IsOpen",true);
    }
    //关闭面板，关闭gameobject
    private void DisGameObject()
    {
        if (call != null)
        {
            call();
            call = null;
        }
        TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_SIDE_MENU);
        // Destroying also triggers OnDestroy, which unsubscribes the ad handler.
        Destroy(this.gameObject);
    }
    //转动转盘，转动动画
    public void WheelRotation()
    {
        SaSFX.Current.PlaySpinLoop();
        isStart=true;
        iTween.ValueTo(wheel, iTween.Hash("from", 0, "to", 1, "time", 0.8, "easeType", "easeInCirc", "onupdate", "WheelRotationChange", "onupdatetarget", this.gameObject, "oncompletetarget", this.gameObject, "oncomplete", "RotationLoop"));
    }

    private void WheelRotationChange(float t)
    {
        // t after easeInCirc maps to 0..150 degrees per second; each update turns the wheel by
        // that rate times the frame time, negatively about its forward axis, so at 60 fps full
        // speed is 2.5 degrees a frame.
        speed = Mathf.Lerp(0, 150, t);
        Quaternion rot = wheel.transform.localRotation;
        Vector3 euler = rot.eulerAngles;
        nowRotation = euler.z;
        RectTransform rt = wheel.transform.GetComponent<RectTransform>();
        wheel.transform.rotation = Quaternion.AngleAxis(-speed * Time.deltaTime, rt.forward) * wheel.transform.rotation;
    }

    //匀速
    private void RotationLoop()
    {
        // Showing the stop button only here means stop cannot be pressed before the speed reaches
        // 150.
        if(isLoop)
        {
            ItweenUI getButtonAni =stopBtn.GetComponent<ItweenUI>();
            getButtonAni.ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
            isLoop=false;
        }
        string str = "RotationLoop";
        if (isStop)
        {
            str = "";
        }
        // This 2.4 s linear tween only times LoopRo; its oncomplete re-enters RotationLoop, giving
        // an endless loop until iTween.Stop cancels it or isStop empties the callback.
        iTween.ValueTo(wheel.gameObject, iTween.Hash("from", 0, "to", 1, "time", 2.4, "easeType", "linear", "onupdate", "LoopRo", "onupdatetarget", this.gameObject, "oncompletetarget", this.gameObject, "oncomplete", str));

    }

    private void LoopRo(float t)
    {
        Quaternion rot = wheel.transform.GetComponent<RectTransform>().rotation;
        Vector3 euler = rot.eulerAngles;
        nowRotation = euler.z;
        RectTransform rt = wheel.transform.GetComponent<RectTransform>();
        wheel.transform.rotation = Quaternion.AngleAxis(-speed * Time.deltaTime, rt.forward) * wheel.transform.rotation;

    }
    //光跟着转动
    private void LihgtRotation(float wheelRotation)
    {
        GameObject chapterGroup = lightArea.gameObject;
        // Each child of lightArea needs a LampChapter, or GetComponent returns null and the call
        // throws.
        for (int i = 0; i != chapterGroup.transform.childCount; i++)
        {
            LampChapter nodeLogic = chapterGroup.transform.GetChild(i).GetComponent<LampChapter>();
            nodeLogic.RotationAni(wheelRotation);
        }
    }
    //停止转动转盘
    public void StopRotation()
    {
        SaSFX.Current.StopSound();
        SaSFX.Current.PlayButtonSound();
        SaSFX.Current.PlaySpinEnd();
        // Cancels the running ramp or loop tween on the wheel before the stop tween starts.
        iTween.Stop(wheel.gameObject);
        CloseButton("ButtonChange");
        CloseButton("StopButtonChange");
        stopBtn.GetComponent<Button>().interactable=false;
        isStop = true;
        Quaternion rot = wheel.transform.GetComponent<RectTransform>().rotation;
        Vector3 euler = rot.eulerAngles;

        int num = wantID;
        int max = 7;

        // need is the landing angle of slot num among 7 slots, in negative degrees.
        float need = -360f * num / max;
        startRotation = rot;
        // Example: wantID 2 gives need -102.86; with euler.z 40, need - euler.z is -142.86, so the
        // else branch sets stopRotation to 360 - 102.86 + 40 = 297.14.
        if (need - euler.z >= 180)
        {
            stopRotation = need + euler.z;
        }
        else
        {
            stopRotation = 360 + need + euler.z;
        }
        // Slowing linearly from 150 to 0 covers stopRotation degrees in 2·stopRotation/150
        // seconds: 297.14 gives about 3.96 s.
        float time = Mathf.Abs(2 * stopRotation / 150);
        iTween.ValueTo(wheel.gameObject, iTween.Hash("from", 0, "to", 1, "time", time, "easeType", "linear", "onupdate", "WheelRotationStop", "onupdatetarget", this.gameObject, "oncompletetarget", this.gameObject, "oncomplete", "ClosePanel"));
    }

    private void WheelRotationStop(float interval)
    {
        float inverval = Mathf.Lerp(1, 0, interval);

        Quaternion rot = wheel.transform.GetComponent<RectTransform>().rotation;
        Vector3 euler = rot.eulerAngles;
        nowRotation = euler.z;
        // aDegreeAcceleration equals that same duration T and aInitSpeed is the deceleration
        // 150/T; degree = -150t + (150/T)t²/2 makes the rate fall from 150 to 0, and at interval 1
        // degree is -75T = -stopRotation. In the example the wheel ends at 40 - 297.14 = -257.14,
        // which is 102.86, or 360·2/7.
        float aDegreeAcceleration = 2 * -stopRotation / (-150);
        float aInitSpeed = 150 / aDegreeAcceleration;
        float time = aDegreeAcceleration * interval;
        float degree = -150 * time + aInitSpeed * time * time / 2;
        RectTransform rt = wheel.transform.GetComponent<RectTransform>();
        // Applied to startRotation every frame, not accumulated.
        wheel.transform.rotation = Quaternion.AngleAxis(degree, rt.forward) * startRotation;

    }

    private void ClosePanel()
    {
        SaSFX.Current.StopSound();
        // Clearing isStart stops Update driving the lamps; LightAllOpen then calls StopLampAni on
        // each lamp.
        StartCoroutine(WaitClosePanel());
        isStart = false;
        LightAllOpen();
    }

    IEnumerator WaitClosePanel()
    {
        yield return new WaitForSeconds(1.2f);
        StopAwardAni();
    }

    private void LightAllOpen()
    {
        GameObject chapterGroup = lightArea.gameObject;
        for (int i = 0; i != chapterGroup.transform.childCount; i++)
        {
            LampChapter nodeLogic = chapterGroup.transform.GetChild(i).GetComponent<LampChapter>();
            nodeLogic.StopLampAni();
        }
    }

    #region//关闭面板
    /// <summary>
    /// Close-button path: stops sound, shrinks close and confirm buttons and slides the panel out;
    /// nothing is saved here.
    /// </summary>
    public void ClosePanelNow()
    {
        SaSFX.Current.StopSound();
        SaSFX.Current.PlayButtonClose();
        CloseButton("ButtonChange");
        if (sureButton.activeSelf)
        {
            CloseSureButton();
        }
        BgAnimation bgCompomnent = bgImage.GetComponent<BgAnimation>();
        bgCompomnent.enterAnimationType = 1;
        bgCompomnent.enterFinishCall = DisGameObject;     //退出动画完成的回调函数
        float offY = CRScaleCanvas.Canvas.gameObject.GetComponent<RectTransform>().rect.height / 2;
        bgCompomnent.PostionYChange(bgImage.transform.localPosition.y, -offY, "easeInBack", 0.6f, 0.3f, "time");

        Animator ani = GetComponent<Animator>();
        ani.SetBool("IsOpen", true);
    }
    /// <summary>
    /// Confirm path: same slide-out as ClosePanelNow, but it keeps sound playing and does not
    /// shrink the close button.
    /// </summary>
    public void OkClosePanelNow()
    {
        SaSFX.Current.PlayButtonSound();
        if (sureButton.activeSelf)
        {
            CloseSureButton();
        }
        Animator ani = GetComponent<Animator>();
        ani.SetBool("IsOpen", true);
        BgAnimation bgCompomnent = bgImage.GetComponent<BgAnimation>();
        bgCompomnent.enterAnimationType = 1;
        bgCompomnent.enterFinishCall = DisGameObject;     //退出动画完成的回调函数
        float offY = CRScaleCanvas.Canvas.gameObject.GetComponent<RectTransform>().rect.height / 2;
        bgCompomnent.PostionYChange(bgImage.transform.localPosition.y, -offY, "easeInBack", 0.6f, 0.3f, "time");

    }
    #endregion
    //观看视频
    public void Video()
    {
        SaSFX.Current.PlayButtonSound();
        // First-time players get the double without an ad.
        if (isFirstGetAwad)
        {
            backPanel.SetActive(false);
            finger.SetActive(false);
            rewardedButton.GetComponent<Button>().interactable = false;
            // Doubling adds the amount to itself: x3 becomes x6, 30min becomes 60min.
            stopBrProp.propNum+=stopBrProp.propNum;
            ItweenUI getButtonAni=getButton.GetComponent<ItweenUI>();
            getButtonAni.ScaleChange(1,0,"linear",0.5f,0);
            ItweenUI rewardedButtonAni = rewardedButton.GetComponent<ItweenUI>();
            rewardedButtonAni.ScaleChange(1, 0, "linear", 0.5f, 0);
            // Text grows from 1 to 1.5 over 0.5 s; Refresh then writes the new amount and shrinks
            // it back.
            iTween.ValueTo(gameObject,iTween.Hash("from",1,"to",1.5f,"onupdatetarget",gameObject,"onupdate","TextScale","easeType","easeOutBack","time",0.5f,"oncomplete","Refresh"));
        }
        else
        {
            string token = DGSta.GetToken(32, -1);
            // Buttons are locked only when ShowVideoAd returns true.
            if (SaAdManagers.GetInstance().ShowVideoAd(token))
            {
                rewardedButton.GetComponent<Button>().interactable = false;
                getButton.GetComponent<Button>().interactable = false;
                // OpenButton re-enables the buttons after 2 s unless OnVideoDismiss cancels it
                // first.
                Invoke("OpenButton",2f);
                // Removing before adding keeps at most one subscription even if Video is tapped
                // again.
                SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
                SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
            }    
        }
    }

    public void OpenButton()
    {
        rewardedButton.GetComponent<Button>().interactable = true;
        getButton.GetComponent<Button>().interactable = true;
    }

    void OnDestroy()
    {
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
    }

    private void OnVideoDismiss(bool result)
    {
        CancelInvoke("OpenButton");

        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;

        if (result)
        {
            // With no argument CancelInvoke cancels every pending Invoke on this component, not
            // only OpenButton.
            CancelInvoke();

            stopBrProp.propNum += stopBrProp.propNum;
            ItweenUI getButtonAni=getButton.GetComponent<ItweenUI>();
            getButtonAni.ScaleChange(1,0,"linear",0.5f,0);
            ItweenUI rewardedButtonAni = rewardedButton.GetComponent<ItweenUI>();
            rewardedButtonAni.ScaleChange(1,0,"linear",0.5f,0);
            iTween.ValueTo(gameObject,iTween.Hash("from",1,"to",1.5f,"onupdatetarget",gameObject,"onupdate","TextScale","easeType","easeOutBack","time",0.5f,"oncomplete","Refresh"));

        }
        else
        {
            // On failure both buttons return to full scale.
            getButton.transform.localScale = new Vector3(1, 1, 1);
            rewardedButton.transform.localScale = new Vector3(1, 1, 1);
        }

        // Both buttons are re-enabled whatever the result.
        rewardedButton.GetComponent<Button>().interactable = true;
        getButton.GetComponent<Button>().interactable = true;
    }

    private  void TextScale(float t)
    {
        awardText.transform.localScale = new Vector3(t,t,t);
    }

    private void Refresh()
    {
        if(BrPropIdExt.IsInfinity(stopBrProp.propId))
        {
            awardText.GetComponent<Text>().text = stopBrProp.propNum + "min";
        }
        else
        {
            awardText.GetComponent<Text>().text = "x" + stopBrProp.propNum;
        }
        // The doubled amount is shown in yellow.
        awardText.GetComponent<Text>().color = new Color(1, 1, 0, 1);
        iTween.ValueTo(gameObject,iTween.Hash("from",1.5,"to",1f,"onupdatetarget",gameObject,"onupdate","TextScale","easeType","easeOutBack","time",0.5f,"oncomplete","ShowGetButton","delay",0.1f));
    }

    private void ShowGetButton()
    {
        Vector3 temp=getButton.transform.localPosition;
        // With the rewarded button gone, the collect button is centred horizontally before it
        // scales back in.
        getButton.transform.localPosition=new Vector3(0,temp.y,temp.z);
        ItweenUI getButtonAni=getButton.GetComponent<ItweenUI>();
        getButtonAni.ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
    }

}

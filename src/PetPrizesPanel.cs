/*
 * Runs a prize wheel whose stepping arithmetic assumes ten cells. A highlight frame steps from
 * cell to cell, speeds up after the start button, and slows down after the stop button until it
 * lands on a randomly chosen unlocked cell. The panel then shows that prize with a collect button
 * and a video-ad button that doubles it. Update drives each step at the interval held in
 * speedTime, and UpdateTimes and PlayAni share the flags isStart, isStop, isDown and canStop that
 * carry a spin through acceleration, cruising, deceleration and landing. StartAni must come before
 * StopAni, which picks the target; ShowRewardItem then builds the stopBrProp that DisPanel and
 * OnVideoDismiss use. Button visibility and the countdown label follow the pet-prize task's step
 * and countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Spine.Unity;
using Ixberex;
using DG.Tweening;

/// <summary>
/// 宠物福利面板
/// </summary>
public class PetPrizesPanel : MonoBehaviour
{
    public PetPrizesPanelCall call;

    /// <summary>
    /// Cell images in wheel order; valueCnt and getIndex index this array and the wheel contents
    /// config together.
    /// </summary>
    public GameObject[] awardImage = null;
    public GameObject weelImage = null;
    public GameObject selectImage = null;
    public GameObject blackImage = null;
    public GameObject timeText = null;
    public GameObject effectLight = null;
    public GameObject sureBtn = null;
    public GameObject startBtn = null;
    public GameObject stopBtn = null;
    public GameObject getReward = null;
    public GameObject getButton = null;
    public GameObject getButtonToggle = null;
    public GameObject rewardedButton = null;
    public Sprite getButtonSprite = null;

    public GameObject bgImage = null;
    public GameObject award = null;
    public GameObject[] awardImageText = null;
    public GameObject[] awardImageLock = null;
    public GameObject[] awardImageLockText = null;
    public GameObject awardText = null;

    /// <summary>
    /// True until acceleration has brought speedTime down to its 0.1 floor; PlayAni will not begin
    /// slowing while it is set.
    /// </summary>
    private bool isStart = true;
    private bool isPlay = false;
    /// <summary>
    /// Set by StopAni; arms PlayAni to look for the point where slowing starts.
    /// </summary>
    private bool isStop = false;
    private bool isDown = false;
    /// <summary>
    /// Once the prize is shown, a countdown reaching zero no longer resets the buttons.
    /// </summary>
    private bool isShowReward = false;

    /// <summary>
    /// Currently highlighted cell, wrapped back to 0 at awardImage.Length.
    /// </summary>
    private int valueCnt = 0;
    private bool canStop = false;
    private int getIndex = 0;
    private int distanceCnt = 0;
    /// <summary>
    /// Counts down from 5 while accelerating and up from 0 while decelerating.
    /// </summary>
    private int oneStepCnt = 0;
    /// <summary>
    /// Prize built by ShowRewardItem; null before that, and doubled in place by a rewarded video.
    /// </summary>
    private BrProp stopBrProp;

    /// <summary>
    /// Seconds between wheel steps: 1.5 at rest, 0.1 at full speed, climbing back while slowing.
    /// </summary>
    private float speedTime = 1.5f;
    private float duration = 0.0f;

    private GameObject canvas = null;

    private GameObject toggleGO = null;


    /// <summary>
    /// Lazily caches getButtonToggle; if that field is null the property returns null every time.
    /// </summary>
    private GameObject ToggleObject
    {
        get
        {
            if (null == toggleGO)
            {
                toggleGO = getButtonToggle;
            }
            return toggleGO;
        }
    }

    void Start()
    {
        weelImage.GetComponent<Image>().sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_petcare_laohuji_d");

        InitWheel();

        canvas = CRScaleCanvas.Canvas.gameObject;

        RefreshBtn();

        // Subscribes before the first manual RefreshTime, so the label is filled at once and then
        // kept current by the event.
        UITaskPetPrizes.Current.eventRefreshCountDown += RefreshTime;
        RefreshTime();
    }

    void Update()
    {
        // Subtracting speedTime instead of zeroing keeps the overshoot. The timer also runs while
        // idle, so the first step after StartAni can come in under 1.5 seconds.
        duration += Time.deltaTime;
        if (duration >= speedTime)
        {
            duration -= speedTime;
            UpdateTimes();
        }
    }

    /// <summary>
    /// Updates the times.
    /// </summary>
    void UpdateTimes()
    {
        if (!isPlay)
        {
            return;
        }
        valueCnt++;
        if (valueCnt == awardImage.Length)
        {
            valueCnt = 0;
        }
        // Acceleration from StartAni's count of 5: the first step gives 1.5 - 0.2*5 = 0.5 (count
        // 4), and the second gives 0.5 - 0.2*4 = -0.3, which is clamped to 0.1 and ends the phase
        // after two steps.
        if (isStart)
        {
            if (speedTime > 0.1f)
            {
                speedTime -= 0.2f * oneStepCnt;
                oneStepCnt--;
            }
            if (speedTime < 0.1f)
            {
                speedTime = 0.1f;
                isStart = false;
            }
        }
        // Deceleration adds 0.01*n² with n rising from 1, so speedTime goes 0.11, 0.15, 0.24,
        // 0.40, 0.65, 1.01, 1.50 over the seven steps to landing. PlayAni then resets it to 0.1.
        if (isDown)
        {
            oneStepCnt++;
            speedTime += 0.01f * oneStepCnt * oneStepCnt;
        }
        PlayAni(valueCnt);
    }

    void OnDestroy()
    {
        // Removing the ad handler is harmless even when Video never added it.
        UITaskPetPrizes.Current.eventRefreshCountDown -= RefreshTime;
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
    }

    /// <summary>
    /// Inits the wheel.
    /// </summary>
    private void InitWheel()
    {
        // Each cell shows its prop sprite and amount, e.g. 30 as "30min" for props
        // BrPropIdExt.IsInfinity reports and "x30" otherwise. Props absent from the lock table are
        // never locked. A locked cell hides its prize image and appends the required level to the
        // lock label's existing text; an unlocked one hides the lock.
        Dictionary<BrPropId, int> baseInfoDic = SaGameConfig.GetPetCareWheelLockInfo();
        int level = UIUserDatasMgr.GetInstance().GetUserPetToolLevel();
        for (int i = 0; i != awardImage.Length; ++i)
        {
            BrPropId propId = SaGameConfig.GetPetCareWheelContents()[i].propId;
            int propNum = (int)SaGameConfig.GetPetCareWheelContents()[i].propNum;

            awardImage[i].GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(propId);

            if (BrPropIdExt.IsInfinity(SaGameConfig.GetPetCareWheelContents()[i].propId))
            {
                awardImageText[i].GetComponent<Text>().text = propNum + "min";
            }
            else
            {
                awardImageText[i].GetComponent<Text>().text = "x" + propNum;
            }
            if (!baseInfoDic.ContainsKey(propId))
            {
                awardImageLock[i].SetActive(false);
            }
            else
            {
                if (level < baseInfoDic[propId])
                {
                    awardImage[i].SetActive(false);
                    awardImageLockText[i].GetComponent<Text>().text += baseInfoDic[propId];
                }
                else
                {
                    awardImageLock[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Refreshs the button.
    /// </summary>
    private void RefreshBtn()
    {
        // Task step 1, or no active pet prize, shows the confirm button over the dark overlay.
        // Step 3 shows only the start button; any other step changes nothing.
        if (UITaskPetPrizes.HasPetPrizes())
        {
            if (UITaskPetPrizes.Current.GetTaskStep() == 1)
            {
                if (!sureBtn.activeSelf)
                {
                    sureBtn.SetActive(true);
                }
                if (startBtn.activeSelf)
                {
                    startBtn.SetActive(false);
                }
                if (!blackImage.activeSelf)
                {
                    blackImage.SetActive(true);
                }
            }
            else if (UITaskPetPrizes.Current.GetTaskStep() == 3)
            {
                if (!startBtn.activeSelf)
                {
                    startBtn.SetActive(true);
                }
                if (sureBtn.activeSelf)
                {
                    sureBtn.SetActive(false);
                }
                if (blackImage.activeSelf)
                {
                    blackImage.SetActive(false);
                }
            }
        }
        else
        {
            if (!sureBtn.activeSelf)
            {
                sureBtn.SetActive(true);
            }
            if (startBtn.activeSelf)
            {
                startBtn.SetActive(false);
            }
            if (!blackImage.activeSelf)
            {
                blackImage.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Refreshs the time.
    /// </summary>
    private void RefreshTime()
    {
        if (UITaskPetPrizes.HasPetPrizes())
        {
            float remainTime = UITaskPetPrizes.Current.GetCountDown();
            // When the countdown reaches zero with no spin or prize on screen, the buttons are
            // re-evaluated for the task's new step.
            if (remainTime == 0 && !isPlay && !isShowReward)
            {
                RefreshBtn();
            }

            // Example: 3725.6 floors to 3725, giving 3725/3600 = 1 hour, 125/60 = 2 minutes and
            // 125%60 = 5 seconds, shown as 01:02:05. Hours are not wrapped at 24.
            string strHour = string.Format("{0:D2}", Mathf.FloorToInt(remainTime) / 3600);
            string strMinute = string.Format("{0:D2}", (Mathf.FloorToInt(remainTime % 3600)) / 60);
            string strSecond = string.Format("{0:D2}", Mathf.FloorToInt(remainTime % 3600) % 60);
            timeText.GetComponent<Text>().text = strHour + ":" + strMinute + ":" + strSecond;
        }
        else
        {
            timeText.GetComponent<Text>().text = "--:--:--";
        }
    }

    /// <summary>
    /// Starts the ani.
    /// </summary>
    public void StartAni()
    {
        SaSFX.Current.PlayButtonSound();

        isPlay = true;
        // Sets the size of the two acceleration steps traced in UpdateTimes.
        oneStepCnt = 5;
        selectImage.SetActive(true);
        blackImage.SetActive(false);

        ItweenUI itweenUI = startBtn.GetComponent<ItweenUI>();
        itweenUI.ScaleChange(1f, 0f, "linear", 0.5f, 0f);
        // Those two steps take at most about two seconds, so acceleration has ended before the
        // stop button appears at three.
        this.Invoke("ShowStopBtn", 3f);
        //特效
        effectLight.SetActive(true);
        Spine.AnimationState state = effectLight.GetComponent<SkeletonGraphic>().AnimationState;
        // The light effect loops at 0.3 speed while the wheel spins.
        state.TimeScale = 0.3f;
        state.SetAnimation(0, "animation_1", true);
    }

    /// <summary>
    /// Shows the stop button.
    /// </summary>
    private void ShowStopBtn()
    {
        stopBtn.SetActive(true);
        ItweenUI itweenUI = stopBtn.GetComponent<ItweenUI>();
        itweenUI.ScaleChange(0f, 1f, "easeOutBack", 0.5f, 0f);
    }

    /// <summary>
    /// Stops the ani.
    /// </summary>
    public void StopAni()
    {
        SaSFX.Current.PlayButtonSound();

        // The landing cell is chosen before any slowing, so PlayAni can count the remaining steps
        // to it.
        getIndex = GetPetPrizesIndex();

        ItweenUI itweenUI = stopBtn.GetComponent<ItweenUI>();
        itweenUI.ScaleChange(1f, 0f, "linear", 0.5f, 0f);

        isStop = true;

        //特效
        Spine.AnimationState state = effectLight.GetComponent<SkeletonGraphic>().AnimationState;
        state.ClearTracks();
        state.TimeScale = 1f;
        state.SetAnimation(0, "animation_3", true);
    }

    /// <summary>
    /// Plays the ani.
    /// </summary>
    private void PlayAni(int index)
    {  
        // The frame takes the local position of the cell image's parent, not of the image itself.
        Vector3 imagePos = awardImage[index].transform.parent.localPosition;
        selectImage.transform.localPosition = imagePos;

        if (isStop)
        {
            // (index + 7) % 10 == getIndex means the frame is three cells past the target, and
            // seven more steps bring it back. For example, getIndex 4 starts slowing at index 7
            // and lands after 8, 9, 0, 1, 2, 3, 4.
            if (!isDown && (index + 7) % 10 == getIndex && !isStart)
            {
                isDown = true;
                oneStepCnt = 0;
            }
            // Setting canStop lets the landing block below run in this same call.
            if (isDown && index == getIndex)
            {
                canStop = true;
            }
        }
        // Landing clears the spin flags and restores speedTime before showing the prize; isStart
        // stays false.
        if (index == getIndex && canStop)
        {
            isPlay = false;
            isStop = false;
            isDown = false;
            canStop = false;
            speedTime = 0.1f;
            oneStepCnt = 0;
            ShowRewardItem();
        }
    }

    /// <summary>
    /// Shows the reward item.
    /// </summary>
    private void ShowRewardItem()
    {
        getReward.SetActive(true);
        // Builds stopBrProp from the config entry at getIndex and shows its amount with the same
        // "min" or "x" rule as InitWheel. The collect and video buttons scale in together.
        isShowReward = true;
        ItweenUI getBtnScale = getButton.GetComponent<ItweenUI>();
        getBtnScale.ScaleChange(0f, 1f, "easeOutBack", 0.5f, 0f);
        ItweenUI vidBtnScale = rewardedButton.GetComponent<ItweenUI>();
        vidBtnScale.ScaleChange(0f, 1f, "easeOutBack", 0.5f, 0f);

        ToggleObject.SetActive(false);

        stopBrProp = new BrProp();
        stopBrProp.propId = SaGameConfig.GetPetCareWheelContents()[getIndex].propId;
        stopBrProp.propNum = SaGameConfig.GetPetCareWheelContents()[getIndex].propNum;

        award.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(stopBrProp.propId);
        if (BrPropIdExt.IsInfinity(stopBrProp.propId))
        {
            awardText.GetComponent<Text>().text = stopBrProp.propNum + "min";
        }
        else
        {
            awardText.GetComponent<Text>().text = "x" + stopBrProp.propNum;
        }
        ItweenUI itweenUI = award.GetComponent<ItweenUI>();
        // The prize icon grows only to 0.8 scale.
        itweenUI.ScaleChange(0f, 0.8f, "easeOutBack", 0.8f, 0f);
    }

    /// <summary>
    /// Closes the panel now.
    /// </summary>
    public void ClosePanelNow()
    {
        SaSFX.Current.PlayButtonSound();

        // Exit animation type 6 is played, with DisGameObject as its finish callback, which runs
        // call and then destroys the panel.
        BgAnimation bgAnimation = (BgAnimation)bgImage.GetComponent("BgAnimation");
        bgAnimation.enterAnimationType = 6;
        bgAnimation.finishCall = new AnimationFinish(DisGameObject);
        bgAnimation.PalyEixtAnimation();
    }

    /// <summary>
    /// Diss the game object.
    /// </summary>
    private void DisGameObject()
    {
        if (null != call)
        {
            call();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Shows the get button.
    /// </summary>
    private void ShowGetButton()
    {
        // Reached at the end of Refresh's text animation after both buttons shrank; the collect
        // button is centred at x 0 so it stands alone.
        Vector3 getBtnPos = getButton.transform.localPosition;
        getButton.transform.localPosition = new Vector3(0f, getBtnPos.y, getBtnPos.z);

        ItweenUI itweenUI = getButton.GetComponent<ItweenUI>();
        itweenUI.ScaleChange(0f, 1f, "easeOutBack", 0.5f, 0f);
    }

    /// <summary>
    /// Diss the panel.
    /// </summary>
    public void DisPanel()
    {
        SaSFX.Current.PlayButtonSound();
        // Coin prizes are also reported to statistics under "PetPrizes". Every prize is saved and
        // the task marked collected before the exit animation.
        if (stopBrProp.propId == BrPropId.Coins)
        {
            SaStaRecord.TDOnReward((int)stopBrProp.propNum, "PetPrizes");
        }
        SaUiRewardMgr.Current.SaveLocalRewardProp(stopBrProp, false);
        UITaskPetPrizes.Current.SetRewardIsCollect();
        ItweenUI getBtnScale = getButton.GetComponent<ItweenUI>();
        getBtnScale.ScaleChange(1f, 0f, "linear", 0.5f, 0f);
        // After a rewarded video, OnVideoDismiss has already shrunk this button, so it is shrunk
        // only if still at full scale.
        if (rewardedButton.transform.localScale.x == 1f)
        {
            ItweenUI vidBtnScale = rewardedButton.GetComponent<ItweenUI>();
            vidBtnScale.ScaleChange(1f, 0f, "linear", 0.5f, 0f);
        }
        BgAnimation bgAnimation = (BgAnimation)bgImage.GetComponent("BgAnimation");
        bgAnimation.enterAnimationType = 6;
        bgAnimation.finishCall = new AnimationFinish(DisGameObject);
        bgAnimation.PalyEixtAnimation();
    }

    /// <summary>
    /// Video this instance.
    /// </summary>
    public void Video()
    {
        SaSFX.Current.PlayButtonSound();

        string displayStatistic = DGSta.GetToken(34, -1);
        // Buttons are locked only when ShowVideoAd reports the ad started, and they reopen after 2
        // seconds unless OnVideoDismiss reopens them first.
        if (SaAdManagers.GetInstance().ShowVideoAd(displayStatistic))
        {
            rewardedButton.GetComponent<Button>().interactable = false;
            getButton.GetComponent<Button>().interactable = false;

            this.Invoke("OpenVideoButton", 2f);
            // Removing before adding keeps a single subscription across repeated presses.
            SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
            SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
        }
    }

    /// <summary>
    /// Opens the video button.
    /// </summary>
    private void OpenVideoButton()
    {
        rewardedButton.GetComponent<Button>().interactable = true;
        getButton.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Raises the video dismiss event.
    /// </summary>
    /// <param name="result">If set to <c>true</c> result.</param>
    void OnVideoDismiss(bool result)
    {
        // Drops the 2-second fallback, reopens the buttons now and unsubscribes, so one ad yields
        // one result here.
        this.CancelInvoke("OpenVideoButton");
        OpenVideoButton();
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        if (result)
        {
            // A rewarded ad doubles the prize, e.g. 3 becomes 6. Both buttons shrink, and the
            // label grows to 1.5 through TextScale, with Refresh running when that tween
            // completes.
            stopBrProp.propNum = stopBrProp.propNum += stopBrProp.propNum;
            ItweenUI getBtnScale = getButton.GetComponent<ItweenUI>();
            getBtnScale.ScaleChange(1f, 0f, "linear", 0.5f, 0f);
            ItweenUI vidBtnScale = rewardedButton.GetComponent<ItweenUI>();
            vidBtnScale.ScaleChange(1f, 0f, "linear", 0.5f, 0f);

            iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 1.5f, "onupdatetarget", this.gameObject, "onupdate", "TextScale", "easeType", "easeOutBack", "time", 0.5f, "oncomplete", "Refresh"));
        }
        else
        {
            // Without a reward, both buttons snap back to full scale and the prize is unchanged.
            getButton.transform.localScale = new Vector3(1f, 1f, 1f);
            rewardedButton.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Updates the text scale.
    /// </summary>
    /// <param name="t">The time.</param>
    void TextScale(float t)
    {
        // t is the tweened scale value, applied on all three axes.
        awardText.transform.localScale = new Vector3(t, t, t);
    }

    /// <summary>
    /// Refresh this instance.
    /// </summary>
    void Refresh()
    {
        // Redraws the doubled amount in yellow, then tweens the label from 1.5 back to 1 after 0.1
        // seconds and ends with ShowGetButton.
        if (BrPropIdExt.IsInfinity(stopBrProp.propId))
        {
            awardText.GetComponent<Text>().text = stopBrProp.propNum + "min";
        }
        else
        {
            awardText.GetComponent<Text>().text = "x" + stopBrProp.propNum;
        }
        awardText.GetComponent<Text>().color = new Color(1f, 1f, 0f, 1f);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1.5, "to", 1f, "onupdatetarget", this.gameObject, "onupdate", "TextScale", "easeType", "easeOutBack", "time", 0.5f, "oncomplete", "ShowGetButton", "delay", 0.1f));
    }

    /// <summary>
    /// Gets the pet prizes index.
    /// </summary>
    /// <returns>The pet prizes index.</returns>
    public static int GetPetPrizesIndex()
    {
        // Gathers each of the first ten config entries whose prop is absent from the lock table or
        // whose required level the player meets, and picks one uniformly. The integer Random.Range
        // excludes its upper bound, so 8 qualifying cells give positions 0-7. With none
        // qualifying, the list is empty and indexing it throws.
        Dictionary<BrPropId, int> baseInfoDic = SaGameConfig.GetPetCareWheelLockInfo();
        List<int> propIndexArray = new List<int>();
        int level = UIUserDatasMgr.GetInstance().GetUserPetToolLevel();
        for (int i = 0; i != 10; ++i)
        {
            if (!baseInfoDic.ContainsKey(SaGameConfig.GetPetCareWheelContents()[i].propId))
            {
                propIndexArray.Add(i);
            }
            else
            {
                if (level >= baseInfoDic[SaGameConfig.GetPetCareWheelContents()[i].propId])
                {
                    propIndexArray.Add(i);
                }
            }
        }
        return propIndexArray[Random.Range(0, propIndexArray.Count)];
    }
}

/*
 * Shows a row of nine level cells, some holding task boxes, together with a countdown, the hoe
 * level and bonus, and buttons to claim a box or unlock the next day with coins or a video. Start
 * subscribes to four UITask7DaysChest events, and OnDestroy removes them along with the video ad
 * result handler. CreatorCell picks the visible level window through SetStartLevel and records the
 * first claimable box in CanGetReward and GetRewardIndex. The button methods read those two
 * fields, so they must run after a rebuild. A claim goes through OpenBoxRefreshDate, whose
 * callback RefreshAll either closes the panel or slides the row forward and rebuilds it.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

public class BoxActivityPanel : MonoBehaviour {


    public CloseCallBack closeCallBack;
    /// <summary>
    /// Also selects the build mode. When false, CreatorCell shows the previous level window and
    /// starts an intro animation. The animation methods then set it to true, so the rebuild that
    /// follows shows the current window.
    /// </summary>
    public bool isShowClose;
    public BgAnimation bgAnimation;
    public Image bgImage;
    public GameObject closeButton;
    public GameObject prefabCell;
    public GameObject cellPanel;
    public Text titleText,noBoxText,levelText,moneyText,timeText;
    public Image timeBg;
    public Sprite[] timeImg;

    public GameObject OkButton, ClaimButton;

    public GameObject GoldButton, VideoButton;
    public Text GoldButtonText, VideoButtonText;

    public GameObject tipsText;


    /// <summary>
    /// Set by CreatorCell when a CanOpen box lies among the nine cells; it decides whether OkButton
    /// or ClaimButton is shown.
    /// </summary>
    bool CanGetReward;
    /// <summary>
    /// Level of the first CanOpen box found in the window, or 0 when there is none; OnClaimReward
    /// does nothing while it is 0.
    /// </summary>
    int GetRewardIndex;
    SaStaIapPageId pageId = SaStaIapPageId.Map;
    /// <summary>
    /// Blocks repeated taps on OnWatchVideo and OnPayBuy; ChangeState, OpenButton and a successful
    /// video clear it.
    /// </summary>
    bool IsClick;
    int coinNum, maxVideoNum;
    bool isPlaySignAnimation;
    bool isPlayAllAnimation;
    /// <summary>
    /// nStartLevel keeps the first level of the last built window, so CheckMoveStep can count how
    /// many cells to slide; MoveStep holds that count.
    /// </summary>
    int nStartLevel = 0, MoveStep = 0;
    void Start() {
        TSingleton<EventSystem>.S.Send(eUILevelMapMessage.HIDE_SIDE_MENU);
        // The rect height minus 400 is the room left for the 1068-unit background. For example, a
        // height of 1200 leaves 800, giving a uniform scale of 800/1068, about 0.75. When there is
        // more room, the scale is left as it is.
        float cancasWidth = GetComponent<RectTransform>().rect.height - 400;
        float bgWidth = 1068;
        float wScale = cancasWidth / bgWidth;
        if (cancasWidth < bgWidth) {
            bgImage.transform.localScale = new Vector3(wScale,wScale,wScale);
        }
        bgImage.GetComponent<Image>().sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_map_qiri_dikuang");

        // While boxes can still be opened, the close button follows isShowClose; when none can, it
        // is always shown.
        if (UITask7DaysChest.Current.GetCanOpenBoxTimes() > 0) {
            closeButton.SetActive(isShowClose);
        } else {
            closeButton.SetActive(true);
        }
        UITask7DaysChest.Current.eventRefreshCountDown += RefreshTime;
        UITask7DaysChest.Current.eventChangeStep += ChangeStep;
        UITask7DaysChest.Current.eventBuySucceed += RefreshBuySucceed;
        UITask7DaysChest.Current.eventTaskFinished += TaskFinished;
        coinNum = SaS3.GetDigChestsSkipNeedCoins();
        maxVideoNum = SaS3.GetDigChestsSkipNeedVideos();
        GoldButtonText.text = coinNum + " " + I2.Loc.ScriptLocalization.Get("Unlock");
       ShowInfo();
        ChangeStep(UITask7DaysChest.Current.GetTaskStep());
        // Sprite 0 marks that no openings are left and sprite 1 that some remain, the same rule
        // CheckTimes and RefreshButtonState use.
        if (UITask7DaysChest.Current.GetCanOpenBoxTimes() == 0) {
            timeBg.sprite = timeImg[0];
        } else {
            timeBg.sprite = timeImg[1];
        }
        RefreshVideoCnt();
        ChangeStep(UITask7DaysChest.Current.GetTaskStep());
        // Buttons are set here only in closable mode; otherwise RefreshButtonState sets them once
        // the intro animation ends.
        if (isShowClose)
            CheckTimes();
	}

    /// <summary>
    /// If no openings remain, either in total or for the current step, the panel closes through
    /// TaskFinished. Otherwise CheckMoveStep slides the row when the window has advanced, then
    /// rebuilds it.
    /// </summary>
    public void RefreshAll() {
        ShowInfo();
        if (UITask7DaysChest.Current.GetCanOpenBoxTimes() == 0) {
            TaskFinished();
        } else if (UITask7DaysChest.Current.GetCurCanOpenBoxTimes() == 0) {
            TaskFinished();
        } else {
            CheckMoveStep();
        }
        
    }

    void ShowInfo() {
        titleText.text = I2.Loc.ScriptLocalization.Get("Day " + UITask7DaysChest.Current.TaskProgressDay());
        levelText.text = "LV." + UITask7DaysChest.Current.GetHoelevel();
        moneyText.text = "+" + UITask7DaysChest.Current.GetHoeBonus(UITask7DaysChest.Current.GetHoelevel());
    }

    /// <summary>
    /// 检查是否可开启宝箱
    /// </summary>
    private void CheckTimes() {
        // With no openings left, the coin and video unlock buttons replace OK and Claim and pop in
        // from scale 0. Otherwise exactly one of OK or Claim appears, chosen by CanGetReward.
        if (UITask7DaysChest.Current.GetCanOpenBoxTimes() == 0) {
            timeBg.sprite = timeImg[0];
            OkButton.SetActive(false);
            ClaimButton.SetActive(false);
            GoldButton.SetActive(true);
            VideoButton.SetActive(true);
            GoldButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
            VideoButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
        } else {
            timeBg.sprite = timeImg[1];
            OkButton.SetActive(!CanGetReward);
            ClaimButton.SetActive(CanGetReward);
            if (!CanGetReward )
                OkButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
            else
                ClaimButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
            GoldButton.SetActive(false);
            VideoButton.SetActive(false);
            
        }
    }
    /// <summary>
    /// Only OK stays visible and the cell row is hidden.
    /// </summary>
    void HideAllBox() {
        OkButton.SetActive(true);
        ClaimButton.SetActive(false); 
        GoldButton.SetActive(false);
        VideoButton.SetActive(false);
        cellPanel.SetActive(false);
    }
    void ShowAllBox() {
        cellPanel.SetActive(true);
        OnDestroyCellChild();
        CreatorCell();
    }

    void RefreshVideoCnt() {
        VideoButtonText.text = UITask7DaysChest.Current.GetWatchVideoTimes() + "/" + maxVideoNum + " " + I2.Loc.ScriptLocalization.Get("Unlock");
    }
    /// <summary>
    /// The finger plays only on the first box showing, and only when an opening is available and
    /// the panel is closable. SetNotFirstShowBox then stops it from playing again.
    /// </summary>
    void ShowGuidanceFinger() {
        if (UITask7DaysChest.Current.GetIsFirstShowBox()) {
            if (UITask7DaysChest.Current.GetCurCanOpenBoxTimes() > 0) {
                if (isShowClose) {
                    GameObject guidanceFinger = ClaimButton.transform.Find("Finger").gameObject;
                    Spine.AnimationState aniState = guidanceFinger.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState;
                    aniState.ClearTracks();
                    aniState.SetAnimation(0, "finger_an", true);
                    guidanceFinger.GetComponent<Spine.Unity.SkeletonGraphic>().timeScale = 1;
                    UITask7DaysChest.Current.SetNotFirstShowBox();
                }
            }
            
        }
    }

    /// <summary>
    /// Builds cells for levels nStartLevel to nStartLevel+8 and fills CanGetReward and
    /// GetRewardIndex along the way. At step 6 only the no-box text is shown, and both fields keep
    /// their old values.
    /// </summary>
    void CreatorCell() {
        if (UITask7DaysChest.Current.GetTaskStep() == 6) {
            noBoxText.gameObject.SetActive(true);
            return;
        } else {
            noBoxText.gameObject.SetActive(false);
        }
        // Resets the row to x=80, undoing the 75-unit shifts made by PlayAnimation and
        // PlayMoveAction.
        cellPanel.transform.localPosition = new Vector2(80, 0);
        int maxStage = UIUserDatasMgr.getMaxStageLevel();
        UITask7DaysChest.UITask7DaysBoxInfo[] showArray = UITask7DaysChest.Current.GetBoxInfo();
        int nCanOpenlevel = 0, nEndLevel = 0;
        // The first out argument is the field nStartLevel itself, so the window start is kept for
        // CheckMoveStep.
        SetStartLevel(maxStage, out nStartLevel, out nEndLevel);
        int nLastStartlevel = 0, nLastEndlevel = 0;
        isPlaySignAnimation = false;
        isPlayAllAnimation = false;
        // In non-closable mode the window is computed for the previous max stage. If that window
        // starts exactly one level earlier, the whole row slides one cell before the sign
        // animation. The cells are built from the previous window, and the delayed animation later
        // calls PlayEndShow to rebuild with the current one.
        if (!isShowClose) {
            maxStage--;
            SetStartLevel(maxStage, out nLastStartlevel, out nLastEndlevel);
            if (nLastStartlevel + 1 == nStartLevel) {
                isPlayAllAnimation = true;
                isPlaySignAnimation = true;
            } else {
                isPlaySignAnimation = true;
            }
            // When the previous max stage lies below its own window start, only the first cell
            // plays its sign animation.
            if (maxStage < nLastStartlevel) {
                this.Invoke("PlayFirstAnimation", 0.5f);
                nStartLevel = nLastStartlevel;
                nEndLevel = nLastEndlevel;
            } else {
                this.Invoke("PlayShowAnimation", 0.5f);
                nStartLevel = nLastStartlevel;
                nEndLevel = nLastEndlevel;
            }
        }
        CanGetReward = false;
        GetRewardIndex = 0;

        // Each level uses the first box entry that matches it. The first CanOpen box met becomes
        // the claim target. For example, in a window of 9 to 17 with boxes at 10 (Open), 12
        // (CanOpen) and 14 (CanOpen), GetRewardIndex becomes 12.
        for (int i = nStartLevel; i != nStartLevel+9; i++) {
            bool showBox = false;
            int realOrder = 0;
            for (int j = 0; j != showArray.Length; j++) {
                if (showArray[j].needOpenLevel == i) {
                    realOrder = j;
                    showBox = true;
                    if (showArray[j].state == UITask7DaysChest.BoxState.CanOpen && !CanGetReward) {
                        CanGetReward = true;
                        GetRewardIndex = showArray[j].needOpenLevel;

                    } else if (nCanOpenlevel == 0 && showArray[j].state == UITask7DaysChest.BoxState.Lock) {
                        nCanOpenlevel = i;
                    } 
                    break;
                } 
            }
            GameObject cell = GameObject.Instantiate(prefabCell);
            cell.transform.SetParent(cellPanel.transform, false);
            BoxActivityCell nCell = cell.GetComponent<BoxActivityCell>();
            nCell.nNowLevel = i;
            nCell.maxStageLevel = maxStage;
            nCell.isPlaySignAnimation = isPlaySignAnimation;
            if (showBox) {
                nCell.isTrueBox = true;
                nCell.SetData(showArray[realOrder]);
                // Cells created before the claim target get 0 here; cells at or after it get the
                // target's level.
                nCell.nMinOpenLevel = GetRewardIndex;
                nCell.GetReward = OnClaimReward;
                nCell.tipsText = tipsText;
            } else {
                // A level without a box gets an empty cell that only receives the window's end
                // level.
                nCell.isTrueBox = false;
                nCell.nEndLevel = nEndLevel;
                nCell.SetData(null);
            }
        }
    }

    /// <summary>
    /// The window starts one level below the first entry's level. It moves up to maxStageLevel−3
    /// when the stage is more than three ahead, then moves back to the first CanOpen box if that
    /// box lies earlier. For example, a first box at 5 gives 4; max stage 12 gives 12−4=8&gt;3, so
    /// 9; a CanOpen box at 7 brings it back to 7. The end is the last entry's level, and an empty
    /// list logs an error and returns 0 for both.
    /// </summary>
    void SetStartLevel(int maxStageLevel, out int nStartLevel, out int nEndLevel) {
        UITask7DaysChest.UITask7DaysBoxInfo[] boxInfo = UITask7DaysChest.Current.GetBoxInfo();
        if (boxInfo.Length>0) {
            int recentPos = 0;
            
            nStartLevel = boxInfo[0].needOpenLevel - 1;
            nEndLevel = boxInfo[boxInfo.Length-1].needOpenLevel;
            if (maxStageLevel - nStartLevel > 3) {
                nStartLevel = maxStageLevel - 3;
            }
            for (int i = 0; i != boxInfo.Length; i++) {
                if (boxInfo[i].state == UITask7DaysChest.BoxState.CanOpen) {
                    recentPos = boxInfo[i].needOpenLevel;
                    break;
                }
            }
            // A recentPos of 0 means no CanOpen box was found, so the start stays as it is.
            if (recentPos > 0 && nStartLevel > recentPos) {
                nStartLevel = recentPos;
            }
        } else {
            Debug.LogError("SetStartLevel boxInfo Length is 0!");
            nStartLevel = 0;
            nEndLevel = 0;
        }
    }

    void PlayFirstAnimation() {
        // Switching to closable mode first makes the PlayEndShow rebuild, 0.3 s later, use the
        // current window.
        isShowClose = true;
        cellPanel.transform.GetChild(0).GetComponent<BoxActivityCell>().PlaySignAnimation(-75, 0);
        this.Invoke("PlayEndShow", 0.3f);
    }
    void PlayShowAnimation() {
        isShowClose = true;
        // When the window advanced by exactly one level, the row first slides one 75-unit cell
        // left. Otherwise every cell plays its sign animation in place.
        if (isPlayAllAnimation) {
            PlayAnimation();
        } else {
            for (int i = 0; i != cellPanel.transform.childCount; i++) {
                cellPanel.transform.GetChild(i).GetComponent<BoxActivityCell>().PlaySignAnimation(0, 75);
            }
            this.Invoke("PlayEndShow", 0.3f);
        }
        
        
    }

    void PlayAnimation() {
        float posX = cellPanel.transform.localPosition.x;
        cellPanel.GetComponent<ItweenUI>().PostionXChange(posX, posX - 75, "easeOutBack", 0.3f, 0, "time");
        // Runs after the slide tween ends, so the sign animations start from the shifted position.
        cellPanel.GetComponent<ItweenUI>().callBackNoKey = () => {
            for (int i = 0; i != cellPanel.transform.childCount; i++) {
                cellPanel.transform.GetChild(i).GetComponent<BoxActivityCell>().PlaySignAnimation(0, 75);
            }
            this.Invoke("PlayEndShow", 0.3f);
        };
    }
    
    /// <summary>
    /// Compares the stored window start with the one for the current max stage. For example, a
    /// stored 9 and a new 11 give MoveStep 2, a 150-unit slide after 0.6 s. If the window did not
    /// advance, the row rebuilds at once.
    /// </summary>
    void CheckMoveStep() {
        int maxStage = UIUserDatasMgr.getMaxStageLevel();
        int nLastStartlevel = 0, nLastEndlevel = 0;
        SetStartLevel(maxStage, out nLastStartlevel, out nLastEndlevel);
        MoveStep = 0;
        if (nStartLevel < nLastStartlevel) {
            MoveStep = nLastStartlevel - nStartLevel;
        }
        if (MoveStep > 0) {
            this.Invoke("PlayMoveAction", 0.6f);
        } else {
            PlayEndShow();
        }
        
    }

    void PlayMoveAction() {
        float posX = cellPanel.transform.localPosition.x;
        cellPanel.GetComponent<ItweenUI>().PostionXChange(posX, posX - 75*MoveStep, "easeOutBack", 0.3f, 0, "time");
        cellPanel.GetComponent<ItweenUI>().callBackNoKey = () => {
            PlayEndShow();
        };
    }

    void PlayEndShow() {
        // The old cells must go before CreatorCell, so the new set starts at child 0 and the
        // buttons follow the fresh CanGetReward.
        OnDestroyCellChild();
        CreatorCell();
        RefreshButtonState();
    }

    /// <summary>
    /// Unlike CheckTimes, this keeps OK and Claim both active and switches them by scale, reading
    /// the current scale to choose the tween. If Claim is at full scale, it shrinks and OK grows
    /// 0.3 s later. If Claim is at 0 and a claim is possible, Claim grows and the finger is
    /// scheduled for 1.1 s later. If Claim is already shown, nothing changes.
    /// </summary>
    void RefreshButtonState() {
        if (UITask7DaysChest.Current.GetCanOpenBoxTimes() == 0) {
            timeBg.sprite = timeImg[0];
            OkButton.SetActive(false);
            ClaimButton.SetActive(false);
            GoldButton.SetActive(true);
            VideoButton.SetActive(true);
            GoldButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
            VideoButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
        } else {
            timeBg.sprite = timeImg[1];
            OkButton.SetActive(true);
            ClaimButton.SetActive(true);
            if (!CanGetReward) {
                if (ClaimButton.transform.localScale.x == 1) {
                    ClaimButton.GetComponent<ItweenUI>().ScaleChange(1, 0, "linear", 0.5f, 0);
                    OkButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0.3f);
                } else {
                    OkButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
                }
            } else {
                if (ClaimButton.transform.localScale.x == 0) {
                    ClaimButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
                    this.Invoke("ShowGuidanceFinger", 1.1f);
                }
            }
            GoldButton.SetActive(false);
            VideoButton.SetActive(false);
        }
    }

    void OnDestroyCellChild() {
        // Walking backwards with DestroyImmediate removes the children before the next
        // CreatorCell, so the child indices used by the animation methods point at the new cells.
        for (int i = cellPanel.transform.childCount - 1; i != -1; i--) {
            GameObject.DestroyImmediate(cellPanel.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Splits the countdown seconds into hh:mm:ss. For example, 3725.6 floors to 3725, which gives
    /// 1 hour, 125/60 = 2 minutes and 125%60 = 5 seconds, shown as 01:02:05.
    /// </summary>
    void RefreshTime() {
        float timeValue = UITask7DaysChest.Current.GetCountDown();
        string hour = string.Format("{0:D2}", Mathf.FloorToInt(timeValue) / 3600);
        string minute = string.Format("{0:D2}", Mathf.FloorToInt(timeValue % 3600) / 60);
        string second = string.Format("{0:D2}", Mathf.FloorToInt(timeValue % 3600) % 60);
        timeText.text = hour + ":" + minute + ":" + second;
    }

    void ChangeStep(int step) {
        // Step 0 shows the timer with boxes hidden, step 1 shows the timer and rebuilds the boxes,
        // step 3 shows zero time, step 6 updates only the timer, and any other step shows dashes
        // with boxes hidden.
        switch (step) {
            case 0: RefreshTime(); HideAllBox();break;
            case 1: RefreshTime(); ShowAllBox(); break;
            case 3: timeText.text = "00:00:00"; break;
            case 6: RefreshTime();break;
            default: timeText.text = "--:--:--";HideAllBox();break;
        }
    }

    void OnDestroy() {
        // Removes every subscription made in Start and OnWatchVideo, and brings back the side menu
        // hidden in Start.
        UITask7DaysChest.Current.eventRefreshCountDown -= RefreshTime;
        UITask7DaysChest.Current.eventChangeStep -= ChangeStep;
        UITask7DaysChest.Current.eventBuySucceed -= RefreshBuySucceed;
        UITask7DaysChest.Current.eventTaskFinished -= TaskFinished;
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;

        Ixberex.TSingleton<Ixberex.EventSystem>.S.Send(eUILevelMapMessage.SHOW_SIDE_MENU);
    }

    //-------------按钮回调---------------

    public void OnClose() {
        SaSFX.Current.PlayButtonClose();
        UITask7DaysChest.Current.ButtonEnterTask();
        // The panel is destroyed only after the exit animation, in OnExitAnimationFinish.
        bgAnimation.finishCall = OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation();
    }

    public void OnClaimReward() {
        SaSFX.Current.PlayButtonSound();
        GameObject guidanceFinger = ClaimButton.transform.Find("Finger").gameObject;
        if (guidanceFinger.activeSelf) {
            guidanceFinger.SetActive(false);
        }
        // A value of 0 means no claimable box is in the window. Otherwise the matching cell shows
        // Open, and the data update runs with RefreshAll as its callback.
        if (GetRewardIndex > 0) {
            for (int i = 0; i != cellPanel.transform.childCount; i++) {
                if (cellPanel.transform.GetChild(i).GetComponent<BoxActivityCell>().nNowLevel == GetRewardIndex) {
                    cellPanel.transform.GetChild(i).GetComponent<BoxActivityCell>().ShowBoxState(UITask7DaysChest.BoxState.Open);
                    UITask7DaysChest.Current.OpenBoxRefreshDate(GetRewardIndex, RefreshAll);
                    break;
                }
            }
        }
    }

    public void OnWatchVideo() {
        if (IsClick) return;
        IsClick = true;
        // The tap guard is released after 2 s, whether or not the ad shows.
        Invoke("ChangeState", 2);
        SaSFX.Current.PlayButtonSound();
        string token = DGSta.GetToken(44, -1);
        if (SaAdManagers.GetInstance().ShowVideoAd(token)) {
            VideoButton.GetComponent<Button>().interactable = false;
            Invoke("OpenButton", 2);
            // Removing the handler before adding it keeps a single subscription if the button is
            // used again before a result arrives.
            SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
            SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
        }
    }

    void TaskFinished() {
        // Detaches the panel before Destroy, which only takes effect at frame end, so it leaves
        // its parent's hierarchy at once.
        transform.parent = null;
        if (closeCallBack != null) {
            closeCallBack();
        }
        Destroy(gameObject);
    }

    void OpenButton() {
        VideoButton.GetComponent<Button>().interactable = true;
        IsClick = false;
    }

    void OnVideoDismiss(bool result) {
        // Cancels the pending 2 s re-enable and re-enables now. On success, it unlocks the next
        // day through the video path and updates the count text.
        CancelInvoke("OpenButton");
        OpenButton();
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        if (result) {
            IsClick = false;
            UITask7DaysChest.Current.OpenNextDayTask(true);
            RefreshVideoCnt();
        }
    }

    public void OnPayBuy() {
        if (IsClick) return;
        IsClick = true;
        SaSFX.Current.PlayButtonSound();
        // With enough coins, the cost is deducted before OpenNextDayTask(false), and IsClick stays
        // set until RefreshBuySucceed, run by eventBuySucceed, clears it. Without enough coins,
        // the guard is released and the purchase panel opens.
        if (UIUserDatasMgr.GetInstance().Coins >= coinNum) {
            UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins - coinNum, true, true);
            UITask7DaysChest.Current.OpenNextDayTask(false);
            // 记录金币消耗
            SaStaRecord.OnPay(coinNum, 51, DGSta.IapType.Coins, pageId, UIUserDatasMgr.GetCurrentStageLevel());
        } else {
            ChangeState();
            SaUIMgr.Current.showIAPPanel(pageId);
        }
    }

    void ChangeState() {
        IsClick = false;
    }

    void RefreshBuySucceed() {
        // Releases the tap guard, then redraws the timer, info, cells and buttons in that order,
        // since CheckTimes needs the CanGetReward from the rebuild.
        ChangeState();
        RefreshTime();
        ShowInfo();
        OnDestroyCellChild();
        CreatorCell();
        CheckTimes();
    }

    void OnExitAnimationFinish() {
        if (closeCallBack != null) {
            closeCallBack();
        }
        Destroy(gameObject);
    }
}

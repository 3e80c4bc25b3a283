/*
 * Shows the card activity panel: a row of nine level cells around the player's highest stage, a
 * countdown, and buttons to claim an openable card or to skip to the next day with coins or a
 * rewarded video. Start subscribes to UITaskCardDaysChest events (countdown, step change,
 * purchase, finish), and OnDestroy removes them. CreatorCell rebuilds the row from the task's card
 * list, with SetStartLevel choosing the first level. It also records the first openable card in
 * CanGetReward and GetRewardIndex, which the button refresh methods and OnClaimReward read. When
 * isShowClose is false, the row is first drawn for the previous level and animated forward, and
 * PlayEndShow then redraws it. A claim calls back into RefreshAll, which either closes the panel
 * or slides the row by the levels gained.
 */
using DG.Tweening;
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

public class CardActivityPanel : MonoBehaviour
{
    /// <summary>
    /// Invoked when the panel closes, either after the exit animation or when the task finishes; it
    /// may be null.
    /// </summary>
    public CloseCallBack closeCallBack;
    /// <summary>
    /// When false, CreatorCell draws the row one level behind and schedules a catch-up animation.
    /// The animation entry points set this to true, so their later redraw shows the current row.
    /// </summary>
    public bool isShowClose;
    public BgAnimation bgAnimation;
    public Image bgImage;
    public GameObject closeButton;
    public GameObject prefabCell;
    public GameObject cellPanel;
    public Text titleText;
    public Text noCardText;
    public Text levelText;
    public Text moneyText;
    public Text timeText;
    public Image timeBg;
    public Sprite[] timeImg;
    public GameObject OkButton;
    public GameObject ClaimButton;
    public GameObject GoldButton;
    public Text GoldButtonText;
    public GameObject VideoButton;
    public Text VideoButtonText;
    public GameObject tipsText;

    /// <summary>
    /// Set by each CreatorCell build: whether the drawn row holds a CanOpen card, and the level of
    /// the first such card in row order (0 when there is none). OnClaimReward opens that level.
    /// </summary>
    bool CanGetReward = false;
    int GetRewardIndex = 0;
    /// <summary>
    /// Guard shared by OnWatchVideo and OnPayBuy, so a second tap is ignored until ChangeState or
    /// OpenButton clears it.
    /// </summary>
    bool IsClick = false;
    /// <summary>
    /// Coin price and required video count for skipping to the next day, both read once in Start.
    /// </summary>
    int coinNum = 0;
    int maxVideoNum;
    SaStaIapPageId pageId = SaStaIapPageId.Map;
    private bool isPlaySignAnimation;
    private bool isPlayAllAnimation;
    /// <summary>
    /// Level of the leftmost drawn cell. CheckMoveStep compares it with a fresh SetStartLevel
    /// result to know how far to slide.
    /// </summary>
    private int nStartLevel;

    void Start()
    {
        TSingleton<EventSystem>.S.Send(eUILevelMapMessage.HIDE_SIDE_MENU);

        // Fits the background into the height left after 400 units. A 1000-unit panel gives 600 /
        // 1068, a scale of about 0.56. When 1068 already fits, the scale is left as it is, so the
        // image only ever shrinks.
        float screenHeight = GetComponent<RectTransform>().rect.height - 400;

        float bgSizeHeight = 1068;

        float scale = screenHeight / bgSizeHeight;

        if (bgSizeHeight > screenHeight)
        {
            bgImage.transform.localScale = new Vector3(scale, scale, scale);
        }

        bgImage.GetComponent<Image>().sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_kapianhuodong_diban");
        UITaskCardDaysChest task = UITaskCardDaysChest.Current;
        task.eventRefreshCountDown += RefreshTime;
        task.eventChangeStep += ChangeStep;
        task.eventBuySucceed += RefreshBuySucceed;
        task.eventTaskFinished += TaskFinished;
        coinNum = SaS3.GetDigChestsSkipNeedCoins();
        maxVideoNum = SaS3.GetDigChestsSkipNeedVideos();
        GoldButtonText.text = coinNum + " " + I2.Loc.ScriptLocalization.Get("Unlock");
        ShowInfo();
        ChangeStep(UITaskCardDaysChest.Current.GetTaskStep());
        // Sprite 0 marks a day with no card openings left and sprite 1 a day that still has some,
        // the same choice CheckTimes and RefreshButtonState make.
        if (UITaskCardDaysChest.Current.GetCanOpenCardTimes() == 0)
        {
            timeBg.sprite = timeImg[0];
        }
        else
        {
            timeBg.sprite = timeImg[1];
        }
        RefreshVideoCnt();
        ChangeStep(UITaskCardDaysChest.Current.GetTaskStep());
        // CheckTimes runs after the step-driven layout, so its buttons (the skips on a used-up day)
        // are the ones shown.
        if (isShowClose)
        {
            CheckTimes();
        }

    }
    /// <summary>
    /// Callback passed to OpenCardRefreshDate after a claim. When either the total or the current
    /// opening count is 0, the panel closes through TaskFinished. Otherwise CheckMoveStep slides
    /// the row if the start level moved, then redraws.
    /// </summary>
    public void RefreshAll()
    {
        ShowInfo();
        if (UITaskCardDaysChest.Current.GetCanOpenCardTimes() == 0)
        {
            TaskFinished();
        }
        else
        {
            if(UITaskCardDaysChest.Current.GetCurCanOpenCardTimes() == 0)
            {
                TaskFinished();
            }
            else
            {
                CheckMoveStep();
            }
        }
    }
    void ShowInfo()
    {
        titleText.text = I2.Loc.ScriptLocalization.Get("Day " + UITaskCardDaysChest.Current.TaskProgressDay());
        levelText.text = "LV." + UITaskCardDaysChest.Current.GetCardlevel();
    }
    /// <summary>
    /// Sets the buttons without swap transitions. With no openings left, only the coin and video
    /// skip buttons appear. Otherwise exactly one of OK or Claim, chosen by CanGetReward from the
    /// last CreatorCell, pops in over 0.5 s.
    /// </summary>
    void CheckTimes()
    {
        if (UITaskCardDaysChest.Current.GetCanOpenCardTimes() == 0)
        {
            timeBg.sprite = timeImg[0];
            OkButton.SetActive(false);
            ClaimButton.SetActive(false);
            GoldButton.SetActive(true);
            VideoButton.SetActive(true);
            GoldButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
            VideoButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
        }
        else
        {
            timeBg.sprite = timeImg[1];
            OkButton.SetActive(!CanGetReward);
            ClaimButton.SetActive(CanGetReward);
            if (!CanGetReward)
            {
                OkButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
            }
            else
            {
                ClaimButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
            }
            GoldButton.SetActive(false);
            VideoButton.SetActive(false);
        }
    }
    /// <summary>
    /// Used for the Hide step and for unknown steps: only OK stays visible and the cell row is
    /// hidden.
    /// </summary>
    void HideAllCard()
    {
        OkButton.SetActive(true);
        ClaimButton.SetActive(false);
        GoldButton.SetActive(false);
        VideoButton.SetActive(false);
        cellPanel.SetActive(false);
    }
    void ShowAllCard()
    {
        cellPanel.SetActive(true);
        OnDestroyCellChild();
        CreatorCell();
    }
    /// <summary>
    /// Shows videos watched over videos needed, e.g. 1/3 with a maxVideoNum of 3, followed by the
    /// localised Unlock text.
    /// </summary>
    void RefreshVideoCnt()
    {
        VideoButtonText.text = UITaskCardDaysChest.Current.GetWatchVideoTimes() + "/" + maxVideoNum + " " + I2.Loc.ScriptLocalization.Get("Unlock");
    }
    /// <summary>
    /// Starts the looping finger hint on Claim only when the task reports a first showing, an
    /// opening is available and the panel has isShowClose set. It then calls SetNotFirstShowCard.
    /// </summary>
    void ShowGuidanceFinger()
    {
        if(UITaskCardDaysChest.Current.GetIsFirstShowCard() && UITaskCardDaysChest.Current.GetCurCanOpenCardTimes() > 0 && isShowClose)
        {
            GameObject finger = ClaimButton.transform.Find("Finger").gameObject;
            Spine.AnimationState fingerAnimationState = finger.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState;
            fingerAnimationState.ClearTracks();
            fingerAnimationState.SetAnimation(0, "finger_an", true);
            finger.GetComponent<Spine.Unity.SkeletonGraphic>().timeScale = 1.0f;
            UITaskCardDaysChest.Current.SetNotFirstShowCard();
        }
    }
    void CreatorCell()
    {
        // Step 6 shows the no-card text and builds no cells, leaving CanGetReward and
        // GetRewardIndex as the last build set them.
        if(UITaskCardDaysChest.Current.GetTaskStep() == 6)
        {
            noCardText.gameObject.SetActive(true);
            return;
        }
        noCardText.gameObject.SetActive(false);
        // Resets the x offset to 80, because the slide animations move cellPanel left by 75 units
        // per level.
        cellPanel.transform.localPosition = new Vector2(80, 0);
        int maxStageLevel = UIUserDatasMgr.getMaxStageLevel();

        UITaskCardDaysChest.UITaskCardDaysCardInfo[] cardInfo = UITaskCardDaysChest.Current.GetCardInfo();
        int nEndLevel = 0;

        int nStartTempLevel=0;
        int nEndTempLevel=0;

        SetStartLevel(maxStageLevel,out nStartLevel, out nEndLevel);

        isPlaySignAnimation = false;
        isPlayAllAnimation = false;
        // Reveal mode recomputes the window for the previous max level. If that window started
        // exactly one level earlier, the whole row slides before the cells sign; otherwise only
        // the cells sign.
        if (!isShowClose)
        {
            maxStageLevel = maxStageLevel - 1;
            SetStartLevel(maxStageLevel, out nStartTempLevel, out nEndTempLevel);
            if(nStartTempLevel+1 == nStartLevel)
            {
                isPlayAllAnimation = true;
                isPlaySignAnimation = true;
            }
            else
            {
                isPlaySignAnimation = true;
            }

            // When the previous level lies before the previous window's start, only the first cell
            // animates.
            if(maxStageLevel < nStartTempLevel)
            {
                Invoke("PlayFirstAnimation", 0.5f);
            }
            else
            {
                Invoke("PlayShowAnimation", 0.5f);
            }
            // From here on the cells are built for the previous window, so the row starts in its
            // old state and the Invoked animation ends in PlayEndShow.
            nStartLevel = nStartTempLevel;

            nEndLevel = nEndTempLevel;
        }


        CanGetReward = false;
        GetRewardIndex = 0;
        // Always nine cells, for levels nStartLevel to nStartLevel + 8; a level with no card entry
        // becomes a placeholder that gets nEndLevel.
        for (int i = nStartLevel; i != nStartLevel + 9; i++)
        {
            bool haveData = false;
            int nToCardIndex = 0;
            // Linear search for the entry whose needOpenLevel matches the level. The first CanOpen
            // match in row order sets GetRewardIndex.
            for (int j = 0; j != cardInfo.Length; j++)
            {
                if (cardInfo[j].needOpenLevel == i)
                {
                    nToCardIndex = j;
                    haveData = true;
                    if(cardInfo[j].state == UITaskCardDaysChest.CardState.CanOpen)
                    {
                        if(!CanGetReward)
                        {
                            CanGetReward = true;
                            GetRewardIndex = cardInfo[j].needOpenLevel;
                        }
                    }
                    break;
                }
            }
            GameObject cell = (GameObject)Instantiate(prefabCell);
            cell.transform.SetParent(cellPanel.transform, false);
            CardActivityCell activityCell = cell.GetComponent<CardActivityCell>();
            activityCell.nNowLevel = i;
            activityCell.maxStageLevel = maxStageLevel;
            activityCell.isPlaySignAnimation = isPlaySignAnimation;
            if (haveData)
            {
                activityCell.isTrueCard = true;
                activityCell.cardIndex = nToCardIndex;
                activityCell.SetData(cardInfo[nToCardIndex]);
                // This is GetRewardIndex as found so far, so cells left of the first openable card
                // receive 0.
                activityCell.nMinOpenLevel = GetRewardIndex;
                activityCell.GetReward = OnClaimReward;
                activityCell.tipsText = tipsText;
            }
            else
            {
                activityCell.isTrueCard = false;
                activityCell.nEndLevel = nEndLevel;
                activityCell.SetData(null);
            }
        }
    }
    /// <summary>
    /// Picks the first level of the row. It starts one below the first entry's level, moves right
    /// so the max stage level is at most three past the start, then moves left if needed to keep
    /// the first CanOpen card visible. Example: entries from level 10, max level 18, first CanOpen
    /// at 12 gives 9, then 15 because 18 - 9 &gt; 3, then 12. nEndLevel is the last entry's level.
    /// With no entries, both outputs are 0 and an error is logged.
    /// </summary>
    void SetStartLevel(int maxStageLevel,out int nStartLevel, out int nEndLevel)
    {
        UITaskCardDaysChest.UITaskCardDaysCardInfo[] cardInfo = UITaskCardDaysChest.Current.GetCardInfo();
        if (cardInfo.Length > 0)
        {
            int taskStartLevel=0;
            nStartLevel = cardInfo[0].needOpenLevel - 1;
            nEndLevel = cardInfo[cardInfo.Length - 1].needOpenLevel;
            if (maxStageLevel - nStartLevel > 3)
            {
                nStartLevel = maxStageLevel - 3;
            }
            for (int i = 0; i!= cardInfo.Length;i++)
            {
                if(cardInfo[i].state == UITaskCardDaysChest.CardState.CanOpen)
                {
                    taskStartLevel = cardInfo[i].needOpenLevel;
                    break;
                }
            }
            if(taskStartLevel > 0)
            {
                if (nStartLevel > taskStartLevel)
                {
                    nStartLevel = taskStartLevel;
                }
            }
        }
        else
        {
            Debug.LogError("SetStartLevel cardInfo Length is 0!");
            nStartLevel = 0;
            nEndLevel = 0;
        }
    }
    /// <summary>
    /// The first cell signs with offsets -75 and 0, and the row is rebuilt 0.3 s later.
    /// </summary>
    void PlayFirstAnimation()
    {
        isShowClose = true;
        CardActivityCell activityCell = cellPanel.transform.GetChild(0).GetComponent<CardActivityCell>();
        activityCell.PlaySignAnimation(-75,0);
        Invoke("PlayEndShow", 0.3f);
    }
    /// <summary>
    /// Either the slide in PlayAnimation runs first, or every cell signs at once. In both cases
    /// PlayEndShow follows 0.3 s after the signs.
    /// </summary>
    void PlayShowAnimation()
    {
        isShowClose = true;
        if(isPlayAllAnimation)
        {
            PlayAnimation();
        }
        else
        {
            for (int i = 0; i != cellPanel.transform.childCount; i++)
            {
                CardActivityCell activityCell = cellPanel.transform.GetChild(i).GetComponent<CardActivityCell>();
                activityCell.PlaySignAnimation(0, 75);
            }
            Invoke("PlayEndShow", 0.3f);
        }
    }
    /// <summary>
    /// Slides the row one level (75 units) left over 0.3 s. The completion callback replaces any
    /// earlier one on the same ItweenUI and then runs the sign animations.
    /// </summary>
    void PlayAnimation()
    {
        float posX = cellPanel.transform.localPosition.x;
        cellPanel.GetComponent<ItweenUI>().PostionXChange(posX, posX - 75, "easeOutBack", 0.3f, 0, "time");

        cellPanel.GetComponent<ItweenUI>().callBackNoKey = delegate ()
        {
            for (int i = 0; i != cellPanel.transform.childCount; i++)
            {
                CardActivityCell activityCell = cellPanel.transform.GetChild(i).GetComponent<CardActivityCell>();
                activityCell.PlaySignAnimation(0, 75);
            }
            Invoke("PlayEndShow", 0.3f);
        };
    }
    /// <summary>
    /// Recomputes the start level into a local that hides the field. If the start moved right, e.g.
    /// from 12 to 14, MoveStep becomes 2 and the slide starts after 0.6 s. If it stayed or moved
    /// left, MoveStep is 0 and the row redraws now.
    /// </summary>
    void CheckMoveStep()
    {
        int maxStageLevel = UIUserDatasMgr.getMaxStageLevel();

        int nStartLevel = 0;
        int nEndLevel = 0;

        SetStartLevel(maxStageLevel, out nStartLevel, out nEndLevel);

        MoveStep = 0;
        if (this.nStartLevel < nStartLevel)
        {
            MoveStep = nStartLevel - this.nStartLevel;
        }
        if(MoveStep > 0)
        {
            Invoke("PlayMoveAction", 0.6f);
        }
        else
        {
            PlayEndShow();
        }
    }
    int MoveStep = 0;
    /// <summary>
    /// Slides 75 units per level, so a MoveStep of 2 moves 150 units, then redraws when the tween
    /// completes.
    /// </summary>
    void PlayMoveAction()
    {
        float posX = cellPanel.transform.localPosition.x;
        cellPanel.GetComponent<ItweenUI>().PostionXChange(posX, posX - 75* MoveStep, "easeOutBack", 0.3f, 0, "time");

        cellPanel.GetComponent<ItweenUI>().callBackNoKey = delegate ()
        {
            PlayEndShow();
        };
    }
    /// <summary>
    /// Final redraw after any animation. CreatorCell must run before RefreshButtonState, because it
    /// sets the CanGetReward value that the button layout reads.
    /// </summary>
    void PlayEndShow()
    {
        OnDestroyCellChild();
        CreatorCell();
        RefreshButtonState();
    }
    /// <summary>
    /// Unlike CheckTimes, this keeps both OK and Claim active and swaps them by scale. With no
    /// openable card and Claim at scale 1, Claim shrinks while OK grows after 0.3 s. With an
    /// openable card and Claim at scale 0, Claim grows and the finger hint is tried 1.1 s later.
    /// The scale checks compare exactly against 1 and 0, the tween end values.
    /// </summary>
    void RefreshButtonState()
    {
        if(UITaskCardDaysChest.Current.GetCanOpenCardTimes() == 0)
        {
            timeBg.sprite = timeImg[0];
            OkButton.SetActive(false);
            ClaimButton.SetActive(false);
            GoldButton.SetActive(true);
            VideoButton.SetActive(true);
            GoldButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
            VideoButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
        }
        else
        {
            timeBg.sprite = timeImg[1];
            OkButton.SetActive(true);
            ClaimButton.SetActive(true);
            if (!CanGetReward)
            {
                if (ClaimButton.transform.localScale.x == 1)
                {
                    ClaimButton.GetComponent<ItweenUI>().ScaleChange(1, 0, "linear", 0.5f, 0);
                    OkButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0.3f);
                }
                else
                {
                    OkButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
                }
            }
            else
            {
                if (ClaimButton.transform.localScale.x == 0)
                {
                    ClaimButton.GetComponent<ItweenUI>().ScaleChange(0, 1, "easeOutBack", 0.5f, 0);
                    Invoke("ShowGuidanceFinger", 1.1f);
                }
               
            }
            GoldButton.SetActive(false);
            VideoButton.SetActive(false);
        }
    }
    void OnDestroyCellChild()
    {
        // Walks backwards so that a removal never shifts a child not yet visited. DestroyImmediate
        // empties childCount at once, unlike Destroy, which waits for the end of the frame, so a
        // rebuilt row holds only new cells.
        for (int i = cellPanel.transform.childCount - 1; i != -1; i--)
        {
            DestroyImmediate(cellPanel.transform.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Splits the remaining seconds into hh:mm:ss: 3725.4 gives 1 h, 2 min and 5 s, shown as
    /// 01:02:05. Hours do not wrap at 24, so 90000 s shows 25:00:00.
    /// </summary>
    void RefreshTime()
    {
        float totalSecond = UITaskCardDaysChest.Current.GetCountDown();
        int hour = Mathf.FloorToInt(totalSecond) / 3600;
        int minute = Mathf.FloorToInt(totalSecond % 3600) / 60;
        int second = Mathf.FloorToInt(totalSecond % 3600) % 60;

        string h = string.Format("{0:D2}", hour);
        string m = string.Format("{0:D2}", minute);
        string s = string.Format("{0:D2}", second);
        timeText.text = h + ":" + m + ":" + s;
    }
    /// <summary>
    /// Any step value outside the four named ones shows dashes and hides the row.
    /// </summary>
    void ChangeStep(int step)
    {
        switch (step)
        {
            case (int)UITaskCardDaysChest.TaskStep.Hide:
                RefreshTime();
                HideAllCard();
                break;
            case (int)UITaskCardDaysChest.TaskStep.Show:
                RefreshTime();
                ShowAllCard();
                break;
            case (int)UITaskCardDaysChest.TaskStep.Finish:
                timeText.text = "00:00:00";
                break;
            case (int)UITaskCardDaysChest.TaskStep.Default:
                RefreshTime();
                break;
            default:
                timeText.text = "--:--:--";
                HideAllCard();
                break;

        }
    }
    /// <summary>
    /// Mirrors every subscription made in Start and OnWatchVideo, so a destroyed panel is not
    /// called. It also brings back the side menu hidden in Start.
    /// </summary>
    void OnDestroy()
    {
        UITaskCardDaysChest task = UITaskCardDaysChest.Current;
        task.eventRefreshCountDown -= RefreshTime;
        task.eventChangeStep -= ChangeStep;
        task.eventBuySucceed -= RefreshBuySucceed;
        task.eventTaskFinished -= TaskFinished;
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        TSingleton<EventSystem>.S.Send(eUILevelMapMessage.SHOW_SIDE_MENU);
    }
    /// <summary>
    /// ButtonEnterTask is called before the exit animation, whose finish callback destroys the
    /// panel.
    /// </summary>
    public void OnClose()
    {
        SaSFX.Current.PlayButtonClose();
        UITaskCardDaysChest.Current.ButtonEnterTask();
        bgAnimation.finishCall = OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation();
    }
    public void OnClaimReward()
    {
        SaSFX.Current.PlayButtonSound();

        GameObject finger = ClaimButton.transform.Find("Finger").gameObject;
        if (finger.activeSelf)
        {
            finger.SetActive(false);
        }
        // GetRewardIndex is 0 when the drawn row had no openable card, and the tap then does
        // nothing. The matching cell shows Open at once, and RefreshAll runs as the data callback.
        if (GetRewardIndex > 0)
        {
            for(int i =0;i != cellPanel.transform.childCount; i++)
            {
                CardActivityCell card = cellPanel.transform.GetChild(i).GetComponent<CardActivityCell>();
                if (card.nNowLevel == GetRewardIndex)
                {
                    int index = card.cardIndex;
                    card.ShowCardState(UITaskCardDaysChest.CardState.Open, false);
                    UITaskCardDaysChest.Current.OpenCardRefreshDate(GetRewardIndex,RefreshAll,index);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// ChangeState clears IsClick after 2 s even if no ad shows. When an ad does show, the video
    /// button is disabled as well, and OpenButton re-enables it after 2 s unless OnVideoDismiss
    /// does it first.
    /// </summary>
    public void OnWatchVideo()
    {
        if (IsClick)
        {
            return;
        }
        IsClick = true;
        Invoke("ChangeState", 2);
        SaSFX.Current.PlayButtonSound();
        string token = DGSta.GetToken(DGSta.AdScenes.RefreshCouponCenter);
        if (SaAdManagers.GetInstance().ShowVideoAd(token))
        {
            VideoButton.GetComponent<Button>().interactable = false;
            Invoke("OpenButton", 2f);
            // Removed before subscribing and again in OnVideoDismiss, so a repeat tap never adds it
            // twice and each ad result is handled once.
            SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
            SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
        }
    }
    /// <summary>
    /// Ends the same way as OnExitAnimationFinish, but without the exit animation.
    /// </summary>
    void TaskFinished()
    {
        transform.parent = null;
        if (closeCallBack != null)
        {
            closeCallBack();
        }
        Destroy(gameObject);
    }
    void OpenButton()
    {
        VideoButton.GetComponent<Button>().interactable = true;
        IsClick = false;
    }
    void OnVideoDismiss(bool result)
    {
        // Cancels the pending 2 s OpenButton from OnWatchVideo before re-enabling the button
        // directly.
        CancelInvoke("OpenButton");
        OpenButton();
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        // A failed or skipped ad unlocks nothing; the button was re-enabled by OpenButton above.
        if (result)
        {
            IsClick = false;
            // OpenNextDayTask gets true here and false from the coin purchase in OnPayBuy.
            UITaskCardDaysChest.Current.OpenNextDayTask(true);
            RefreshVideoCnt();
        }
    }
    /// <summary>
    /// With enough coins, the price is deducted, the next day is opened and the payment is
    /// recorded, and IsClick stays set until RefreshBuySucceed clears it. Without enough coins,
    /// IsClick is cleared at once and the purchase panel for pageId opens.
    /// </summary>
    public void OnPayBuy()
    {
        if (IsClick)
        {
            return;
        }
        IsClick = true;
        SaSFX.Current.PlayButtonSound();
        if (UIUserDatasMgr.GetInstance().Coins >= coinNum)
        {
            UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins - coinNum, true, true);
            UITaskCardDaysChest.Current.OpenNextDayTask(false);
            SaStaRecord.OnPay(coinNum, 51, DGSta.IapType.Coins, pageId, UIUserDatasMgr.GetCurrentStageLevel());
        }
        else
        {
            ChangeState();
            SaUIMgr.Current.showIAPPanel(pageId);
        }
    }
    void ChangeState()
    {
        IsClick = false;
    }
    /// <summary>
    /// Handler for the task's purchase event. It clears the click guard and redraws the clock,
    /// title, row and buttons, using CheckTimes rather than the swapping RefreshButtonState.
    /// </summary>
    void RefreshBuySucceed()
    {
        ChangeState();
        RefreshTime();
        ShowInfo();
        OnDestroyCellChild();
        CreatorCell();
        CheckTimes();
    }
    //退出动画
    private void OnExitAnimationFinish()
    {
        // Set as bgAnimation.finishCall in OnClose, so this runs once the exit animation ends.
        if (closeCallBack != null) {
            closeCallBack();
        }
        Destroy(this.gameObject);
    }
}

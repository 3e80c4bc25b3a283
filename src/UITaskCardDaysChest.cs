/*
 * Runs a multi-day card chest task in which each round gives the player seven cards to open, each
 * unlocked by clearing a set number of levels past the level where the round began. Nearly all
 * progress lives in PlayerPrefs, so the same values survive restarts: the day counter, remaining
 * openings, card states, the accept level and rewards. Control enters through the start or
 * app-launch notification, which calls EnterTask (step 0 to 1). Then LevelCompletedProcess unlocks
 * cards, OpenCardRefreshDate spends them, and OnUpdateTime, once the countdown has passed, either
 * starts the next day with ReSetTaskDate or ends the task with CloseTask. GetCardAwadsInfo builds
 * the nine-slot reward grid from a JSON table.
 */
using System.Collections.Generic;
using DG;
using DG.Tweening;
using LitJson;
using Ixberex;
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;

public class UITaskCardDaysChest : UICoinsTask
{
    /// <summary>
    /// The code reads and writes steps as raw ints (0, 1, 2, 3 and 6) through GetTaskStep and
    /// SetTaskStep rather than through this enum.
    /// </summary>
    public enum TaskStep { Default = 0, Show = 1, Finish = 3, Hide = 6 }

    /// <summary>
    /// Runtime view of one card, rebuilt by LoadCardDaysCardInfo; needOpenLevel also serves as the
    /// PlayerPrefs key for the card's persisted state.
    /// </summary>
    public class UITaskCardDaysCardInfo
    {
        public int needOpenLevel;//需要达到的通关关卡
        public CardState state;
    }

    /// <summary>
    /// These numbers are what SetCardState stores; GetCardState returns 0 for a key that was never
    /// written, so an unseen card reads as CanNotOpen.
    /// </summary>
    public enum CardState
    {
        CanNotOpen = 0,//不可开启
        CanOpen = 1,//可开启
        Open = 2,//已开启
        Lock = 3,//锁上的
    }

    public delegate void EventDelegate();

    /// <summary>
    /// A plain field, not an event: each OpenCardRefreshDate call replaces it with its own
    /// callback, which CloseCallBack later invokes.
    /// </summary>
    public UITaskCardDaysChest.EventDelegate eventRefreshDataSucceed;

    /// <summary>
    /// Raised each time a new day starts through ReSetTaskDate, either from OnUpdateTime or from
    /// OpenNextDayTask.
    /// </summary>
    public event UITaskCardDaysChest.EventDelegate eventBuySucceed;

    /// <summary>
    /// Set by LevelCompletedProcess when the player reaches the stored target level while card
    /// openings remain.
    /// </summary>
    protected bool _hasEndProgressUI;

    protected List<int> _openLevels;

    /// <summary>
    /// Null until LoadCardDaysCardInfo runs from OnStart, EnterTask or ReSetTaskDate;
    /// RefreshCardInfo dereferences it without a check.
    /// </summary>
    protected UITaskCardDaysCardInfo[] m_cardInfo;

    /// <summary>
    /// Together with BlackPanel, this is created by GuidancePointCardButton and destroyed and
    /// nulled by OnClickStart.
    /// </summary>
    private GameObject mapButton;

    private GameObject BlackPanel;

    public static UITaskCardDaysChest Current
    {
        get
        {
            // The as-cast yields null when the task registered under this id is not of this type.
            return UITasksMgr.GetInstance().GetTaskById(302) as UITaskCardDaysChest;
        }
    }



    public UITaskCardDaysChest()
    {
        taskId = 302;
        taskName = "UITaskCardDays";
        taskMinLevel = SaGameConfig.GetCoinsTaskOpenLevel();
        isCountDown = true;
    }

    public override void OnAccept()
    {
        base.OnAccept();
        // Stores the time setting, then sets the round length to 4 days, which overrides the
        // default of 7 that GetTaskDay returns when no value is stored.
        SetConfig(86400);
        SetTaskDay(4);
    }

    public override void OnStart()
    {
        base.OnStart();
        // Card info is loaded before OnUpdateTime, which may rebuild it again through
        // ReSetTaskDate.
        LoadCardDaysCardInfo();
        OnUpdateTime();
    }

    public override void OnRestart()
    {
        base.OnRestart();
        OnUpdateTime();
    }
    public override void OnCheckPushRetain()
    {
        CheckNotificationRetain();
    }
    public override void OnUpdateTime()
    {
        // Acts only with a valid server time and only in step 1 or 6. After the countdown is
        // reached the step becomes 2. Then, when GetExpireTime() is non-negative, the task closes
        // on its last day or else moves to the next day. Example: on day 4 of 4 CloseTask runs; on
        // day 2 ReSetTaskDate moves to day 3 and raises eventBuySucceed.
        base.OnUpdateTime();
        if (!SaTime.Current.IsTimeValid)
        {
            return;
        }
        if (GetTaskStep() == 1 || GetTaskStep() == 6)
        {
            long countDownFireDate = UITasksMgr.GetInstance().GetCountDownFireDate(taskId);
            double serverTime = SaTime.Current.ServerTime;
            if (countDownFireDate <= serverTime)
            {
                // If the expiry branch below also runs, its SetTaskStep call (1 in ReSetTaskDate,
                // 3 in CloseTask) replaces this 2.
                SetTaskStep(2);
            }
            if (GetExpireTime() >= 0)
            {
                if (this.TaskProgressDay() >= this.GetTaskDay())
                {
                    CloseTask();
                }
                else
                {
                    ReSetTaskDate();
                    eventBuySucceed?.Invoke();
                }
            }
        }

    }

    private void SetIsOpenTask(int boolIndex)
    {
        // Set to 1 when either notification is shown, and reset to 0 by RefreshAllInfo;
        // GetIsOpenTask treats only 1 as true.
        PlayerPrefs.SetInt("Task_" + taskName + "_PresentButtonTransform", boolIndex);
        SaAppMgr.SavePrefs();
    }

    private bool GetIsOpenTask()
    {
        int index = PlayerPrefs.GetInt("Task_" + taskName + "_PresentButtonTransform", 0);
        return index == 1 ? true : false;
    }

    public override bool hasBackToMapProgressUI
    {
        get
        {
            // The back-to-map progress UI is reported only when the user setting is on and the
            // task has been opened through a notification.
            bool isShow = UIUserDatasMgr.GetShowLevelUpProcess();

            if (isShow)
            {
                return GetIsOpenTask();
            }
            return false;
        }
    }

    public override void ShowBackToMapProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowBackToMapProgressUI(finishedCallback);

        // Completes at once after the base call, so this task shows no back-to-map UI of its own.
        finishedCallback();

    }


    private void GuidancePointCardButton()
    {
        // Shows a dimmed panel with localized text and lowers its "Image" child by 40 units. It
        // then clones the current task button onto the scaled canvas at the same position,
        // animates the clone's "Finger" child and wires the clone's two callbacks.
        // currentTaskButton must exist, and the clone must have a "Finger" child and a
        // UITaskCardActivityButton.
        BlackPanel = SaUIMgr.Current.showBackPanel();
        BlackPanelShowAni BlackPanelAni = BlackPanel.GetComponent<BlackPanelShowAni>();
        BlackPanelAni.ShowAnimation();
        string messInfo = ScriptLocalization.Get("Youve got a chest Go to open it now");
        BlackPanelAni.SetTextInfo(messInfo);
        mapButton = GameObject.Instantiate(currentTaskButton.gameObject);
        mapButton.transform.SetParent(CRScaleCanvas.Canvas, false);
        mapButton.transform.position = currentTaskButton.transform.position;
        GameObject midButton = BlackPanel.transform.Find("Image").gameObject;
        Vector3 pos = midButton.transform.localPosition;
        midButton.transform.localPosition = new Vector3(pos.x, pos.y - 40, pos.z);
        GameObject fingerImg = mapButton.transform.Find("Finger").gameObject;
        TaskMapLogic.Current.ShowObjAni(fingerImg);
        UITaskCardActivityButton cardButton = mapButton.GetComponent<UITaskCardActivityButton>();
        cardButton.call = OnClickStart;
        cardButton.call2 = ButtonCall;
    }

    private void OnClickStart()
    {

        // Releases the tutorial overlay; the references are nulled so that a later call does not
        // touch destroyed objects.
        GameObject.Destroy(mapButton.gameObject);
        GameObject.Destroy(BlackPanel);
        mapButton = null;
        BlackPanel = null;
    }

    private void ButtonCall()
    {
        showBackToMapProgressUICallback();
    }

    public override bool hasEndProgressUI
    {
        get
        {
            return false;
        }
    }

    public override void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);

        // The card panel opens with false here; when it closes, ShowEndProgressUIEndCallback
        // continues the end-progress chain.
        SaUIMgr.Current.ShowCardActivityPanel(ShowEndProgressUIEndCallback, false);
    }

    private void ShowEndProgressUIEndCallback()
    {
        showEndProgressUICallback();
    }

    protected override void ClearData()
    {
        base.ClearData();
        // After the base clears its data, RefreshAllInfo resets the day counter, the remaining
        // openings, the card level counter and the opened flag.
        RefreshAllInfo();
    }

    private void SetConfig(int time, List<int> arg1 = null, List<int> arg2 = null)
    {
        // The time is written both to PlayerPrefs and to _taskTime, then saved immediately.
        PlayerPrefs.SetInt("Task_" + taskId + "_Time", time);
        _taskTime = time;
        SaAppMgr.SavePrefs();
    }

    #region 开始推送
    public override bool hasTaskButtonInMap
    {
        get
        {
            // The map button is hidden once the task is finished (step 3); otherwise it appears
            // only after the start notification has been recorded.
            if (GetTaskStep() == 3)
            {
                return false;
            }
            return UITasksMgr.GetInstance().GetStartNotificationShowed(taskId);
        }
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            // Tracing the checks gives true exactly when the step is 0: every other step ends in
            // false, whether or not the notification was shown and whatever the time validity.
            if (GetTaskStep() == 0)
            {
                return true;
            }
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            {
                return false;
            }
            if (!SaTime.Current.IsTimeValid)
            {
                return false;
            }
            if (GetTaskStep() != 0)
            {
                return false;
            }
            return true;
        }
    }

    public override bool hasStartNotificationUI
    {
        get
        {
            // As with the launch variant, the result is true only when the step is 0.
            if (GetTaskStep() == 0)
            {
                return true;
            }
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            {
                return false;
            }
            if (GetTaskStep() != 0)
            {
                return false;
            }
            return true;
        }
    }

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        // Marks the task as opened and the notification as shown before anything is displayed. It
        // then shows the new-feature panel, whose close runs ShowAppCardActivityPanel.
        SetIsOpenTask(1);
        UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);

        NewGainInfo info = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 24);
        GameObject iconPrefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "UITaskCard");

        SaUIMgr.Current.showNewElementPanel(info, iconPrefab, null, ShowAppCardActivityPanel);
    }

    private void ShowAppCardActivityPanel()
    {
        // EnterTask acts only from step 0. The open notification is scheduled only if the task now
        // sits in step 1. The card panel's close then finishes the app-launch chain.
        EnterTask();
        if (GetTaskStep() == 1)
        {
            UITasksMgr.GetInstance().SetupCoinsTaskOpenNotification(taskId);
        }
        SaUIMgr.Current.ShowCardActivityPanel(ShowAppLaunchNotificationUIFinished, true);
    }

    private void ShowAppLaunchNotificationUIFinished()
    {
        showAppLaunchNotificationUICallback();
    }

    public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);
        SetIsOpenTask(1);
        UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);
        // Unlike the app-launch path, this also broadcasts HIDE_LEVEL_GIFTBOX with the task's
        // minimum level.
        Ixberex.TSingleton<Ixberex.EventSystem>.S.Send(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, taskMinLevel);

        NewGainInfo info = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 24);
        GameObject iconPrefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "UITaskCard");

        SaUIMgr.Current.showNewElementPanel(info, iconPrefab, null, ShowCardActivityPanel);
    }

    private void ShowCardActivityPanel()
    {
        // This mirrors ShowAppCardActivityPanel but ends the start-notification chain instead.
        EnterTask();
        if (GetTaskStep() == 1)
        {
            UITasksMgr.GetInstance().SetupCoinsTaskOpenNotification(taskId);
        }
        SaUIMgr.Current.ShowCardActivityPanel(ShowLaunchNotificationUIFinished, true);
    }

    private void ShowLaunchNotificationUIFinished()
    {
        showStartNotificationUICallback();
    }

    public void OpenNextDayTask(bool isWatchVideo)
    {
        // Without a video the next day starts at once. With videos, each call counts one view, and
        // the day advances only when the count equals the required number. Example: if 3 views are
        // needed, the third call advances, and ReSetTaskDate then resets the count to 0.
        if (isWatchVideo)
        {
            SetWatchVideoTimes(GetWatchVideoTimes() + 1);
            if (GetWatchVideoTimes() == SaS3.GetDigChestsSkipNeedVideos())
            {
                ReSetTaskDate();
                eventBuySucceed?.Invoke();
            }
        }
        else
        {
            ReSetTaskDate();
            eventBuySucceed?.Invoke();
        }
    }

    #endregion

    public override void LevelCompletedProcess()
    {
        // Each CanNotOpen card whose needOpenLevel is at or below the max stage becomes CanOpen,
        // is persisted as 1, and adds one to the current-openable counter. Example: with accept
        // level 10 the need levels are 12, 14, 16, 18, 20, 22 and 25, so reaching max stage 15
        // unlocks two cards.
        if (m_cardInfo != null)
        {
            for (int i = 0; i != m_cardInfo.Length; i++)
            {
                if (m_cardInfo[i].state == CardState.CanNotOpen && m_cardInfo[i].needOpenLevel <= UIUserDatasMgr.getMaxStageLevel())
                {
                    SetCardState(m_cardInfo[i].needOpenLevel, 1);
                    m_cardInfo[i].state = CardState.CanOpen;
                    SetCurCanOpenCardTimes(GetCurCanOpenCardTimes() + 1);
                }
            }
        }

        // The unlock pass above runs even before the task is entered; the target-level tracking
        // below does not.
        if (GetTaskStep() == 0) return;



        // When the player plays exactly the stored target level, the end UI is flagged only if
        // openings remain, and the target moves to the current max stage.
        if (UIUserDatasMgr.GetCurrentStageLevel() == GetTaskNextTargetLevel())
        {
            if (GetCanOpenCardTimes() > 0)
            {
                this._hasEndProgressUI = true;
            }
            else
            {
                this._hasEndProgressUI = false;
            }
            SetTaskNextTargetLevel(UIUserDatasMgr.getMaxStageLevel());
        }
        else
        {
            this._hasEndProgressUI = false;
        }

    }

    /// <summary>
    /// 开启卡牌后刷新界面
    /// </summary>
    /// <param name="cardId"></param>
    /// <param name="RefreshDataSucceed"></param>
    public void OpenCardRefreshDate(int cardId, EventDelegate RefreshDataSucceed, int cardIndex)
    {

        eventRefreshDataSucceed = RefreshDataSucceed;
        if (GetCardState(cardId) != (int)CardState.Open)
        {
            SetCardlevel();
            SetCanOpenCardTimes();
            SetCardState(cardId, 2);
            SetCurCanOpenCardTimes(GetCurCanOpenCardTimes() - 1);
        }


        if (GetCanOpenCardTimes() == 0)
        {
            SetTaskStep(6);
        }
        RefreshCardInfo();
        SaUIMgr.Current.SetUITaskCardDayGetChestPanel(CloseCallBack, cardIndex);
    }

    /// <summary>
    ///  刷新关卡卡牌状态
    /// </summary>
    private void RefreshCardInfo()
    {
        // Re-reads every card's persisted state, so m_cardInfo must already be loaded.
        for (int i = 0; i != m_cardInfo.Length; i++)
        {
            m_cardInfo[i].state = (CardState)GetCardState(m_cardInfo[i].needOpenLevel);
        }
    }

    private void CloseCallBack()
    {
        // Runs the callback stored by OpenCardRefreshDate, then closes the task when no openings
        // remain on the last day of the round.
        eventRefreshDataSucceed?.Invoke();
        if (GetCanOpenCardTimes() == 0 && this.TaskProgressDay() == GetTaskDay())
        {
            CloseTask();
        }
    }

    public void CloseTask()
    {
        // Steps run in this order: mark finished (3), notify the base and the manager, then
        // ClearData, which resets the persisted counters through RefreshAllInfo.
        SetTaskStep(3);
        TaskFinished();
        UITasksMgr.GetInstance().SetTaskIsFinished(taskId, false);
        UITasksMgr.GetInstance().OnCoinsTaskCompleted(taskId, false);
        ClearData();
    }

    /// <summary>
    /// 重置数据
    /// </summary>
    public void ReSetTaskDate()
    {
        // The day advances, but not past the round length. Video and current-openable counts
        // reset, a new countdown is set from the server time, and the accept level moves to the
        // max stage. The accept level must be set before LoadCardDaysCardInfo because need levels
        // are offsets from it. On the final day this task's bonus notifications are cleared and
        // the next coin task's open notification is scheduled instead.
        SetTaskProgressDay();
        SetWatchVideoTimes(0);
        SetCurCanOpenCardTimes(0);
        UITasksMgr.GetInstance().SetCountDownFireDate(taskId, (long)SaTime.Current.ServerTime + GetActivityTime());
        SetTaskAcceptLevel(UIUserDatasMgr.getMaxStageLevel());
        InitCanOpenCardTimes();
        ClearCardAwadInfo();
        LoadCardDaysCardInfo();
        SetTaskStep(1);
        if (this.TaskProgressDay() == GetTaskDay())
        {
            UITasksMgr.GetInstance().ClearCoinsTaskBonusNotifications(taskId);
           int nextTaskId = UITasksMgr.GetInstance().GetNextCoinsTaskId();
           UITasksMgr.GetInstance().SetupCoinsTaskOpenNotification(nextTaskId);
        }
        else
        {
            UITasksMgr.GetInstance().SetupCoinsTaskOpenNotification(taskId);
        }
    }

    public void ButtonEnterTask()
    {
        // Returns early in any step but 0; EnterTask's result is not used.
        if (GetTaskStep() != 0)
        {
            return;
        }
        
        EnterTask();
    }

    public override bool EnterTask()
    {
        // From step 0 with a valid server time, this records the accept level and next target as
        // the max stage, loads the cards, starts the countdown and moves to step 1. Without a
        // valid time it stays at step 0 and returns false.
        if (GetTaskStep() != 0)
        {
            return false;
        }
        if (SaTime.Current.IsTimeValid)
        {
            SetTaskAcceptLevel(UIUserDatasMgr.getMaxStageLevel());
            SetTaskNextTargetLevel(UIUserDatasMgr.getMaxStageLevel());
            LoadCardDaysCardInfo();
            UITasksMgr.GetInstance().SetCountDownFireDate(taskId, (long)SaTime.Current.ServerTime + GetActivityTime());
            SetTaskStep(1);
            return true;
        }
        SetTaskStep(0);
        return false;
    }

    /// <summary>
    /// 设置接受任务时的关卡
    /// </summary>
    /// <param name="level"></param>
    private void SetTaskAcceptLevel(int level)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_AcceptLevel", level);
        SaAppMgr.SavePrefs();
    }

    private void SetTaskNextTargetLevel(int level)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_NextTargetLevel", level);
        SaAppMgr.SavePrefs();
    }

    private int GetTaskNextTargetLevel()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_NextTargetLevel", 0);
    }

    /// <summary>
    /// 刷新所有数据
    /// </summary>
    public void RefreshAllInfo()
    {
        // Sets the day to 1, the remaining openings to 7, the card level counter to 1, the
        // current-openable count to 0 and the opened flag to 0.
        PlayerPrefs.SetInt("Task_" + taskId + "TaskProgressDay", 1);
        InitCanOpenCardTimes();
        PlayerPrefs.SetInt("Task_" + taskId + "_Levels", 1);
        SetCurCanOpenCardTimes(0);
        SetIsOpenTask(0);
    }

    /// <summary>
    /// 设置当前任务进入时间
    /// </summary>
    public void SetTaskProgressDay()
    {
        // The day stops at the round length: with 4 days, day 4 stays 4.
        if (this.TaskProgressDay() != GetTaskDay()) PlayerPrefs.SetInt("Task_" + taskId + "TaskProgressDay", this.TaskProgressDay() + 1);
    }

    /// <summary>
    /// 初始化开启卡牌次数
    /// </summary>
    public void InitCanOpenCardTimes()
    {
        PlayerPrefs.SetInt("Task_" + taskId + "CanOpenCard", GetOpenCardTotal());
    }

    /// <summary>
    /// 设置剩余可开启卡牌数量
    /// </summary>
    private void SetCanOpenCardTimes()
    {
        // Defaults to 7 when unset, so the first call stores 6; there is no lower bound.
        int canOpenCardTimes = PlayerPrefs.GetInt("Task_" + taskId + "CanOpenCard", GetOpenCardTotal());
        PlayerPrefs.SetInt("Task_" + taskId + "CanOpenCard", (canOpenCardTimes - 1));
    }

    /// <summary>
    /// 获取接受任务时的关卡
    /// </summary>
    public int GetTaskAcceptLevel()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_AcceptLevel", 0);
    }

    /// <summary>
    /// 任务进度
    /// </summary>
    /// <returns></returns>
    public virtual int TaskProgressDay()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "TaskProgressDay", 1);
    }



    /// <summary>
    /// 需要通过的关卡
    /// </summary>
    /// <returns></returns>
    public List<int> OpenCardNeededLevels()
    {
        // Built once with seven offsets, matching GetOpenCardTotal; LoadCardDaysCardInfo indexes
        // the list up to that total, so it must not be shorter.
        if (_openLevels == null)
        {
            _openLevels = new List<int>();
            _openLevels.Add(2);
            _openLevels.Add(4);
            _openLevels.Add(6);
            _openLevels.Add(8);
            _openLevels.Add(10);
            _openLevels.Add(12);
            _openLevels.Add(15);
        }
        return _openLevels;
    }

    /// <summary>
    /// 当前关卡
    /// </summary>
    /// <returns></returns>
    public int GetCardlevel()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_Levels", 1);
    }

    /// <summary>
    /// 设置当前进入关卡
    /// </summary>
    public void SetCardlevel()
    {
        // This counter starts at 1 and goes up by one for each first-time card opening.
        PlayerPrefs.SetInt("Task_" + taskId + "_Levels", GetCardlevel() + 1);
    }



    /// <summary>
    /// 获取开启的卡牌数量
    /// </summary>
    /// <returns></returns>
    public int GetOpenCardTotal()
    {
        return 7;
    }

    /// <summary>
    /// 每轮活动天数
    /// </summary>
    /// <returns></returns>
    private int GetTaskDay()
    {
        // The default is 7 when nothing is stored; OnAccept writes 4.
        return PlayerPrefs.GetInt("Task_" + taskId + "Day", 7);
    }

    /// <summary>
    /// 设置天数
    /// </summary>
    /// <param name="day"></param>
    private void SetTaskDay(int day)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "Day", day);
    }

    /// <summary>
    /// 获取剩余可开启卡牌数量
    /// </summary>
    /// <returns></returns>
    public int GetCanOpenCardTimes()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "CanOpenCard", GetOpenCardTotal());
    }

    /// <summary>
    /// 获取当前看视频次数
    /// </summary>
    /// <returns></returns>
    public int GetWatchVideoTimes()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "WatchVideo", 0);
    }

    /// <summary>
    /// 设置看视频次数
    /// </summary>
    /// <param name="times"></param>
    public void SetWatchVideoTimes(int times)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "WatchVideo", times);
    }

    public int GetCardState(int CardId)
    {
        // The key holds only the card id (a need level), with no task id.
        return PlayerPrefs.GetInt("Task_" + CardId + "GetCardState", 0);
    }

    public void SetCardState(int CardId, int state)
    {
        PlayerPrefs.SetInt("Task_" + CardId + "GetCardState", state);
    }

    public UITaskCardDaysCardInfo[] GetCardInfo()
    {
        return m_cardInfo;
    }

    private void LoadCardDaysCardInfo()
    {
        // The call fills the _openLevels field, which the loop below reads directly. Each need
        // level is the accept level plus the offset for that slot.
        List<int> openLevels = OpenCardNeededLevels();
        m_cardInfo = new UITaskCardDaysCardInfo[GetOpenCardTotal()];

        int currentLevel = GetTaskAcceptLevel();

        for (int i = 0; i != m_cardInfo.Length; i++)
        {
            m_cardInfo[i] = new UITaskCardDaysCardInfo();
            m_cardInfo[i].needOpenLevel = currentLevel + _openLevels[i];
            m_cardInfo[i].state = (CardState)GetCardState(m_cardInfo[i].needOpenLevel);
        }
    }

    /// <summary>
    /// 获取当前用户能开启卡牌数量
    /// </summary>
    /// <returns></returns>
    public int GetCurCanOpenCardTimes()
    {
        // The key has no task id prefix, unlike the other counters.
        return PlayerPrefs.GetInt("curCanOpenCardTimes", 0);
    }

    /// <summary>
    /// 设置当前用户能开启卡牌数量
    /// </summary>
    /// <param name="times"></param>
    private void SetCurCanOpenCardTimes(int times)
    {
        PlayerPrefs.SetInt("curCanOpenCardTimes", times);
    }

    /// <summary>
    /// 判断主界面是否播放那三个界面
    /// </summary>
    /// <returns></returns>
    public int GetIsFirstShowDouble()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "IsFirstShow", 0);
    }

    public void SetIsFirstShowDouble(int times)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "IsFirstShow", times);
    }

    public bool GetIsFirstShowCard()
    {
        // Reads as true until SetNotFirstShowCard writes 0.
        int isfirst = PlayerPrefs.GetInt("Task_" + taskId + "IsFirstShowCard", 1);
        return isfirst == 1 ? true : false;
    }

    public void SetNotFirstShowCard()
    {
        PlayerPrefs.SetInt("Task_" + taskId + "IsFirstShowCard", 0);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// 检查部分未完成的定时推送
    /// </summary>
    private void CheckNotificationRetain()
    {
        // Proceeds if push is open or the user was informed. It then checks seven retained notices
        // with ids 11015, 11115, and so on up to 11615, against the local Unix time.
        if (!SaPush.IsOpen && !SaPush.IsInformed)
        {
            return;
        }

        double localNow = DG.Utils.ConvertToUnixTimestamp(DateTime.Now);

        for (int i = 0; i < 7; i++)
        {
            int index = 11000 + i * 100 + 15;
            SaPush.CheckRetain(index, DGSta.NoticeType.DrawCard, localNow);
        }
    }


    /// <summary>
    /// One row of the CardTaskInfo table, read by round index in GetCardAwadsInfo.
    /// </summary>
    private class CardDrawInfo
    {
        public int round;
        public int coinsNum;
        public float coinsProp;
        public int coinsMin;
        public int coinsMax;
        public int itemType;
    }

    private List<CardDrawInfo> allCardDrawInfo = null;

    /// <summary>
    /// 获取每一轮的卡牌组合
    /// </summary>
    /// <returns></returns>
    private List<CardDrawInfo> GetAllCardDrawInfo()
    {
        // Loaded once and cached, even when empty. Empty text or a non-array leaves the list
        // empty, and every round index is then out of range.
        if (allCardDrawInfo == null)
        {
            allCardDrawInfo = new List<CardDrawInfo>();
            TextAsset textAsset = UIDatasMgr.GetInstance().LoadTextAsset("CardTaskInfo");
            string text = textAsset.text;
            if (text != null && text.Length > 0)
            {
                JsonData jd = JsonMapper.ToObject(text);
                if (jd.IsArray)
                {
                    for (int i = 0; i != jd.Count; i++)
                    {
                        JsonData temp = jd[i];
                        CardDrawInfo cardDrawInfo = new CardDrawInfo();
                        cardDrawInfo.round = JsonHelper.GetInt(temp, "Round");
                        cardDrawInfo.coinsNum = JsonHelper.GetInt(temp, "CoinsNum");
                        cardDrawInfo.coinsProp = JsonHelper.GetFloat(temp, "CoinProp");
                        cardDrawInfo.coinsMin = JsonHelper.GetInt(temp, "CoinMin");
                        cardDrawInfo.coinsMax = JsonHelper.GetInt(temp, "CoinMax");
                        cardDrawInfo.itemType = JsonHelper.GetInt(temp, "ItemsType");
                        allCardDrawInfo.Add(cardDrawInfo);
                    }
                }
            }

        }
        return allCardDrawInfo;
    }

    /// <summary>
    /// 随机生成道具（每张卡的奖励 已保存的话就取保存时的数据）
    /// </summary>
    /// <param name="round"></param>
    /// <returns></returns>
    public BrProp[] GetCardAwadsInfo(int round = 0, int clickIndex = 0)
    {
        // Returns null for a round outside the table. Otherwise it builds nine slots. The clicked
        // slot gets coins with probability coinsProp, or else one random prop. The other eight get
        // the remaining coin entries plus random props, shuffled, and fill every index except
        // clickIndex. clickIndex must be 0 to 8, and coinsNum must keep needCoinsNum within 0 to
        // 8.
        if (round < 0 || round >= GetAllCardDrawInfo().Count)
        {
            return null;
        }
        BrProp[] props = new BrProp[9];
        CardDrawInfo drawInfo = GetAllCardDrawInfo()[round];
        List<BrPropId> allProps = new List<BrPropId>() { BrPropId.BombHV2, BrPropId.BombArea2, BrPropId.BombColors };
        // itemType 2 widens the pool from three to eight prop kinds.
        if (drawInfo.itemType == 2)
        {
            allProps.Add(BrPropId.GHammer);
            allProps.Add(BrPropId.GTrain);
            allProps.Add(BrPropId.GRocket);
            allProps.Add(BrPropId.GBombColors);
            allProps.Add(BrPropId.GBombArea);
        }
        bool isShowCoins = UnityEngine.Random.Range(0f, 1f) < drawInfo.coinsProp;
        if (isShowCoins)
        {
            //随机生成金币
            int coinsAmount = UnityEngine.Random.Range(drawInfo.coinsMin, drawInfo.coinsMax + 1);
            props[clickIndex].propId = BrPropId.Coins;
            props[clickIndex].propNum = coinsAmount;
        }
        else
        {
            props[clickIndex].propId = allProps[UnityEngine.Random.Range(0, allProps.Count)];
            props[clickIndex].propNum = 1;
        }
        int needCoinsNum = isShowCoins ? drawInfo.coinsNum - 1 : drawInfo.coinsNum;//如果出现了一个金币那么给的总金币数要减少一个
        // Example: with coinsNum 3 and the clicked slot showing coins, the other eight hold 2 coin
        // entries and 6 props, so the grid still holds 3 coin slots.
        int otherProps = 8 - needCoinsNum;
        List<BrProp> allPropInfos = new List<BrProp>();
        for (int i = 0; i != needCoinsNum; i++)
        {
            BrProp brProp = new BrProp();
            brProp.propId = BrPropId.Coins;
            brProp.propNum = UnityEngine.Random.Range(drawInfo.coinsMin, drawInfo.coinsMax + 1);//规定金币数量
            allPropInfos.Add(brProp);
        }
        for (int i = 0; i != otherProps; i++)
        {
            BrProp brProp = new BrProp();
            brProp.propId = allProps[UnityEngine.Random.Range(0, allProps.Count)];
            brProp.propNum = 1;
            allPropInfos.Add(brProp);
        }

        // A Fisher-Yates shuffle, so every ordering of the eight entries is equally likely.
        for (int i = allPropInfos.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            BrProp temp = allPropInfos[i];
            allPropInfos[i] = allPropInfos[j];
            allPropInfos[j] = temp;
        }//排序一遍.

        int counter = 0;
        // A single counter walks the shuffled list across both loops, so all eight entries are
        // used exactly once around the clicked slot.
        for (int i = 0; i != clickIndex; i++)
        {
            props[i] = allPropInfos[counter++];
        }
        for (int i = clickIndex + 1; i != 9; i++)
        {
            props[i] = allPropInfos[counter++];
        }

        return props;
    }

    /// <summary>
    /// 获取卡牌奖励
    /// </summary>
    /// <returns></returns>
    public BrProp GetCardAwad()
    {
        // A fixed reward of one GHammer, independent of any stored data.
        BrProp awad = new BrProp();
        awad.propId = BrPropId.GHammer;
        awad.propNum = 1;
        return awad;
    }

    /// <summary>
    /// 通过卡牌id获取奖励
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public BrProp GetCardAwadByCardId(int id)
    {
        // An unset card gives propId -1 and amount 0.
        int propId = PlayerPrefs.GetInt("Task_" + taskId + "CarAwad" + id, -1);
        int propAmount = PlayerPrefs.GetInt("Task_" + taskId + "CarAwadNum1" + id);
        return new BrProp()
        {
            propId = (BrPropId)propId,
            propNum = propAmount
        };
    }

    /// <summary>
    /// 设置卡牌奖励
    /// </summary>
    /// <param name="id"></param>
    /// <param name="prop"></param>
    public void SetCardAwadByCardId(int id, BrProp prop)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "CarAwad" + id, (int)prop.propId);
        PlayerPrefs.SetInt("Task_" + taskId + "CarAwadNum1" + id, prop.propNum);
    }

    public void ClearCardAwadInfo()
    {
        // Deletes the stored rewards for card ids 0 to 6.
        for (int i = 0; i < 7; i++)
        {
            if (PlayerPrefs.HasKey("Task_" + taskId + "CarAwad" + i))
            {
                PlayerPrefs.DeleteKey("Task_" + taskId + "CarAwad" + i);
            }
            if (PlayerPrefs.HasKey("Task_" + taskId + "CarAwadNum1" + i))
            {
                PlayerPrefs.DeleteKey("Task_" + taskId + "CarAwadNum1" + i);
            }
        }
    }

    public override DGSta.NoticeType GetNoticeType()
    {
        // Both overrides tie this task to the DrawCard notice type and its push text.
        return DGSta.NoticeType.DrawCard;
    }

    public override string GetOpenNotificationText()
    {
        return PushInfo.PushDrawCards();
    }
}

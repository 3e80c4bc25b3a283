/*
 * Runs a timed chest task, registered under id 301, whose state lives in PlayerPrefs keys built
 * from taskId, taskName or a chest's level. EnterTask records the player's highest level and
 * builds seven chests that unlock at fixed offsets above it. LevelCompletedProcess marks chests
 * openable as levels are beaten, and OpenBoxRefreshDate marks them opened and moves the step to
 * CANOPEN once the remaining count reaches zero. During an active step, OnUpdateTime either starts
 * the next day through ReSetTaskDate or closes the task on the last day. eventBuySucceed tells the
 * map button to refresh its counters.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;
using I2.Loc;

public class UITask7DaysChest : UICoinsTask
{
    /// <summary>
    /// Values match the integers stored per chest: 0 locked by level, 1 openable, 2 opened;
    /// RefreshBoxInfo and Load7DaysBoxInfo cast stored ints straight to this enum.
    /// </summary>
    public enum BoxState
    {
        CanNotOpen = 0,
        CanOpen = 1,
        Open,
        Lock,
        End,
    }
    public class UITask7DaysBoxInfo
    {
        public int needOpenLevel;
        /// <summary>
        /// Defaults to 10, but Load7DaysBoxInfo sets every chest to 50.
        /// </summary>
        public int boxAwad = 10;
        public UITask7DaysChest.BoxState state;

        public UITask7DaysBoxInfo() { }
    }
    public delegate void EventDelegate();
    public event EventDelegate eventBuySucceed;
    /// <summary>
    /// Holds the callback passed to the latest OpenBoxRefreshDate call; CloseCallBack runs it after
    /// the chest panel closes.
    /// </summary>
    public EventDelegate eventRefreshDataSucceed;

    /// <summary>
    /// Set by LevelCompletedProcess to whether chests remain when the stored target level is
    /// beaten.
    /// </summary>
    protected bool _hasEndProgressUI;
    /// <summary>
    /// Built lazily by OpenBoxNeededLevels and indexed by Load7DaysBoxInfo.
    /// </summary>
    protected List<int> _openLevels;
    protected UITask7DaysChest.UITask7DaysBoxInfo[] boxInfo;
    protected UITask7DaysChest.UITask7DaysBoxInfo[] lastboxInfo;

    /// <summary>
    /// Clone of the map task button and the dimming panel created by GuidancePointBoxButton;
    /// OnClickStart destroys both and clears these fields.
    /// </summary>
    private GameObject mapButton;
    private GameObject BlackPanel;

    public UITask7DaysChest()
    {
        taskId = 301;
        taskName = "UITask7Days";
        taskMinLevel = SaGameConfig.GetCoinsTaskOpenLevel();
        isCountDown = true;
    }


    public static UITask7DaysChest Current
    {
        get
        {
            // Returns null when the manager holds no task 301 of this type, since the lookup uses
            // an as-cast.
            return UITasksMgr.GetInstance().GetTaskById(301) as UITask7DaysChest;
        }
    }

    public override void OnAccept()
    {
        base.OnAccept();

        // Stores a task time of 86400 seconds, one day, and caps the run at four days, replacing
        // GetTaskDay's default of 7.
        SetConfig(86400, null, null);
        SetTaskDay(4);
    }

    public override void OnStart()
    {
        base.OnStart();

        // Rebuilds boxInfo from stored chest states so LevelCompletedProcess and the panel have
        // data after a restart, then rechecks the countdown.
        Load7DaysBoxInfo();

        OnUpdateTime();
    }

    private int GetTaskDay()
    {
        // Number of days the task runs; 7 until OnAccept stores 4.
        return PlayerPrefs.GetInt("Task_" + taskId + "Day", 7);
    }

    private void SetTaskDay(int day)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "Day", day);
    }

    public override void OnRestart()
    {
        base.OnRestart();

        // 重新计算倒计时
        OnUpdateTime();
    }

    public override void OnCheckPushRetain()
    {
        CheckNotificationRetain();
    }

    public override void OnUpdateTime()
    {
        base.OnUpdateTime();

        if (!SaTime.Current.IsTimeValid)
        {
            return;
        }

        // Only active runs are timed; other steps such as IDLE and FINISHED are left alone.
        if (GetTaskStep() == TaskProcessType.INPROGRESS.ToInt() || GetTaskStep() == TaskProcessType.CANOPEN.ToInt())
        {
            long curTime = UITasksMgr.GetInstance().GetCountDownFireDate(taskId);
            double serverTime = SaTime.Current.ServerTime;
            // The fire date was set as server time plus the activity time, so once server time
            // reaches it the day's countdown is over and the step becomes COMPLETED.
            if (curTime <= serverTime)
            {
                SetTaskStep(TaskProcessType.COMPLETED.ToInt());
            }

            if (GetExpireTime() >= 0)
            {
                // On the last day the task ends; otherwise the next day starts and eventBuySucceed
                // lets the map button redraw. Example: day 4 with a task day of 4 closes, day 2
                // advances to 3.
                if (TaskProgressDay() >= GetTaskDay())
                {
                    CloseTask();
                }
                else
                {
                    // 重置数据
                    ReSetTaskDate();

                    if (eventBuySucceed != null)
                    {
                        eventBuySucceed();
                    }
                }
            }
        }
    }

    private void SetIsOpenTask(int boolIndex)
    {
        PlayerPrefs.SetInt("Task_" + taskName + "_PresentButtonTransform", boolIndex);
        SaAppMgr.SavePrefs();
    }
    private bool GetIsOpenTask()
    {
        // Reads the 1/0 flag written by SetIsOpenTask: 1 after a start or launch notification is
        // shown, 0 after ClearData.
        int isOpen = PlayerPrefs.GetInt("Task_" + taskName + "_PresentButtonTransform", 0);
        return isOpen == 1 ? true : false;
    }

    /// <summary>
    /// 返回地图进度条相关函数
    /// </summary>
    /// <value>The has back to map progress user interface.</value>
    public override bool hasBackToMapProgressUI
    {
        get
        {
            // The map progress UI only appears while the level-up process is shown and the task
            // has been opened through a notification.
            bool isShowLevelUp = UIUserDatasMgr.GetShowLevelUpProcess();
            if (isShowLevelUp)
            {
                return GetIsOpenTask();
            }
            return false;
        }
    }

    public override void ShowBackToMapProgressUI(TaskProcessFinishedCallback finishedCallback)
    {

        base.ShowBackToMapProgressUI(finishedCallback);

        // Both branches invoke finishedCallback right away; a missing button only ends the method
        // earlier.
        GameObject target = TaskMapPanel.Current.GetNeedButton(UIUserDatasMgr.GetCurrentStageLevel());
        if (target == null)
        {
            finishedCallback.Invoke();
            return;
        }
        finishedCallback();
    }
    private void FlyCall()
    {
        // Plays the button's open animation on track 0 without looping. It then guides the player
        // to the chest button on the first showing with chests pending, or otherwise ends the
        // back-to-map flow.
        Spine.AnimationState state = currentTaskButton.GetComponent<UITaskBoxActivityButton>().buttonSpine.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState;
        state.SetAnimation(0, "animation_22_3", false);

        if (GetIsFirstShowBox() && GetCurCanOpenBoxTimes() > 0)
        {
            GuidancePointBoxButton();
        }
        else
        {
            showBackToMapProgressUICallback();
        }
    }
    private void GuidancePointBoxButton()
    {
        BlackPanel = SaUIMgr.Current.showBackPanel();
        BlackPanelShowAni ShowAnim = BlackPanel.GetComponent<BlackPanelShowAni>();
        ShowAnim.ShowAnimation();
        string tips = ScriptLocalization.Get("Youve got a chest Go to open it now");
        ShowAnim.SetTextInfo(tips);

        // The clone is parented to CRScaleCanvas.Canvas and placed at the original button's world
        // position.
        mapButton = GameObject.Instantiate(currentTaskButton.gameObject) as GameObject;
        mapButton.transform.SetParent(CRScaleCanvas.Canvas, false);
        mapButton.transform.position = currentTaskButton.transform.position;

        GameObject para = BlackPanel.transform.Find("Image").gameObject;
        Vector3 initV3 = para.transform.localPosition;
        // Moves the panel's Image child 40 units down from its current position.
        para.transform.localPosition = new Vector3(initV3.x, initV3.y - 40, initV3.z);

        GameObject finger = mapButton.transform.Find("Finger").gameObject;
        TaskMapLogic.Current.ShowObjAni(finger);

        UITaskBoxActivityButton uITaskBoxActivityButton = mapButton.GetComponent<UITaskBoxActivityButton>();
        // Tapping the clone first runs OnClickStart, which removes the clone and panel. The button
        // then opens the chest panel and, when that closes, call2 resumes the back-to-map flow
        // through ButtonCall.
        uITaskBoxActivityButton.call = OnClickStart;
        uITaskBoxActivityButton.call2 = ButtonCall;
    }

    private void OnClickStart()
    {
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
            // Constant false, so the end progress UI is not requested through this property.
            return false;
        }
    }

    public override void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);

        SaUIMgr.Current.ShowBoxActivityPanel(ShowEndProgressUIEndCallback, false);
    }
    private void ShowEndProgressUIEndCallback()
    {
        showEndProgressUICallback();
    }

    protected override void ClearData()
    {
        base.ClearData();

        // After the base clear, this resets the day to 1, the remaining chest count to 7, the hoe
        // level to 1, the pending count to 0 and the opened flag to 0.
        RefreshAllInfo();
    }

    #region propos
    private void SetConfig(int time, List<int> arg1 = null, List<int> arg2 = null)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_Time", time);
        _taskTime = time;

        SaAppMgr.SavePrefs();
    }

    #endregion

    #region Buy

    public override bool hasTaskButtonInMap
    {
        get
        {

            // No map button once finished, and none until the start notification has been shown.
            if (GetTaskStep() == TaskProcessType.FINISHED.ToInt())
            {
                return false;
            }
            // 没领取开始奖励之前也不显示
            return UITasksMgr.GetInstance().GetStartNotificationShowed(taskId);


        }
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {

            // The launch notification appears once: it has not been shown yet, the server time is
            // valid and the task is still IDLE.
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            {
                return false;
            }
            if (!SaTime.Current.IsTimeValid)
            {
                return false;
            }
            // 第一次接受任务
            if (GetTaskStep() != TaskProcessType.IDLE.ToInt())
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

            // Same gate as the launch notification, but without the server time check.
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            {
                return false;
            }
            // 第一次接受任务
            if (GetTaskStep() != TaskProcessType.IDLE.ToInt())
            {
                return false;
            }
            return true;
        }
    }

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {

        base.ShowAppLaunchNotificationUI(finishedCallback);

        // Marking the notification as shown before the panel opens makes the notification
        // properties return false on later checks.
        SetIsOpenTask(1);
        UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);

        NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 23);
        GameObject prefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "UITask7Days");
        // When the new-feature panel closes, ShowAppBoxActivityPanel enters the task and opens the
        // chest panel.
        SaUIMgr.Current.showNewElementPanel(newGainInfo, prefab, null, ShowAppBoxActivityPanel);
    }
    private void ShowAppBoxActivityPanel()
    {
        EnterTask();
        // The open notification is scheduled only when the task is in progress after EnterTask.
        if (GetTaskStep() == TaskProcessType.INPROGRESS.ToInt())
        {
            UITasksMgr.GetInstance().SetupCoinsTaskOpenNotification(taskId);
        }

        SaUIMgr.Current.ShowBoxActivityPanel(ShowAppLaunchNotificationUIFinished, true);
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
        // Unlike the launch path, this one also tells the level map to hide the gift box at
        // taskMinLevel.
        Ixberex.TSingleton<Ixberex.EventSystem>.S.Send(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, taskMinLevel);

        NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 23);
        GameObject prefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "UITask7Days");
        SaUIMgr.Current.showNewElementPanel(newGainInfo, prefab, null, ShowBoxActivityPanel);
    }
    private void ShowBoxActivityPanel()
    {
        EnterTask();
        if (GetTaskStep() == TaskProcessType.INPROGRESS.ToInt())
        {
            UITasksMgr.GetInstance().SetupCoinsTaskOpenNotification(taskId);
        }
        SaUIMgr.Current.ShowBoxActivityPanel(ShowLaunchNotificationUIFinished, true);
    }
    private void ShowLaunchNotificationUIFinished()
    {
        showStartNotificationUICallback();
    }

    public void OpenNextDayTask(bool isWatchVideo)
    {
        if (isWatchVideo)
        {
            SetWatchVideoTimes(GetWatchVideoTimes() + 1);

            // The check is equality: with a requirement of 3, the first two videos only count and
            // the third starts the next day, after which ReSetTaskDate sets the count back to 0.
            if (GetWatchVideoTimes() == SaS3.GetDigChestsSkipNeedVideos())
            {
                // 重置数据
                ReSetTaskDate();

                if (eventBuySucceed != null)
                {
                    eventBuySucceed();
                }
            }
        }
        else
        {
            // 重置数据
            ReSetTaskDate();

            if (eventBuySucceed != null)
            {
                eventBuySucceed();
            }
        }
    }
    #endregion

    #region DangeUI SingleBuy
    public override void LevelCompletedProcess()
    {
        // Runs before the IDLE check, so chests are promoted even when the task is idle. Example:
        // accept level 20 and highest level 24 turn the chests at 22 and 24 from CanNotOpen to
        // CanOpen and add 2 to the pending count.
        if (boxInfo != null)
        {
            for (int index = 0; index != boxInfo.Length; index++)
            {
                // Only CanNotOpen chests move, so chests already openable or opened are not
                // counted twice.
                if (boxInfo[index].state == UITask7DaysChest.BoxState.CanNotOpen && boxInfo[index].needOpenLevel <= UIUserDatasMgr.getMaxStageLevel())
                {
                    SetBoxState(boxInfo[index].needOpenLevel, 1);
                    boxInfo[index].state = UITask7DaysChest.BoxState.CanOpen;
                    SetCurCanOpenBoxTimes(GetCurCanOpenBoxTimes() + 1);
                }
            }
        }

        if (GetTaskStep() == TaskProcessType.IDLE.ToInt())
        {
            return;
        }

        // When the player has just beaten the stored target level, the method records whether
        // chests remain and moves the target to the new highest level.
        if (UIUserDatasMgr.GetCurrentStageLevel() == GetTaskNextTargetLevel())
        {
            if (GetCanOpenBoxTimes() > 0)
            {
                _hasEndProgressUI = true;
            }
            else
            {
                _hasEndProgressUI = false;
            }
            SetTaskNextTargetLevel(UIUserDatasMgr.getMaxStageLevel());
        }
        else
        {
            _hasEndProgressUI = false;
        }
    }

    public void OpenBoxRefreshDate(int boxId, UITask7DaysChest.EventDelegate RefreshDataSucceed)
    {
        eventRefreshDataSucceed = RefreshDataSucceed;
        // 开过的箱子不重复计算
        if (GetboxState(boxId) != 2)
        {
            SetHoelevel();
            SetCanOpenBoxTimes();
            SetBoxState(boxId, 2);
            SetCurCanOpenBoxTimes(GetCurCanOpenBoxTimes() - 1);
        }
        // The step becomes CANOPEN once all seven chests are opened, and the map button shows this
        // with its own animation.
        if (GetCanOpenBoxTimes() == 0)
        {
            SetTaskStep(TaskProcessType.CANOPEN.ToInt());
        }
        //刷新箱子数据
        RefreshBoxInfo();
        // The get-chest panel calls CloseCallBack when it closes.
        SaUIMgr.Current.SetUITask7DayGetChestPanel(CloseCallBack);
    }

    private void RefreshBoxInfo()
    {
        for (int index = 0; index != boxInfo.Length; index++)
        {
            boxInfo[index].state = (UITask7DaysChest.BoxState)GetboxState(boxInfo[index].needOpenLevel);
        }
    }

    private void CloseCallBack()
    {
        if (eventRefreshDataSucceed != null)
        {
            eventRefreshDataSucceed();
        }
        //宝箱开完关闭任务
        if (GetCanOpenBoxTimes() == 0 && TaskProgressDay() == GetTaskDay())
        {
            CloseTask();
        }

    }
    public void CloseTask()
    {
        // ClearData runs last and resets the day, chest counts and opened flag, so a later run of
        // task 301 starts from day 1.
        SetTaskStep(TaskProcessType.FINISHED.ToInt());
        TaskFinished();
        UITasksMgr.GetInstance().SetTaskIsFinished(taskId, false);
        UITasksMgr.GetInstance().OnCoinsTaskCompleted(taskId, false);
        ClearData();
    }

    public void ReSetTaskDate()
    {
        // Order matters here: the day is advanced and the accept level moved to the current
        // highest level before Load7DaysBoxInfo rebuilds chests at the new offsets. Example:
        // highest level 40 gives chests at levels 42 to 55.
        SetTaskProgressDay();
        SetWatchVideoTimes(0);
        SetCurCanOpenBoxTimes(0);

        UITasksMgr.GetInstance().SetCountDownFireDate(taskId, (long)SaTime.Current.ServerTime + GetActivityTime());
        SetTaskAcceptLevel(UIUserDatasMgr.getMaxStageLevel());
        InitCanOpenBoxTimes();
        Load7DaysBoxInfo();
        SetTaskStep(TaskProcessType.INPROGRESS.ToInt());

        // On the final day this task's bonus notifications are cleared, and the next coins task's
        // open notification is scheduled instead.
        if (TaskProgressDay() == GetTaskDay())
        {
            UITasksMgr.GetInstance().ClearCoinsTaskBonusNotifications(taskId);

            int curId = UITasksMgr.GetInstance().GetNextCoinsTaskId();
            UITasksMgr.GetInstance().SetupCoinsTaskOpenNotification(curId);
        }
        else
        {
            UITasksMgr.GetInstance().SetupCoinsTaskOpenNotification(taskId);
        }
    }

    public override bool EnterTask()
    {
        // 避免重复开启
        if (GetTaskStep() != TaskProcessType.IDLE.ToInt())
        {
            return false;
        }

        // 检查开启活动条件
        if (SaTime.Current.IsTimeValid)
        {
            // 纪录开始等级
            SetTaskAcceptLevel(UIUserDatasMgr.getMaxStageLevel());
            SetTaskNextTargetLevel(UIUserDatasMgr.getMaxStageLevel());
            Load7DaysBoxInfo();
            UITasksMgr.GetInstance().SetCountDownFireDate(taskId, (long)SaTime.Current.ServerTime + GetActivityTime());
            SetTaskStep(TaskProcessType.INPROGRESS.ToInt());
            return true;
        }
        else
        {
            // Without a valid server time no countdown can be set, so the task stays IDLE and
            // returns false.
            SetTaskStep(TaskProcessType.IDLE.ToInt());
            return false;
        }
    }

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

    #endregion

    #region votePropos

    public void RefreshAllInfo()
    {
        PlayerPrefs.SetInt("Task_" + taskId + "TaskProgressDay", 1);
        InitCanOpenBoxTimes();
        PlayerPrefs.SetInt("Task_" + taskId + "_Levels", 1);
        SetCurCanOpenBoxTimes(0);
        SetIsOpenTask(0);
    }

    public void SetTaskProgressDay()
    {
        // The day stops at GetTaskDay: with a task day of 4, day 4 stays 4.
        if (TaskProgressDay() != GetTaskDay())
        {
            PlayerPrefs.SetInt("Task_" + taskId + "TaskProgressDay", TaskProgressDay() + 1);
        }

    }

    public void InitCanOpenBoxTimes()
    {
        PlayerPrefs.SetInt("Task_" + taskId + "CanOpenBox", GetOpenBoxTotal());
    }

    private void SetCanOpenBoxTimes()
    {
        // Decrements the remaining chest count, starting from 7 when none is stored.
        int times = PlayerPrefs.GetInt("Task_" + taskId + "CanOpenBox", GetOpenBoxTotal());
        PlayerPrefs.SetInt("Task_" + taskId + "CanOpenBox", times - 1);
    }

    public int GetTaskAcceptLevel()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_AcceptLevel", 0);
    }

    public virtual int TaskProgressDay()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "TaskProgressDay", 1);
    }
    public List<int> OpenBoxNeededLevels()
    {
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

    public int GetHoelevel()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_Levels", 1);
    }
    public void SetHoelevel()
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_Levels", this.GetHoelevel() + 1);
    }

    public int GetHoeBonus(int level)
    {
        // Ten per level, e.g. level 3 gives 30.
        return 10 * level;
    }

    public int GetOpenBoxTotal()
    {
        return 7;
    }

    public int GetCanOpenBoxTimes()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "CanOpenBox", GetOpenBoxTotal());
    }

    public int GetNeedWatchVideoUnlockTimes()
    {
        return 3;
    }

    public int GetWatchVideoTimes()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "WatchVideo", 0);
    }

    public void SetWatchVideoTimes(int times)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "WatchVideo", times);
    }

    public int GetboxState(int BoxId)
    {
        // Keyed by the chest's level alone, without taskId; returns 0 when nothing was stored.
        return PlayerPrefs.GetInt("Task_" + BoxId + "GetboxState", 0);
    }

    public void SetBoxState(int BoxId, int state)
    {
        PlayerPrefs.SetInt("Task_" + BoxId + "GetboxState", state);
    }

    public UITask7DaysChest.UITask7DaysBoxInfo[] GetBoxInfo()
    {
        return boxInfo;
    }
    private void Load7DaysBoxInfo()
    {
        // Fills _openLevels before it is indexed; it must hold at least GetOpenBoxTotal entries.
        // Example: accept level 20 gives chests at 22, 24, 26, 28, 30, 32 and 35.
        OpenBoxNeededLevels();

        boxInfo = new UITask7DaysChest.UITask7DaysBoxInfo[GetOpenBoxTotal()];
        int taskAcpLevel = GetTaskAcceptLevel();
        for (int index = 0; index != boxInfo.Length; index++)
        {
            boxInfo[index] = new UITask7DaysChest.UITask7DaysBoxInfo();
            boxInfo[index].needOpenLevel = taskAcpLevel + _openLevels[index];
            boxInfo[index].state = (UITask7DaysChest.BoxState)GetboxState(boxInfo[index].needOpenLevel);
            boxInfo[index].boxAwad = 50;
        }
    }

    public int GetCurCanOpenBoxTimes()
    {
        // Count of chests unlocked but not yet opened; its key carries no task id.
        return PlayerPrefs.GetInt("curCanOpenBoxTimes", 0);
    }
    private void SetCurCanOpenBoxTimes(int times)
    {
        PlayerPrefs.SetInt("curCanOpenBoxTimes", times);
    }

    /// <summary>
    /// 是否是第一次显示
    /// </summary>
    public int GetIsFirstShowDouble()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "IsFirstShow", 0);
    }
    public void SetIsFirstShowDouble(int times)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "IsFirstShow", times);
    }

    public bool GetIsFirstShowBox()
    {
        // Defaults to 1, so the box counts as first shown until SetNotFirstShowBox writes 0.
        int GetIt = PlayerPrefs.GetInt("Task_" + taskId + "IsFirstShowBox", 1);
        return GetIt == 1 ? true : false;       
    }
    public void SetNotFirstShowBox()
    {
        PlayerPrefs.SetInt("Task_" + taskId + "IsFirstShowBox", 0);
        SaAppMgr.SavePrefs();
    }
    #endregion

    #region line

    private void CheckNotificationRetain()
    {
        // Retention checks run only when push is open or the player was informed.
        if (!SaPush.IsOpen && !SaPush.IsInformed)
        {
            return;
        }

        double now = DG.Utils.ConvertToUnixTimestamp(System.DateTime.Now);

        for (int i = 0; i < 7; i++)
        {
            // Checks seven notice ids: 11014, 11114 and so on up to 11614.
            int noticeTypeId = 11000 + i * 100 + 14;
            SaPush.CheckRetain(noticeTypeId, DGSta.NoticeType.Chest7Days, now);
        }
    }

    public override DGSta.NoticeType GetNoticeType()
    {
        return DGSta.NoticeType.Chest7Days;
    }

    public override string GetOpenNotificationText()
    {
        return PushInfo.PushSevenChests();
    }

    #endregion

    public void ButtonEnterTask()
    {
        if (GetTaskStep() == (int)TaskProcessType.IDLE)
        {
            EnterTask();
        }
    }

}

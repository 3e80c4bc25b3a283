/*
 * Keeps one lazily created manager over a fixed catalogue of in-game tasks, split into basic,
 * event, daily, termly and coins groups, and works out which of them the player currently holds.
 * Acceptance, finish state, countdown end times, item counts and the current daily, termly and
 * coins task ids are stored in Unity PlayerPrefs, and fields cache them for the session. Most
 * lifecycle hooks are passed on to every held task, while each UI phase runs the held tasks one at
 * a time in priority order: each task gets a continuation, so the next task shows only after the
 * previous one's UI calls back. The daily, termly and coins slots hold at most one task each, and
 * a new task is picked when the current one expires or completes; several methods schedule or
 * cancel local push notifications for those slots.
 */
using System;
using System.Collections.Generic;

public class UITasksMgr
{
    /// <summary>
    /// Handlers get the id of the task whose map button appeared or disappeared. TaskButtonAppear
    /// and TaskButtonDisappear raise these events.
    /// </summary>
    public delegate void EventDelegate(int taskId);
    public event EventDelegate eventTaskButtonAppear;
    public event EventDelegate eventTaskButtonDisappear;

    /// <summary>
    /// Backing field for GetInstance, which creates the manager on first use with a plain null
    /// check and returns the same object afterwards.
    /// </summary>
    private static UITasksMgr instance = null;

    /// <summary>
    /// Each catalogue list is built once by its GetAll* getter and then reused, so every task
    /// object is a single shared instance. GetTaskById, userTasks and the current-slot fields all
    /// point at these same objects, so state set on a task through one path is seen through the
    /// others.
    /// </summary>
    private List<UIBasicTask> basicTasks = null;
    private List<UIEventTask> eventTasks = null;
    private List<UIDailyTask> dailyTasks = null;
    private List<UITermlyTask> termlyTasks = null;
    private List<UICoinsTask> coinsTasks = null;
    /// <summary>
    /// Held tasks: accepted, unfinished basic and event tasks, followed by the current termly,
    /// coins and daily task in that order. GetAllUserTasks rebuilds this list whenever
    /// userTasksIsInit has been cleared.
    /// </summary>
    private List<UITask> userTasks = null;

    /// <summary>
    /// Session caches of the current slot tasks. Null means either not yet loaded from PlayerPrefs
    /// or no task in the slot, so while a field is null its getter repeats the PlayerPrefs lookup
    /// on every call.
    /// </summary>
    private UIDailyTask userDailyTask = null;
    private UITermlyTask userTermlyTask = null;
    private UICoinsTask userCoinsTask = null;

    /// <summary>
    /// Three states: -1 not read yet, 0 inactive, 1 active. GetTermlyTaskIsActive fills it on first
    /// use, and SetTermlyTaskIsActive moves it to 1.
    /// </summary>
    private int termlyTaskIsActiveStatus = -1;
    private int todayDailyTaskStep = -1;

    //消费档活动弹板优先级调整
    public int minLevelOfNewFeatures = int.MaxValue;
    //资源预加载，相当于不想打扰用户体验的新功能提示
    public int minLevelOfResPreload = int.MaxValue;

    /// <summary>
    /// Continuation type for the sequential UI flows. A flow stores the caller's delegate in a
    /// field and invokes it once its cursor has passed the last task, or at once when the sorted
    /// list is empty.
    /// </summary>
    public delegate void TaskFlowFinished();
    /// <summary>
    /// Set by OnTermlyTaskCompleted and cleared by ShowNextTermlyTask before it shows anything, so
    /// the next termly task's start notification is shown at most once per completion.
    /// </summary>
    private bool autoShowNextTermlyTask = false;
    private bool autoShowNextDailyTask = false;
    private List<DailyTaskInfo> allDailyTaskInfos = null;
    private List<DailyTaskInfo> randomDailyTaskInfos = null;
    /// <summary>
    /// A sorted copy of the held tasks for the phase being run; the Show*Inner steps index into it
    /// with taskProcessStep. Starting another flow replaces this list and resets the cursor, so two
    /// flows must not run at once.
    /// </summary>
    private List<UITask> sortedUserTasks = null;
    /// <summary>
    /// Work queue for app-launch notifications. Entries are removed as they are shown or dropped,
    /// and entries that are waiting for load, or are extra IapBubble tasks, stay in it.
    /// </summary>
    private List<UITask> sortedAppLaunchTasks = null;
    private Dictionary<string, DailyTaskGroup> cachedDailyTaskGroupInfo = null;

    /// <summary>
    /// False makes the next GetAllUserTasks call rebuild the held list; RefreshUserTasks clears it
    /// and rebuilds at once.
    /// </summary>
    private bool userTasksIsInit = false;

    /// <summary>
    /// -2 means "not read from PlayerPrefs yet". When the key is absent, the value read is -1, so
    /// the two sentinels stay distinct.
    /// </summary>
    private int lastCoinsTaskExpireTime = -2;
    /// <summary>
    /// Kept in memory only. ShowAppLaunchNotification and ShowRemainingAppLaunchNotifications reset
    /// it, so each of those flows lets through at most one IapBubble-group notification.
    /// </summary>
    private bool iapIsShowedOnce = false;

    /// <summary>
    /// Returns the one shared manager, building it on the first call. Other methods here also go
    /// through GetInstance() instead of this, which reaches the same object.
    /// </summary>
    public static UITasksMgr GetInstance()
    {
        if (instance == null)
        {
            instance = new UITasksMgr();
        }
        return instance;
    }

    public UITasksMgr()
    {
        
    }

    /// <summary>
    /// Acceptance runs before the held list is read, so tasks that became eligible since the last
    /// session are in the list and also get OnStart.
    /// </summary>
    public void OnStart()
    {
        CheckAndAcceptUserTasks();
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.OnStart();
        }

    }

    public void OnEnterBackground()
    {
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.OnEnterBackground();
        }
    }

    public void OnRestart()
    {
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.OnRestart();
        }
    }

    public void OnPurchaseSuccessed()
    {
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.OnPurchaseSuccessed();
        }
    }

    /// <summary>
    /// Same order as OnStart: a task whose minimum level was just reached is accepted and added
    /// first, so it gets OnLevelUp in this same call.
    /// </summary>
    public void OnLevelUp()
    {
        CheckAndAcceptUserTasks();
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.OnLevelUp();
        }
    }

    public void OnOpenSystemPush()
    {
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.OnOpenSystemPush();
        }
    }

    public void OnCheckPushRetain()
    {
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.OnCheckPushRetain();
        }
    }

    /// <summary>
    /// willShowAppLaunchNotification is true while an app-launch flow still has queued tasks.
    /// appLaunchIsShowing is true while one of its notification UIs is open, which keeps
    /// OnUpdateTime from starting a second one on top of it.
    /// </summary>
    private bool willShowAppLaunchNotification = false;
    private bool appLaunchIsShowing = false;
    /// <summary>
    /// Called on each time tick. If an app-launch flow is pending but nothing is open, for example
    /// because every remaining task was still waiting for load, the flow is retried here. The tick
    /// is then passed only to held tasks whose isCountDown is set.
    /// </summary>
    public void OnUpdateTime()
    {
        if (willShowAppLaunchNotification && !appLaunchIsShowing)
        {
            ShowAppLaunchNotificationInner();
        }
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            if (task.isCountDown)
            {
                task.OnUpdateTime();
            }
        }
    }

    /// <summary>
    /// List order matters: GetTaskById searches in this order, and CheckAndAcceptUserTasks accepts
    /// in it. On devices that BridgeMgr reports as no-ads, the watch-video task is never created,
    /// so GetTaskById returns null for its id there.
    /// </summary>
    private List<UIBasicTask> GetAllBasicTasks()
    {
        if (basicTasks == null)
        {
            basicTasks = new List<UIBasicTask>();
            basicTasks.Add(new UITaskFacebookLogin());
            basicTasks.Add(new UITaskSafeBox());
            basicTasks.Add(new UIDailyBonus());
            basicTasks.Add(new UITaskIAPSale());
            basicTasks.Add(new UITaskIAPTop());
            basicTasks.Add(new UIVIPCard());
            basicTasks.Add(new UITaskIAPShop());
            if (BridgeMgr.IsNoAdsDevice() == false)
            {
                basicTasks.Add(new UITaskWatchVideo());
            }
            basicTasks.Add(new UITaskPetPrizes());
            basicTasks.Add(new UITaskPetChest());
            basicTasks.Add(new UITaskEndGameCoins());
            basicTasks.Add(new UITaskEndGameVideo());
            basicTasks.Add(new UITaskStartGameTools());
            basicTasks.Add(new UITaskCrossPromotion());
        }
        return basicTasks;
    }
    private List<UIEventTask> GetAllEventTasks()
    {
        if (eventTasks == null)
        {
            eventTasks = new List<UIEventTask>();
            eventTasks.Add(new UITaskFacebookInvite());
            eventTasks.Add(new UITaskCollectCrowns());
            eventTasks.Add(new UITaskStarsRanking());
            eventTasks.Add(new UITaskRetainBonus());
            eventTasks.Add(new UITaskMail());
            eventTasks.Add(new UITaskOpenNotification());
            eventTasks.Add(new UITaskComment());
            eventTasks.Add(new UITaskOverFriends());
            eventTasks.Add(new UITaskUpdateBonus());
            eventTasks.Add(new UITaskInfLifesOfTime());
        }
        return eventTasks;
    }
    /// <summary>
    /// The last entry is the default daily task: RefreshUserDailyTask and OnDailyTaskExpired both
    /// take tasks[Count - 1]. Appending a task after it changes which task becomes the default.
    /// </summary>
    private List<UIDailyTask> GetAllDailyTasks()
    {
        if (dailyTasks == null)
        {
            dailyTasks = new List<UIDailyTask>();
            dailyTasks.Add(new UITaskWinningStreakRace());
            dailyTasks.Add(new UITaskWinningStreakFlight());
            dailyTasks.Add(new UITaskWinningStreakMotorbike());
           
            dailyTasks.Add(new UITaskDailyList());
        }
        return dailyTasks;
    }

        /// <summary>
        /// Termly tasks are chosen by id from the rotation string that GetTermlyTasksInfo reads,
        /// not by their position in this list.
        /// </summary>
        private List<UITermlyTask> GetAllTermlyTasks()
    {
        if (termlyTasks == null)
        {
            termlyTasks = new List<UITermlyTask>();
            termlyTasks.Add(new UITaskBombsRanking());
            termlyTasks.Add(new UITaskElementsRanking());
            termlyTasks.Add(new UITaskNewStarsRanking());
        }
        return termlyTasks;
    }

    /// <summary>
    /// Coins tasks rotate by position through LastCoinsTaskIndex, so reordering this list changes
    /// which task comes next.
    /// </summary>
    private List<UICoinsTask> GetAllCoinsTasks()
    {
        if (coinsTasks == null)
        {
            coinsTasks = new List<UICoinsTask>();
            coinsTasks.Add(new UITaskCardDaysChest());
            coinsTasks.Add(new UITask7DaysChest());
        }
        return coinsTasks;
    }

    /// <summary>
    /// Builds the held list on demand from the catalogue and the persisted accept and finish flags.
    /// A rebuild assigns a new list, so a caller already looping over the old one keeps that old
    /// list unchanged; callers that need fresh contents must call this again.
    /// </summary>
    public List<UITask> GetAllUserTasks()
    {
        if (!userTasksIsInit)
        {
            userTasksIsInit = true;
            userTasks = new List<UITask>();
            
            foreach (UIBasicTask task in GetAllBasicTasks())
            {
                if (GetTaskIsAccept(task.taskId))
                {
                    if (!GetTaskIsFinished(task.taskId))
                    {
                        userTasks.Add(task);
                    }
                }
            }
            foreach (UIEventTask task in GetAllEventTasks())
            {
                if (GetTaskIsAccept(task.taskId))
                {
                    if (!GetTaskIsFinished(task.taskId))
                    {
                        userTasks.Add(task);
                    }
                }
            }
            // Slot tasks are added without checking their accept or finish flags; being the
            // current termly, coins or daily task is enough to be held.
            if (GetUserTermlyTask() != null)
            {
                userTasks.Add(GetUserTermlyTask());
            }

            if (GetUserCoinsTask() != null)
            {
                userTasks.Add(GetUserCoinsTask());
            }

            if (GetUserDailyTask() != null)
            {
                userTasks.Add(GetUserDailyTask());
            }
        }
        return userTasks;
    }

    /// <summary>
    /// Accepts every basic and event task whose taskMinLevel is at or below the player's highest
    /// stage, then fills the termly, coins and daily slots when their gates pass, and rebuilds the
    /// held list only if something changed. Example: at max level 10, a task with minimum level 8
    /// that was never accepted is accepted and the list is rebuilt. At level 7 the same task is
    /// skipped until a later OnStart or OnLevelUp finds the level high enough.
    /// </summary>
    private void CheckAndAcceptUserTasks()
    {
        int level = UIUserDatasMgr.getMaxStageLevel();
        bool isNeedRefreshTasks = false;
        foreach (UIBasicTask task in GetAllBasicTasks())
        {
            // Accepted tasks are never un-accepted here, so a task stays accepted even if the
            // stage level read later is lower.
            if (task.taskMinLevel <= level)
            {
                if (!GetTaskIsAccept(task.taskId))
                {
                    SetTaskIsAccept(task);
                    isNeedRefreshTasks = true;
                }
            }
        }
        foreach (UIEventTask task in GetAllEventTasks())
        {
            if (task.taskMinLevel <= level)
            {
                if (!GetTaskIsAccept(task.taskId))
                {
                    SetTaskIsAccept(task);
                    isNeedRefreshTasks = true;
                }
            }
        }
        // The termly slot is refreshed only while the activity is active. Coins and daily slots
        // are gated by the open levels that SaGameConfig returns.
        if (GetTermlyTaskIsActive())
        {
            if (RefreshUserTermlyTask())
            {
                isNeedRefreshTasks = true;
            }
        }

        if (level >= SaGameConfig.GetCoinsTaskOpenLevel())
        {
            if (RefreshUserCoinsTask())
            {
                isNeedRefreshTasks = true;
            }
        }

        if (level >= SaGameConfig.GetDailyTaskOpenLevel())
        {
            if (RefreshUserDailyTask())
            {
                isNeedRefreshTasks = true;
            }
        }

        if (isNeedRefreshTasks)
        {
            RefreshUserTasks();
        }
    }

    /// <summary>
    /// Copies the held list into the app-launch queue and sorts it by taskAppLaunchPriority,
    /// highest first. List.Sort is not stable, so tasks with equal priority can come out in any
    /// order.
    /// </summary>
    private void SortAppLaunchTasks()
    {
        sortedAppLaunchTasks = new List<UITask>();
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            sortedAppLaunchTasks.Add(task);
        }

        // Returning -1 when the left priority is larger puts higher numbers first. Example:
        // priorities 5, 9 and 1 sort to 9, 5, 1.
        sortedAppLaunchTasks.Sort(delegate (UITask left, UITask right)
            {
                int leftPriority = left.taskAppLaunchPriority;
                int rightPriority = right.taskAppLaunchPriority;
                if (leftPriority == rightPriority)
                {
                    return 0;
                }
                else if (leftPriority > rightPriority)
                {
                    return -1;
                }
                return 1;
            }
        );
    }

    /// <summary>
    /// Sorts a copy of the held list by the priority property that belongs to the given phase,
    /// highest first. For a type that none of the branches match, both priorities stay 0, every
    /// pair compares equal, and the order is left to the unstable sort.
    /// </summary>
    private void SortUserTasksByType(UITask.ProcessType type)
    {
        sortedUserTasks = new List<UITask>();
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            sortedUserTasks.Add(task);
        }

        sortedUserTasks.Sort(delegate (UITask left, UITask right)
        {
            int leftPriority = 0;
            int rightPriority = 0;
            if (type == UITask.ProcessType.OnAppLaunch)
            {
                leftPriority = left.taskAppLaunchPriority;
                rightPriority = right.taskAppLaunchPriority;
            }
            else if (type == UITask.ProcessType.BackToMapProgress)
            {
                leftPriority = left.taskBackToMapProgressPriority;
                rightPriority = right.taskBackToMapProgressPriority;
            }
            else if (type == UITask.ProcessType.StartNotification)
            {
                leftPriority = left.taskStartNotificationPriority;
                rightPriority = right.taskStartNotificationPriority;
            }
            else if (type == UITask.ProcessType.GameStartTarget)
            {
                leftPriority = left.taskGameStartTargetPriority;
                leftPriority = left.taskGameStartTargetPriority;
                rightPriority = right.taskGameStartTargetPriority;
            }
            else if (type == UITask.ProcessType.EndMajorBonus)
            {
                leftPriority = left.taskEndMajorBonusPriority;
                rightPriority = right.taskEndMajorBonusPriority;
            }
            else if (type == UITask.ProcessType.EndMinorBonus)
            {
                leftPriority = left.taskEndMinorBonusPriority;
                rightPriority = right.taskEndMinorBonusPriority;
            }
            else if (type == UITask.ProcessType.EndProgress)
            {
                leftPriority = left.taskEndProgressPriority;
                rightPriority = right.taskEndProgressPriority;
            }

            if (leftPriority == rightPriority)
            {
                return 0;
            }
            else if (leftPriority > rightPriority)
            {
                return -1;
            }
            return 1;
        }
        );
    }

    /// <summary>
    /// Returns the list built by the last SortUserTasksByType call; it is null before any sort.
    /// Each Show* entry point sorts before its first Inner step reads this.
    /// </summary>
    private List<UITask> GetSortedUserTasks()
    {
        return sortedUserTasks;
    }

    /// <summary>
    /// Clears the built flag and rebuilds immediately, so the held list stays current even for code
    /// that reads the userTasks field.
    /// </summary>
    private void RefreshUserTasks()
    {
        userTasksIsInit = false;
        GetAllUserTasks();
    }

    /// <summary>
    /// Filters by the taskType string rather than by runtime type, so only tasks that report
    /// exactly "BasicTask" are returned, in held-list order.
    /// </summary>
    public List<UIBasicTask> GetAllUserBasicTasks()
    {
        List<UIBasicTask> userBasicTasks = new List<UIBasicTask>();
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            if (task.taskType == "BasicTask")
            {
                userBasicTasks.Add((UIBasicTask)task);
            }
        }
        return userBasicTasks;
    }
    /// <summary>
    /// Same as GetAllUserBasicTasks, but keeps tasks whose taskType is exactly "EventTask".
    /// </summary>
    public List<UIEventTask> GetAllUserEventTasks()
    {
        List<UIEventTask> userEventTasks = new List<UIEventTask>();
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            if (task.taskType == "EventTask")
            {
               userEventTasks.Add((UIEventTask)task);
            }
        }
        return userEventTasks;
    }

    /// <summary>
    /// Searches basic, event, daily, termly and coins tasks.
    /// </summary>
    public UITask GetTaskById(int taskId)
    {
        // Linear search; the first match wins. An id used in two lists resolves to the earlier
        // list, and an id found nowhere gives null.
        foreach (UIBasicTask task in GetAllBasicTasks())
        {
            if (task.taskId == taskId) return task;
        }
        foreach (UIEventTask task in GetAllEventTasks())
        {
            if (task.taskId == taskId) return task;
        }
        foreach (UIDailyTask task in GetAllDailyTasks())
        {
            if (task.taskId == taskId) return task;
        }
        foreach (UITermlyTask task in GetAllTermlyTasks())
        {
            if (task.taskId == taskId) return task;
        }

        foreach (UICoinsTask task in GetAllCoinsTasks())
        {
            if (task.taskId == taskId) return task;
        }
        return null;
    }

    /// <summary>
    /// Calls OnAccept on every call, even for a task that was already accepted. Basic and event
    /// callers check GetTaskIsAccept first, but the slot-refresh paths call this on every new
    /// selection. The key is built from the id, e.g. id 12 gives "Task_12_IsAccept".
    /// </summary>
    public void SetTaskIsAccept(UITask task)
    {
        task.OnAccept();
        UnityEngine.PlayerPrefs.SetInt("Task_" + task.taskId + "_IsAccept", 1);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// The default of 0 makes a key that was never set read as not accepted.
    /// </summary>
    public bool GetTaskIsAccept(int taskId)
    {
        return (UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_IsAccept", 0) > 0) ? true : false;
    }

    /// <summary>
    /// Repeatable tasks only count a completion: the count goes from n to n + 1, and the task stays
    /// held with no rebuild. Non-repeatable tasks, or any task when forceFinished is true, get the
    /// finished flag, and the held list is rebuilt; that drops basic and event tasks, but slot
    /// tasks are not filtered by this flag. Example: a repeatable task finished twice becomes 3
    /// finished times and stays held.
    /// </summary>
    public void SetTaskIsFinished(int taskId, bool forceFinished = false)
    {
        UITask task = GetTaskById(taskId);
        if (task.isRepeat && !forceFinished)
        {
            int count = GetTaskFinishedTimes(taskId);
            UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_FinishedTimes", count + 1);
            SaAppMgr.SavePrefs();
        }
        else
        {
            UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_IsFinished", 1);
            SaAppMgr.SavePrefs();
            RefreshUserTasks();
        }
    }

    public bool GetTaskIsFinished(int taskId)
    {
        return (UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_IsFinished", 0) > 0) ? true : false;
    }

    /// <summary>
    /// Counts completions of repeatable tasks only; the value is 0 until the first one.
    /// </summary>
    public int GetTaskFinishedTimes(int taskId)
    {
        return UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_FinishedTimes", 0);
    }

    /// <summary>
    /// Stores the current server time as text. Concatenating the enum puts its name, not its
    /// number, into the key, so renaming an enum member makes the stored value unreachable.
    /// </summary>
    public void SetAppLaunchGroupTodayIsShowed(UITaskConst.AppLaunchGroup group)
    {
        UnityEngine.PlayerPrefs.SetString("TaskAppLaunchGroup_" + group + "_LatestLoadTime",DDJni.GetServerTime().ToString());
        SaAppMgr.SavePrefs();
    }
    /// <summary>
    /// Returns true only when a stored time parses as a double and DG.Utils judges it to be on the
    /// same day as the current server time. A missing or unparsable value gives false.
    /// </summary>
    public bool GetAppLaunchGroupTodayIsShowed(UITaskConst.AppLaunchGroup group)
    {
        string str = UnityEngine.PlayerPrefs.GetString("TaskAppLaunchGroup_" + group + "_LatestLoadTime");
        double latestLoadTime;
        if (!double.TryParse(str, out latestLoadTime))
            return false;
        if (str == string.Empty)
            return false;

        double currentTimeStamp = DDJni.GetServerTime();
        bool sameDayWithCurrentTimeStamp = DG.Utils.bSameDayWithUnixTimestamp(latestLoadTime, currentTimeStamp);
        return sameDayWithCurrentTimeStamp;
    }


    /// <summary>
    /// Same as the group variant, but keyed by task id, so single tasks are tracked apart from
    /// their groups.
    /// </summary>
    public void SetAppLaunchSingleTodayIsShowed(int taskId)
    {
        UnityEngine.PlayerPrefs.SetString("TaskAppLaunchSingle_" + taskId + "_LatestLoadTime", DDJni.GetServerTime().ToString());
        SaAppMgr.SavePrefs();
    }
    public bool GetAppLaunchSingleTodayIsShowed(int taskId)
    {
        string str = UnityEngine.PlayerPrefs.GetString("TaskAppLaunchSingle_" + taskId + "_LatestLoadTime");
        double latestLoadTime;
        if (!double.TryParse(str, out latestLoadTime))
            return false;
        if (str == string.Empty)
            return false;

        double currentTimeStamp = DDJni.GetServerTime();
        bool sameDayWithCurrentTimeStamp = DG.Utils.bSameDayWithUnixTimestamp(latestLoadTime, currentTimeStamp);
        return sameDayWithCurrentTimeStamp;
    }

    public void DoBackToMapInit()
    {
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.DoBackToMapInit();
        }
    }

    /// <summary>
    /// Walks the queue from the front and shows at most one notification per call. Tasks still
    /// waiting for load are skipped and kept. Tasks with no launch UI are removed. Only one
    /// IapBubble task is shown per flow; later ones are skipped but kept. Other groups show only
    /// their first task. Example: queue [A g1, B g1, C waiting, D g2]. Pass one shows A and leaves
    /// it in place. The next pass removes A and B, skips C and shows D. The one after removes D and
    /// leaves [C].
    /// </summary>
    private void ShowAppLaunchNotificationInner()
    {
        if (sortedAppLaunchTasks.Count == 0)
        {
            return;
        }

        if (!willShowAppLaunchNotification)
        {
            return;
        }

        // Set true again below only if this pass opens a UI; otherwise OnUpdateTime may retry on
        // the next tick.
        appLaunchIsShowing = false;
        for (int i = 0; i < sortedAppLaunchTasks.Count; )
        {
            UITask nextTask = sortedAppLaunchTasks[i];
            if (nextTask.isAppLaunchNotificationWaitingForLoad)
            {
                i++;
                continue;
            }
                
            if ((nextTask.hasAppLaunchNotificationUI))
            {


                // The IapBubble check comes before the group check and never records the group in
                // appLaunchGroupShowedStatus. This task is removed before its UI opens, unlike the
                // other groups.
                if (nextTask.taskAppLaunchGroup == (int)UITaskConst.AppLaunchGroup.IapBubble)
                {
                    // 限制默认最多出现一次悬赏，因为可以有多个悬赏任务，各个悬赏任务都会检查是否要显示
                    // iap泡泡也是这样处理, 因为一个泡泡有5挡任务
                    if (GetIAPIsShowedOnce())
                    {
                        i++;
                        continue;
                    }
                    SetIAPIsShowedOnce(true);
                    appLaunchIsShowing = true;
                    sortedAppLaunchTasks.RemoveAt(i);
                    nextTask.ShowAppLaunchNotificationUI(ShowAppLaunchNotificationInnerFinished);
                    break;
                }

                // A shown task is not removed here; it stays at index i. The next pass finds its
                // group already recorded and removes it through the RemoveAt below.
                if (!appLaunchGroupShowedStatus.ContainsKey((UITaskConst.AppLaunchGroup)nextTask.taskAppLaunchGroup))
                {
                    appLaunchIsShowing = true;
                    appLaunchGroupShowedStatus[(UITaskConst.AppLaunchGroup)nextTask.taskAppLaunchGroup] = true;
                    nextTask.ShowAppLaunchNotificationUI(ShowAppLaunchNotificationInnerFinished);
                    break;
                }
            }
            sortedAppLaunchTasks.RemoveAt(i);
        }

        // The pending flag is cleared only when the queue is empty. Tasks left waiting for load
        // keep the flow pending, and OnUpdateTime keeps calling back in.
        if (sortedAppLaunchTasks.Count == 0)
        {
            willShowAppLaunchNotification = false;
        }
    }

    /// <summary>
    /// Shows every queued task that has a launch UI and has loaded, in order, with no one-per-group
    /// limit apart from the single IapBubble allowance. taskProcessStep is the cursor: a shown task
    /// is removed, so the cursor stays where it is, and a skipped task moves the cursor on.
    /// Example: [X with no UI, Y with UI]: X is skipped and the cursor goes to 1; Y is removed and
    /// shown; when it closes, the list is [X], the cursor 1 is not less than 1, and the callback
    /// runs.
    /// </summary>
    private void ShowRemainingAppLaunchInner()
    {
        List<UITask> curTasks = sortedAppLaunchTasks;
        if (curTasks == null || curTasks.Count == 0)
        {
            showRemainingAppLaunchFinishedCallback();
            return;
        }

        if (taskProcessStep >= curTasks.Count)
        {
            showRemainingAppLaunchFinishedCallback();
            return;
        }
        UITask task = curTasks[taskProcessStep];
        if (task.hasAppLaunchNotificationUI && !task.isAppLaunchNotificationWaitingForLoad)
        {
            if (task.taskAppLaunchGroup == (int)UITaskConst.AppLaunchGroup.IapBubble)
            {
                if (GetIAPIsShowedOnce())
                {
                    taskProcessStep++;
                    // Skips call this method again directly, so a long run of skipped tasks adds
                    // to the call stack before any UI opens.
                    ShowRemainingAppLaunchInner();
                }
                else
                {
                    SetIAPIsShowedOnce(true);
                    sortedAppLaunchTasks.RemoveAt(taskProcessStep);
                    // This method is passed as the continuation, so the walk goes on from the same
                    // cursor once the task's UI closes.
                    task.ShowAppLaunchNotificationUI(ShowRemainingAppLaunchInner);
                }
            }
            else
            {
                sortedAppLaunchTasks.RemoveAt(taskProcessStep);
                task.ShowAppLaunchNotificationUI(ShowRemainingAppLaunchInner);
            }
        }
        else
        {
            taskProcessStep++;
            ShowRemainingAppLaunchInner();
        }
    }

    /// <summary>
    /// Continuation for a shown launch notification: it clears the open flag and goes on to the
    /// next queued task.
    /// </summary>
    private void ShowAppLaunchNotificationInnerFinished()
    {
        appLaunchIsShowing = false;
        ShowAppLaunchNotificationInner();
    }

    /// <summary>
    /// Rebuilt for each ShowAppLaunchNotification call; only the presence of a group key matters,
    /// meaning that group has already shown its notification in this flow.
    /// </summary>
    private Dictionary<UITaskConst.AppLaunchGroup, bool> appLaunchGroupShowedStatus = null;
    /// <summary>
    /// Order matters: sort the queue, reset the group record and the IAP allowance, then start.
    /// With an empty queue it returns without setting the pending flag.
    /// </summary>
    public void ShowAppLaunchNotification()
    {
        SortAppLaunchTasks();
        appLaunchGroupShowedStatus = new Dictionary<UITaskConst.AppLaunchGroup, bool>();

        SetIAPIsShowedOnce(false);

        if (sortedAppLaunchTasks.Count == 0)
        {
            return;
        }
        willShowAppLaunchNotification = true;
        ShowAppLaunchNotificationInner();
    }

    /// <summary>
    /// Walks whatever the launch flow left in the queue. With nothing queued, the callback runs at
    /// once. Resetting the IAP flag lets one IapBubble task show in this pass even if the launch
    /// flow already showed one.
    /// </summary>
    public void ShowRemainingAppLaunchNotifications(TaskFlowFinished callback)
    {
        taskProcessStep = 0;
        if (sortedAppLaunchTasks == null || sortedAppLaunchTasks.Count == 0)
        {
            callback();
            return;
        }
            
        SetIAPIsShowedOnce(false);
        showRemainingAppLaunchFinishedCallback = callback;
        ShowRemainingAppLaunchInner();
    }

    /// <summary>
    /// Clears the pending flag, so OnUpdateTime stops retrying, and drops every queued task that is
    /// not isAppLaunchForceToShow. The kept tasks wait for ShowRemainingAppLaunchNotifications. The
    /// index moves forward only when an entry is kept, because RemoveAt shifts the later entries
    /// down.
    /// </summary>
    public void StopShowAppLaunchNotification()
    {
        willShowAppLaunchNotification = false;
        if (sortedAppLaunchTasks == null || sortedAppLaunchTasks.Count == 0)
        {
            return;
        }
        for (int i = 0; i != sortedAppLaunchTasks.Count; )
        {
            UITask task = sortedAppLaunchTasks[i];
            if (task.isAppLaunchForceToShow)
            {
                ++i;
            }
            else
            {
                sortedAppLaunchTasks.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// One cursor shared by every sequential flow. Each public Show* entry point resets it to 0, so
    /// starting a flow while another is still waiting on a UI callback takes over the other's
    /// position.
    /// </summary>
    private int taskProcessStep = 0;
    private int appLaunchProcessStep = 0;

    /// <summary>
    /// One stored callback per flow. The continuation handed to tasks is a parameterless method, so
    /// each flow reads its caller's callback from a field.
    /// </summary>
    private TaskFlowFinished appLaunchNotificationFinishedCallback = null;
    TaskFlowFinished showRemainingAppLaunchFinishedCallback = null;
    private TaskFlowFinished showTaskProgressFinishedCallback = null;
    private TaskFlowFinished showTaskProgressAfterNewLevelFinishedCallback = null;
    private TaskFlowFinished showTasksOpenNotificationFinishedCallback = null;
    private TaskFlowFinished showTaskPreIntroFinishedCallback = null;
    private TaskFlowFinished showTaskGamePropsPrepareFinishedCallback = null;
    private TaskFlowFinished showTaskMajorBonusFinishedCallback = null;
    private TaskFlowFinished showTaskMinorBonusFinishedCallback = null;
    private TaskFlowFinished showTaskRecordFinishedCallback = null;

    /// <summary>
    /// Back-to-map progress step. The cursor moves on before the task is called, so when the task's
    /// UI calls this method back, the next task comes up. Tasks without that UI are skipped by
    /// calling this method again straight away. Example: sorted [A with UI, B without]: A's UI
    /// opens; on close B is skipped; the cursor reaches 2 and the stored callback runs.
    /// </summary>
    private void ShowTaskProgressInner()
    {
        List<UITask> tasks = GetSortedUserTasks();
        if (tasks.Count == 0)
        {
            showTaskProgressFinishedCallback();
            return;
        }

        if (taskProcessStep >= tasks.Count)
        {
            showTaskProgressFinishedCallback();
            return;
        }
        UITask task = tasks[taskProcessStep];
        taskProcessStep++;
        if (task.hasBackToMapProgressUI)
        {
            task.ShowBackToMapProgressUI(ShowTaskProgressInner);
        }
        else
        {
            ShowTaskProgressInner();
        }
    }

    /// <summary>
    /// Resets the cursor, stores the callback, sorts by back-to-map priority, and then starts.
    /// Sorting before the first step is required, because the Inner step reads the sorted list.
    /// </summary>
    public void ShowTaskProgress(TaskFlowFinished callback)
    {
        taskProcessStep = 0;
        showTaskProgressFinishedCallback = callback;
        SortUserTasksByType(UITask.ProcessType.BackToMapProgress);
        ShowTaskProgressInner();
    }

    /// <summary>
    /// Uses the same back-to-map ordering as ShowTaskProgress, but only tasks with the
    /// after-new-level UI show anything.
    /// </summary>
    private void ShowTaskProgressAfterNewLevelInner()
    {
        List<UITask> tasks = GetSortedUserTasks();
        if (tasks.Count == 0)
        {
            showTaskProgressAfterNewLevelFinishedCallback();
            return;
        }

        if (taskProcessStep >= tasks.Count)
        {
            showTaskProgressAfterNewLevelFinishedCallback();
            return;
        }
        UITask task = tasks[taskProcessStep];
        taskProcessStep++;
        if (task.hasBackToMapProgressUIAfterNewLevel)
        {
            task.ShowBackToMapProgressUIAfterNewLevel(ShowTaskProgressAfterNewLevelInner);
        }
        else
        {
            ShowTaskProgressAfterNewLevelInner();
        }
    }

    public void ShowTaskProgressAfterNewLevel(TaskFlowFinished callback)
    {
        taskProcessStep = 0;
        showTaskProgressAfterNewLevelFinishedCallback = callback;
        SortUserTasksByType(UITask.ProcessType.BackToMapProgress);
        ShowTaskProgressAfterNewLevelInner();
    }

    /// <summary>
    /// Start-notification step, with the same cursor-first pattern as the other flows.
    /// </summary>
    private void ShowTasksOpenNotificationInner()
    {
        List<UITask> tasks = GetSortedUserTasks();
        if (tasks.Count == 0)
        {
            showTasksOpenNotificationFinishedCallback();
            return;
        }

        if (taskProcessStep >= tasks.Count)
        {
            showTasksOpenNotificationFinishedCallback();
            return;
        }
        UITask task = tasks[taskProcessStep];
        taskProcessStep++;
        if (task.hasStartNotificationUI)
        {
            task.ShowStartNotificationUI(ShowTasksOpenNotificationInner);
        }
        else
        {
            ShowTasksOpenNotificationInner();
        }
    }

    /// <summary>
    /// Sorts by start-notification priority before the first step reads the list.
    /// </summary>
    public void ShowTasksOpenNotification(TaskFlowFinished callback)
    {
        taskProcessStep = 0;
        showTasksOpenNotificationFinishedCallback = callback;
        SortUserTasksByType(UITask.ProcessType.StartNotification);
        ShowTasksOpenNotificationInner();
    }

    

    /// <summary>
    /// Passes game start on to every held task, in held-list order.
    /// </summary>
    public void DoGameStartInit()
    {
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.DoGameStartInit();
        }
    }

    public void DoFirstStepFinishedInit()
    {
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.DoFirstStepFinishedInit();
        }
    }


    /// <summary>
    /// Game-start target step; tasks without that UI are skipped immediately.
    /// </summary>
    private void ShowTaskPreIntroInner()
    {
        List<UITask> tasks = GetSortedUserTasks();
        if (tasks.Count == 0)
        {
            showTaskPreIntroFinishedCallback();
            return;
        }

        if (taskProcessStep >= tasks.Count)
        {
            showTaskPreIntroFinishedCallback();
            return;
        }
        UITask task = tasks[taskProcessStep];
        taskProcessStep++;
        if (task.hasGameStartTargetUI)
        {
            task.ShowGameStartTargetUI(ShowTaskPreIntroInner);
        }
        else
        {
            ShowTaskPreIntroInner();
        }
    }

    /// <summary>
    /// Sorts by game-start target priority, then starts the pre-intro walk.
    /// </summary>
    public void ShowTaskPreIntro(TaskFlowFinished callback)
    {
        taskProcessStep = 0;
        showTaskPreIntroFinishedCallback = callback;
        SortUserTasksByType(UITask.ProcessType.GameStartTarget);
        ShowTaskPreIntroInner();
    }

    /// <summary>
    /// Game-props step. It has no priority of its own; ShowTaskGamePropsPrepare reuses the
    /// game-start target ordering.
    /// </summary>
    private void ShowTaskGamePropsPrepareInner()
    {
        List<UITask> tasks = GetSortedUserTasks();
        if (tasks.Count == 0)
        {
            showTaskGamePropsPrepareFinishedCallback();
            return;
        }

        if (taskProcessStep >= tasks.Count)
        {
            showTaskGamePropsPrepareFinishedCallback();
            return;
        }
        UITask task = tasks[taskProcessStep];
        taskProcessStep++;
        if (task.hasGamePropsPrepareUI)
        {
            task.ShowGamePropsPrepareUI(ShowTaskGamePropsPrepareInner);
        }
        else
        {
            ShowTaskGamePropsPrepareInner();
        }
    }

    /// <summary>
    /// Reuses ProcessType.GameStartTarget, so props screens appear in the same order as the
    /// pre-intro targets.
    /// </summary>
    public void ShowTaskGamePropsPrepare(TaskFlowFinished callback)
    {
        taskProcessStep = 0;
        showTaskGamePropsPrepareFinishedCallback = callback;
        SortUserTasksByType(UITask.ProcessType.GameStartTarget);
        ShowTaskGamePropsPrepareInner();
    }

    /// <summary>
    /// The held list is read once before the loop. If a task finishes and triggers a rebuild while
    /// this runs, the rebuild makes a new list, and this pass still reaches every task from the old
    /// one.
    /// </summary>
    public void LevelCompletedProcess()
    {
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.LevelCompletedProcess();
        }
    }

    public void LevelFailedProcess()
    {
        List<UITask> tasks = GetAllUserTasks();
        foreach (UITask task in tasks)
        {
            task.LevelFailedProcess();
        }
    }

    /// <summary>
    /// End-of-level major bonus step, one task at a time in EndMajorBonus order.
    /// </summary>
    private void ShowTaskMajorBonusInner()
    {
        List<UITask> tasks = GetSortedUserTasks();
        if (tasks.Count == 0)
        {
            showTaskMajorBonusFinishedCallback();
            return;
        }

        if (taskProcessStep >= tasks.Count)
        {
            showTaskMajorBonusFinishedCallback();
            return;
        }
        UITask task = tasks[taskProcessStep];
        taskProcessStep++;
        if (task.hasEndMajorBonusUI)
        {
            task.ShowEndMajorBonusUI(ShowTaskMajorBonusInner);
        }
        else
        {
            ShowTaskMajorBonusInner();
        }
    }

    /// <summary>
    /// Sorts by major-bonus priority, then starts the walk.
    /// </summary>
    public void ShowTaskMajorBonus(TaskFlowFinished callback)
    {
        taskProcessStep = 0;
        showTaskMajorBonusFinishedCallback = callback;
        SortUserTasksByType(UITask.ProcessType.EndMajorBonus);
        ShowTaskMajorBonusInner();
    }

    /// <summary>
    /// End-of-level minor bonus step; same pattern as the major bonus flow.
    /// </summary>
    private void ShowTaskMinorBonusInner()
    {
        List<UITask> tasks = GetSortedUserTasks();
        if (tasks.Count == 0)
        {
            showTaskMinorBonusFinishedCallback();
            return;
        }

        if (taskProcessStep >= tasks.Count)
        {
            showTaskMinorBonusFinishedCallback();
            return;
        }
        UITask task = tasks[taskProcessStep];
        taskProcessStep++;
        if (task.hasEndMinorBonusUI)
        {
            task.ShowEndMinorBonusUI(ShowTaskMinorBonusInner);
        }
        else
        {
            ShowTaskMinorBonusInner();
        }
    }

    /// <summary>
    /// Sorts by minor-bonus priority, then starts the walk.
    /// </summary>
    public void ShowTaskMinorBonus(TaskFlowFinished callback)
    {
        taskProcessStep = 0;
        showTaskMinorBonusFinishedCallback = callback;
        SortUserTasksByType(UITask.ProcessType.EndMinorBonus);
        ShowTaskMinorBonusInner();
    }

    /// <summary>
    /// End-of-level progress record step, using the EndProgress ordering.
    /// </summary>
    private void ShowTaskRecordInner()
    {
        List<UITask> tasks = GetSortedUserTasks();
        if (tasks.Count == 0)
        {
            showTaskRecordFinishedCallback();
            return;
        }

        if (taskProcessStep >= tasks.Count)
        {
            showTaskRecordFinishedCallback();
            return;
        }
        UITask task = tasks[taskProcessStep];
        taskProcessStep++;
        if (task.hasEndProgressUI)
        {
            task.ShowEndProgressUI(ShowTaskRecordInner);
        }
        else
        {
            ShowTaskRecordInner();
        }
    }

    /// <summary>
    /// Sorts by end-progress priority, then starts the walk.
    /// </summary>
    public void ShowTaskRecord(TaskFlowFinished callback)
    {
        taskProcessStep = 0;
        showTaskRecordFinishedCallback = callback;
        SortUserTasksByType(UITask.ProcessType.EndProgress);
        ShowTaskRecordInner();
    }

    /// <summary>
    /// Shows the termly start notification only when a completion armed the flag. The flag is
    /// cleared first, so a second call goes straight to the callback. The callback runs on every
    /// branch: after the notification closes, or at once.
    /// </summary>
    public void ShowNextTermlyTask(TaskFlowFinished callback)
    {
        if (autoShowNextTermlyTask)
        {
            autoShowNextTermlyTask = false;
            if (GetUserTermlyTask() != null)
            {
                GetUserTermlyTask().ShowStartNotificationDirectly(delegate ()
                {
                    callback();
                });
            }
            else
            {
                callback();
            }
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// Seconds from the current server time to the stored countdown end. A missing key gives an end
    /// of 0, so the difference is negative. Example: end 1000 and now 940 give 60; now 1100 gives
    /// 0, or -100 when minIsZero is false.
    /// </summary>
    public float GetTaskRemainTimes(int taskId, bool minIsZero = true)
    {
        int fireDate = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_CountDownEndTime", 0);

        double currentSecond = DDJni.GetServerTime();

        double count = fireDate - currentSecond;

        return count > 0 ? (float)count : (minIsZero ? 0 : (float)count);
    }

    /// <summary>
    /// Same sum against the local clock, with the current time cut to an int before subtracting.
    /// </summary>
    public float GetTaskRemainTimesLocal(int taskId, bool minIsZero = true)
    {
        long fireDate = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_CountDownEndTime", 0);

        double currentSecond = (int)SaLocalTime.Current.now;

        double count = fireDate - currentSecond;

        return count > 0 ? (float)count : (minIsZero ? 0 : (float)count);
    }

    /// <summary>
    /// Uses SaTime's server time and returns 0 whenever that time is not valid, even when minIsZero
    /// is false.
    /// </summary>
    public float GetTaskRemainTimesReal(int taskId, bool minIsZero = true)
    {
        if (!SaTime.Current.IsTimeValid)
        {
            return 0;
        }
        long fireDate = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_CountDownEndTime", 0);

        double currentSecond = SaTime.Current.ServerTime;

        double count = fireDate - currentSecond;

        return count > 0 ? (float)count : (minIsZero ? 0 : (float)count);
    }

    /// <summary>
    /// The end time is stored with SetInt, so it always comes back within int range.
    /// </summary>
    public long GetCountDownFireDate(int taskId)
    {
        long fireDate = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_CountDownEndTime", 0);
        return fireDate;
    }

    /// <summary>
    /// The date must fit in an int; the cast keeps only the low 32 bits of larger values.
    /// </summary>
    public void SetCountDownFireDate(int taskId,long date)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_CountDownEndTime", (int)date);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Stores server now plus duration as the end time. Example: now 1000 and duration 3600 store
    /// 4600, which GetTaskRemainTimes later counts down from.
    /// </summary>
    public void SetTaskStartCountDown(int taskId, long duration)
    {
        double currentTimeStamp = DDJni.GetServerTime();
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_CountDownEndTime", (int)(currentTimeStamp + duration));
        SaAppMgr.SavePrefs();
    }


    /// <summary>
    /// Read, add, write: a negative count lowers the total, and nothing stops it from going below
    /// zero. The key uses the enum's name.
    /// </summary>
    public void AddTaskItems(UITaskItem item, int count)
    {
        int oldCount = GetTaskItemsCount(item);

        UnityEngine.PlayerPrefs.SetInt("TaskItem_" + item + "_Count", oldCount + count);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Refuses when too few items are held and leaves the count unchanged. Example: with 3 held,
    /// deleting 5 returns false; deleting 3 leaves 0 and returns true.
    /// </summary>
    public bool DeleteTaskItem(UITaskItem item, int count)
    {
        int oldCount = GetTaskItemsCount(item);
        if (oldCount < count) return false;
        UnityEngine.PlayerPrefs.SetInt("TaskItem_" + item + "_Count", oldCount - count);
        SaAppMgr.SavePrefs();
        return true;
    }

    public int GetTaskItemsCount(UITaskItem item)
    {
        return UnityEngine.PlayerPrefs.GetInt("TaskItem_" + item + "_Count");
    }

    /// <summary>
    /// Temporary items use their own key prefix, so they never mix with the counts of AddTaskItems.
    /// </summary>
    public void AddTempTaskItems(UITaskItem item, int count)
    {
        int oldCount = GetTempTaskItemsCount(item);
        UnityEngine.PlayerPrefs.SetInt("TempTaskItem_" + item + "_Count", oldCount + count);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Sets the count to 0 and always returns true.
    /// </summary>
    public bool ClearTempTaskItems(UITaskItem item)
    {
        UnityEngine.PlayerPrefs.SetInt("TempTaskItem_" + item + "_Count", 0);
        SaAppMgr.SavePrefs();
        return true;
    }

    public int GetTempTaskItemsCount(UITaskItem item)
    {
        return UnityEngine.PlayerPrefs.GetInt("TempTaskItem_" + item + "_Count", 0);
    }

    /// <summary>
    /// Builds one display entry per held task that has in-game progress, skipping tasks whose item
    /// count is 0, so the result can be empty even while tasks are held.
    /// </summary>
    public List<UITaskProgress> GetTaskProgressInGame()
    {
        List<UITaskProgress> curTaskProgress = new List<UITaskProgress>();
        foreach (UITask task in GetAllUserTasks())
        {
            if (task.hasTaskProgressInGame)
            {
                int nums = task.GetTaskProgressItemNum();
                if (nums == 0) continue;
                UITaskProgress item = new UITaskProgress();
                item.taskIcon = task.GetTaskIcon();
                item.taskProgressIcon = task.GetTaskProgressItemIcon();
                item.taskIconObject = task.GetTaskIconObject();
                item.taskProgressIconObject = task.GetTaskProgressItemIconObject();
                item.nums = nums;
                curTaskProgress.Add(item);
            }
        }
        return curTaskProgress;
    }

    /// <summary>
    /// A stored id of 0 means no daily task. If the stored id names a task that is not a daily
    /// task, the as-cast gives null, and the lookup is tried again on the next call.
    /// </summary>
    public UIDailyTask GetUserDailyTask()
    {
        if (userDailyTask == null)
        {
            int taskId = UnityEngine.PlayerPrefs.GetInt("TaskDailyTaskCurrentTaskId", 0);
            if (taskId != 0)
            {
                userDailyTask = GetTaskById(taskId) as UIDailyTask;
            }
        }
        return userDailyTask;

    }
    /// <summary>
    /// Replaces the expired task with the last daily task in the catalogue, accepts it, rebuilds
    /// the held list and shows its map button. The slot is first written as 0 and then as the new
    /// id, so the persisted id is never left pointing at the expired task.
    /// </summary>
    public void OnDailyTaskExpired(int taskId)
    {
        // Only the current daily task's expiry is handled.
        if (GetUserDailyTask() == null
                || (GetUserDailyTask() != null && GetUserDailyTask().taskId != taskId))
        {
            return;
        }
        SetUserDailyTask(null);
        List<UIDailyTask> tasks = GetAllDailyTasks();
        UIDailyTask dailyTask = tasks[tasks.Count - 1];
        SetUserDailyTask(dailyTask);
        SetTaskIsAccept(dailyTask);
        RefreshUserTasks();
        dailyTask.ShowMapTaskButtonDirectly();
    }



    /// <summary>
    /// Keeps the cache and the persisted id in step; null is stored as 0, which the getter reads
    /// back as empty.
    /// </summary>
    private void SetUserDailyTask(UIDailyTask dailyTask)
    {
        userDailyTask = dailyTask;
        UnityEngine.PlayerPrefs.SetInt("TaskDailyTaskCurrentTaskId", dailyTask == null ? 0 : dailyTask.taskId);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// A persisted flag: once it is set, RefreshUserDailyTask stops changing the daily slot.
    /// </summary>
    private bool GetDailyTaskIsActive()
    {
        return UnityEngine.PlayerPrefs.GetInt("TaskDailyTaskListVersionIsActive", 0) != 0;
    }

    private void SetDailyTaskIsActive()
    {
        UnityEngine.PlayerPrefs.SetInt("TaskDailyTaskListVersionIsActive", 1);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// True only when DGSta.ABVersionActivity returns exactly "1".
    /// </summary>
    private bool GetDailyTaskHasCoolDown()
    {
        return DGSta.ABVersionActivity() == "1";
    }

    /// <summary>
    /// One-time setup. The first time the flag is absent, any old daily task is force-finished, the
    /// flag is set, the last catalogue daily task is installed with its start notification marked
    /// unshown, and the task is accepted. Returning true tells CheckAndAcceptUserTasks to rebuild;
    /// every later call returns false.
    /// </summary>
    private bool RefreshUserDailyTask()
    {
        if (!GetDailyTaskIsActive())
        {
            if (GetUserDailyTask() != null)
            {
                GetUserDailyTask().ForceFinished(false);
                SetUserDailyTask(null);
            }
            SetDailyTaskIsActive();
            List<UIDailyTask> tasks = GetAllDailyTasks();
            UIDailyTask dailyTask = tasks[tasks.Count - 1];
            SetUserDailyTask(dailyTask);
            GetInstance().SetStartNotificationShowed(dailyTask.taskId, false);
            SetTaskIsAccept(dailyTask);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces the current daily task whatever its state, configures the new one for the given
    /// seconds, marks its start notification unshown so it appears again, and rebuilds the held
    /// list. taskId must name a daily task; TestForceAcceptDailyTask checks this before calling.
    /// </summary>
    public void ForceAcceptDailyTask(int taskId, int seconds)
    {
        if (GetUserDailyTask() != null)
        {
            GetUserDailyTask().ForceFinished(false);
        }
        UIDailyTask dailyTask = GetTaskById(taskId) as UIDailyTask;
        dailyTask.SetConfig(seconds);
        SetUserDailyTask(dailyTask);
        GetInstance().SetStartNotificationShowed(dailyTask.taskId, false);
        SetTaskIsAccept(dailyTask);
        RefreshUserTasks();
    }

    public void TestForceAcceptDailyTask(int taskId)
    {
        // Forced for as long as the daily tasks list's coin purchase gives; ids that are no daily task force nothing.
        if (GetTaskById(taskId) is UIDailyTask)
        {
            // The config value is multiplied by 3600, so a value of 2 gives 7200 seconds.
            ForceAcceptDailyTask(taskId, 3600 * SaGameConfig.GetBuyDailyTaskCoinDuration());
        }
    }

    public void SetIsFirstDailyTask(bool b)
    {
        UnityEngine.PlayerPrefs.SetInt("TaskDailyTaskFirst", b ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// The default of 1 makes this read true until SetIsFirstDailyTask(false) has been stored.
    /// </summary>
    public bool GetIsFirstDailyTask()
    {
        return (UnityEngine.PlayerPrefs.GetInt("TaskDailyTaskFirst", 1) == 1) ? true : false;
    }

    /// <summary>
    /// Does nothing only when push is neither open nor informed. It records the wake time as
    /// local-clock Unix time plus interval with SaPush, and schedules the notification interval
    /// seconds ahead under the fixed DailyTaskOpen id. Example: interval 3600 fires one hour after
    /// the call.
    /// </summary>
    public void SetupDailyTaskOpenNotification(int interval, string pushInfo)
    {
        if (!SaPush.IsOpen && !SaPush.IsInformed)
            return;
        int id = (int)DGSta.NoticeType.DailyTaskOpen;
        double time = DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
        SaPush.SetAwakenPushTime(id, time + interval);
        DDJni.SetNotification(pushInfo, string.Empty, interval, id);
    }

    /// <summary>
    /// Uses the same DailyTaskOpen id as the setup, so it cancels that notification.
    /// </summary>
    public void ClearDailyTaskOpenNotifications()
    {
        int id = (int)DGSta.NoticeType.DailyTaskOpen;
        DDJni.CancelNotification(id);
    }

    /// <summary>
    /// Passes the current local Unix time and the DailyTaskOpen id to SaPush.CheckRetain.
    /// </summary>
    public void CheckDailyTaskOpenNotificationRetain()
    {
        int id = (int)DGSta.NoticeType.DailyTaskOpen;
        double time = DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
        SaPush.CheckRetain(id, DGSta.NoticeType.DailyTaskOpen, time);
    }

    /// <summary>
    /// Unlike ShowNextTermlyTask, no flag is needed: any current daily task shows its start
    /// notification, and the callback runs after it closes, or at once if there is no task.
    /// </summary>
    public void ShowNextDailyTask(TaskFlowFinished callback)
    {
        if (GetUserDailyTask() != null)
        {
            GetUserDailyTask().ShowStartNotificationDirectly(delegate ()
            {
                callback();
            });
        }
        else
        {
            callback();
        }
    }

    public bool GetDailyTaskIsOpen()
    {
        return UnityEngine.PlayerPrefs.GetInt("TaskDailyTaskIsOpen", 0) == 1 ? true : false;
    }

    public void SetDailyTaskIsOpen(bool b)
    {
        UnityEngine.PlayerPrefs.SetInt("TaskDailyTaskIsOpen", b ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Ignores completions of any task other than the current termly task. With no current task,
    /// the count is reset and the activity is marked active; otherwise the finished count goes up
    /// by one, which moves the rotation. The slot is then cleared and refilled. Example: with 3
    /// rotation entries and a count going from 4 to 5, the next pick is index 5 % 3 = 2.
    /// </summary>
    public void OnTermlyTaskCompleted(int taskId, bool bPromote)
    {
        if (GetUserTermlyTask() != null
                && GetUserTermlyTask().taskId != taskId)
        {
            return;
        }
        if (GetUserTermlyTask() == null)
        {
            // 中途开启活动，讲finishedtime设置为0
            SetTermlyTaskFinishedTimes(0);

            SetTermlyTaskIsActive();
        }
        else
        {
            SetTermlyTaskFinishedTimes(GetTermlyTaskFinishedTimes() + 1);
        }

        // Arms ShowNextTermlyTask. If bPromote is false, the notification waits until a caller
        // runs that flow.
        autoShowNextTermlyTask = true;

        SetUserTermlyTask(null);

        if (RefreshUserTermlyTask())
        {
            RefreshUserTasks();
        }

        // With bPromote set, the new task's start notification is shown at once, with an empty
        // callback, which also clears the flag set above.
        if (bPromote)
        {
            ShowNextTermlyTask(delegate ()
            {
            });
        }
    }

    /// <summary>
    /// Same lazy lookup as the daily slot: id 0 means none, and an id that is not a termly task
    /// gives null.
    /// </summary>
    public UITermlyTask GetUserTermlyTask()
    {
        if (userTermlyTask == null)
        {
            int taskId = UnityEngine.PlayerPrefs.GetInt("TaskTermlyTaskCurrentTaskId", 0);
            if (taskId != 0)
            {
                userTermlyTask = GetTaskById(taskId) as UITermlyTask;
            }
        }
        return userTermlyTask;
    }

    private void SetUserTermlyTask(UITermlyTask TermlyTask)
    {
        userTermlyTask = TermlyTask;
        UnityEngine.PlayerPrefs.SetInt("TaskTermlyTaskCurrentTaskId", TermlyTask == null ? 0 : TermlyTask.taskId);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Updates the in-memory status and the persisted flag together, so GetTermlyTaskIsActive does
    /// not need to read PlayerPrefs again.
    /// </summary>
    public void SetTermlyTaskIsActive()
    {
        termlyTaskIsActiveStatus = 1;
        UnityEngine.PlayerPrefs.SetInt("TaskTermlyTaskIsActive", 1);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Reads the persisted flag once. If it is unset, activity is derived from whether the stars
    /// ranking task is finished, and a positive result is persisted. A 0 result is kept only in
    /// memory, so this session keeps answering false until SetTermlyTaskIsActive is called.
    /// </summary>
    private bool GetTermlyTaskIsActive()
    {
        if (termlyTaskIsActiveStatus == -1)
        {
            termlyTaskIsActiveStatus = UnityEngine.PlayerPrefs.GetInt("TaskTermlyTaskIsActive", 0);
            if (termlyTaskIsActiveStatus == 0)
            {
                termlyTaskIsActiveStatus = (GetTaskIsFinished(UITaskStarsRanking.Current.taskId)) ? 1 : 0;
                if (termlyTaskIsActiveStatus == 1)
                {
                    SetTermlyTaskIsActive();
                }
            }
        }
        return termlyTaskIsActiveStatus == 1;
    }

    /// <summary>
    /// Completed termly tasks; GetInt's default of 0 starts the rotation at the first entry.
    /// </summary>
    private int GetTermlyTaskFinishedTimes()
    {
        return UnityEngine.PlayerPrefs.GetInt("TaskTermlyTaskFinishedTimes");
    }

    private void SetTermlyTaskFinishedTimes(int times)
    {
        UnityEngine.PlayerPrefs.SetInt("TaskTermlyTaskFinishedTimes", times);
        SaAppMgr.SavePrefs();
    }

    private int GetCoinsTaskFinishedTimes()
    {
        return UnityEngine.PlayerPrefs.GetInt("TaskCoinsTaskFinishedTimes");
    }

    private void SetCoinsTaskFinishedTimes(int times)
    {
        UnityEngine.PlayerPrefs.SetInt("TaskCoinsTaskFinishedTimes", times);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Parses the rotation string from SaS3. One character is cut from each end, entries are split
    /// on commas, and each entry is split into id and duration on a colon. Example: with the ends
    /// removed, "5:24,6:48" gives (5, 24) and (6, 48). Null or fewer than 2 characters gives null;
    /// an empty body or a malformed entry makes int.Parse throw.
    /// </summary>
    public List<TermlyTaskInfo> GetTermlyTasksInfo()
    {
        string str = SaS3.GetTermlyTask();
        if (str == null || str.Length < 2)
        {
            return null;
        }
        str = str.Substring(1, str.Length - 2);
        string[] infoArray = str.Split(',');
        List<TermlyTaskInfo> tasks = new List<TermlyTaskInfo>();
        foreach (string info in infoArray)
        {
            TermlyTaskInfo task = new TermlyTaskInfo();
            string[] detailInfo = info.Split(':');
            task.taskId = int.Parse(detailInfo[0]);
            task.duration = int.Parse(detailInfo[1]);
            tasks.Add(task);
        }
        return tasks;
    }

    /// <summary>
    /// Picks the rotation entry at the finished count modulo the list length, and configures the
    /// task with the duration multiplied by 3600. Example: 3 entries, 4 finished, index 1 with
    /// duration 24 configures 86400 seconds.
    /// </summary>
    public UITermlyTask GetNewTermlyTask()
    {
        int finishedTimes = GetTermlyTaskFinishedTimes();
        List<TermlyTaskInfo> termlyTaskInfos = GetTermlyTasksInfo();
        if (termlyTaskInfos == null)
        {
            return null;
        }
        int index = finishedTimes % termlyTaskInfos.Count;
        TermlyTaskInfo termlyTaskInfo = termlyTaskInfos[index];

        UITermlyTask termlyTask = GetTaskById(termlyTaskInfo.taskId) as UITermlyTask;
        termlyTask.SetConfig(termlyTaskInfo.duration * 3600);
        return termlyTask;
    }

    /// <summary>
    /// Returns true only when it installs and accepts a new termly task. That needs an active
    /// activity, a valid server time and an empty slot; otherwise, or when no rotation is
    /// available, it returns false and nothing changes.
    /// </summary>
    private bool RefreshUserTermlyTask()
    {
        if (!GetTermlyTaskIsActive()) return false;
        // 降雨活动需要修正时间
        if (!SaTime.Current.IsTimeValid)
        {
            return false;
        }
        if (GetUserTermlyTask() == null)
        {
            int finishedTimes = GetTermlyTaskFinishedTimes();
            UITermlyTask termlyTask = GetNewTermlyTask();
            if (termlyTask == null)
            {
                return false;
            }
            SetUserTermlyTask(termlyTask);
            SetTaskIsAccept(termlyTask);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Predicts the next termly id. With a current task it uses the finished count plus one; with
    /// none it uses 0, not the stored count. Example: 2 finished, a current task, 3 entries: (2 +
    /// 1) % 3 = 0. It returns 0 when there is no rotation.
    /// </summary>
    public int GetNextTermlyTaskId()
    {

        int finishedTimes = GetUserTermlyTask() == null ? 0 : GetTermlyTaskFinishedTimes() + 1;
        List<TermlyTaskInfo> termlyTaskInfos = GetTermlyTasksInfo();
        if (termlyTaskInfos == null)
        {
            return 0;
        }
        int index = finishedTimes % termlyTaskInfos.Count;
        TermlyTaskInfo termlyTaskInfo = termlyTaskInfos[index];
        return termlyTaskInfo.taskId;
    }

    /// <summary>
    /// Gives the id GetNewCoinsTask would pick next without moving the stored index. Example with
    /// two coins tasks: last index 1 gives index 0; last index 0 gives index 1.
    /// </summary>
    public int GetNextCoinsTaskId()
    {
        int currentIndex = GetLastCoinsTaskIndex();
        int nextIndex = currentIndex + 1;
        if (nextIndex >= GetAllCoinsTasks().Count)
        {
            nextIndex = 0;
            return GetAllCoinsTasks()[nextIndex].taskId;
        }
        return GetAllCoinsTasks()[nextIndex].taskId;
    }

    /// <summary>
    /// Schedules one notification at the countdown end time, then one for each later day, using the
    /// offsets in the array through DG.Utils, which makes 7 in all. Each delay is counted from the
    /// current server time.
    /// </summary>
    public void SetupTermlyTaskBonusNotification(int taskId, string pushInfo)
    {
        if (!SaPush.IsOpen && !SaPush.IsInformed)
            return;

        int[] times = new int[] { 69300, 72900, 76500, 65700, 69300, 72900 };

        int endTime = (int)GetInstance().GetCountDownFireDate(taskId);

        for (int i = 0; i != (times.Length + 1); ++i)
        {
            // Each task owns a block of ids. Example: task 7 uses 7000 + TermlyTaskGetBonus + 1 up
            // to + 7, the same ids that the retain check and ClearTermlyTaskBonusNotifications
            // use.
            int id = taskId * 1000 + (int)DGSta.NoticeType.TermlyTaskGetBonus + i + 1;
            int time = 0;
            if (i == 0)
            {
                time = endTime;
            }
            else
            {
                time = DG.Utils.GetAnotherDayTimeWithUnixTimestamp(endTime, i, times[i - 1]);
            }

            SaPush.SetAwakenPushTime(id, time);
            DDJni.SetNotification(pushInfo, string.Empty, time - (int)DDJni.GetServerTime(), id);
        }
    }

    /// <summary>
    /// Checks retention for the same 7 ids that SetupTermlyTaskBonusNotification schedules, with
    /// the current local Unix time.
    /// </summary>
    public void CheckTermlyTaskBonusNotificationRetain(int taskId)
    {
        if (!SaPush.IsOpen && !SaPush.IsInformed)
            return;

        int[] times = new int[] { 69300, 72900, 76500, 65700, 69300, 72900 };
        double time = DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
        for (int i = 0; i != times.Length + 1; ++i)
        {
            int id = taskId * 1000 + (int)DGSta.NoticeType.TermlyTaskGetBonus + i + 1;
            SaPush.CheckRetain(id, DGSta.NoticeType.TermlyTaskGetBonus, time);
        }
    }

    /// <summary>
    /// Schedules 6 notifications, the first on the day after firstFireDate, each at its array
    /// offset. Nothing is scheduled at firstFireDate itself.
    /// </summary>
    public void SetupTermlyTaskOpenNotification(int taskId, int firstFireDate, string pushInfo)
    {
        if (!SaPush.IsOpen && !SaPush.IsInformed)
            return;

        int[] times = new int[] { 71100, 74700, 78300, 67500, 71100, 74700 };

        for (int i = 0; i != times.Length; ++i)
        {

            int id = taskId * 1000 + (int)DGSta.NoticeType.TermlyTaskOpen + i + 1;
            int time = DG.Utils.GetAnotherDayTimeWithUnixTimestamp(firstFireDate, i + 1, times[i]);

            SaPush.SetAwakenPushTime(id, time);
            DDJni.SetNotification(pushInfo, string.Empty, time - (int)DDJni.GetServerTime(), id);
        }
    }

    /// <summary>
    /// Checks retention for the same 6 ids as the open-notification setup.
    /// </summary>
    public void CheckTermlyTaskOpenNotificationRetain(int taskId)
    {
        if (!SaPush.IsOpen && !SaPush.IsInformed)
            return;

        int[] times = new int[] { 71100, 74700, 78300, 67500, 71100, 74700 };
        double time = DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
        for (int i = 0; i != times.Length; ++i)
        {

            int id = taskId * 1000 + (int)DGSta.NoticeType.TermlyTaskOpen + i + 1;
            SaPush.CheckRetain(id, DGSta.NoticeType.TermlyTaskOpen, time);
        }
    }

    /// <summary>
    /// The 7 iterations match the bonus setup's times.Length + 1. Both the SaPush wake record and
    /// the scheduled notification are cancelled for each id.
    /// </summary>
    public void ClearTermlyTaskBonusNotifications(int taskId)
    {
        for (int i = 0; i != 7; ++i)
        {
            int id = taskId * 1000 + (int)DGSta.NoticeType.TermlyTaskGetBonus + i + 1;
            SaPush.CancelAwakenPush(id);
            DDJni.CancelNotification(id);
        }
    }

    /// <summary>
    /// The 6 iterations match the open-notification setup; changing either array's length means
    /// changing these counts too.
    /// </summary>
    public void ClearTermlyTaskOpenNotifications(int taskId)
    {
        for (int i = 0; i != 6; ++i)
        {
            int id = taskId * 1000 + (int)DGSta.NoticeType.TermlyTaskOpen + i + 1;
            SaPush.CancelAwakenPush(id);
            DDJni.CancelNotification(id);
        }
    }

    public void SetIsFirstTermlyTask(bool b)
    {
        UnityEngine.PlayerPrefs.SetInt("TaskTermlyTaskFirst", b ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// The default of 1 means true until SetIsFirstTermlyTask(false) is stored.
    /// </summary>
    public bool GetIsFirstTermlyTask()
    {
        return (UnityEngine.PlayerPrefs.GetInt("TaskTermlyTaskFirst", 1) == 1) ? true : false;
    }

    /// <summary>
    /// Same lazy pattern as the other slots: id 0 means none, and a non-coins id gives null.
    /// </summary>
    public UICoinsTask GetUserCoinsTask()
    {
        if (userCoinsTask == null)
        {
            int taskId = UnityEngine.PlayerPrefs.GetInt("TaskCoinsTaskCurrentTaskId", 0);
            if (taskId != 0)
            {
                userCoinsTask = GetTaskById(taskId) as UICoinsTask;
            }
        }
        return userCoinsTask;
    }

    /// <summary>
    /// The default of 1 makes the first GetNewCoinsTask, with two coins tasks, wrap around to index
    /// 0.
    /// </summary>
    public int GetLastCoinsTaskIndex()
    {
        return UnityEngine.PlayerPrefs.GetInt("LastCoinsTaskIndex", 1);
    }

    /// <summary>
    /// Unlike most setters here, it does not call SaAppMgr.SavePrefs. RefreshUserCoinsTask saves
    /// soon after through SetUserCoinsTask.
    /// </summary>
    public void SetLastCoinsTaskIndex(int index)
    {
        UnityEngine.PlayerPrefs.SetInt("LastCoinsTaskIndex", index);
    }

    /// <summary>
    /// Moves the stored index on by one, wrapping to 0 after the last task, and returns the task at
    /// the new index. Example with two tasks: index 1 wraps to 0, and 0 becomes 1.
    /// </summary>
    public UICoinsTask GetNewCoinsTask()
    {
        int currentIndex = GetLastCoinsTaskIndex();
        if (currentIndex == GetAllCoinsTasks().Count - 1)
        {
            SetLastCoinsTaskIndex(0);
            return GetAllCoinsTasks()[0];
        }
        else
        {
            SetLastCoinsTaskIndex(currentIndex + 1);
            return GetAllCoinsTasks()[currentIndex + 1];
        }
    }

    /// <summary>
    /// Ignores completions of anything other than the current coins task. It counts the completion,
    /// records the finished task's expire time, clears the slot, and rebuilds if a next task was
    /// installed.
    /// </summary>
    public void OnCoinsTaskCompleted(int taskId ,  bool bPromote = false)
    {
        if (GetUserCoinsTask() == null
                || (GetUserCoinsTask() != null &&GetUserCoinsTask().taskId != taskId))
        {
            return;
        }
        if (GetUserCoinsTask() == null)
        {
            SetCoinsTaskFinishedTimes(0);
        }
        else
        {
            SetCoinsTaskFinishedTimes(GetCoinsTaskFinishedTimes() + 1);
        }
        SetLastCoinsTaskExpireTime(GetUserCoinsTask().GetExpireTime());
        SetUserCoinsTask(null);

        if (RefreshUserCoinsTask())
        {
            RefreshUserTasks();
        }
    }

    private void SetUserCoinsTask(UICoinsTask coinsTask)
    {
        userCoinsTask = coinsTask;
        UnityEngine.PlayerPrefs.SetInt("TaskCoinsTaskCurrentTaskId", coinsTask == null ? 0 : coinsTask.taskId);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Active once the highest stage level is at least 2.
    /// </summary>
    private bool GetCoinsTaskIsActive()
    {
        int level = UIUserDatasMgr.getMaxStageLevel();
        if (level >= 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads the persisted value once, then serves it from the field; SetLastCoinsTaskExpireTime
    /// keeps both in step.
    /// </summary>
    private int GetLastCoinsTaskExpireTime()
    {
        if (lastCoinsTaskExpireTime == -2)
        {
            lastCoinsTaskExpireTime = UnityEngine.PlayerPrefs.GetInt("TaskCoinsTaskLastExpireTime", -1);
        }
        return lastCoinsTaskExpireTime;
    }

    private void SetLastCoinsTaskExpireTime(int time)
    {
        UnityEngine.PlayerPrefs.SetInt("TaskCoinsTaskLastExpireTime", time);
        SaAppMgr.SavePrefs();
        lastCoinsTaskExpireTime = time;
    }

    /// <summary>
    /// Multiplies the configured waiting time by 60. Example: 30 gives 1800 seconds.
    /// </summary>
    public int GetCoinsTaskCoolDownTime()
    {
        return SaGameConfig.GetCoinsTaskWaitingTime() * 60;
    }

    private bool GetCoinsTaskIsShowingCoolDown()
    {
        return UnityEngine.PlayerPrefs.GetInt("TaskCoinsTaskIsShowingCoolDown", 0) == 1 ? true : false;
    }

    private void SetCoinsTaskIsShowingCoolDown(bool bshow)
    {
        UnityEngine.PlayerPrefs.SetInt("TaskCoinsTaskIsShowingCoolDown", bshow ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    

    /// <summary>
    /// Installs and accepts the next coins task when the slot is empty, the feature is active and
    /// the server time is valid. True tells the caller to rebuild the held list.
    /// </summary>
    private bool RefreshUserCoinsTask()
    {
        if (!GetCoinsTaskIsActive())
        {
            return false;
        }
        if (!SaTime.Current.IsTimeValid)
        {
            return false;
        }
        if (GetUserCoinsTask() == null)
        {
            UICoinsTask coinsTask = GetNewCoinsTask();
           
            SetUserCoinsTask(coinsTask);
            SetTaskIsAccept(coinsTask);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the current coins task's start notification and calls the callback after it closes, or
    /// at once when there is no coins task.
    /// </summary>
    public void ShowNextCoinsTask(TaskFlowFinished callback)
    {
        if (GetUserCoinsTask() != null)
        {
            GetUserCoinsTask().ShowStartNotificationDirectly(delegate ()
            {
                callback();
            });
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// Schedules 7 daily notifications with the task's own text: the first 86400 seconds ahead and
    /// each later one a day further, so i = 6 gives 604800. Example: with a notice type of 5, the
    /// ids are 11005, 11105 and so on up to 11605. taskId must name a coins task.
    /// </summary>
    public void SetupCoinsTaskOpenNotification(int taskId)
    {
        if (!SaPush.IsOpen && !SaPush.IsInformed)
            return;

        int openTime = 86400;
        DateTime nowDate = DateTime.Now;
        double nowTimeStamp = DG.Utils.ConvertToUnixTimestamp(nowDate);
        UICoinsTask task = (GetInstance().GetTaskById(taskId) as UICoinsTask);
        string str = task.GetOpenNotificationText();
        for (int i = 0; i < 7; ++i)
        {
            int interval = openTime + i * 24 * 3600;
            int id = 11000 + i * 100 + (int)task.GetNoticeType();

            if (interval > 0)
            {
                double ts = nowTimeStamp + interval;
                SaPush.SetAwakenPushTime(id, ts);
                DDJni.SetNotification(str, string.Empty, interval, id);
            }
        }
    }

    /// <summary>
    /// Rebuilds the same 7 ids as the setup from the task's notice type, and cancels each scheduled
    /// notification.
    /// </summary>
    public void ClearCoinsTaskBonusNotifications(int taskId)
    {
        UICoinsTask task = (GetInstance().GetTaskById(taskId) as UICoinsTask);
        for (int i = 0; i < 7; i++)
        {
            int id = 11000 + i * 100 + (int)task.GetNoticeType();
            DDJni.CancelNotification(id);
        }
    }

    /// <summary>
    /// Gathers the distinct levels at which basic or event tasks show chest icons on their map
    /// buttons. It adds the coins-task open level while the player is still below it. The
    /// dictionary serves as a set, so the order of the returned levels is not fixed.
    /// </summary>
    public List<int> GetAllNotificationLevels()
    {
        Dictionary<int, bool> dic = new Dictionary<int, bool>();

        foreach (UIBasicTask task in GetAllBasicTasks())
        {
            if (task.hasChestIconOnMapButton)
            {
                dic[task.taskMapButtonChestLevel] = true;
            }
            else if (task.hasMultipleChestIconsOnMapButton)
            {
                List<int> levels = task.taskMapButtonChestLevels;
                if (levels != null)
                {
                    foreach (int level in levels)
                    {
                        dic[level] = true;
                    }
                }
            }
        }

        foreach (UIEventTask task in GetAllEventTasks())
        {
            if (task.hasChestIconOnMapButton)
            {
                dic[task.taskMapButtonChestLevel] = true;
            }
            else if (task.hasMultipleChestIconsOnMapButton)
            {
                List<int> levels = task.taskMapButtonChestLevels;
                if (levels != null)
                {
                    foreach (int level in levels)
                    {
                        dic[level] = true;
                    }
                }
            }
        }

        int mapLevel = UIUserDatasMgr.getMaxStageLevel();

        // Example: at max level 5 with a level-up not yet shown, mapLevel is taken as 4 for the
        // coins open-level check.
        if (UIUserDatasMgr.GetShowLevelUpProcess())
        {
            // 当前升级还没提示，现实最大级别提示是老关卡级别
            mapLevel -= 1;
        }

        if (mapLevel < SaGameConfig.GetCoinsTaskOpenLevel())
        {
            dic[SaGameConfig.GetCoinsTaskOpenLevel()] = true;
        }

        List<int> list = new List<int>();
        foreach (int key in dic.Keys)
        {
            list.Add(key);
        }
        return list;
    }

    /// <summary>
    /// Only the current termly task can supply the map-button icon; every other case gives false.
    /// </summary>
    public bool GetWillShowTaskIconOnMapButton()
    {
        if (GetUserTermlyTask() != null)
        {
            if (GetUserTermlyTask().hasTaskIconOnMapButton)
            {
                return true;
            }
        }
        return false;
    }

    public UnityEngine.Sprite GenTaskIconOnMapButton()
    {
        if (GetUserTermlyTask() != null)
        {
            if (GetUserTermlyTask().hasTaskIconOnMapButton)
            {
                return GetUserTermlyTask().GenTaskIconOnMapButton();
            }
        }
        return null;
    }

    /// <summary>
    /// Per-task flag; it is 0 until SetStartNotificationShowed writes 1, and the daily refresh
    /// paths reset it to 0.
    /// </summary>
    public bool GetStartNotificationShowed(int taskId)
    {
        return UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_StartNotificationShowed", 0) == 1 ? true : false;
    }

    public void SetStartNotificationShowed(int taskId, bool showed = true)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_StartNotificationShowed", showed ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Builds the key from task and level; e.g. task 3, level 10 reads
    /// "Task_3_Level_10_BonusIsCollected".
    /// </summary>
    public bool GetLevelBonusIsCollected(int taskId, int level)
    {
        return UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_Level_" + level + "_BonusIsCollected", 0) == 1 ? true : false;
    }

    public void SetLevelBonusIsCollected(int taskId, int level)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_Level_" + level + "_BonusIsCollected", 1);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// The null check lets this run with no subscribers.
    /// </summary>
    public void TaskButtonAppear(int taskId)
    {
        if (eventTaskButtonAppear != null)
            eventTaskButtonAppear(taskId);
    }

    public void TaskButtonDisappear(int taskId)
    {
        if (eventTaskButtonDisappear != null)
            eventTaskButtonDisappear(taskId);
    }

    public void SetIAPIsShowedOnce(bool b)
    {
        iapIsShowedOnce = b;
    }


    public bool GetIAPIsShowedOnce()
    {
        return iapIsShowedOnce;
    }


    /// <summary>
    /// Shared settings sit under "Public_Task_", apart from the per-task keys.
    /// </summary>
    public void SetPublicSettingInt(string key, int value)
    {
        UnityEngine.PlayerPrefs.SetInt("Public_Task_" + key, value);
        SaAppMgr.SavePrefs();
    }

    public int GetPublicSettingInt(string key, int defaultValue = 0)
    {
        return UnityEngine.PlayerPrefs.GetInt("Public_Task_" + key, defaultValue);
    }

    /// <summary>
    /// Shares the "Task_{id}_" prefix with the keys this class writes itself. For example, key
    /// "IsAccept" reads and writes the same value as GetTaskIsAccept.
    /// </summary>
    public void SetTaskSettingInt(int taskID, string key, int value)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskID + "_" + key, value);
        SaAppMgr.SavePrefs();
    }

    public int GetTaskSettingInt(int taskID, string key, int defaultValue = 0)
    {
        return UnityEngine.PlayerPrefs.GetInt("Task_" + taskID + "_" + key, defaultValue);
    }

    public void SetTaskSettingString(int taskID, string key, string value)
    {
        UnityEngine.PlayerPrefs.SetString("Task_" + taskID + "_" + key, value);
        SaAppMgr.SavePrefs();
    }

    public string GetTaskSettingString(int taskID, string key, string defaultValue = "")
    {
        return UnityEngine.PlayerPrefs.GetString("Task_" + taskID + "_" + key, defaultValue);
    }

    /// <summary>
    /// Computed once, while the field is still int.MaxValue, as the smallest taskMinLevel among the
    /// listed ids. Example: levels 12, 8 and 20 give 8.
    /// </summary>
    public int GetMinLevelOfNewFeatures()
    {
        if (minLevelOfNewFeatures == int.MaxValue && SaConst.kNewFeaturesActivities.Length > 0)
        {
            foreach (int taskId in SaConst.kNewFeaturesActivities)
            {
                int level = GetInstance().GetTaskById(taskId).taskMinLevel;
                if (minLevelOfNewFeatures > level)
                {
                    minLevelOfNewFeatures = level;
                }
            }
        }
        return minLevelOfNewFeatures;
    }
    /// <summary>
    /// Same lowest-level scan as GetMinLevelOfNewFeatures, over SaConst.kDynamicResActivities.
    /// </summary>
    public int GetMinLevelOfResPreload()
    {
        if (minLevelOfResPreload == int.MaxValue && SaConst.kDynamicResActivities.Length > 0)
        {
            foreach (int taskId in SaConst.kDynamicResActivities)
            {
                int level = GetInstance().GetTaskById(taskId).taskMinLevel;
                if (minLevelOfResPreload > level)
                {
                    minLevelOfResPreload = level;
                }
            }
        }
        return minLevelOfResPreload;
    }

    /// <summary>
    /// Returns a one-element array when a current daily task exists and reports itself accepted;
    /// otherwise it returns null, never an empty array.
    /// </summary>
    public int[] GetUserDailyTasks()
    {
        
        int taskID = (GetUserDailyTask() != null && GetUserDailyTask().GetIsAccepted()) ? GetUserDailyTask().taskId : 0;
        
        if (taskID > 0)
        {
            return new int[] { taskID };
        }
        else return null;
    }


    /// <summary>
    /// Like GetUserDailyTasks, but with no termly task in the slot, an accepted stars ranking task
    /// running its new version is reported under the DGTop stars ranking id.
    /// </summary>
    public int[] GetUserTermlyTasks ()
    {
        int taskID = (GetUserTermlyTask() != null && GetUserTermlyTask().GetIsAccepted()) ? GetUserTermlyTask().taskId : 0;
        if (taskID == 0)
        {
            if (GetUserTermlyTask() == null
                && GetInstance().GetTaskIsAccept(UITaskStarsRanking.Current.taskId)
                && UITaskStarsRanking.Current.GetUsingNewVersion())
            {
                // 星星排行转新版以后 需要归类到降雨活动
                taskID = (int)DGTop.Taskid.StarsRanking;
            }
        }
        if (taskID > 0)
        {
            return new int[] { taskID };
        }
        else return null;
    }
}

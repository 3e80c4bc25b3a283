/*
 * Runs a leaderboard collection task whose entry, end time and ranking come from SaActivityMgr.
 * EnterTask moves step 0 to step 4 and asks the activity service to enter. EnterActivityDone then
 * sets step 1 (server time valid) or step 5 (not valid) with the service's end time, or returns to
 * step 0 on failure. While in step 1 or 5, each newly completed level adds its collected elements
 * to a running total kept in PlayerPrefs and uploads that total. OnUpdateTime moves step 1 to step
 * 2 when the end time passes, and SetCollectBonus moves to step 3 and wipes the stored data.
 */
using UnityEngine;
using DG.Tweening;
using Ixberex;


public class UITaskRank : UITermlyTask
{
    protected string rankType;
    protected UITaskItem collectedItem;
    protected bool willShowEndProgressUI;
    protected int endGameUIShowTimes = 0;
    protected SaTimer nextTaskTimer = null;

    public UITaskRank()
    {
        taskMinLevel = SaGameConfig.GetStarsLeaderboardOpenLevel();
        taskAppLaunchGroup = 200;
        taskAppLaunchPriority = 201;
        taskBackToMapProgressPriority = 801;
    }

    public delegate void EventDelegateSucceed(int rank);
    public event EventDelegateSucceed eventSucceed;

    public override void SetConfig(int time)
    {
        // Unlike the collection task, the value is stored as given, with no hours-to-seconds
        // conversion.
        PlayerPrefs.SetInt("Task_" + taskId + "_Time", time);
        _taskTime = time;
        SaAppMgr.SavePrefs();
    }

    public override void OnStart()
    {
        base.OnStart();

        // Drops any pending timer and event handlers so a restarted task holds no subscriptions
        // from before.
        if (nextTaskTimer != null)
        {
            nextTaskTimer.Invalid();
            nextTaskTimer = null;
        }
        SaActivityMgr.Instance.eventEnterActivity -= EnterActivityDone;
        SaActivityMgr.Instance.eventElementLeaderboard -= OnChapterLeaderBoard;
    }

    public override void OnCheckPushRetain()
    {
        UITasksMgr.GetInstance().CheckTermlyTaskBonusNotificationRetain(taskId);
        int nextTermlyTaskId = UITasksMgr.GetInstance().GetNextTermlyTaskId();
        UITasksMgr.GetInstance().CheckTermlyTaskOpenNotificationRetain(nextTermlyTaskId);
    }

    public override bool hasTaskProgressInGame
    {
        get
        {
            return true;
        }
    }

    public override bool hasBackToMapProgressUI
    {
        get
        {
            // The map progress UI is needed when the last level added collections or when the task
            // has ended and waits at step 2.
            if (GetLastCollections() > 0)
            {
                return true;
            }

            if (GetTaskStep() == 2)
            {
                return true;
            }


            return false;
        }
    }

    public override bool hasEndProgressUI
    {
        get
        {
            return false;
        }
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            if (!SaTime.Current.IsTimeValid)
            {
                return false;
            }

            if (!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            {
                return true;
            }

            if (GetTaskStep() == 2)
            {
                return true;
            }

            return false;
        }
    }

    public override void OnUpdateTime()
    {
        if (!SaTime.Current.IsTimeValid)
        {
            return;
        }

        // Only step 1 is polled; step 5, entered without a valid server time, is not moved to step
        // 2 here.
        if (GetTaskStep() == 1)
        {
            long fireTime = UITasksMgr.GetInstance().GetCountDownFireDate(taskId);
            double curTime = (long)SaTime.Current.ServerTime;
            if (fireTime <= curTime)
            {
                SetTaskStep(2);
            }
            RefreshCountDown();
        }
    }

    public override int GetTaskProgressItemNum()
    {
        return BridgeMgr.Instance.GameBridgeImp.GetCollectedElements();
    }

    public override Sprite GetTaskIcon()
    {
        return UITasksData.GetInstance().GetTaskIconByTaskName(taskName);
    }

    public override Sprite GetTaskProgressItemIcon()
    {
        return UITasksData.GetInstance().GetTaskProgressIconByTaskItem(collectedItem);
    }

    public override void DoBackToMapInit()
    {
        // A task still at step 4 has not been moved on by EnterActivityDone, so it is reset to
        // step 0 and entry is requested again.
        if (GetTaskStep() == 4)
        {
            SetTaskStep(0);
            EnterTask();
        }
    }

    public override void DoGameStartInit()
    {
        // Reset at game start so hasBackToMapProgressUI only reports collections from the level
        // just played.
        SetLastCollections(0);
    }


    public override void ShowBackToMapProgressUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowBackToMapProgressUI(finishedCallback);
    }

    public override void LevelCompletedProcess()
    {
        willShowEndProgressUI = false;

        int level = UIUserDatasMgr.GetCurrentStageLevel();
        if (level < GetAcceptedLevel())
        {
            return;
        }

        if (GetLevelIsAlreadyProcessed(level))
        {
            return;
        }
        SetLevelIsAlreadyProcessed(level);

        int taskStep = GetTaskStep();

        // Steps 1 and 5 both count collections; step 2 (ended) adds nothing but still flags the
        // end UI.
        if (taskStep == 1 || taskStep == 5)
        {
            willShowEndProgressUI = true;
            int collection = GetTaskProgressItemNum();
            if (collection > 0)
            {
                AddCollections(collection);
                SetLastCollections(collection);
                // The upload sends the running total, not the amount from this level.
                SaActivityMgr.Instance.UploadCollects(rankType, GetCollections());
            }
        }
        else if (taskStep == 2)
        {
            willShowEndProgressUI = true;
        }
    }

    public override void ShowEndProgressUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);
        // Counts every call and requests the leaderboard on every third one, e.g. calls 3, 6 and
        // 9; the handler unsubscribes itself after caching the result.
        if ((++endGameUIShowTimes) % 3 == 0)
        {
            SaActivityMgr.Instance.eventElementLeaderboard += OnChapterLeaderBoard;
            SaActivityMgr.Instance.ElementLeaderboard(taskId.ToString(), 60);
        }
    }
    /// <summary>
    /// -1 marks a value not yet read from PlayerPrefs; the getters load it once and cache it.
    /// </summary>
    protected int collections = -1;
    protected int lastcollections = -1;
    private void AddCollections(int num)
    {
        SetCollections(GetCollections() + num);
    }
    private void SetCollections(int num)
    {
        collections = num;
        PlayerPrefs.SetInt("Task_" + taskId + "_Collections", num);
        SaAppMgr.SavePrefs();
    }

    public int GetCollections()
    {
        if (collections == -1)
        {
            collections = PlayerPrefs.GetInt("Task_" + taskId + "_Collections", 0);
        }
        return collections;
    }

    public int GetLastCollections()
    {
        if (lastcollections == -1)
        {
            lastcollections = PlayerPrefs.GetInt("Task_" + taskId + "_LastCollections", 0);
        }
        return lastcollections;
    }

    protected void SetLastCollections(int num)
    {
        lastcollections = num;
        PlayerPrefs.SetInt("Task_" + taskId + "_LastCollections", num);
        SaAppMgr.SavePrefs();
    }

    protected void SetIsFirstCollections(bool b)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_IsFirstCollections", b ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    public bool GetIsFirstCollections()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_IsFirstCollections", 1) == 1 ? true : false;
    }

    protected void OnChapterLeaderBoard(SaRank[] ranks, string activityId)
    {
        // Unsubscribing before caching means each leaderboard request is handled by one call.
        SaActivityMgr.Instance.eventElementLeaderboard -= OnChapterLeaderBoard;
        SaActivityMgr.Instance.SetElementLeaderboardCache(activityId, ranks);
    }

    protected virtual void EnterActivityDone(bool succeed, string activityId, SaActivityInfo info)
    {
        // Unsubscribed first so each EnterTask request is handled by one call.
        SaActivityMgr.Instance.eventEnterActivity -= EnterActivityDone;
        if (succeed)
        {
            SaStaRecord.OnEnterActivity(taskId, UITasksMgr.GetInstance().GetTaskFinishedTimes(taskId) + 1, GetActivityTime() / 60, UIUserDatasMgr.getMaxStageLevel());

            if (SaTime.Current.IsTimeValid)
            {
                SetTaskStep(1);
                SetAcceptedLevel(UIUserDatasMgr.getMaxStageLevel());
                // The countdown ends at the end time reported by the activity service, not at now
                // plus the activity length.
                UITasksMgr.GetInstance().SetCountDownFireDate(taskId, (long)info.endTime);
                if (eventSucceed != null)
                {
                    eventSucceed(info.rank);
                }
                RefreshCountDown();
            }
            else
            {
                SetTaskStep(5);
                SetAcceptedLevel(UIUserDatasMgr.getMaxStageLevel());
                UITasksMgr.GetInstance().SetCountDownFireDate(taskId, (long)info.endTime);
            }
            UITasksMgr.GetInstance().ClearTermlyTaskOpenNotifications(taskId);
            UITasksMgr.GetInstance().SetupTermlyTaskBonusNotification(taskId, GetBonusNotificationText());

            // Schedules the next termly task's open notification at this task's fire date, read
            // back from UITasksMgr.
            int nextTaskId = UITasksMgr.GetInstance().GetNextTermlyTaskId();
            string text = (UITasksMgr.GetInstance().GetTaskById(nextTaskId) as UITermlyTask).GetOpenNotificationText();
            UITasksMgr.GetInstance().SetupTermlyTaskOpenNotification(nextTaskId, (int)(UITasksMgr.GetInstance().GetCountDownFireDate(taskId)), text);
        }
        else
        {
            // A failed entry returns to step 0 so EnterTask can be called again.
            SetTaskStep(0);
        }
    }

    #region private
    protected override void ClearData()
    {
        base.ClearData();

        SaActivityMgr.Instance.eventEnterActivity -= EnterActivityDone;
        SaActivityMgr.Instance.eventElementLeaderboard -= OnChapterLeaderBoard;


        endGameUIShowTimes = 0;
        // Clears the cached leaderboard and resets the stored totals; the first-collection flag
        // returns to its default of 1.
        SaActivityMgr.Instance.SetElementLeaderboardCache(taskId.ToString(), null);

        lastcollections = -1;
        collections = -1;

        PlayerPrefs.SetInt("Task_" + taskId + "_LastCollections", 0);
        PlayerPrefs.SetInt("Task_" + taskId + "_Collections", 0);
        PlayerPrefs.SetInt("Task_" + taskId + "_IsFirstCollections", 1);
    }

    #endregion


    #region protected
    #endregion

    #region public
    public bool EnterTask()
    {
        if (GetTaskStep() != 0)
        {
            return false;
        }

        // The first-termly-task record is made even when server time is invalid and entry is then
        // refused.
        if (UITasksMgr.GetInstance().GetIsFirstTermlyTask())
        {
            UITasksMgr.GetInstance().SetIsFirstTermlyTask(false);
            SaStaRecord.OnEventOpenStarRank1st();
        }

        if (!SaTime.Current.IsTimeValid)
        {
            return false;
        }

        SetTaskStep(4);
        SaActivityMgr.Instance.eventEnterActivity += EnterActivityDone;
       
        // The activity time is passed in hours, so 7200 seconds becomes 2.
        SaActivityMgr.Instance.EnterCollectsActivity(rankType, GetActivityTime() / 3600, 0);
        return true;
    }

    public override bool GetIsAccepted()
    {
        // Any step other than 0, including the pending step 4, counts as accepted.
        return GetTaskStep() != 0;
    }

    public override int GetTaskStep()
    {
        return base.GetTaskStep();
    }

    public void SetCollectBonus(int rank = 0, bool bPromote = false)
    {
        // The guard makes a repeated call do nothing, so completion, notification clearing and the
        // award record happen once per run before ClearData.
        if (GetTaskStep() == 3)
        {
            return;
        }
        SetTaskStep(3);
        UITasksMgr.GetInstance().SetTaskIsFinished(taskId, false);

        UITasksMgr.GetInstance().OnTermlyTaskCompleted(taskId, bPromote);
        UITasksMgr.GetInstance().ClearTermlyTaskBonusNotifications(taskId);
        SaStaRecord.OnActivityAward(taskId, UITasksMgr.GetInstance().GetTaskFinishedTimes(taskId), rank, UIUserDatasMgr.getMaxStageLevel());
        ClearData();
    }

    /// <summary>
    /// Mirrors the guards of LevelCompletedProcess, using the current stage level, so callers can
    /// ask whether a level result will be counted.
    /// </summary>
    public bool GetLevelWillProcessRank(int level)
    {
        if (!GetIsAccepted())
        {
            return false;
        }

        int stageLevel = UIUserDatasMgr.GetCurrentStageLevel();
        if (stageLevel < GetAcceptedLevel())
        {
            return false;
        }

        if (GetLevelIsAlreadyProcessed(stageLevel))
        {
            return false;
        }

        return true;
    }

    #endregion
}

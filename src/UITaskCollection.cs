/*
 * Runs a timed collection task that moves through step 0 (not entered), step 1 (counting down) and
 * step 3 (finished). EnterTask starts the countdown from the server clock, and OnUpdateTime polls
 * it until the fire date passes. LevelCompletedProcess adds one collected item for each newly
 * completed level at or above the level where the task was accepted. The needShowBonusUI flag
 * links level completion to the back-to-map bonus UI and is cleared once that UI has been shown.
 */
using UnityEngine;
using DG.Tweening;
using Ixberex;


public class UITaskCollection : UITermlyTask
{
    protected UITaskItem collectedItem;
    private bool needShowBonusUI = false;

    public UITaskCollection()
    {
    }

    public override void SetConfig(int time)
    {
        // The configured value is in hours and is stored as seconds, so a time of 2 becomes 7200.
        PlayerPrefs.SetInt("Task_" + taskId + "_Time", time*3600);
        _taskTime = time * 3600;
        SaAppMgr.SavePrefs();
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    public override bool hasTaskIconOnMapButton
    {
        get
        {
            return true;
        }
    }

    public override bool hasBackToMapProgressUIAfterNewLevel
    {
        get
        {
            return needShowBonusUI;
        }
    }

    public override void OnAccept()
    {
        SetTaskStep(0);
    }

    public override void OnUpdateTime()
    {
        if (!SaTime.Current.IsTimeValid)
        {
            return;
        }

        if (GetTaskStep() == 1)
        {
            long fireTime = UITasksMgr.GetInstance().GetCountDownFireDate(taskId);
            double curTime = SaTime.Current.ServerTime;
            if (fireTime <= curTime)
            {
                SetTaskStep(3);
                UITasksMgr.GetInstance().SetTaskIsFinished(taskId, false);
            }
            RefreshCountDown();
        }
    }

    public override void DoBackToMapInit()
    {
        // The task enters itself on return to the map only once its start notification has been
        // shown and it is still at step 0.
        if (GetTaskStep() == 0 && UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
        {
            EnterTask();
        }
    }

    public override void LevelCompletedProcess()
    {
        // Cleared first so that an early return leaves no bonus UI pending from an earlier level.
        needShowBonusUI = false;

        int level = UIUserDatasMgr.GetCurrentStageLevel();
        if (level < GetAcceptedLevel())
        {
            return;
        }

        // The per-level marker means a repeated completion of the same level adds nothing.
        if (GetLevelIsAlreadyProcessed(level))
        {
            return;
        }
        SetLevelIsAlreadyProcessed(level);

        UITasksMgr.GetInstance().AddTaskItems(collectedItem, 1);
        needShowBonusUI = true;
    }

    public override void ShowBackToMapProgressUIAfterNewLevel(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowBackToMapProgressUIAfterNewLevel(finishedCallback);

        needShowBonusUI = false;
    }
    #region private
    #endregion


    #region protected
    #endregion

    #region public
    /// <summary>
    /// 启动任务：收集
    /// </summary>
    public bool EnterTask()
    {
        if (GetTaskStep() != 0)
        {
            return false;
        }

        if (SaTime.Current.IsTimeValid)
        {
            SetTaskStep(1);
            SetAcceptedLevel(UIUserDatasMgr.getMaxStageLevel());
            // The fire date is the current server time, truncated to whole seconds, plus
            // GetActivityTime(), so OnUpdateTime ends the task once the server clock reaches it.
            UITasksMgr.GetInstance().SetCountDownFireDate(taskId, (long)SaTime.Current.ServerTime + GetActivityTime());
            RefreshCountDown();
            return true;
        }

        SetTaskStep(0);
        return false;
    }

    public override int GetTaskStep()
    {
        return base.GetTaskStep();
    }

    public int GetItemsCollected()
    {
        return UITasksMgr.GetInstance().GetTaskItemsCount(collectedItem);
    }

    #endregion
}

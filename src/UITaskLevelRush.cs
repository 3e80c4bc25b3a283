/*
 * Countdown daily task that counts a streak of target levels completed in a row and rewards a prop
 * chosen by the streak length. EnterTask sets the target to the max stage level, and the streak
 * count is kept in task items under streakItem. At the start of the target level, the stored count
 * is moved into temp items. Completing that level writes temp plus one back, clears the temp
 * items, advances the target and saves one reward prop, so only a completion rebuilds the stored
 * count.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITaskLevelRush : UIDailyTask
{
    protected bool _hasEndProgressUI;
    /// <summary>
    /// Task item key used for both the stored and the temp streak counts.
    /// </summary>
    protected UITaskItem streakItem;

    //==========================================================================
    public UITaskLevelRush()
    {
        this.isCountDown = true;
    }

    public override bool hasTaskProgressInGame
    {
        get { return true; }
    }
    public override bool hasEndProgressUI
    {
        get { return _hasEndProgressUI; }
    }

    public override void DoGameStartInit()
    {
        base.DoGameStartInit();

        // Nothing is tracked while the task waits to be entered.
        if (GetTaskStep() == (int)Steps.WaitTask)
        {
            return;
        }

        // every level start
        var tempLevel = UIUserDatasMgr.GetCurrentStageLevel();
        if (tempLevel == this.GetNextTargetLevel())
        {
            // Example: with 2 stored, the temp items are cleared and then set to 2, and the stored
            // count is reduced by 2.
            UITasksMgr.GetInstance().ClearTempTaskItems(this.streakItem);
            var itemNum = UITasksMgr.GetInstance().GetTaskItemsCount(this.streakItem);
            UITasksMgr.GetInstance().AddTempTaskItems(this.streakItem, itemNum);
            UITasksMgr.GetInstance().DeleteTaskItem(this.streakItem, itemNum);
        }
    }

    public override void LevelCompletedProcess()
    {
        base.LevelCompletedProcess();

        if (GetTaskStep() == (int)Steps.WaitTask)
        {
            return;
        }

        var tempLevel = UIUserDatasMgr.GetCurrentStageLevel();
        if (tempLevel == this.GetNextTargetLevel())
        {
            this._hasEndProgressUI = true;
            // Example: temp 2 adds 3 to the stored count, and the reward is GetPropIdOfRecord(3).
            var bonusIndex = UITasksMgr.GetInstance().GetTempTaskItemsCount(this.streakItem);
            UITasksMgr.GetInstance().AddTaskItems(this.streakItem, bonusIndex + 1);
            UITasksMgr.GetInstance().ClearTempTaskItems(this.streakItem);
            SetNextTargetLevel(GetNextTargetLevel() + 1);

            BrPropId prop = GetPropIdOfRecord(bonusIndex + 1);
            var rp = new BrProp();
            rp.propId = prop;
            rp.propNum = 1;
            SaUiRewardMgr.Current.SaveLocalRewardProp(rp, false);
        }
        else
        {
            this._hasEndProgressUI = false;
        }
    }

    public override Sprite GetTaskIcon()
    {
        return UITasksData.GetInstance().GetTaskIconByTaskName(this.taskName);
    }

    public override GameObject GetTaskProgressItemIconObject()
    {
        // Shows the prop the next completion would award, for record temp plus one.
        var currentNum = UITasksMgr.GetInstance().GetTempTaskItemsCount(this.streakItem);
        BrPropId prop = GetPropIdOfRecord(currentNum + 1);
        GameObject GUIItemPackage = GetStageData.ItemPackageByPropId(prop);
        return GUIItemPackage;
    }

    public override int GetTaskProgressItemNum()
    {
        var tempLevel = UIUserDatasMgr.GetCurrentStageLevel();
        // Returns 1 only while the current level is the target.
        if (tempLevel == this.GetNextTargetLevel())
        {
            return 1;
        }
        return 0;
    }

    // 私有方法
    private int GetNextTargetLevel()
    {
        // Returns 0 until EnterTask stores a target.
        return PlayerPrefs.GetInt("Task_" + this.taskId + "_NextTargetLevel", 0);
    }

    private void SetNextTargetLevel(int level)
    {
        PlayerPrefs.SetInt("Task_" + this.taskId + "_NextTargetLevel", level);
        SaAppMgr.SavePrefs();
    }

    public override void SetConfig(int time, int chances = 0, List<int> arg1 = null, List<int> arg2 = null)
    {
        base.SetConfig(time, chances, arg1, arg2);
        // The time is stored unscaled.
        PlayerPrefs.SetInt("Task_" + this.taskId + "_Time", time);
        this._taskTime = time;
        SaAppMgr.SavePrefs();
    }

    public override bool EnterTask()
    {
        var hasEntered = base.EnterTask();
        if (hasEntered)
        {
            this.SetNextTargetLevel(UIUserDatasMgr.getMaxStageLevel());
        }
        // Runs even when base.EnterTask did not enter: existing open notifications are cleared and
        // a new one is scheduled from GetActivityTime().
        UITasksMgr.GetInstance().ClearDailyTaskOpenNotifications();
        UITasksMgr.GetInstance().SetupDailyTaskOpenNotification(this.GetActivityTime(), this.GetOpenNotificationText());
        return hasEntered;
    }

    protected override void ClearData()
    {
        base.ClearData();
        // Drops both the temp count and every stored streak item.
        UITasksMgr.GetInstance().ClearTempTaskItems(this.streakItem);
        UITasksMgr.GetInstance().DeleteTaskItem(this.streakItem, UITasksMgr.GetInstance().GetTaskItemsCount(this.streakItem));
    }

    public virtual int GetMaxLimited()
    {
        // Base limit of 0; subclasses may override it.
        return 0;
    }

    public int GetCurrentRecord()
    {
        return UITasksMgr.GetInstance().GetTaskItemsCount(this.streakItem);
    }

    public virtual BrPropId GetPropIdOfRecord(int record)
    {
        // Default reward for any record; subclasses may override it.
        return BrPropId.GHammer;
    }


}

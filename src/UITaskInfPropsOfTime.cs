/*
 * Base for daily tasks that grant an infinite prop for a span of time. SetConfig stores the time
 * unscaled, and ClearData also ends the activity's infinity tool for GetBonusId. GetBonus reports
 * GetActivityTime() / 60 using integer division, so 600 gives 10 and 90 gives 1.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 每日任务： 无限道具 （如大地震） 按时间发
/// </summary>
public class UITaskInfPropsOfTime : UIDailyTask
{
    //==========================================================================
    public UITaskInfPropsOfTime()
    {
        this.isCountDown = true;
        this.isRepeat = true;
    }

    public override void SetConfig(int time, int chances, List<int> arg1 = null, List<int> arg2 = null)
    {
        base.SetConfig(time, chances, arg1, arg2);
        PlayerPrefs.SetInt("Task_" + this.taskId + "_Time", time);
        this._taskTime = time;
        SaAppMgr.SavePrefs();
    }

    protected override void ClearData()
    {
        base.ClearData();
        SaUiRewardMgr.Current.terminateActivityInfinityTool(GetBonusId());
    }

    public override bool EnterTask()
    {
        var hasEntered = base.EnterTask();
        return hasEntered;
    }

    public virtual BrPropId GetBonusId()
    {
        return BrPropId.GHammer;
    }

    public virtual BrProp GetBonus()
    {
        return new BrProp() { propId = GetBonusId(), propNum = GetActivityTime() / 60};
    }
}

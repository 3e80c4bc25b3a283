/*
 * Level-based infinite-prop daily task with id 104 whose bonus prop is InfiBombArea2; level
 * tracking and bonus storage come from UITaskInfPropsOfLevel.
 */
using System.Collections.Generic;

public class UITaskInfBombAreaOfLevel : UITaskInfPropsOfLevel
{
    //==========================================================================
    public UITaskInfBombAreaOfLevel()
    {
        // 每日栏显示任务名
        this.taskId = 104;
        this.taskName = "InfiniteBombAreaLevel";
        // 不显示在关卡
        this.taskMinLevel = 65535;
    }

    public override void SetTestConfig()
    {
        List<int> Levels = new List<int>() { 1, 5, 5 };
        List<int> Bonus = new List<int>() { 30, 45, 60 };
        // The base multiplies 12 by 3600 and stores levels 1,5,5 with bonuses 30,45,60, paired by
        // index.
        this.SetConfig(12, 0, Levels, Bonus);
    }

    public static UITaskInfBombAreaOfLevel Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById(104) as UITaskInfBombAreaOfLevel; }
    }

    public override BrPropId GetBonusId()
    {
        return BrPropId.InfiBombArea2;
    }
}

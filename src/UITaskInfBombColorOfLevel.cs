/*
 * Level-based infinite-prop daily task with id 108 granting InfiBombColors; unlike its bomb-area
 * and HV siblings it does not set taskMinLevel.
 */
using System.Collections.Generic;

public class UITaskInfBombColorOfLevel : UITaskInfPropsOfLevel
{
    //==========================================================================
    public UITaskInfBombColorOfLevel()
    {
        // 每日栏显示任务名
        this.taskId = 108;
        this.taskName = "InfiniteBombColorLevel";
    }

    public override void SetTestConfig()
    {
        List<int> Levels = new List<int>() { 1, 5, 5 };
        List<int> Bonus = new List<int>() { 30, 45, 60 };
        // 12 becomes 43200 in the base; levels 1,5,5 pair by index with bonuses 30,45,60.
        this.SetConfig(12, 0, Levels, Bonus);
    }

    public static UITaskInfBombColorOfLevel Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById(108) as UITaskInfBombColorOfLevel; }
    }

    public override BrPropId GetBonusId()
    {
        return BrPropId.InfiBombColors;
    }
}

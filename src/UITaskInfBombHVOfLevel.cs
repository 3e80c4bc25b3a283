/*
 * Level-based infinite-prop daily task with id 106 granting InfiBombHV2. Its start notification
 * first runs the base handler. It then opens a new-element panel for feature 15 with the
 * InfiLevelRabbitIcon asset, followed by the level HV panel, whose close calls the stored start
 * callback. End progress opens the same panel directly, and the app-launch notification is not
 * overridden here.
 */
using System.Collections.Generic;

public class UITaskInfBombHVOfLevel : UITaskInfPropsOfLevel
{
    //==========================================================================
    public UITaskInfBombHVOfLevel()
    {
        // 每日栏显示任务名
        this.taskId = 106;
        this.taskName = "InfiniteBombHVLevel";
        // 不显示在关卡，通用的任务进度
        this.taskMinLevel = 65535;
    }

    public override void SetTestConfig()
    {
        List<int> Levels = new List<int>() { 1, 5, 5 };
        List<int> Bonus = new List<int>() { 30, 45, 60 };
        // Levels and bonuses are persisted by the base, and 12 becomes 43200.
        this.SetConfig(12, 0, Levels, Bonus);
    }

    public static UITaskInfBombHVOfLevel Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById(106) as UITaskInfBombHVOfLevel; }
    }

    public override BrPropId GetBonusId()
    {
        return BrPropId.InfiBombHV2;
    }

    // start notification
    public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);
        var newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 15);
        UnityEngine.GameObject gui = SaResourcesLoader.GetInstance().LoadAsset<UnityEngine.GameObject>("unimapui", "InfiLevelRabbitIcon");
        // The icon is placed relative to currentTaskButton, so that button must be set when this
        // runs.
        SaUIMgr.Current.showNewElementPanel(newGainInfo, gui, this.currentTaskButton.transform, this.ShowTaskPanel);
    }

    private void ShowTaskPanel()
    {
        // The same first argument, true, is passed here and for end progress.
        SaUIMgr.Current.showInfiLevelBombHVPanel(true, ShowStartNotificationUICallback);
    }

    void ShowStartNotificationUICallback()
    {
        this.showStartNotificationUICallback();
    }

    // end process
    public override void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);
        // finishedCallback goes only to the base; closing the panel calls the
        // showEndProgressUICallback field.
        SaUIMgr.Current.showInfiLevelBombHVPanel(true, ShowEndProgressUIEndCallback);
    }

    void ShowEndProgressUIEndCallback()
    {
        this.showEndProgressUICallback();
    }
}

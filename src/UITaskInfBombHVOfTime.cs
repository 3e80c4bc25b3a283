/*
 * Time-based infinite-prop daily task with id 105 granting InfiBombHV2; unlike the bomb-area and
 * bomb-color time tasks it does not set taskMinLevel. Start and app-launch notifications first run
 * the base handler. They then open a new-element panel built from feature 14 gain info and the
 * InfiTimeRabbitIcon asset, followed by the infinite-time HV panel, whose close calls the stored
 * start or app-launch callback. End progress opens the HV panel directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskInfBombHVOfTime : UITaskInfPropsOfTime
{
    //==========================================================================
    public UITaskInfBombHVOfTime()
    {
        // 每日栏显示任务名
        this.taskId = 105;
        this.taskName = "InfiniteBombHVTime";
    }

    // 测试设置
    public override void SetTestConfig()
    {
        // 600 is stored unscaled by UITaskInfPropsOfTime.
        this.SetConfig(10 * 60, 0);
    }

    public static UITaskInfBombHVOfTime Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById(105) as UITaskInfBombHVOfTime; }
    }

    public override GameObject GetTaskIconObject()
    {
        var obj = UITasksData.GetInstance().GenDetainmentObjByTaskName(this.taskName);
        // Label is remaining chances plus one over the total: 1 remaining of 4 reads 2/4 with a
        // fill of 0.5.
        obj.transform.Find("InfoSide/times").GetComponent<Text>().text = (GetRemainderChallengeChances() + 1) + "/" + GetChallengeChances();
        obj.transform.Find("InfoSide/Image").GetComponent<Image>().fillAmount = (float)(GetRemainderChallengeChances() + 1) / (float)GetChallengeChances();
        return obj;
    }

    // 每日栏标记图标返回
    public override Sprite GetTaskProgressItemIcon()
    {
        // Uses the TaskLife progress icon.
        return UITasksData.GetInstance().GetTaskProgressIconByTaskItem(UITaskItem.TaskLife);
    }

    public override BrPropId GetBonusId()
    {
        return BrPropId.InfiBombHV2;
    }

    public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        // finishedCallback reaches only the base; ShowPanelBack later calls the
        // showStartNotificationUICallback field.
        base.ShowStartNotificationUI(finishedCallback);
        var newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 14);
        GameObject gui = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "InfiTimeRabbitIcon");
        // The icon is placed relative to currentTaskButton, so that button must be set when this
        // runs.
        SaUIMgr.Current.showNewElementPanel(newGainInfo, gui, this.currentTaskButton.transform, this.ShowTaskPanel);
    }

    private void ShowTaskPanel()
    {
        SaUIMgr.Current.showInfiTimeBombHVPanel(ShowPanelBack);
    }

    void ShowPanelBack()
    {
        this.showStartNotificationUICallback();
    }

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        var newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 14);
        GameObject gui = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "InfiTimeRabbitIcon");
        // Same chain as the start notification, ending in showAppLaunchNotificationUICallback.
        SaUIMgr.Current.showNewElementPanel(newGainInfo, gui, this.currentTaskButton.transform, this.ShowAppLaunchNotificationUICall);
    }

    private void ShowAppLaunchNotificationUICall()
    {
        SaUIMgr.Current.showInfiTimeBombHVPanel(ShowAppLaunchNotificationUIFinished);
    }

    void ShowAppLaunchNotificationUIFinished()
    {
        this.showAppLaunchNotificationUICallback();
    }

    public override void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);
        // Closing the panel calls the showEndProgressUICallback field.
        SaUIMgr.Current.showInfiTimeBombHVPanel(ShowEndProgressUIEndCallback);
    }

    void ShowEndProgressUIEndCallback()
    {
        this.showEndProgressUICallback();
    }
}

/*
 * Time-based infinite-prop daily task with id 103 granting InfiBombArea2. Start and app-launch
 * notifications first run the base handler. They then open a new-element panel built from feature
 * 10 gain info and the InfiTimeCatIcon asset. When that closes, the infinite-time bomb-area panel
 * opens, and its close calls the stored start or app-launch callback. End progress skips the
 * new-element panel and opens the bomb-area panel directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskInfBombAreaOfTime : UITaskInfPropsOfTime
{
    //==========================================================================
    public UITaskInfBombAreaOfTime()
    {
        // 每日栏显示任务名
        this.taskId = 103;
        this.taskName = "InfiniteBombAreaTime";
        // 不显示在关卡
        this.taskMinLevel = 65535;
    }

    // 测试设置
    public override void SetTestConfig()
    {
        // 10 * 60 = 600, stored unscaled by UITaskInfPropsOfTime.
        this.SetConfig(10 * 60, 0);
    }

    public override GameObject GetTaskIconObject()
    {
        var obj = UITasksData.GetInstance().GenDetainmentObjByTaskName(this.taskName);
        // Shows remaining chances plus one over the total: with 2 remaining of 3 the label reads
        // 3/3 and the fill below is 1.0.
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

    public static UITaskInfBombAreaOfTime Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById(103) as UITaskInfBombAreaOfTime; }
    }

    public override BrPropId GetBonusId()
    {
        return BrPropId.InfiBombArea2;
    }

    public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        // finishedCallback goes only to the base; the chain below ends by calling the
        // showStartNotificationUICallback field.
        base.ShowStartNotificationUI(finishedCallback);
        var newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 10);
        GameObject gui = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "InfiTimeCatIcon");
        // The icon is placed relative to currentTaskButton, so that button must be set when this
        // runs.
        SaUIMgr.Current.showNewElementPanel(newGainInfo, gui, this.currentTaskButton.transform, this.ShowTaskPanel);
    }

    private void ShowTaskPanel()
    {
        SaUIMgr.Current.showInfiTimeBombAreaPanel(ShowStartNotificationUICallback);
    }

    void ShowStartNotificationUICallback()
    {
        this.showStartNotificationUICallback();
    }

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        var newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 10);
        GameObject gui = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "InfiTimeCatIcon");
        // Same chain as the start notification, ending in showAppLaunchNotificationUICallback.
        SaUIMgr.Current.showNewElementPanel(newGainInfo, gui, this.currentTaskButton.transform, ShowAppLaunchNotificationUICall);
    }

    private void ShowAppLaunchNotificationUICall()
    {
        SaUIMgr.Current.showInfiTimeBombAreaPanel(ShowAppLaunchNotificationUIFinished);
    }

    void ShowAppLaunchNotificationUIFinished()
    {
        this.showAppLaunchNotificationUICallback();
    }

    public override void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);
        // finishedCallback reaches only the base; closing the panel calls the
        // showEndProgressUICallback field.
        SaUIMgr.Current.showInfiTimeBombAreaPanel(ShowEndProgressUIEndCallback);
    }

    void ShowEndProgressUIEndCallback()
    {
        this.showEndProgressUICallback();
    }
}

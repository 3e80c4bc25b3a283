/*
 * Time-based infinite-prop daily task with id 107 granting InfiBombColors. Start and app-launch
 * notifications first run the base handler. They then open a new-element panel built from feature
 * 12 gain info and the InfiTimeTigerIcon asset. When that closes, the infinite-time bomb-color
 * panel opens, and its close calls the stored start or app-launch callback. End progress opens the
 * bomb-color panel directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskInfBombColorOfTime : UITaskInfPropsOfTime
{
    //==========================================================================
    public UITaskInfBombColorOfTime()
    {
        // 每日栏显示任务名
        this.taskId = 107;
        this.taskName = "InfiniteBombColorTime";
        // 不显示在关卡
        this.taskMinLevel = 65535;
    }

    // 测试设置
    public override void SetTestConfig()
    {
        // 600 is stored unscaled by UITaskInfPropsOfTime.
        this.SetConfig(10 * 60, 0);
    }

    public static UITaskInfBombColorOfTime Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById(107) as UITaskInfBombColorOfTime; }
    }

    public override GameObject GetTaskIconObject()
    {
        var obj = UITasksData.GetInstance().GenDetainmentObjByTaskName(this.taskName);
        // Label is remaining chances plus one over the total: 0 remaining of 3 reads 1/3 with a
        // fill of about 0.33.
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
        return BrPropId.InfiBombColors;
    }

    public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        // finishedCallback reaches only the base; the panel chain ends by calling the
        // showStartNotificationUICallback field.
        base.ShowStartNotificationUI(finishedCallback);
        var newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 12);
        GameObject gui = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "InfiTimeTigerIcon");
        // The icon is placed relative to currentTaskButton, so that button must be set when this
        // runs.
        SaUIMgr.Current.showNewElementPanel(newGainInfo, gui, this.currentTaskButton.transform, this.ShowTaskPanel);
    }

    private void ShowTaskPanel()
    {
        SaUIMgr.Current.showInfiTimeBombColorPanel(ShowStartNotificationUICallback);
    }

    void ShowStartNotificationUICallback()
    {
        this.showStartNotificationUICallback();
    }

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        var newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 12);
        GameObject gui = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "InfiTimeTigerIcon");
        // Same chain as the start notification, ending in showAppLaunchNotificationUICallback.
        SaUIMgr.Current.showNewElementPanel(newGainInfo, gui, this.currentTaskButton.transform, ShowAppLaunchNotificationUICall);
    }

    private void ShowAppLaunchNotificationUICall()
    {
        SaUIMgr.Current.showInfiTimeBombColorPanel(ShowAppLaunchNotificationUIFinished);
    }

    void ShowAppLaunchNotificationUIFinished()
    {
        this.showAppLaunchNotificationUICallback();
    }

    public override void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);
        // Closing the panel calls the showEndProgressUICallback field rather than finishedCallback
        // directly.
        SaUIMgr.Current.showInfiTimeBombColorPanel(ShowEndProgressUIEndCallback);
    }

    void ShowEndProgressUIEndCallback()
    {
        this.showEndProgressUICallback();
    }
}

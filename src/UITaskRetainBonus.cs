/// <summary>
/// Bonus for coming back: on each start the reward list is asked from the game server, and the
/// rewards are handed out through the welcome-back panel from SaRewardMgr.
/// </summary>
public class UITaskRetainBonus : UIEventTask
{
    public UITaskRetainBonus()
    {
        taskId = 2002;
        taskName = "RetainBonus";
        taskMinLevel = 1;
        taskAppLaunchGroup = (int)UITaskConst.AppLaunchGroup.Retain;
        taskAppLaunchPriority = (int)UITaskConst.AppLaunchPriority.Retain;
        isRepeat = true;
    }

    public override void OnStart()
    {
        SaRewardMgr.Instance.Query();
    }

    public override void OnRestart()
    {
        SaRewardMgr.Instance.Query();
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            SaReward[] rewards = SaRewardMgr.Instance.Rewards;
            return null != rewards && rewards.Length > 0 && rewards[0].IsValid();
        }
    }

    /// <summary>
    /// One reward a launch: the first of the list.
    /// </summary>
    public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        SaUIMgr.Current.showWelcomeBackPanel(SaRewardMgr.Instance.Rewards[0], (dialog, button) => showAppLaunchNotificationUICallback());
    }
}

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
}

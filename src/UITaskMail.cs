/// <summary>
/// Opens the mailbox at launch when a logged-in player has mail.
/// </summary>
public class UITaskMail : UIEventTask
{
    public UITaskMail()
    {
        taskId = 2004;
        taskName = "Mail";
        taskMinLevel = 1;
        taskAppLaunchGroup = (int)UITaskConst.AppLaunchGroup.Message;
        taskAppLaunchPriority = (int)UITaskConst.AppLaunchPriority.Mail;
        isRepeat = true;
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            SaMail[] mails = SaMailData.Instance.Mails;
            // Needs a logged-in player; a null or empty mail list shows nothing.
            return SaFBData.Current.IsLogin() && null != mails && mails.Length > 0;
        }
    }

    public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        SaFBUIMgr.Current.ShowMailBox(false);
        // Called right after ShowMailBox returns, not when the mailbox closes, so the launch
        // sequence goes on at once.
        finishedCallback();
    }
}

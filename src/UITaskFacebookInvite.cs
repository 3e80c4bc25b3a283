/*
 * Defines the Facebook invite task, which the task manager looks up by id. It shows a button on
 * the map when Facebook is enabled in the game config and Messenger is installed. It reports no
 * app-launch notification. If it is asked to show one anyway, it marks the Facebook request launch
 * group as shown for today and opens the invite tip panel, then calls the finished callback when
 * that panel closes.
 */
using Ixberex;

//FacebookInvite button in first app launch, this button in notificationUI
public class UITaskFacebookInvite : UIEventTask
{
    public UITaskFacebookInvite()
    {
        taskId = (int)eTaskId.FacebookInvite;
        taskName = "FacebookInvite";
        taskMinLevel = 1;
        taskAppLaunchGroup = (int)UITaskConst.AppLaunchGroup.FacebookRequest;
        taskAppLaunchPriority = 603;
    }

    new public static UITaskFacebookInvite Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById((int)eTaskId.FacebookInvite) as UITaskFacebookInvite; }
    }

    public override bool hasTaskButtonInMap
    {
        get
        {
            if (SaGameConfig.GetISFBOpen() == 0)
                return false;
            if (DGFacebook.IsMessengerInstalled() == false)
                return false;
            return true;
        }
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            return false;//click in map
        }
    }

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        UITasksMgr.GetInstance().SetAppLaunchGroupTodayIsShowed(UITaskConst.AppLaunchGroup.FacebookRequest);

        SaUIMgr.Current.ShowFbInviteFriendsTipPanel(delegate() 
        {
            finishedCallback();
        });
    }
}

/*
 * Defines the Facebook login task, which belongs to the same app-launch group as the invite task
 * and shows the play-with-friends panel when it is asked for a launch notification. Other code
 * learns of a successful login through SetFacebookIsLogin, which raises eventTaskFinished on the
 * instance the task manager holds. OnStart clears that event and the static button reference, so
 * subscribers must register after the task starts.
 */
using Ixberex;
using UnityEngine;

//This only FacebookLogin button for first time app launch
public class UITaskFacebookLogin : UIBasicTask
{
    public delegate void EventDelegate();
    public event EventDelegate eventTaskFinished;

    public UITaskFacebookLogin()
    {
        taskId = (int)eTaskId.FacebookLogin;
        taskName = "FacebookLogin";
        taskMinLevel = 1;
        taskAppLaunchGroup = (int)UITaskConst.AppLaunchGroup.FacebookRequest;
        taskAppLaunchPriority = 602;
    }

    new public static UITaskFacebookLogin Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById((int)eTaskId.FacebookLogin) as UITaskFacebookLogin; }
    }

    public override void OnStart()
    {
        eventTaskFinished = null;
        currentFacebookButton = null;
    }

    public static GameObject currentFacebookButton = null;
    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            return false;
        }
    }

    public static void SetFacebookIsLogin()
    {
        UITaskFacebookLogin currentLogin = UITaskFacebookLogin.Current;
        // Current is dereferenced directly, so the task must be registered with the manager before
        // this is called.
        if (currentLogin.eventTaskFinished != null)
            currentLogin.eventTaskFinished();
    }

    public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        UITasksMgr.GetInstance().SetAppLaunchGroupTodayIsShowed(UITaskConst.AppLaunchGroup.FacebookRequest);
        // The same handler is passed for both callbacks, so the launch sequence goes on however
        // the panel ends.
        SaUIMgr.Current.showPlayWithPalsPanel(ShowAppLaunchNotificationUIFinished, ShowAppLaunchNotificationUIFinished);
    }

    void ShowAppLaunchNotificationUIFinished()
    {
        showAppLaunchNotificationUICallback();
    }
}

/*
 * Asks for notification permission at most once. The Task_2005_Asked flag is saved before the
 * authorization request, so hasStartNotificationUI stays false afterwards whatever the player
 * answers. The finished callback is called without waiting.
 */
using UnityEngine;

/// <summary>
/// Asks once for permission to send notifications.
/// </summary>
public class UITaskOpenNotification : UIEventTask
{
    public UITaskOpenNotification()
    {
        taskId = 2005;
        taskName = "OpenNotification";
        taskMinLevel = 1;
        taskStartNotificationPriority = (int)UITaskConst.StartNotificationPriority.OpenNotification;
    }

    public override bool hasStartNotificationUI
    {
        get
        {
            return PlayerPrefs.GetInt("Task_" + taskId + "_Asked", 0) == 0;
        }
    }

    public override void ShowStartNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);
        PlayerPrefs.SetInt("Task_" + taskId + "_Asked", 1);
        SaAppMgr.SavePrefs();
        DDJni.DoNotificationAuthorization();
        finishedCallback();
    }
}

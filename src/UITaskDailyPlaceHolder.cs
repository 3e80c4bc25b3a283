/*
 * Runs a repeating countdown daily task under id 199 whose start and app-launch notifications both
 * open the daily activities panel on the map page, and can then hand over to UITasksMgr to show
 * the next daily task. Both notifications share one per-id "start notification showed" flag. That
 * flag is set when either notification runs and is reset each time EnterTask succeeds, so the
 * has...NotificationUI getters report true once per entry. The server time callback restarts a
 * finished cycle or enters a waiting one. OnStart cancels any pending next-task timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITaskDailyPlaceHolder : UIDailyTask
{
    /// <summary>
    /// Pending timer from ShowNextTask; set back to null when it fires or when OnStart cancels it.
    /// </summary>
    SaTimer nextTaskTimer;

    //==========================================================================
    public UITaskDailyPlaceHolder()
    {
        this.isCountDown = true;
        this.isRepeat = true;
        // Must match the id looked up in Current, and is also used to build the PlayerPrefs keys.
        this.taskId = 199;
        this.taskName = "DailyPlaceHolder";
        this.taskStartNotificationPriority = -1;
        this.taskAppLaunchGroup = 400;
        this.taskAppLaunchPriority = 401;
    }

    public static UITaskDailyPlaceHolder Current
    {
        // Yields null when the manager holds no task with id 199 or that task is of another type.
        get { return UITasksMgr.GetInstance().GetTaskById(199) as UITaskDailyPlaceHolder; }
    }

    public override void SetTestConfig()
    {
        this.SetConfig(10, 0, null, null);
    }

    public override void SetConfig(int time, int chances, List<int> arg1 = null, List<int> arg2 = null)
    {
        base.SetConfig(time, chances, arg1, arg2);
        // The time is stored as given, with no scaling, under Task_199_Time; SavePrefs then writes
        // the prefs out.
        PlayerPrefs.SetInt("Task_" + this.taskId + "_Time", time);
        this._taskTime = time;
        SaAppMgr.SavePrefs();
    }

    public override void OnAccept()
    {
        base.OnAccept();
        // Accepting goes straight into EnterTask, which also resets the shown flag.
        this.EnterTask();
    }

    public override void OnStart()
    {
        base.OnStart();

        // Cancels a deferred ShowNextTask that has not fired yet, so it cannot run after the task
        // has started again.
        if(nextTaskTimer != null)
        {
            nextTaskTimer.Invalid();
            nextTaskTimer = null;
        }
    }

    public override bool hasTaskButtonInMap
    {
        get { return true; }
    }

    public override bool hasStartNotificationUI
    {
        get
        {
            Debug.Log("hasStartNotificationUI:1");
            // Both notification getters read the same per-id flag, so showing either notification
            // hides both.
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId))
            {
                return false;
            }
            Debug.Log("hasStartNotificationUI:2");
            return true;
        }
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            Debug.Log("hasAppLaunchNotificationUI:1");
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId))
            {
                return false;
            }
            Debug.Log("hasAppLaunchNotificationUI:2");
            return true;
        }
    }

    public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        this.showStartNotificationUICallback = finishedCallback;

        // Marks the notification as shown before the panel opens, so later checks of the
        // has...NotificationUI getters return false.
        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId))
        {
            UITasksMgr.GetInstance().SetStartNotificationShowed(this.taskId, true);
        }

        // The first delegate routes finishedCallback through ShowNextTask; the second calls it at
        // once. Which one runs is decided by the panel.
        SaUIMgr.Current.showDailyActivitiesPanel(
            SaStaIapPageId.Map,
            delegate () {
                ShowNextTask(finishedCallback);
            },
            delegate () {
                finishedCallback();
            }
            ) ;
    }

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        // Same flow as ShowStartNotificationUI, but the callback is kept in the app-launch field.
        this.showAppLaunchNotificationUICallback = finishedCallback;

        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId))
        {
            UITasksMgr.GetInstance().SetStartNotificationShowed(this.taskId, true);
        }

        SaUIMgr.Current.showDailyActivitiesPanel(
            SaStaIapPageId.Map,
            delegate () {
                ShowNextTask(finishedCallback);
            },
            delegate () {
                finishedCallback();
            }
            );

    }
    //==========================================================================
    // override
    protected override void EventServerTimeCallback(bool succeed, double timestamp)
    {
        if (succeed)
        {
            // Finished moves back to InAcceptTask and refreshes the time to begin a new cycle, and
            // WaitTask is entered; other steps are left alone.
            if (GetTaskStep() == (int)Steps.Finished)
            {
                SetTaskStep((int)Steps.InAcceptTask);
                OnUpdateTime();
            }
            else if (GetTaskStep() == (int)Steps.WaitTask)
            {
                EnterTask();
            }
        }
        // Cleared whether or not the server time request succeeded.
        this.isAppLaunchNotificationWaitingForLoad = false;
    }

    protected override void ClearData()
    {
        base.ClearData();
    }

    public override bool EnterTask()
    {
        var hasEntered = base.EnterTask();
        // Only a real entry clears the shown flag.
        if (hasEntered)
        {
            // 每天轮换启动
            UITasksMgr.GetInstance().SetStartNotificationShowed(this.taskId, false);
        }
        return hasEntered;
    }
 
    public void Skip()
    {
        // Ends the task at once through ForceFinished(true).
        ForceFinished(true);
    }

    public void ShowNextTask(TaskProcessFinishedCallback callback)
    {
        // The 0.001 timeout defers the manager call to a later timer tick instead of running it
        // inside the panel callback.
        nextTaskTimer = new SaTimer(
        0.001f,
        new SaTimer.OnTimeOut(
            delegate (SaTimer timer)
            {
                // The timer is dropped before the manager call, so OnStart finds nothing left to
                // cancel.
                nextTaskTimer.Invalid();
                nextTaskTimer = null;
                UITasksMgr.GetInstance().ShowNextDailyTask(
                    delegate ()
                    {
                        // A null callback is allowed here.
                        if (callback != null)
                        {
                            callback();
                        }
                    }
                );
            }
        ),
        false);
        SaTimerMgr.Current.AddTimer(nextTaskTimer);
    }
}

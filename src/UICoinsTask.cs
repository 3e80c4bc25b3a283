/*
 * Drives a repeatable timed activity through step numbers kept in PlayerPrefs under
 * Task_<taskId>_Step: 0 before entry, 1 while running, 3 at a forced finish and 5 while waiting
 * for server time, with step 6 also refreshing the countdown. EnterTask starts the run and sets
 * the fire date in the shared task manager. OnUpdateTime raises the countdown event on each tick.
 * ForceFinished reports completion before ClearData returns the task to step 0. OnStart and
 * OnRestart subscribe to server time, park a running task at step 5 while the time is invalid, and
 * move it back to step 1 when a successful time callback arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Ixberex;
using TableTool;

public class UICoinsTask : UITask
{
    public UICoinsTask()
    {
        // Marks the task as repeatable and files its app-launch notification under the coins-task
        // group and priority from UITaskConst.
        isRepeat = true;
        taskAppLaunchGroup = (int)UITaskConst.AppLaunchGroup.CoinsTaskOpen;
        taskAppLaunchPriority = (int)UITaskConst.AppLaunchPriority.CoinsTaskOpen;
    }
    public delegate void CoinsTaskEventNoArgs();
    public delegate void CoinsTaskEventWithStep(int step);
    public event CoinsTaskEventWithStep eventChangeStep;
    public event CoinsTaskEventNoArgs eventRefreshCountDown;
    public event CoinsTaskEventNoArgs eventTaskFinished;

    /// <summary>
    /// Cache of the persisted step. -1 means not yet read, so GetTaskStep loads it from PlayerPrefs
    /// on first use and again after OnStart or ClearData resets it.
    /// </summary>
    protected int currentStep = -1;
    /// <summary>
    /// Cached activity duration. 0 doubles as not loaded, so a stored duration of 0 is reread from
    /// PlayerPrefs on every call.
    /// </summary>
    protected int _taskTime;
    protected int _taskChallengeChances;
    protected bool _hasTempChallengeChance;

    /// <summary>
    /// Set by ShowMapTaskButtonDirectly. While it is set, the map button shows without waiting for
    /// the start notification, and the notification paths skip their own TaskButtonAppear call.
    /// </summary>
    protected bool showMapTaskButtonDirectly;

    // UITask
    public override string taskType
    {
        get
        {
            return "CoinsTask";
        }
    }
    
    /// <summary>
    /// Persists the chance count under Task_&lt;taskId&gt;_ChallengeChances, caches it, then
    /// flushes prefs through SaAppMgr.
    /// </summary>
    public virtual void SetConfig(int time, int chances = 0, List<int> arg1 = null, List<int> arg2 = null)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_ChallengeChances", chances);
        this._taskChallengeChances = chances;
        SaAppMgr.SavePrefs();
    }
   
    /// <summary>
    /// Returns how far past the deadline the task is, or -1 while it is still running or server
    /// time is invalid. A manager remainder of -30 gives 30, 0 gives 0 and 120 gives -1, so callers
    /// test for &gt;= 0.
    /// </summary>
    public int GetExpireTime()
    {
       if (!SaTime.Current.IsTimeValid)
        {
            return -1;
        }
       
       
        float time = UITasksMgr.GetInstance().GetTaskRemainTimesReal(taskId, false);
        if (time <= 0)
        {
            return (int)Mathf.Abs(time);
        }

        return -1;
    }

    public bool GetIsAccepted()
    {
        // Any nonzero step counts as accepted, including the parked step 5.
        return GetTaskStep() == 0 ? false : true;
    }

    /// <summary>
    /// Reads Task_&lt;taskId&gt;_Step once, defaulting to 0 when absent, and serves the cached
    /// value until currentStep is reset to -1.
    /// </summary>
    public int GetTaskStep()
    {
        if (currentStep == -1)
        {
            currentStep = PlayerPrefs.GetInt("Task_" + taskId + "_Step", 0);
        }
        return currentStep;
    }

    public int GetRemainderChallengeChances()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_RemainderChallengeChances", 0);
    }
    
    /// <summary>
    /// Lazily loads the duration from Task_&lt;taskId&gt;_Time.
    /// </summary>
    public virtual int GetActivityTime()
    {
        if (_taskTime == 0)
        {
            _taskTime = PlayerPrefs.GetInt("Task_" + taskId + "_Time", 0);
        }
        return this._taskTime;
    }

    public float GetCountDown()
    {
         float time = UITasksMgr.GetInstance().GetTaskRemainTimesReal(taskId, true);
        return time;
    }

    /// <summary>
    /// Starts the run only from step 0 and returns false otherwise, so a second call while running
    /// changes nothing.
    /// </summary>
    public virtual bool EnterTask()
    {
        if (GetTaskStep() != 0)
        {
            return false;
        }

        // The run number is the finished count plus one, and the duration is integer-divided by
        // 60, e.g. 3600 gives 60.
        SaStaRecord.OnEnterActivity(taskId, UITasksMgr.GetInstance().GetTaskFinishedTimes(taskId) + 1, GetActivityTime() / 60, UIUserDatasMgr.getMaxStageLevel());
        
        // The countdown deadline is current server time plus the activity duration, e.g. 1000 +
        // 3600 gives a fire date of 4600.
        UITasksMgr.GetInstance().SetCountDownFireDate(taskId, (long) SaTime.Current.ServerTime + GetActivityTime());
        
        SetTaskStep(1);

        // Entering also marks the start notification as shown, so hasTaskButtonInMap becomes true
        // even if no notification UI was displayed.
        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);

        if (eventRefreshCountDown != null)
        {
            eventRefreshCountDown();
        }
        
        return true;
    }
    
    /// <summary>
    /// Persists and flushes the step before updating the cache and raising eventChangeStep, so
    /// handlers that call GetTaskStep see the new value.
    /// </summary>
    protected void SetTaskStep(int step)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_Step", step);
        SaAppMgr.SavePrefs();
        currentStep = step;
        if (eventChangeStep != null)
        {
            eventChangeStep(step);
        }
    }

    protected void SetRemainderChallengeChances(int chances)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_RemainderChallengeChances", chances);
        SaAppMgr.SavePrefs();
    }
    
    protected bool GetHasTempChallengeChance()
    {
        return this._hasTempChallengeChance;
    }

    public void SetHasTempChallengeChance(bool b)
    {
        this._hasTempChallengeChance = b;
    }

    /// <summary>
    /// Sets step 3 so listeners receive it through eventChangeStep and eventTaskFinished, tells the
    /// manager the run is complete, then ClearData drops the listeners and overwrites the stored
    /// step with 0.
    /// </summary>
    public virtual void ForceFinished(bool bPromote = false)
    {
        SetTaskStep(3);

        if (eventTaskFinished != null)
        {
            eventTaskFinished();
        }

        UITasksMgr.GetInstance().OnCoinsTaskCompleted(taskId, bPromote);
        ClearData();
    }

#region Process

    public override bool hasTaskButtonInMap
    {
        get
        {
            // A directly requested button shows whether or not the start notification has been
            // seen.
            if (showMapTaskButtonDirectly)
            {
                return true;
            }

            return UITasksMgr.GetInstance().GetStartNotificationShowed(taskId);
        }
    }

    public override bool hasStartNotificationUI
    {
        get
        {
            // Returns true only when the step is 0; every other step ends in a false branch.
            if (GetTaskStep() == 0)
            {
                return true;
            }
            
                if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
                {
                    return false;
                }
            
            if (GetTaskStep() != 0)
            {
                return false;
            }
            
            return true;
        }
    }
    
    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            // Same rule as hasStartNotificationUI: true only at step 0.
            if (GetTaskStep() == 0)
            {
                return true;
            }

                if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
                {
                    return false;
                }
            
            if (GetTaskStep() != 0)
            {
                return false;
            }
            
            return true;
        }
    }

    public void ShowStartNotificationDirectly(TaskProcessFinishedCallback callback)
    {
        // Reuses the override below, so the shown flag and map-button logic run as well.
        ShowStartNotificationUI(() =>
        {
            callback();
        });
        
    }

    public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        // The base call stores finishedCallback for the notification UI to invoke.
        base.ShowStartNotificationUI(finishedCallback);

        // The shown flag is read before it is set, so the map button appears only on the first
        // notification. The first call sees false and triggers TaskButtonAppear; later calls see
        // true and skip it.
        bool showed = UITasksMgr.GetInstance().GetStartNotificationShowed(taskId);
        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);

        if (!showed && !showMapTaskButtonDirectly)
            UITasksMgr.GetInstance().TaskButtonAppear(taskId);
    }

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);

        // Same first-time rule as ShowStartNotificationUI, applied on app launch.
        bool showed = UITasksMgr.GetInstance().GetStartNotificationShowed(taskId);
        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);

        if (!showed && !showMapTaskButtonDirectly)
            UITasksMgr.GetInstance().TaskButtonAppear(taskId);
    }

    public override void DoGameStartInit()
    {

    }

    public override void LevelCompletedProcess()
    {
    }

    public override void LevelFailedProcess()
    {
    }
    
    public override int GetTaskProgressItemNum()
    {
        return 1;
    }

#endregion

    // UITask
    public virtual void SetTestConfig()
    {

    }
    
    public virtual void SetDefaultConfig()
    {

    }

    public override void OnStart()
    {
        base.OnStart();
        
        // Clears per-session state and drops every listener. Setting currentStep to -1 forces a
        // fresh read from PlayerPrefs.
        showMapTaskButtonDirectly = false;

        eventRefreshCountDown = null;
        eventChangeStep = null;
        eventTaskFinished = null;
        
        currentStep = -1;
        _hasTempChallengeChance = false;
        
        // Removing before adding leaves this task with one subscription even when OnStart runs
        // again.
        SaTime.Current.eventServerTime -= EventServerTimeCallback;
        SaTime.Current.eventServerTime += EventServerTimeCallback;

        // While server time is invalid, the app-launch notification is held back until
        // EventServerTimeCallback clears the flag.
        if (SaTime.Current.IsTimeValid)
        {
            isAppLaunchNotificationWaitingForLoad = false;
        }
        else
        {
            isAppLaunchNotificationWaitingForLoad = true;
        }
        
        // A task that was running when time is unavailable is parked at step 5, so OnUpdateTime no
        // longer treats it as running.
        if (GetTaskStep() == 1 && !SaTime.Current.IsTimeValid)
        {
            SetTaskStep(5);
        }
    }
    
    public override void OnRestart()
    {
        base.OnRestart();
        
        // Restart renews the single subscription and repeats the parking rule, but keeps listeners
        // and the cached step.
        SaTime.Current.eventServerTime -= EventServerTimeCallback;
        SaTime.Current.eventServerTime += EventServerTimeCallback;
        
        if (GetTaskStep() == 1 && !SaTime.Current.IsTimeValid)
        {
            SetTaskStep(5);
        }
    }
    
    public override void OnAccept()
    {
        base.OnAccept();
        showMapTaskButtonDirectly = false;
        SetTaskStep(0);
    }

    public void ShowMapTaskButtonDirectly()
    {
        showMapTaskButtonDirectly = true;
        UITasksMgr.GetInstance().TaskButtonAppear(taskId);
    }
    
    public override void OnUpdateTime()
    {
        // Without valid server time, no countdown is refreshed.
        if (!SaTime.Current.IsTimeValid)
        {
            return;
        }
        
        // Only steps 1 and 6 raise eventRefreshCountDown.
        if (GetTaskStep() == 1)
        {
            if (GetExpireTime() >= 0)
            {
            }

            if (eventRefreshCountDown != null)
            {
                eventRefreshCountDown();
            }
        }
        else if (GetTaskStep() == 6)
        {
            if (eventRefreshCountDown != null)
            {
                eventRefreshCountDown();
            }
        }
    }

    /// <summary>
    /// On a successful time sync, a parked task returns from step 5 to step 1 and gets an immediate
    /// update. The app-launch wait flag is cleared whether or not the sync succeeded.
    /// </summary>
    protected virtual void EventServerTimeCallback(bool succeed, double timestamp)
    {
        if (succeed && GetTaskStep() == 5)
        {
            SetTaskStep(1);
            OnUpdateTime();
        }

        isAppLaunchNotificationWaitingForLoad = false;
    }

    /// <summary>
    /// Raises only the finished event, without changing the step or clearing data.
    /// </summary>
    protected void TaskFinished()
    {
        if (eventTaskFinished != null)
        {
            eventTaskFinished();
        }
    }

    /// <summary>
    /// Returns the task to its not-entered state: the start notification is unmarked, listeners and
    /// flags are cleared, and the time subscription is removed.
    /// </summary>
    protected virtual void ClearData()
    {
        UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, false);

        // Listeners are dropped before SetTaskStep(0), so the reset to 0 raises no
        // eventChangeStep.
        eventRefreshCountDown = null;
        eventChangeStep = null;
        eventTaskFinished = null;
        
        // The -1 is overwritten at once by SetTaskStep(0), which stores 0 in both prefs and the
        // cache.
        currentStep = -1;
        isAppLaunchNotificationWaitingForLoad = false;
        showMapTaskButtonDirectly = false;
        
        SaTime.Current.eventServerTime -= EventServerTimeCallback;
        
        _hasTempChallengeChance = false;

        SetTaskStep(0);
    }
    
    /// <summary>
    /// No opening text by default.
    /// </summary>
    public virtual string GetOpenNotificationText()
    {
        return null;
    }
    
    public virtual string GetDisplayName()
    {
        return taskName;
    }
    
    public virtual DGSta.NoticeType GetNoticeType()
    {
        return DGSta.NoticeType.NORMAL_ACTIVITY;
    }
}

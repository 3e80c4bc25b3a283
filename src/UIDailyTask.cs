/*
 * Runs a repeatable daily activity through persisted step numbers under Task_<taskId>_Step, 0
 * before entry and 1 while running, with an optional limit on challenge attempts. EnterTask starts
 * the run, sets the fire date from DDJni.GetServerTime and, when a limit is configured, copies it
 * into a remaining counter. Around each level, DoGameStartInit moves one chance into a temporary
 * hold, LevelCompletedProcess gives it back, and LevelFailedProcess drops the hold so the chance
 * stays spent. OnUpdateTime ends the run when the deadline has passed or no chance is left: it
 * marks step 3, notifies listeners and the manager, then resets to step 0 through ClearData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Ixberex;
using TableTool;

public class UIDailyTask : UITask
{
    public UIDailyTask()
    {
        // Marks the task as repeatable and files its app-launch notification under the daily-task
        // group and priority.
        isRepeat = true;
        taskAppLaunchGroup = (int)UITaskConst.AppLaunchGroup.DailyTaskOpen;
        taskAppLaunchPriority = (int)UITaskConst.AppLaunchPriority.DailyTaskOpen;
    }
    public delegate void DailyTaskEventNoArgs();
    public delegate void DailyTaskEventWithStep(int step);
    public event DailyTaskEventWithStep eventChangeStep;
    public event DailyTaskEventNoArgs eventRefreshCountDown;
    public event DailyTaskEventNoArgs eventTaskFinished;

    /// <summary>
    /// Step cache with -1 meaning not yet read from PlayerPrefs.
    /// </summary>
    protected int currentStep = -1;
    protected int _taskTime;
    protected int _taskChallengeChances;
    protected bool _hasTempChallengeChance;

    /// <summary>
    /// When set, the map button shows without waiting for the start notification, and the
    /// notification paths skip TaskButtonAppear.
    /// </summary>
    protected bool showMapTaskButtonDirectly;

    // UITask
    public override string taskType
    {
        get
        {
            return "DailyTask";
        }
    }
    
    public virtual void SetConfig(int time, int chances = 0, List<int> arg1 = null, List<int> arg2 = null)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_ChallengeChances", chances);
        this._taskChallengeChances = chances;
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Hands the retention-push check to the task manager's daily-task check.
    /// </summary>
    public override void OnCheckPushRetain()
    {
        UITasksMgr.GetInstance().CheckDailyTaskOpenNotificationRetain();
    }

    /// <summary>
    /// Overdue amount or -1, e.g. a remainder of -45 gives 45 and 300 gives -1. Unlike the coins
    /// task, there is no server-time validity check here.
    /// </summary>
    public int GetExpireTime()
    {
        float time = UITasksMgr.GetInstance().GetTaskRemainTimes(taskId, false);
        if (time <= 0)
        {
            return (int)Mathf.Abs(time);
        }
        
        return -1;
    }

    public bool GetIsAccepted()
    {
        return GetTaskStep() == 0 ? false : true;
    }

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

    public virtual int GetActivityTime()
    {
        if (_taskTime == 0)
        {
            _taskTime = PlayerPrefs.GetInt("Task_" + taskId + "_Time", 0);
        }
        return this._taskTime;
    }
    
    /// <summary>
    /// 0 doubles as unloaded, so a configured count of 0 is reread on each call. Every chance check
    /// below tests != 0 first, so with 0 no chance limit is enforced.
    /// </summary>
    public virtual int GetChallengeChances()
    {
        if (_taskChallengeChances == 0)
        {
            _taskChallengeChances = PlayerPrefs.GetInt("Task_" + taskId + "_ChallengeChances", 0);
        }
        return this._taskChallengeChances;
    }

    /// <summary>
    /// Returns the same remainder the expiry check uses, unchanged, so it turns negative after the
    /// deadline.
    /// </summary>
    public float GetCountDown()
    {
        float time = UITasksMgr.GetInstance().GetTaskRemainTimes(taskId, false);
        return time;
    }

    /// <summary>
    /// Entry is allowed from step 0 only; otherwise it returns false.
    /// </summary>
    public virtual bool EnterTask()
    {
        if (GetTaskStep() != 0)
        {
            return false;
        }

        // The first daily entry ever clears the manager's first flag and records a one-time event.
        if (UITasksMgr.GetInstance().GetIsFirstDailyTask())
        {
            UITasksMgr.GetInstance().SetIsFirstDailyTask(false);
            SaStaRecord.OnEventOpenDailyActiviy1st();
        }

        SaStaRecord.OnEnterActivity(taskId, UITasksMgr.GetInstance().GetTaskFinishedTimes(taskId) + 1,
            GetActivityTime() / 60, UIUserDatasMgr.getMaxStageLevel());

        // Deadline is server time plus duration, e.g. 5000 + 1800 gives 6800.
        UITasksMgr.GetInstance().SetCountDownFireDate(taskId, (long) DDJni.GetServerTime() + GetActivityTime());
        
        // With a configured limit, the remaining counter is seeded to the full count, e.g. 3
        // chances gives 3 remaining. With 0, the stored counter is left as it is.
        if (GetChallengeChances() != 0)
        {
            SetRemainderChallengeChances(GetChallengeChances());
        }
        
        SetTaskStep(1);

        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);

        if (eventRefreshCountDown != null)
        {
            eventRefreshCountDown();
        }
        
        return true;
    }
    
    /// <summary>
    /// Persists and flushes first, then updates the cache and raises eventChangeStep, so handlers
    /// see the new step.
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
    /// Unlike the coins task, it does not notify the manager. Listeners hear step 3, then ClearData
    /// resets to step 0.
    /// </summary>
    public virtual void ForceFinished(bool bPromote = false)
    {
        SetTaskStep(3);

        if (eventTaskFinished != null)
        {
            eventTaskFinished();
        }

        ClearData();
    }

#region Process

    public override bool hasTaskButtonInMap
    {
        get
        {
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
            // Returns true only when the step is 0; the later checks only ever return false.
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
            // Same rule: true only at step 0.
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
    
    public override bool hasTaskProgressInGame
    {
        get
        {
            // Shows in-game progress whenever a positive limit is configured; with a limit of 0,
            // only while a temporary chance is held.
            return GetChallengeChances() > 0 || (GetChallengeChances() == 0 && GetHasTempChallengeChance() == true);
        }
    }
    
    public override void DoBackToMapInit()
    {
        // Back on the map, a held chance is released with the counter left as it is.
        if (GetChallengeChances() != 0)
        {
            SetHasTempChallengeChance(false);
        }
    }

    public void ShowStartNotificationDirectly(TaskProcessFinishedCallback callback)
    {
        ShowStartNotificationUI(() =>
        {
            callback();
        });

    }

    public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);

        // Shown flag is read before setting it, so the map button appears on the first
        // notification only.
        bool showed = UITasksMgr.GetInstance().GetStartNotificationShowed(taskId);
        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);

        if (!showed && !showMapTaskButtonDirectly)
            UITasksMgr.GetInstance().TaskButtonAppear(taskId);

        // When the player's highest stage equals the daily-task opening level, a
        // HIDE_LEVEL_GIFTBOX message carrying that level is sent on the event system.
        if (UIUserDatasMgr.getMaxStageLevel() == SaGameConfig.GetDailyTaskOpenLevel())
        {
            TSingleton<EventSystem>.S.Send(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, UIUserDatasMgr.getMaxStageLevel());
        }
    }

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);

        // Same first-time button rule on app launch.
        bool showed = UITasksMgr.GetInstance().GetStartNotificationShowed(taskId);
        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);

        if (!showed && !showMapTaskButtonDirectly)
            UITasksMgr.GetInstance().TaskButtonAppear(taskId);
    }

    /// <summary>
    /// With a limit set, a hold left from the previous game is released first, and OnUpdateTime may
    /// end the run if nothing remains. Then one chance moves from the counter into the hold, e.g. 2
    /// remaining becomes 1 with the hold set, while 0 remaining leaves no hold.
    /// </summary>
    public override void DoGameStartInit()
    {
        if (GetChallengeChances() != 0)
        {
            if (GetHasTempChallengeChance())
            {
                SetHasTempChallengeChance(false);
                OnUpdateTime();
            }
           
            if (GetRemainderChallengeChances() > 0)
            {
                SetRemainderChallengeChances(GetRemainderChallengeChances() - 1);
                SetHasTempChallengeChance(true);
            }
        }
    }

    /// <summary>
    /// A win refunds the held chance, e.g. 1 remaining with a hold becomes 2 without one, so only
    /// failed attempts use up chances.
    /// </summary>
    public override void LevelCompletedProcess()
    {
        if (GetChallengeChances() != 0 && GetHasTempChallengeChance())
        {
            SetRemainderChallengeChances(GetRemainderChallengeChances() + 1);
            SetHasTempChallengeChance(false);
        }
    }

    /// <summary>
    /// A loss only drops the hold, leaving the counter decremented.
    /// </summary>
    public override void LevelFailedProcess()
    {
        if (GetHasTempChallengeChance())
        {
            SetHasTempChallengeChance(false);
        }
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

    /// <summary>
    /// Resets listeners and per-session state, does not hold back the app-launch notification, then
    /// checks at once whether the run has expired or run out of chances.
    /// </summary>
    public override void OnStart()
    {
        base.OnStart();
        
        showMapTaskButtonDirectly = false;

        eventRefreshCountDown = null;
        eventChangeStep = null;
        eventTaskFinished = null;
        
        currentStep = -1;
        _hasTempChallengeChance = false;
        isAppLaunchNotificationWaitingForLoad = false;

        OnUpdateTime();
    }
    
    /// <summary>
    /// Restart keeps listeners and the cache, and reruns the expiry and chance check.
    /// </summary>
    public override void OnRestart()
    {
        base.OnRestart();

        OnUpdateTime();
    }

    public override void OnAccept()
    {
        base.OnAccept();
        // Accepting marks the daily task as open in the manager and stores step 0.
        UITasksMgr.GetInstance().SetDailyTaskIsOpen(true);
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
        // Only a running task is checked. Expiry is tested before running out of chances, and only
        // the expiry path calls OnDailyTaskExpired.
        if (GetTaskStep() == 1)
        {
            if (GetExpireTime() >= 0)
            {
                SetTaskStep(3);

                if (eventTaskFinished != null)
                {
                    eventTaskFinished();
                }
                
                UITasksMgr.GetInstance().SetTaskIsFinished(taskId, false);
                UITasksMgr.GetInstance().OnDailyTaskExpired(taskId);
                ClearData();
            }
            else if (GetChallengeChances() != 0 && GetRemainderChallengeChances() == 0 && !GetHasTempChallengeChance())
            {
                // Out of chances means a limit is set, none remain and none is held, e.g. a limit
                // of 3 after three lost games.
                SetTaskStep(3);

                if (eventTaskFinished != null)
                {
                    eventTaskFinished();
                }

                UITasksMgr.GetInstance().SetTaskIsFinished(taskId, false);
                ClearData();
            }

            // After an ending path, ClearData has already dropped every listener, so the countdown
            // refresh reaches views only while the task is still running.
            if (eventRefreshCountDown != null)
            {
                eventRefreshCountDown();
            }
        }
    }
    
    /// <summary>
    /// On a successful sync, step 5 resumes to step 1 with an immediate update; the app-launch wait
    /// flag is cleared either way.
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
    
    protected virtual void ClearData()
    {
        // Listeners are cleared before SetTaskStep(0), so the reset raises no step event. Unlike
        // the coins task, no time subscription is removed here.
        UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, false);

        eventRefreshCountDown = null;
        eventChangeStep = null;
        eventTaskFinished = null;
        
        currentStep = -1;
        isAppLaunchNotificationWaitingForLoad = false;
        showMapTaskButtonDirectly = false;

        _hasTempChallengeChance = false;
        
        SetTaskStep(0);
    }
    
    public virtual string GetOpenNotificationText()
    {
        // Opening text comes from PushInfo.
        return PushInfo.PushTermlyBooster();
    }
    
    public virtual string GetDisplayName()
    {
        return taskName;
    }
}

/*
 * Task type built on UITask that tracks a timed activity. The task's step lives in PlayerPrefs
 * under "Task_{taskId}_Step" with an in-memory cache, and SetTaskStep writes both and raises
 * eventChangeStep. OnStart and OnRestart subscribe to SaTime's server-time event, and if the step
 * is 1 while server time is invalid they park the task at step 5 until a successful reply sets it
 * back to 1. The start-notification flag kept by UITasksMgr decides whether the map button shows
 * and whether a launch notification is offered.
 */
using System;

using UnityEngine;
using DG.Tweening;


//定期活动Task类，所有定期活动任务Task类都继承于此类


public class UITermlyTask : UITask
{


    public delegate void TermlyTaskEventWithStep(int step);



    public delegate void TermlyTaskEventNoArgs();

    public event TermlyTaskEventWithStep eventChangeStep;



    public event TermlyTaskEventNoArgs eventRefreshCountDown;

    public event TermlyTaskEventNoArgs eventTaskFinished;
    public override string taskType { get { return "TermlyTask"; } }


    /// <summary>
    /// Cache for GetActivityTime; 0 means not loaded, so a stored 0 is read from PlayerPrefs again
    /// on every call.
    /// </summary>
    protected int _taskTime = 0;

    protected int currentStep = -1;

     public UITermlyTask() : base()
    {
        taskAppLaunchGroup = 300;
        taskAppLaunchPriority = 301;//黑洞获得通知相对于首日和次留需要优先显示
        isCountDown = true;
    }


    //任务被接受

    public override void OnAccept()
    {
        base.OnAccept();

        SetTaskStep(0);
    }


    //活动启动

    public override void OnStart()
    {
        base.OnStart();
        // Dropping all subscribers here means listeners must subscribe again after each OnStart.
        eventChangeStep = null;
        eventRefreshCountDown = null;
        eventTaskFinished = null;
        currentStep = -1;
        // Removing before adding keeps a single subscription when OnStart or OnRestart runs more
        // than once.
        SaTime.Current.eventServerTime -= EventServerTimeCallback;
        SaTime.Current.eventServerTime += EventServerTimeCallback;
        if (SaTime.Current.IsTimeValid == true)
        {
            //已经有时间了, 直接标上waitingForLoad=false
            isAppLaunchNotificationWaitingForLoad = false;
        }
        else
        {
            //时间未准备好，标记为AppLaunchNotification等待时间加载
            isAppLaunchNotificationWaitingForLoad = true;
        }
        if (GetTaskStep() == 1 && !SaTime.Current.IsTimeValid)
        {//进入playing后，需要服务器时间，时间无效时等待时间加载
            SetTaskStep(5);
        }
        OnUpdateTime();
    }


    //活动重新启动

    public override void OnRestart()
    {
        // Unlike OnStart, this keeps existing event subscribers and the cached step.
        base.OnRestart();
        SaTime.Current.eventServerTime -= EventServerTimeCallback;
        SaTime.Current.eventServerTime += EventServerTimeCallback;
        if (GetTaskStep() == 1 && !SaTime.Current.IsTimeValid)
        {//进入playing后，需要服务器时间，时间无效时等待时间加载
            SetTaskStep(5);
        }
        OnUpdateTime();
    }


    //展示开始通知界面

    public void ShowStartNotificationDirectly(TermlyTaskEventNoArgs callback)
    {
        // A null callback throws NullReferenceException when the notification finishes, because it
        // is invoked without a check.
        ShowStartNotificationUI(delegate()
        {
            callback();
        });
    }


    //是否可以展示任务入口按钮，开启通知之后才显示入口按钮

    public override bool hasTaskButtonInMap
    {
        get
        {

            return UITasksMgr.GetInstance().GetStartNotificationShowed(taskId);
        }
    }

    //是否有启动通知 : 通知没有展示过、并且时间有效
    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            {
                return false;
            }
            else
            {
                //时间无效等待时间服务器返回
                if (!SaTime.Current.IsTimeValid)
                {
                    return false;
                }
            }

            return true;
        }
    }


    //是否开始通知

    public override bool hasStartNotificationUI
    {
        get
        {
            return !UITasksMgr.GetInstance().GetStartNotificationShowed(taskId);
        }
    }



    //展示启动通知界面

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);

        // Setting the flag makes hasStartNotificationUI and hasAppLaunchNotificationUI false and
        // hasTaskButtonInMap true from then on; showing either notification does the same.
        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
        {
            UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);
        }
        UITasksMgr.GetInstance().TaskButtonAppear(taskId);
    }

    //展示开始通知界面

    public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);

        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
        {
            UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);
        }
        UITasksMgr.GetInstance().TaskButtonAppear(taskId);
    }

    //获取某关卡是否已经处理过

    protected bool GetLevelIsAlreadyProcessed(int level)
    {
        // Bools are stored as ints, false 0 and true 1, with a missing key read as false; for task
        // 7 and level 12 the key is "Task_7_Level_12_IsAlreadyProcessed".
        return PlayerPrefs.GetInt("Task_" + taskId + "_Level_" + level + "_IsAlreadyProcessed", Convert.ToInt32(false)) == Convert.ToInt32(true);
    }

    //设置某关卡已处理

    public void SetLevelIsAlreadyProcessed(int level)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_Level_" + level + "_IsAlreadyProcessed", Convert.ToInt32(true));
        SaAppMgr.SavePrefs();
    }

    //获取接受任务时的最大关卡

    public int GetAcceptedLevel()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_AcceptedLevel", 0);
    }

    //设置接受任务时的最大关卡

    protected void SetAcceptedLevel(int level)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_AcceptedLevel", level);
        SaAppMgr.SavePrefs();
    }

    //设置活动时间

    public virtual void SetConfig(int time)
    {
    }

    //设置测试用配置

    public virtual void SetTestConfig()
    {
    }

    //刷新倒计时

    protected void RefreshCountDown()
    {
        if (eventRefreshCountDown != null)
        {
            eventRefreshCountDown();
        }
    }

    // 获取过期时间
    public int GetExpireTime()
    {
        // Returns -1 while server time is invalid or time remains; once UITasksMgr's remaining
        // time is zero or below, it returns the overrun as an int, so -30.7 gives 30.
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

    //获取该任务是否已经被接受了

    public virtual bool GetIsAccepted()
    {
        // Any step other than 0, including the waiting step 5, counts as accepted.
        return GetTaskStep() == 0 ? false : true;
    }

    //获取任务的步骤

    public virtual int GetTaskStep()
    {
        if (currentStep == -1)
        {
            currentStep = PlayerPrefs.GetInt("Task_" + taskId + "_Step", 0);
        }
        return currentStep;
    }

    //获取任务活动时间

    public virtual int GetActivityTime()
    {
        if (_taskTime == 0)
        {
            _taskTime = PlayerPrefs.GetInt("Task_" + taskId + "_Time", 0);
        }
        return _taskTime;
    }

    public float GetCountDown()
    {
        float time = UITasksMgr.GetInstance().GetTaskRemainTimesReal(taskId,true);
        return time;
    }
    //设置任务的步骤

    protected void SetTaskStep(int step)
    {
        // The save happens before the cache update and the event, so handlers that call
        // GetTaskStep see the new step.
        PlayerPrefs.SetInt("Task_" + taskId + "_Step", step);
        SaAppMgr.SavePrefs();
        currentStep = step;
        if (eventChangeStep != null)
        {
            eventChangeStep(step);
        }
    }


    //强行完成该活动

    public virtual void ForceFinished()
    {
    }


    //获取获奖通知文字

    public virtual string GetBonusNotificationText()
    {
        return null;
    }


    //获取打开通知文字

    public virtual string GetOpenNotificationText()
    {
        return null;
    }

    /// <summary>
    /// Any reply clears the launch-notification wait, even a failed one; only a success while
    /// parked at step 5 resumes the task at step 1.
    /// </summary>
    protected virtual void EventServerTimeCallback(bool succeed, double timestamp)
    {
        isAppLaunchNotificationWaitingForLoad = false;
        if (succeed && GetTaskStep() == 5)
        {   //如果是等待时间加载，时间变为成功，开始
            //时间的设置，不能提前，必须在时间有效的情况下设置
            SetTaskStep(1);
            OnUpdateTime();
        }

    }

    /// <summary>
    /// Returns the task to a fresh state: notification flag off, subscribers and the server-time
    /// handler removed, and step written as 0. Because eventChangeStep is cleared first, the final
    /// SetTaskStep(0) reaches no listener.
    /// </summary>
    protected virtual void ClearData()
    {
        UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, false);
        eventChangeStep = null;
        eventRefreshCountDown = null;
        eventTaskFinished = null;
        currentStep = -1;
        SaTime.Current.eventServerTime -= EventServerTimeCallback;
        isAppLaunchNotificationWaitingForLoad = false;
        SetTaskStep(0);
    }
}

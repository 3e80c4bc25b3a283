/*
 * Task 198 opens the daily activities list and holds the three daily winning-streak tasks with
 * their opening levels. The constructor makes it a repeating task with no countdown and sets its
 * notification priorities; Current looks it up by that id. On first acceptance it records in
 * PlayerPrefs that it is active, along with the highest stage reached. It then enters the task,
 * and a successful entry clears the start-notification-shown flag. The start, app-launch and
 * end-progress UIs all open the list panel and hand the chosen task's notification, or a plain
 * close, back to the caller's finished callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixberex;

public class UITaskDailyList : UIDailyTask
{
    /// <summary>
    /// 解锁下一个每日任务需要等级差
    /// </summary>
    public const int kLevelInterval = 7;

    /// <summary>
    /// 所有的每日任务
    /// </summary>
    private List<int> allDailyTasks;
    /// <summary>
    /// 每日任务开启等级
    /// </summary>
    private List<int> allDailyTasksOpenLevels;

    public static UITaskDailyList Current
    {
        get
        {
            // Because of the as cast, this returns null if the task under id 198 is not a
            // UITaskDailyList.
            return UITasksMgr.GetInstance().GetTaskById(198) as UITaskDailyList;
        }
    }

    public UITaskDailyList()
    {
        isCountDown = false;
        isRepeat = true;
        taskId = 198;

        taskName = "DailyList";

        taskStartNotificationPriority = -1;
        taskAppLaunchGroup = 400;
        taskAppLaunchPriority = 401;
    }


    public override void SetTestConfig()
    {
        SetConfig(10, 0);
    }

    /// <summary>
    /// The override has an empty body, so the 10 and 0 passed by SetTestConfig change nothing here.
    /// </summary>
    public override void SetConfig(int time, int chances, List<int> arg1 = null, List<int> arg2 = null)
    {
    }

    /// <summary>
    /// 当玩家接受任务时触发
    /// 主要用于设置酬劳
    /// </summary>
    public override void OnAccept()
    {
        base.OnAccept();

        // The active flag guards the start level, so the level saved on first acceptance is kept
        // on later acceptances.
        if (!GetTaskIsActived())
        {
            SetTaskIsActived();
            SetDailyListStartLevel(UIUserDatasMgr.getMaxStageLevel());
        }

        //解锁第一个任务
        EnterTask();
    }

    /// <summary>
    /// 当玩家完成任务时触发
    /// </summary>
    public override void OnStart()
    {
        base.OnStart();
    }

    public override void OnUpdateTime()
    {
        //do nothing
    }

    public override bool hasTaskButtonInMap
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Once the shown flag is set the start notification is skipped; EnterTask sets it back to
    /// false, which lets the notification appear again.
    /// </summary>
    public override bool hasStartNotificationUI
    {
        get
        {
            //防止任务消失
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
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
            return true;
        }
    }

    public override bool hasEndProgressUI
    {
        get
        {
            // The comparison is strict: with an open level of 10, level 10 gives false and level
            // 11 gives true.
            if (UIUserDatasMgr.getMaxStageLevel() <= SaGameConfig.GetDailyTaskOpenLevel())
            {
                return false;
            }

            return true;
        }
    }

    public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        showStartNotificationUICallback = finishedCallback;

        //解锁第一个关卡的里程碑回调
        if (UIUserDatasMgr.getMaxStageLevel() == SaGameConfig.GetDailyTaskOpenLevel())
        {
            // Sent only when the highest stage equals the daily-task open level, asking the level
            // map to hide that stage's gift box.
            TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, UIUserDatasMgr.getMaxStageLevel());
        }

        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId))
        {
            UITasksMgr.GetInstance().SetStartNotificationShowed(this.taskId, true);
        }

        // Both task callbacks do the same thing: look up the chosen task, show its start
        // notification directly, then finish. The third callback finishes without a task.
        SaUIMgr.Current.ShowDailyActivitiesListPanel(SaStaIapPageId.Map, (taskId) =>
        {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
            task.ShowStartNotificationDirectly(() =>
            {
                finishedCallback();
            });
        }, (taskId) =>
        {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
            task.ShowStartNotificationDirectly(() =>
            {
                finishedCallback();
            });
        }, () =>
        {
            finishedCallback();
        });
    }

    public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
    {
        showAppLaunchNotificationUICallback = finishedCallback;

        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId))
        {
            UITasksMgr.GetInstance().SetStartNotificationShowed(this.taskId, true);
        }

        SaUIMgr.Current.ShowDailyActivitiesListPanel(SaStaIapPageId.Map, (taskId) =>
        {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;

            task.ShowStartNotificationDirectly(() =>
            {
                finishedCallback();
            });
        }, (taskId) =>
        {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;

            task.ShowStartNotificationDirectly(() =>
            {
                finishedCallback();
            });
        }, () =>
        {
            finishedCallback();
        });
    }

    public override void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowEndProgressUI(finishedCallback);

        // Unlike the other two entry points, this opens the list on the Game page rather than Map
        // and leaves the shown flag alone.
        SaUIMgr.Current.ShowDailyActivitiesListPanel(SaStaIapPageId.Game, (taskId) =>
        {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
            task.ShowStartNotificationDirectly(() =>
            {
                finishedCallback();
            });
        }, (taskId) =>
        {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;

            task.ShowStartNotificationDirectly(() =>
            {
                finishedCallback();
            });
        }, () =>
        {
            finishedCallback();
        });
    }

    protected override void ClearData()
    {
        base.ClearData();
    }

    private void SetTaskIsActived()
    {
        // Keys include the task id, for example Task_198_IsActived, so each task keeps its own
        // flags.
        PlayerPrefs.SetInt("Task_" + taskId + "_IsActived", 1);
        SaAppMgr.SavePrefs();
    }
    private bool GetTaskIsActived()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_IsActived", 0) == 1 ? true : false;
    }
    private void SetDailyListStartLevel(int level)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_DailyListStartLevel", level);
        SaAppMgr.SavePrefs();
    }
    private int GetDailyListStartLevel()
    {
        // Returns 0 when the value was never set.
        return PlayerPrefs.GetInt("Task_" + taskId + "_DailyListStartLevel", 0);
    }

    public override bool EnterTask()
    {
        bool entered = base.EnterTask();
        if (entered)
        {
            UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, false);
        }

        return entered;
    }

    public void ShowNextTask(TaskProcessFinishedCallback callback)
    {
    }

    public bool GetIsAvailable()
    {
        return GetTaskIsActived();
    }

    public List<int> GetAllDailyTasks()
    {
        // Built once on first call, with three entries in the order race, flight, motorbike;
        // GetDailyTasksOpenLevels also has three entries.
        if (null == allDailyTasks)
        {
            allDailyTasks = new List<int>();

            allDailyTasks.Add(UITaskWinningStreakRace.Current.taskId);
            allDailyTasks.Add(UITaskWinningStreakFlight.Current.taskId);
            allDailyTasks.Add(UITaskWinningStreakMotorbike.Current.taskId);
        }

        return allDailyTasks;
    }

    public List<int> GetDailyTasksOpenLevels()
    {
        if (null == allDailyTasksOpenLevels)
        {
            allDailyTasksOpenLevels = new List<int>();
            // The first opening level comes from config and the next two are fixed at 25 and 40.
            // The list is cached on first call, so a later config change is not picked up.
            allDailyTasksOpenLevels.Add(SaGameConfig.GetDailyTaskOpenLevel());
            allDailyTasksOpenLevels.Add(25);
            allDailyTasksOpenLevels.Add(40);
        }

        return allDailyTasksOpenLevels;
    }
}

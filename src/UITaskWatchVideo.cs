/*
 * Tracks how many reward videos the player has watched in the current period and turns each
 * finished video into a random coin reward. The count and a load status (0, 1 or 2, as noted
 * below) live in PlayerPrefs, with fields set to -1 until first read. The period starts at the
 * first watch, whose server time is stored. RefreshDailyTimes runs on start, on return to the map
 * and after each watch, and resets count and status once GetVideoResetTime hours have passed since
 * that first watch. The start notification marks itself shown and opens the free coin panel,
 * finishing only when that dialog closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG;
using Ixberex;
using DG.Tweening;

public class UITaskWatchVideo : UIBasicTask
{
    public UITaskWatchVideo()
    {
        taskId = 1002;
        taskName = "WatchVideo";
        taskMinLevel = SaGameConfig.GetFreeIconOpenLevel();
        isRepeat = true;
    }

    public delegate void EventDelegate();

    public static UITaskWatchVideo Current
    {
        get
        {
            // Returns the instance registered in UITasksMgr under id 1002, which
            // OnWatchVideoFinished uses to record the watch.
            return UITasksMgr.GetInstance().GetTaskById(1002) as UITaskWatchVideo;
        }
    }

    // Use this for initialization
    public override void OnStart()
    {
        RefreshDailyTimes();
    }

    public override int taskMapButtonChestLevel
    {
        get
        {
            return SaGameConfig.GetFreeIconNotificationLevel();
        }
    }

    public override bool hasChestIconOnMapButton
    {
        get
        {
            int level = UIUserDatasMgr.getMaxStageLevel();
            if (UIUserDatasMgr.GetShowLevelUpProcess())
            {
                // A level that has been reached but whose level-up is still being shown is not
                // counted yet. For example, with a notification level of 10, a max level of 10 and
                // a pending level-up, 9 < 10, so the chest stays.
                level--;
            }
            return level < SaGameConfig.GetFreeIconNotificationLevel();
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
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            {
                return false;
            }

            int level = UIUserDatasMgr.getMaxStageLevel();
            if (level < SaGameConfig.GetFreeIconNotificationLevel())
            {
                return false;
            }

            return true;
        }
    }

    public override void DoBackToMapInit()
    {
        RefreshDailyTimes();
    }

    public override void ShowStartNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);

        UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);

        //在这里做成新元素解锁
        Ixberex.TSingleton<Ixberex.EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, SaGameConfig.GetFreeIconNotificationLevel());
        SaUIMgr.Current.showFreeCoinPanel((coins) =>
        {
        }, (UIDialog dialog, string button) =>
            {
                // The task's completion callback fires only when the free coin dialog closes; the
                // coin callback does nothing.
                finishedCallback();
            });
    }

    #region private
    private void RefreshDailyTimes()
    {
        if (GetIsNewday())
        {
            if (GetTodayLoadedStatus() == 1 || GetTodayLoadedStatus() == 2)
            {
                SetTodayLoadedStatus(0);
                SetTodayWatchTimes(0);
            }
        }
    }

    private int GetLastShowTime()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_LastShowTime", 0);
    }

    private void SetLastShowTime(int time)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_LastShowTime", time);
        SaAppMgr.SavePrefs();
    }
    private bool GetIsNewday()
    {
        int lastTime = GetLastShowTime();
        // No stored first-watch time counts as a new period.
        if (lastTime == 0)
        {
            return true;
        }

        double curTime = DDJni.GetServerTime();

        // Reset hours become seconds; with 24 hours, 86400 s must pass since the first watch.
        return (curTime - lastTime) >= SaGameConfig.GetVideoResetTime() * 3600;
    }

    private int todayLoadedStatus = -1;
    private int todayWatchTimes = -1;
    private int GetTodayLoadedStatus()
    {
        if (todayLoadedStatus == -1)
        {
            todayLoadedStatus = PlayerPrefs.GetInt("Task_" + taskId + "_TodayLoadedStatus", 0);
        }
        return todayLoadedStatus;
    }

    //0:未加载		1:加载中	2:满
    private void SetTodayLoadedStatus(int status)
    {

        PlayerPrefs.SetInt("Task_" + taskId + "_TodayLoadedStatus", status);
        SaAppMgr.SavePrefs();
        todayLoadedStatus = status;
    }

    private int SetTodayWatchOnce()
    {
        int todayWatch = 0;
        // A player who sees ads advances the count (and the reward tier); with no-ads bought the
        // reward tier is always 1 and the stored count does not change.
        if (!DDJni.IsIAPNoAD())
        {
            todayWatchTimes++;
            todayWatch = todayWatchTimes;
        }
        else
        {
            todayWatch = 1;
        }

        // The first watch of a period starts it: status 1 and the current server time are stored.
        if (todayWatchTimes == 1)
        {
            SetTodayLoadedStatus(1);
            SetLastShowTime((int)DDJni.GetServerTime());
        }

        // Reaching the daily number wraps the count to 0 and marks status 2. For example, with 5
        // daily videos the fifth watch stores 0, and GetWatchVideoCurrentNums then reports 5 from
        // the status.
        if (todayWatchTimes >= SaGameConfig.GetVideoDailyNums())
        {
            todayWatchTimes = 0;
            SetTodayLoadedStatus(2);
        }

        PlayerPrefs.SetInt("Task_" + taskId + "_TodayWatchTimes", todayWatchTimes);
        SaAppMgr.SavePrefs();
        RefreshDailyTimes();

        return todayWatch;
    }

    private void SetTodayWatchTimes(int times)
    {
        todayWatchTimes = times;
        PlayerPrefs.SetInt("Task_" + taskId + "_TodayWatchTimes", todayWatchTimes);
        SaAppMgr.SavePrefs();
    }

    private int GetTodayWatchTimes()
    {
        if (todayWatchTimes == -1)
        {
            todayWatchTimes = PlayerPrefs.GetInt("Task_" + taskId + "_TodayWatchTimes", 0);
        }

        return todayWatchTimes;
    }
    #endregion

    #region public

    public int OnWatchVideoFinished()
    {
        int todayWatch = Current.SetTodayWatchOnce();

        int begin;
        int end;
        SaGameConfig.GetVideoToCoinsRange(todayWatch, out begin, out end);
        // Random.Range with ints excludes its maximum, so end + 1 makes the configured end
        // reachable.
        return UnityEngine.Random.Range(begin, end + 1);
    }

    public void OnTapjoyFinished()
    {
    }

    public int GetWatchVideoMaxNums()
    {
        return SaGameConfig.GetVideoDailyNums();
    }

    public int GetWatchVideoCurrentNums()
    {
        // Status 2 overrides the stored count, which has already wrapped to 0.
        if (GetTodayLoadedStatus() == 2)
        {
            return GetWatchVideoMaxNums();
        }

        return GetTodayWatchTimes();
    }

    public int GetTapJoyMaxNums()
    {
        return 4;
    }

    public int GetTapJoyCurrentNums()
    {
        return 0;
    }

    #endregion
}

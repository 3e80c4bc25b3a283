using UnityEngine;
using DG;
using System;

/// <summary>
/// Classic mode with daily, weekly and monthly leaderboards. Steps: 0 not entered, 1 opening
/// countdown, 2 running, 3 a reward is ready, 5 server time unknown.
/// </summary>
public class UITaskClassicCollectDrops : UIBasicTask
{
    public delegate void ClassicEvent();

    public delegate void ClassicEventWithStep(int step);

    private int lastUpdateTime;

    protected int currentStep = -1;

    public event ClassicEventWithStep eventChangeStep;

    public event ClassicEvent eventRefreshCountDown;

    public static UITaskClassicCollectDrops Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById(3002) as UITaskClassicCollectDrops; }
    }


    public UITaskClassicCollectDrops()
    {
        this.taskId = 3002;
        this.taskName = "ClassicTime";
        this.taskMinLevel = 1;
        this.isCountDown = true;
    }

    public override void OnAccept() { }

    public override void OnOpenSystemPush()
    {
        if (!SaPush.IsInformed)
            return;

        int id = 11113;
        if (GetTaskStep() == 1)
        {
            float times = GetOpeningRemainTimes();
            if (times > 0f)
            {
                double now = DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
                SaPush.SetAwakenPushTime(id, now + times);
                DDJni.SetNotification(PushInfo.PushClassicDrop(), string.Empty, (int)times, id);
            }
        }
    }

    public override void OnCheckPushRetain()
    {
        int id = 11113;
        double now = (double)DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
        SaPush.CheckRetain(id, DGSta.NoticeType.ClassicOpen, now);
    }

    public override void OnStart()
    {
        // Old subscribers are dropped on start. The cached step is reset so the next read comes
        // from prefs.
        this.eventRefreshCountDown = null;
        this.eventChangeStep = null;
        this.currentStep = -1;
        // Removing before adding keeps a single subscription when OnStart or OnRestart runs more
        // than once.
        SaTime.Current.eventServerTime -= EventServerTimeCallback;
        SaTime.Current.eventServerTime += EventServerTimeCallback;
        if (GetTaskStep () == 2)
        {
            if (!SaTime.Current.IsTimeValid) SetTaskStep (5);
        }
        OnUpdateTime();
    }

    public override void OnRestart()
    {
        SaTime.Current.eventServerTime -= EventServerTimeCallback;
        SaTime.Current.eventServerTime += EventServerTimeCallback;
        if (GetTaskStep() == 2)
        {
            if (!SaTime.Current.IsTimeValid) SetTaskStep(5);
        }
    }

    public override void OnUpdateTime()
    {
        // 刷新到下一次开启逻辑
        if (GetTaskStep() == 1)
        {
            // A remaining time of exactly 0 marks the end of the opening countdown.
            float aTime = UITasksMgr.GetInstance().GetTaskRemainTimes (taskId, true);
            // 当倒计时结束时
            if (aTime == 0f)
            {
                if (SaTime.Current.IsTimeValid)
                {
                    // 将步骤设置为2
                    SetTaskStep(2);

                    // 重设排行榜倒计时
                    int serverTime = (int)SaTime.Current.ServerTime;
                    // All three reset dates are set from server time when the mode opens.
                    SetBonusCountDownFireDate(0, DG.Utils.GetNextUnixDayWithUnixTimestamp(serverTime));
                    SetBonusCountDownFireDate(1, DG.Utils.GetNextUnixWeekWithUnixTimestamp(serverTime));
                    SetBonusCountDownFireDate(2, DG.Utils.GetNextUnixMonthWithUnixTimestamp(serverTime));
                }
                else
                {
                    SetTaskStep(5);
                }
            }

            if (this.eventRefreshCountDown != null)
            {
                this.eventRefreshCountDown();
            }
        }

        // 排行榜任务刷新
        if (GetTaskStep() == 2 || GetTaskStep() == 3)
        {
            int serverTime = (int)SaTime.Current.ServerTime;

            // 当不是同一天时，刷新
            if (!DG.Utils.bSameUtcDayWithUnixTimestamp(this.lastUpdateTime, serverTime))
            {
                bool flag = false;

                for (int mode = 0; mode != 3; mode++)
                {
                    float aTime = GetBonusRemainTimes(mode);
                    // 当倒计时结束时
                    if (aTime == 0f)
                    {
                        // 如果是日排行榜，并且成绩没有上传成功，则不切换
                        if (mode == 0 && !GetDailyScoreIsUploaded())
                        {
                            aTime = -1f;
                        }
                        else
                        {
                            flag = true;
                        }
                    }

                    // 当排行榜进入下一个模式时
                    if (aTime == -1f)
                    {
                        if (mode == 0)
                        {
                            SetBonusCountDownFireDate(0, DG.Utils.GetNextUnixDayWithUnixTimestamp(serverTime));
                            SetDailyScoreIsUploaded(false);
                            SetDailyPlayIsFinished(false);

                            // 强制刷新缓存
                            SaActivityMgr.Instance.SetClassicLeaderboardCache(
                                SaClassicModel.Drop, SaRankPeriod.Day, null);
                        }
                        else if (mode == 1)
                        {
                            SetBonusCountDownFireDate(1, DG.Utils.GetNextUnixWeekWithUnixTimestamp(serverTime));

                            // 强制刷新缓存
                            SaActivityMgr.Instance.SetClassicLeaderboardCache(
                                    SaClassicModel.Drop, SaRankPeriod.Week, null);
                        }
                        else if (mode == 2)
                        {
                            SetBonusCountDownFireDate(2, DG.Utils.GetNextUnixMonthWithUnixTimestamp(serverTime));

                            // 强制刷新缓存
                            SaActivityMgr.Instance.SetClassicLeaderboardCache(
                                    SaClassicModel.Drop, SaRankPeriod.Month, null);
                        }
                    }
                }

                // Step 3 is kept only while a period has ended and is waiting to be collected;
                // otherwise the task returns to step 2.
                if (flag)
                {
                    if (GetTaskStep() == 2)
                        SetTaskStep(3);
                }
                else
                {
                    if (GetTaskStep() == 3)
                        SetTaskStep(2);
                }
            }
            this.lastUpdateTime = serverTime;

            if (this.eventRefreshCountDown != null)
            {
                this.eventRefreshCountDown();
            }
        }

    }

    // 当退回主界面时
    public override void DoBackToMapInit()
    {
        EnterClassic();
    }

    /// <summary>
    /// The step is saved to prefs before the cache is set and listeners are told, so a listener
    /// that reads it sees the new value.
    /// </summary>
    protected void SetTaskStep(int step)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_Step", step);
        SaAppMgr.SavePrefs();

        this.currentStep = step;

        if (this.eventChangeStep != null)
        {
            this.eventChangeStep(step);
        }
    }

    // 當系統連線時
    private void EventServerTimeCallback(bool succeed, double timestamp)
    {
        // Same period check as OnUpdateTime, but run right after server time becomes valid. It
        // forces step 2 or 3, then updates at once.
        if (succeed && GetTaskStep() == 5)
        {
            int serverTime = (int)SaTime.Current.ServerTime;
            bool flag = false;

            for (int mode = 0; mode != 3; mode++)
            {
                float time = GetBonusRemainTimes(mode);
                // 当倒计时结束时
                if (time == 0f)
                {
                    // 如果是日排行榜，并且成绩没有上传成功，则不切换
                    if (mode == 0 && !GetDailyScoreIsUploaded())
                    {
                        time = -1f;
                    }
                    else
                    {
                        flag = true;
                    }
                }

                // 当排行榜进入下一个模式时
                if (time == -1f)
                {
                    if (mode == 0)
                    {
                        SetBonusCountDownFireDate(0, DG.Utils.GetNextUnixDayWithUnixTimestamp(serverTime));
                        SetDailyScoreIsUploaded(false);
                        SetDailyPlayIsFinished(false);

                        // 强制刷新缓存
                        SaActivityMgr.Instance.SetClassicLeaderboardCache(
                                SaClassicModel.Drop, SaRankPeriod.Day, null);
                    }
                    else if (mode == 1)
                    {
                        SetBonusCountDownFireDate(1, DG.Utils.GetNextUnixWeekWithUnixTimestamp(serverTime));
                        // 强制刷新缓存
                        SaActivityMgr.Instance.SetClassicLeaderboardCache(
                                    SaClassicModel.Drop, SaRankPeriod.Week, null);
                    }
                    else if (mode == 2)
                    {
                        SetBonusCountDownFireDate(2, DG.Utils.GetNextUnixMonthWithUnixTimestamp(serverTime));
                        // 强制刷新缓存
                        SaActivityMgr.Instance.SetClassicLeaderboardCache(
                                SaClassicModel.Drop, SaRankPeriod.Month, null);
                    }
                }
            }

            if (flag)
            {
                SetTaskStep(3);
            }
            else
            {
                SetTaskStep(2);
            }
            OnUpdateTime();
        }
    }

    // 當啟動一個經典模式期間
    private void EnterClassic()
    {
        if (GetTaskStep() == 0)
        {
            // The opening delay is configured in minutes; for example 30 gives a countdown of 1800
            // seconds.
            UITasksMgr.GetInstance().SetTaskStartCountDown(this.taskId,
                                            SaGameConfig.GetClassicDropOpeningDelay() * 60);

            SetTaskStep(1);
        }
    }

    private void SetBonusCountDownFireDate(int mode, int fireDate)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_Mode_" + mode + "_FireDate", fireDate);
        SaAppMgr.SavePrefs();
    }

    /** 所有排行榜成绩上传成功的回调函数
   */
    private void UploadScoreFinished(bool succeed) {
        // The handler removes itself, so each UploadScore call produces one completion. The flag
        // is set only while in step 2.
        SaActivityMgr.Instance.eventUploadClassicData
                    -= UploadScoreFinished;
        if (GetTaskStep() == 2 && succeed) {
            SetDailyScoreIsUploaded(true);
        }
    }

    private void SetDailyScoreIsUploaded(bool b) {
        PlayerPrefs.SetInt("Task_" + taskId + "DailyScoreIsUploaded", b ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    public bool GetDailyScoreIsUploaded() {
        return (PlayerPrefs.GetInt("Task_" + taskId + "DailyScoreIsUploaded", 0) == 1) ? true : false;
    }

    public void SetDailyPlayIsFinished(bool b) {
        PlayerPrefs.SetInt("Task_" + taskId + "_DailyPlayIsFinished", b ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    public bool GetDailyPlayIsFinished() {
        // Before the mode opens (step 1 or lower), the daily play is never counted as finished.
        if (GetTaskStep() <= 1) {
            return false;
        }
        return (PlayerPrefs.GetInt("Task_" + taskId + "_DailyPlayIsFinished", 0) == 1) ? true : false;
    }

    public bool GetIsFirstPlay()
    {
        // Defaults to 1, so a player with no saved flag counts as a first-time player.
        return (PlayerPrefs.GetInt("Task_" + taskId + "_FirstPlay", 1) == 1) ? true : false;
    }

    /** 设置该标记
   */
    public void SetIsFirstPlay(bool b)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_FirstPlay", b ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    public int GetTaskStep()
    {
        if (this.currentStep == -1)
        {
            this.currentStep = PlayerPrefs.GetInt("Task_" + taskId + "_Step", 0);
        }
        return this.currentStep;
    }

    /** 获取第几个倒计时的下一次排行榜专区开启时间
   * @param mode 0表示日 1表示周 2表示月
   * @return 返回该倒计时的重置时间 没有则为0
   */
    public int GetBonusCountDownFireDate(int mode)
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_Mode_" + mode + "_FireDate", 0);
    }

    /** 获取剩余开启时间
   * @return 当冷却结束时，返回0
    */
    public float GetOpeningRemainTimes()
    {
        return (GetTaskStep() == 1) ?
            UITasksMgr.GetInstance().GetTaskRemainTimes(this.taskId, true) : 0;
    }

    /** 获取剩余刷新时间
   * @param mode 0表示日 1表示周 2表示月
   * @return 当处于未知状态时，返回负数
   */
    public float GetBonusRemainTimes(int mode)
    {
        int fireDate = GetBonusCountDownFireDate(mode);
        if (fireDate == 0)
        {
            return -1; // 处于未知状态
        }

        double serverTime = SaTime.Current.ServerTime;
        double time = fireDate - serverTime; // 剩余时间
        if (mode == 0)
        {
            if (time > 0)
            {
                return (float)time;
            }
            // An end more than one period in the past (86400 s a day, 604800 s a week) counts as
            // unknown (-1), not as ended (0).
            if (time < -86400d)
            {
                return -1; // 处于未知状态
            }
            return 0; // 时间结束
        }
        else if (mode == 1)
        {
            if (time > 0)
            {
                return (float)time;
            }
            if (time < -604800d)
            {
                return -1; // 处于未知状态
            }
            return 0; // 时间结束
        }
        else if (mode == 2)
        {
            if (time > 0)
            {
                return (float)time;
            }
            // For the month, an end more than 28 days (2419200 s) in the past counts as unknown
            // only if server time is also in a different UTC month from that date.
            if (time < -2419200d && !Utils.bSameUtcMonthWithUnixTimestamp(fireDate, serverTime))
            {
                return -1; // 处于未知状态
            }
            return 0; // 时间结束
        }
        return -1; // 处于未知状态
    }

    public void SetBonusIsCollect(int mode)
    {
        // With a valid server time the collected period starts its next cycle. Without one its
        // date is set to 0, which reads as unknown, and the step is left as it is.
        if (SaTime.Current.IsTimeValid)
        {
            int serverTime = (int)SaTime.Current.ServerTime;
            // 将该奖励重新设为冷却模式
            if (mode == 0)
            {
                SetBonusCountDownFireDate(0, DG.Utils.GetNextUnixDayWithUnixTimestamp(serverTime));
                SaActivityMgr.Instance.SetClassicLeaderboardCache(
                        SaClassicModel.Drop, SaRankPeriod.Day, null);
                SetDailyScoreIsUploaded(false);
                SetDailyPlayIsFinished(false);
            }
            else if (mode == 1)
            {
                SetBonusCountDownFireDate(1, DG.Utils.GetNextUnixWeekWithUnixTimestamp(serverTime));
                SaActivityMgr.Instance.SetClassicLeaderboardCache(
                        SaClassicModel.Drop, SaRankPeriod.Week, null);
            }
            else if (mode == 2)
            {
                SetBonusCountDownFireDate(2, DG.Utils.GetNextUnixMonthWithUnixTimestamp(serverTime));
                SaActivityMgr.Instance.SetClassicLeaderboardCache(
                        SaClassicModel.Drop, SaRankPeriod.Month, null);
            }
        }
        else
        {
            if (mode == 0)
            {
                SetBonusCountDownFireDate(0, 0);
                SaActivityMgr.Instance.SetClassicLeaderboardCache(
                        SaClassicModel.Drop, SaRankPeriod.Day, null);
                SetDailyScoreIsUploaded(false);
                SetDailyPlayIsFinished(false);
            }
            else if (mode == 1)
            {
                SetBonusCountDownFireDate(1, 0);
                SaActivityMgr.Instance.SetClassicLeaderboardCache(
                        SaClassicModel.Drop, SaRankPeriod.Week, null);
            }
            else if (mode == 2)
            {
                SetBonusCountDownFireDate(2, 0);
                SaActivityMgr.Instance.SetClassicLeaderboardCache(
                        SaClassicModel.Drop, SaRankPeriod.Month, null);
            }
        }

        bool isFinished = false;
        // Leaves step 3 only when no period has a reward left to collect.
        for (int i = 0; i != 3; i++)
        {
            float time = GetBonusRemainTimes(i);
            if (time == 0)
            {
                isFinished = true;
            }
        }

        if (isFinished == false)
        {
            if (SaTime.Current.IsTimeValid)
            {
                SetTaskStep(2);
            }
            else
            {
                SetTaskStep(5);
            }
        }
    }

    /** 上传所有排行榜成绩
   * @param score
    */
    public void UploadScore(uint[] score)
    {
        SaActivityMgr.Instance.SaveClassicData(SaClassicModel.Drop, score);
        // The callback is subscribed after SaveClassicData is called. Calling this again before
        // completion adds the handler twice.
        SaActivityMgr.Instance.eventUploadClassicData += UploadScoreFinished;
    }

    public bool GetIsEndVideoAd()
    {
        return UITasksMgr.GetInstance().GetPublicSettingInt("ClassicsEndVideoAd", 0) == 1 ? true : false;
    }

    public void SetIsEndVideoAd(bool b)
    {
        UITasksMgr.GetInstance().SetPublicSettingInt("ClassicsEndVideoAd", b ? 1 : 0);
    }

    public void SetIsPushClassicAdMoney(string message)
    {
        PlayerPrefs.SetString("TaskIsPushClassicAdMoney", message);
        SaAppMgr.SavePrefs();
    }

    public string GetIsPushClassicAdMoney()
    {
        return PlayerPrefs.GetString("TaskIsPushClassicAdMoney");
    }

}

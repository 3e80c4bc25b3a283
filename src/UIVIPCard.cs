/*
 * Manages a timed VIP card whose validity is the task's countdown in UITasksMgr and whose daily
 * bonus is tracked by the number of whole days left. With server time valid, remaining days come
 * from the real remaining seconds. Without it, the code falls back on values kept in PlayerPrefs
 * and fields: the bought flag, the last shown day count and the reward time captured by
 * CheckAndGetAward. Buying takes two calls: CheckAndBuy captures the current server time and
 * remaining time, then SetVipIsBuy extends the fire date by 30 days. The app launch notification
 * waits for server time and shows the award panel when the bonus is due.
 */
using UnityEngine;
using DG.Tweening;
using Ixberex;

public class UIVIPCard : UIBasicTask
{
    private int dayDailyBonusWillCollected;
    private int timeInterval;
    private double boughtTime;
    private double remainderTime;
    private double rewardTime;
    private int validateRemainderTime = -1;

    public UIVIPCard()
    {
        taskId = 2012;
        taskName = "VIPCard";
        taskMinLevel = SaGameConfig.GetVipCardOpenLevel();
        isRepeat = false;
        taskAppLaunchGroup = 800;
        taskAppLaunchPriority = 802;
        isAppLaunchForceToShow = true;
    }
    
    public delegate void EventDelegate();
    public event EventDelegate eventRefreshCountDown;

	public static UIVIPCard Current
    {
        get 
        {
            return UITasksMgr.GetInstance().GetTaskById(2012) as UIVIPCard; 
        }
    }

    public override void OnStart()
    {
        // Removing before adding keeps a single subscription when OnStart runs more than once.
        SaTime.Current.eventServerTime -= EventServerTimeCallback;
        SaTime.Current.eventServerTime += EventServerTimeCallback;

        // Without server time, the launch notification waits until EventServerTimeCallback clears
        // the flag, whatever its result.
        if (SaTime.Current.IsTimeValid)
        {
            isAppLaunchNotificationWaitingForLoad = false;
        }
        else
        {
            isAppLaunchNotificationWaitingForLoad = true;
        }
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            if (!SaTime.Current.IsTimeValid)
            {
                return false;
            }

            if (!GetIsActive())
            {
                return false;
            }

            if (!GetIsVip())
            {
                return false;
            }

            if (GetDailyBonusIsCollected())
            {
                return false;
            }

            return true;
        }
    }

    public override bool hasChestIconOnMapButton
    {
        
        get 
        {
            if (SaGameConfig.GetISAuditedVersion())
            {
                return false;
            }

            int level = UIUserDatasMgr.getMaxStageLevel();
            if (UIUserDatasMgr.GetShowLevelUpProcess())
            {
                level--;
            }
           
            // As in the watch video task, a level whose level-up is still being shown is not yet
            // counted against taskMinLevel.
            return level < taskMinLevel;
        }
    }

    public override bool hasStartNotificationUI
    {
        get
        {
            if (SaGameConfig.GetISAuditedVersion())
            {
                return false;
            }

            return !UITasksMgr.GetInstance().GetStartNotificationShowed(taskId);
        }
    }

    public override void OnUpdateTime()
    {
        if (SaGameConfig.GetISAuditedVersion())
        {
            return;
        }

        if (GetIsVip() == false)
        {
            if (eventRefreshCountDown != null)
            {
                eventRefreshCountDown();
            }
        }
    }

    private void SetShowVipTime(int time)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_ShowVipTime", time);
        SaAppMgr.SavePrefs();
    }

    public float GetCountDown()
    {
        // The stored value is a local-time deadline in seconds on a 12-hour (43200 s) cycle. If
        // nothing is stored, a cycle starts and 43200 is returned. A deadline more than 12 hours
        // ahead is pulled back to now + 43200, and a past deadline starts a new cycle.
        long curTime = PlayerPrefs.GetInt("Task_" + taskId + "_ShowVipTime", 0);
        if (curTime == 0)
        {
            SetShowVipTime((int)SaLocalTime.Current.now + 43200);
            return 43200f;
        }

        double now = SaLocalTime.Current.now;
        double time = curTime - now;
        if (time > 0)
        {
            if (time > 43200)
            {
                time = 43200;
                SetShowVipTime((int)SaLocalTime.Current.now + 43200);
            }
            return (float)time;
        }
        else
        {
            SetShowVipTime((int)SaLocalTime.Current.now + 43200);
            return 43200f;
        }
    }

    public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);

        // CheckAndGetAward captures the remaining time that SetDailyBonusIsCollected uses when
        // server time is unavailable.
        if (CheckAndGetAward())
        {
           
            UIMonthCardData monthCardData = UIIAPDataMgr.GetInstance().GetMonthCardData();
            SaUIMgr.Current.showMonthCardGetAwardPanel(monthCardData, true, ShowAppLaunchNotificationUIFinished);
        }
        else
        {
            finishedCallback();
        }
    }

    private void ShowAppLaunchNotificationUIFinished()
    {
        // Completion goes through showAppLaunchNotificationUICallback rather than the
        // finishedCallback argument.
        showAppLaunchNotificationUICallback();
    }

    public override void ShowStartNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);
        
        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
        {
            UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);
        }

        //在这里做成新元素解锁
        Ixberex.TSingleton<Ixberex.EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, UIUserDatasMgr.getMaxStageLevel());
        
        NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 20);
        GameObject taskIconTrans = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "MonthCardIcon");
        // The panels chain in order: new element panel, then month card panel, then
        // showStartNotificationUICallback.
        SaUIMgr.Current.showNewElementPanel(newGainInfo, taskIconTrans, null, ShowTaskPanel);
    }

    private void ShowTaskPanel()
    {
        SaUIMgr.Current.showMonthCardPanel(ShowTaskPanelFinished, SaStaIapPageId.PromoteDialog);
    }

    private void ShowTaskPanelFinished()
    {
        showStartNotificationUICallback();
    }

    #region private
    private void EventServerTimeCallback(bool succeed, double timestamp)
    {
        // Clears the wait on any result, successful or not.
        isAppLaunchNotificationWaitingForLoad = false;
    }
    private int GetLastCollectedDay()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_LastCollectedDay", 0);
    }

    private void SetLastCollectedDay(int day)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_LastCollectedDay", day);
        SaAppMgr.SavePrefs();
    }

    private int GetLastShowedDay()
    {
        int day = PlayerPrefs.GetInt("Task_" + taskId + "_LastShowedDay", 0);
        
        return day;
    }

    private void SetLastShowedDay(int day)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_LastShowedDay", day);
        SaAppMgr.SavePrefs();
    }

    public bool GetIsActive()
    {
        return UITasksMgr.GetInstance().GetTaskIsAccept(taskId);
    }

    public bool GetIsVip()
    {
        if (!GetIsActive())
        {
            return false;
        }

        if (SaTime.Current.IsTimeValid)
        {
            float remainderTime = UITasksMgr.GetInstance().GetTaskRemainTimesReal(taskId, true);
            return remainderTime > 0;
        }
        else 
        {
            // Without server time, having bought once counts as VIP.
            if (GetBoughtBefore())
            {
                return true;
            }
            return false;
        }
    }

    public bool GetHasIAPSale()
    {
        if (!GetIsActive())
        {
            return false;
        }

        // True within 7 remaining days; GetHasIAPSaleShow below needs 0 or fewer.
        return GetRemainderDays() <= 7;
    }

    public bool GetHasIAPSaleShow()
    {
        if (!GetIsActive())
        {
            return false;
        }

        return GetRemainderDays() <= 0;
    }

    public bool CheckAndGetAward()
    {
        if (SaTime.Current.IsTimeValid)
        {
            rewardTime = UITasksMgr.GetInstance().GetTaskRemainTimesReal(taskId, true);
            return true;
        }

        return false;
    }

    public bool CheckAndBuy()
    {
        if (SaTime.Current.IsTimeValid)
        {
            boughtTime = SaTime.Current.ServerTime;
            remainderTime = UITasksMgr.GetInstance().GetTaskRemainTimesReal(taskId, true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取买了月卡暂时没有服务器时间需要的记录的相关数据
    /// </summary>
    public void SetVipIsBuy()
    {

        // Relies on CheckAndBuy having filled boughtTime and remainderTime; the new end is the old
        // remaining time plus 30 days, counted from the purchase.
        long fireDate = (long)(boughtTime + remainderTime + 30 * 24 * 3600.0f);

        UITasksMgr.GetInstance().SetCountDownFireDate(taskId, fireDate);
        PlayerPrefs.SetInt("Task_" + taskId + "_VipCardIsBuy", 1);
        // Days left count down, and the bonus is due when they fall below the stored day. 999999
        // is above any real count, so a first purchase makes the bonus due, while a renewal raises
        // the stored day by the 30 added days.
        if (GetLastCollectedDay() == 0)
        {
            SetLastCollectedDay(999999);
        }
        else
        {
            SetLastCollectedDay(GetLastCollectedDay() + 30);
        }

        // For example, 5 days (432000 s) remaining plus 30 days gives 35 whole days, stored for
        // use without server time.
        int remainderDay = (int)Mathf.Ceil(((float)remainderTime + 30 * 24 * 3600.0f) / (24 * 3600.0f));
        SetLastShowedDay(remainderDay);
        SaAppMgr.SavePrefs();
    }

    #endregion


    #region public

    public int GetRemainderDays()
    {
        if (SaTime.Current.IsTimeValid)
        {
            float remainderTime = UITasksMgr.GetInstance().GetTaskRemainTimesReal(taskId, true);
            // Rounded up: 90000 s left is 1.04 days, reported as 2.
            return (int)Mathf.Ceil(remainderTime / (24 * 3600.0f));
        }
        else 
        {
            return GetLastShowedDay();
        }
    }

    /// <summary>
    /// 先获取最后一次购买时lastCollectDay的标志
    /// </summary>
    public void SetDailyBonusIsCollected()
    {
        int day = 0;
        if (SaTime.Current.IsTimeValid)
        {
            float remainderTime = UITasksMgr.GetInstance().GetTaskRemainTimesReal(taskId, true);
            day = (int)Mathf.Ceil(remainderTime / (24 * 3600.0f));
        }
        else 
        {
            // Falls back on the remaining time captured by CheckAndGetAward.
            day = (int)Mathf.Ceil((float)rewardTime / (24 * 3600.0f));
        }
        int lastDay = GetLastCollectedDay();
        // Only lowers the stored day, so collecting again on the same day count changes nothing;
        // e.g. a stored 5 with 4 days left stores 4.
        if (day > 0 && day < lastDay)
        {
            SetLastCollectedDay(day);
            SetLastShowedDay(day);
        }
        SaAppMgr.SavePrefs();
    }

    public bool GetDailyBonusIsCollected()
    {
        int lastDay = GetLastCollectedDay();
        int day = GetRemainderDays();

        // No days left means nothing to collect.
        if (day == 0)
        {
            return true;
        }

        // For example, after collecting with 5 days left, a day later 4 < 5, so the bonus is due
        // again.
        if (day < lastDay)
        {
            return false;
        }

        return true;
    }

    public bool GetBoughtBefore()
    {
        return PlayerPrefs.GetInt("Task_" + taskId + "_VipCardIsBuy", 0) == 1 ? true : false;
    }
    #endregion
}

/*
 * Runs a repeating timed offer as a two-state machine saved in PlayerPrefs under Task_1006 keys.
 * In status 0, each OnUpdateTime call checks whether the show interval has passed since the last
 * start. If it has, the call clears both purchase flags, starts the manager's countdown and
 * switches to status 4. In status 4, each call notifies countdown listeners and ends the offer
 * once the manager reports no time left. OnStart drops the cached status and earlier listeners
 * before its first update, and the launch prompt appears only in status 4, at most once a day.
 */
using System.Collections.Generic;

/// <summary>
/// Supreme bundle offer: two packages on sale for a configured lifecycle (hours), offered again
/// after the show interval (hours) from the last start. The first offer uses config set A, later
/// offers set B. Status 0 waits for the next offer, 4 runs the countdown.
/// </summary>
public class UITaskIAPTop : UIBasicTask
{
    public delegate void EventDelegate();
    public event EventDelegate eventRefreshCountDown;
    public event EventDelegate eventTaskCountdownFinished;

    /// <summary>
    /// -1 means not yet read; GetStatus loads the saved value on first use.
    /// </summary>
    int status = -1;

    public UITaskIAPTop()
    {
        taskId = 1006;
        taskName = "IAPTop";
        taskMinLevel = SaGameConfig.GetIAPNewAppearLevel();
        taskAppLaunchGroup = (int)UITaskConst.AppLaunchGroup.IapBubble;
        taskAppLaunchPriority = 702;
        isRepeat = true;
        isCountDown = true;
    }

    new public static UITaskIAPTop Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById(1006) as UITaskIAPTop; }
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            if (SaGameConfig.GetISAuditedVersion())
            {
                return false;
            }
            if (UITasksMgr.GetInstance().GetAppLaunchSingleTodayIsShowed(taskId))
                return false;
            return GetHasIAPSale();
        }
    }

    public override void OnStart()
    {
        status = -1;
        eventRefreshCountDown = null;
        eventTaskCountdownFinished = null;
        OnUpdateTime();
    }

    public override void OnUpdateTime()
    {
        if (GetStatus() == 0)
        {
            int lastShowTime = GetLastShowTime();
            // A stored time of 0 means never started. Example: with a 24 hour interval the gap is
            // 86400 seconds, so a start at 1000 allows the next one at 87400.
            if (lastShowTime == 0 || DDJni.GetServerTime() - lastShowTime >= SaGameConfig.GetIAPTopShowInterval() * 3600)
            {
                SetBuy(0, false);
                SetBuy(1, false);
                // Lifecycle is in hours, so 48 gives a 172800 second countdown.
                UITasksMgr.GetInstance().SetTaskStartCountDown(taskId, SaGameConfig.GetIAPTopLifecycle() * 3600);
                SetLastShowTime((int)DDJni.GetServerTime());
                SetStatus(4);
            }
        }
        else if (GetStatus() == 4)
        {
            if (eventRefreshCountDown != null)
                eventRefreshCountDown();
            // The offer ends only when the manager reports exactly zero.
            if (GetCountDown() == 0)
            {
                FinishOffer();
            }
        }
    }

    public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);
        // Marked before the panel opens, so the check in hasAppLaunchNotificationUI is false for
        // the rest of the day even if the panel is left early.
        UITasksMgr.GetInstance().SetAppLaunchSingleTodayIsShowed(taskId);
        SaUIMgr.Current.showSalePanel(ShowAppLaunchNotificationUIFinished, SaStaIapPageId.PromoteDialog);
    }

    void ShowAppLaunchNotificationUIFinished()
    {
        showAppLaunchNotificationUICallback();
    }

    public bool GetHasIAPSale()
    {
        return GetStatus() == 4;
    }

    public float GetCountDown()
    {
        return UITasksMgr.GetInstance().GetTaskRemainTimes(taskId, true);
    }

    public bool GetIapIsBuyOfCurrentPackage(int index)
    {
        return UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_Buy" + index, 0) == 1;
    }

    /// <summary>
    /// Records the bought package; the cell shows it sold out until the countdown ends the offer.
    /// </summary>
    public void SetIAPOnSale(int index)
    {
        int discount;
        int priceIndex;
        List<int> items;
        List<int> nums;
        // Only discount and price index are passed on; the package contents are read but unused.
        GetIAPSale1Info(index, out discount, out priceIndex, out items, out nums);
        SaActivityMgr.Instance.SetLastBuyGift(discount, priceIndex);
        SetBuy(index, true);
    }

    public void GetIAPSale1Info(int index, out int discount, out int priceIndex, out List<int> items, out List<int> nums)
    {
        // Set A is used only while the manager reports no finished run; any index other than 0
        // gets package 2.
        bool first = UITasksMgr.GetInstance().GetTaskFinishedTimes(taskId) == 0;
        if (index == 0)
        {
            if (first)
            {
                discount = SaGameConfig.GetIAPTopADiscount1();
                priceIndex = SaGameConfig.GetIAPTopAPrice1();
                SaGameConfig.GetIAPTopAContent1(out items, out nums);
            }
            else
            {
                discount = SaGameConfig.GetIAPTopBDiscount1();
                priceIndex = SaGameConfig.GetIAPTopBPrice1();
                SaGameConfig.GetIAPTopBContent1(out items, out nums);
            }
        }
        else
        {
            if (first)
            {
                discount = SaGameConfig.GetIAPTopADiscount2();
                priceIndex = SaGameConfig.GetIAPTopAPrice2();
                SaGameConfig.GetIAPTopAContent2(out items, out nums);
            }
            else
            {
                discount = SaGameConfig.GetIAPTopBDiscount2();
                priceIndex = SaGameConfig.GetIAPTopBPrice2();
                SaGameConfig.GetIAPTopBContent2(out items, out nums);
            }
        }
    }

    void FinishOffer()
    {
        // Status returns to 0 before listeners hear of the end, so they see the offer as closed;
        // the next start waits for the interval counted from the last start time.
        SetStatus(0);
        UITasksMgr.GetInstance().SetTaskIsFinished(taskId);
        if (eventTaskCountdownFinished != null)
            eventTaskCountdownFinished();
    }

    void SetBuy(int index, bool bought)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_Buy" + index, bought ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    int GetStatus()
    {
        if (status == -1)
            status = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_Status", 0);
        return status;
    }

    void SetStatus(int value)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_Status", value);
        SaAppMgr.SavePrefs();
        // The cache is updated after the prefs are saved.
        status = value;
    }

    int GetLastShowTime()
    {
        // No default is passed, so a missing key reads as 0, which OnUpdateTime treats as never
        // shown.
        return UnityEngine.PlayerPrefs.GetInt("Task_" + taskId + "_LastShowTime");
    }

    void SetLastShowTime(int time)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId + "_LastShowTime", time);
        SaAppMgr.SavePrefs();
    }
}

/*
 * Runs the repeating new-player sale task as a state machine. Its status is cached in
 * todayLoadedStatus and saved in PlayerPrefs under a key built from the task id. Status 0 starts
 * CacheIAPInfo, which uses the configured first offer if the task has never finished and fetches
 * one from SaActivityMgr otherwise. Status 2 means an offer is ready, 4 means it is shown and
 * counting down, and 5 means it is done for this window. DoBackToMapInit and
 * ShowStartNotificationUI turn a ready offer into a shown one, and GetIAPSaleInfo and SetIAPOnSale
 * read the cached or configured offer.
 */
using Ixberex;

/// <summary>
/// newplayerbox task
/// </summary>
public class UITaskIAPSale : UIBasicTask
{
    public delegate void EventDelegate();
    public event EventDelegate eventRefreshCountDown;
    public event EventDelegate eventTaskFinished;

    /// <summary>
    /// Set only when the player returns to the map during the level-up process with a ready offer
    /// that has not been shown; ShowStartNotificationUI clears it.
    /// </summary>
    bool willShowStartNotification = false;
    /// <summary>
    /// -1 means the status has not been read yet; GetTodayLoadedStatus loads the saved value on
    /// first use, and a missing key gives 0.
    /// </summary>
    int todayLoadedStatus = -1;
    public UITaskIAPSale()
    {
        taskId = (int)eTaskId.IAPSale;
        taskName = "IAPSale";
        taskMinLevel = SaGameConfig.GetIAPNewAppearLevel();
        isRepeat = true;
        isCountDown = true;
    }

    new public static UITaskIAPSale Current
    {
        get { return UITasksMgr.GetInstance().GetTaskById((int)eTaskId.IAPSale) as UITaskIAPSale; }
    }

    public override bool hasChestIconOnMapButton
    {
        get
        {
            if (SaGameConfig.GetISAuditedVersion())
            {
                return false;
            }
            // While the level-up process is showing, the highest level counts as one lower.
            // Example: with max level 5, level-up showing and minimum level 5, the check is 4 < 5,
            // so the chest still shows.
            int lastStageLevelIndex = UIUserDatasMgr.getMaxStageLevel();
            if (UIUserDatasMgr.GetShowLevelUpProcess())
                lastStageLevelIndex--;
            return (lastStageLevelIndex < taskMinLevel);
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
            // The notification needs the player to be exactly at the minimum level and the flag
            // set by DoBackToMapInit.
            return (UIUserDatasMgr.getMaxStageLevel() == taskMinLevel && willShowStartNotification);
        }
    }

    public override void OnAccept()
    {
        SetTodayLoadedStatus(0);
        OnUpdateTime();
    }

    public override void OnStart()
    {
        todayLoadedStatus = -1;
        willShowStartNotification = false;
        eventRefreshCountDown = null;
        eventTaskFinished = null;
        // Drops any subscription left from an earlier run, so CacheIAPInfoDone is not called
        // twice.
        SaActivityMgr.Instance.eventOnSale -= CacheIAPInfoDone;
        // A failed fetch (3) or one left pending from an earlier run (1) is retried on every start.
        if (GetTodayLoadedStatus() == 3 || GetTodayLoadedStatus() == 1)
        {
            SetTodayLoadedStatus(0);
        }
        OnUpdateTime();
    }

    public override void OnUpdateTime()
    {
        // A new window starts when the configured number of hours has passed since the last show,
        // or when no show was ever recorded. A shown offer (4) then counts as finished and is
        // reset, and a finished one (5) is reset so that a new offer is prepared.
        if (GetIsNewday())
        {
            if (GetTodayLoadedStatus() == 4)
            {
                UITasksMgr.GetInstance().SetTaskIsFinished(taskId);
                SetTodayLoadedStatus(0);
            }
            else if (GetTodayLoadedStatus() == 5)
            {
                SetTodayLoadedStatus(0);
            }
        }
        else
        {
            if (GetTodayLoadedStatus() == 4)
            {
                if (eventRefreshCountDown != null)
                    eventRefreshCountDown();
                // Within the window, a countdown that has reached zero ends the offer: the task is
                // marked finished, the status becomes 5 and listeners such as the map button are
                // told.
                if (UITasksMgr.GetInstance().GetTaskRemainTimes(taskId, true) == 0)
                {
                    UITasksMgr.GetInstance().SetTaskIsFinished(taskId);
                    SetTodayLoadedStatus(5);
                    if (eventTaskFinished != null)
                        eventTaskFinished();
                }
            }
        }

        // This runs after the branches above, so a status just reset to 0 is refilled in the same
        // call.
        if (GetTodayLoadedStatus() == 0)
        {
            CacheIAPInfo();
        }
    }

    public override void DoBackToMapInit()
    {
        if (SaGameConfig.GetISAuditedVersion())
        {
            return;
        }
        if (GetTodayLoadedStatus() == 3)
        {
            SetTodayLoadedStatus(0);
        }
        else if (GetTodayLoadedStatus() == 2)
        {
            // If the start notification was already shown, the offer goes live now: status 4, a
            // countdown of the configured hours in seconds (2 hours gives 7200), and the server
            // time as the last show. Otherwise the notification is marked shown, and it is queued
            // if the level-up process is running.
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
            {
                SetTodayLoadedStatus(4);
                UITasksMgr.GetInstance().SetTaskStartCountDown(taskId, SaGameConfig.GetIAPNewCountDown() * 3600);
                SetLastShowTime((int)DDJni.GetServerTime());
            }
            else
            {
                if (UIUserDatasMgr.GetShowLevelUpProcess())
                    willShowStartNotification = true;
                UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);
            }
        }
    }

    public override void ShowStartNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);
        willShowStartNotification = false;
        TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, taskMinLevel);

        ShowNewPlayerBox();
    }

    void ShowNewPlayerBox()
    {
        // Only a ready offer starts the countdown and gets its map button; the panel opens either
        // way, and OpenUI ends the notification step when the panel reports back.
        if (GetTodayLoadedStatus() == 2)
        {
            SetTodayLoadedStatus(4);
            UITasksMgr.GetInstance().SetTaskStartCountDown(taskId, SaGameConfig.GetIAPNewCountDown() * 3600);
            SetLastShowTime((int)DDJni.GetServerTime());
            UITasksMgr.GetInstance().TaskButtonAppear(taskId);
        }
        SaUIMgr.Current.showBuyIAPNewPlayerPanelContent(OpenUI, SaStaIapPageId.PromoteDialog);
    }

    void OpenUI()
    {
        showStartNotificationUICallback();
    }

    int GetTodayLoadedStatus()
    {
        if (todayLoadedStatus == -1)
            todayLoadedStatus = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId.ToString() + "_TodayLoadedStatus");
        return todayLoadedStatus;
    }

    void SetTodayLoadedStatus(int status)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId.ToString() + "_TodayLoadedStatus", status);
        SaAppMgr.SavePrefs();
        todayLoadedStatus = status;
    }

    int GetLastShowTime()
    {
        return UnityEngine.PlayerPrefs.GetInt("Task_" + taskId.ToString() + "_LastShowTime");
    }

    void SetLastShowTime(int time)
    {
        UnityEngine.PlayerPrefs.SetInt("Task_" + taskId.ToString() + "_LastShowTime", time);
        SaAppMgr.SavePrefs();
    }

    bool GetIsNewday()
    {
        int lastShowTime = GetLastShowTime();
        // 0 is the default for a missing key, so a player who has never seen the offer starts a
        // new window.
        if (lastShowTime == 0)
            return true;
        double serverTime = DDJni.GetServerTime();
        return (serverTime - lastShowTime) >= (SaGameConfig.GetIAPNewTimeInterval() * 3600);
    }

    void CacheIAPInfo()
    {
        if (GetTodayLoadedStatus() != 0)
            return;

        // A task that has never finished uses the offer from the game config, so it is ready at
        // once with no fetch.
        if (UITasksMgr.GetInstance().GetTaskFinishedTimes(taskId) == 0)
        {
            SetTodayLoadedStatus(2);
        }
        else
        {
            // Status 1 is set before subscribing and refreshing, so another CacheIAPInfo call
            // returns early while the fetch is pending.
            SetTodayLoadedStatus(1);
            SaActivityMgr.Instance.eventOnSale += CacheIAPInfoDone;
            SaActivityMgr.Instance.RefreshOnSale();
        }
    }

    void CacheIAPInfoDone(bool succeed)
    {
        SaActivityMgr.Instance.eventOnSale -= CacheIAPInfoDone;

        if (succeed)
        {
            SaOnSale OnSale = SaActivityMgr.Instance.OnSale;
            UnityEngine.PlayerPrefs.SetInt("Task_" + taskId.ToString() + "_CachedPrice", OnSale.priceIndex);
            UnityEngine.PlayerPrefs.SetInt("Task_" + taskId.ToString() + "_CachedDiscount", OnSale.off);
            // Items are stored as one comma-separated list of alternating prop id and count: ids 1
            // and 2 with counts 3 and 5 give "1,3,2,5", and the trailing comma is removed.
            string newItems = string.Empty;
            foreach (BrProp prop in OnSale.props)
            {
                newItems += ((int)prop.propId).ToString() + ",";
                newItems += prop.propNum.ToString() + ",";
            }
            if (newItems.Length > 0)
                newItems = newItems.Substring(0, newItems.Length - 1);
            UnityEngine.PlayerPrefs.SetString("Task_" + taskId.ToString() + "_CachedItems", newItems);

            SetTodayLoadedStatus(2);
        }
        else
        {
            SetTodayLoadedStatus(3);
        }
    }

    public bool GetHasIAPSale()
    {
        return GetTodayLoadedStatus() == 2 || GetTodayLoadedStatus() == 4;
    }

    public void GetIAPSaleInfo(out int discount, out int priceType, out System.Collections.Generic.List<int> items, out System.Collections.Generic.List<int> nums)
    {
        if (GetHasIAPSale() == false)
        {
            discount = 0;
            priceType = 0;
            items = null;
            nums = null;
            return;
        }
        
        // After the first completion the offer comes from the cached fetch; a cached price of 0,
        // the default when nothing was cached, gives empty outputs.
        int finishedTimes = UITasksMgr.GetInstance().GetTaskFinishedTimes(taskId);
        if (finishedTimes != 0)
        {
            priceType = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId.ToString() + "_CachedPrice");
            if (priceType == 0)
            {
                discount = 0;
                items = null;
                nums = null;
                return;
            }

            discount = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId.ToString() + "_CachedDiscount");
            string cachedItems = UnityEngine.PlayerPrefs.GetString("Task_" + taskId.ToString() + "_CachedItems");
            string[] split = cachedItems.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            items = new System.Collections.Generic.List<int>();
            nums = new System.Collections.Generic.List<int>();
            // Even positions are prop ids and odd positions are their counts, matching the format
            // that CacheIAPInfoDone writes.
            for (int i = 0; i != split.Length; i++)
            {
                if (i % 2 == 0)
                    items.Add(int.Parse(split[i]));
                else
                    nums.Add(int.Parse(split[i]));
            }
        }
        else
        {
            discount = SaGameConfig.GetIAPNewOffSale();
            priceType = SaGameConfig.GetIAPNewPrice();
            SaGameConfig.GetIAPNewContents(out items, out nums);
        }
    }

    public float GetCountDown()
    {
        float remainTime = UITasksMgr.GetInstance().GetTaskRemainTimes(taskId, true);
        return remainTime;
    }

    public void SetIAPOnSale()
    {
        // Records the purchase with the same offer source that GetIAPSaleInfo uses, then ends the
        // task with status 5 until a new window resets it.
        int finishedTimes = UITasksMgr.GetInstance().GetTaskFinishedTimes(taskId);
        int iaSale;
        int priceIndex;
        if (finishedTimes == 0)
        {
            iaSale = SaGameConfig.GetIAPNewOffSale();
            priceIndex = SaGameConfig.GetIAPNewPrice();
        }
        else
        {
            iaSale = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId.ToString() + "_CachedDiscount");
            priceIndex = UnityEngine.PlayerPrefs.GetInt("Task_" + taskId.ToString() + "_CachedPrice");
        }
        SaActivityMgr.Instance.SetLastBuyGift(iaSale, priceIndex);
        UITasksMgr.GetInstance().SetTaskIsFinished(taskId);
        SetTodayLoadedStatus(5);
        if (eventTaskFinished != null)
            eventTaskFinished();
    }
}

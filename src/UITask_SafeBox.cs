/*
 * Keeps a coin store that fills as new stars are earned on stages at or above taskMinLevel, and
 * drives its map button. UITaskSafeBox keeps a loaded status and a coins-full status in
 * PlayerPrefs, cached in fields. SetLoadedStatus saves the status and raises one of four events,
 * which UITaskSafeBoxButton subscribes to in Start and removes in OnDestroy. LevelCompletedProcess
 * adds coins per new star up to GetMaxCoins. OnUpdateTime empties and refills the store when its
 * countdown reaches zero, and SetCoinsIsCollect empties it on collection. The score-panel data is
 * static, so it can be read without the task instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixberex;
using FenvoVan;
using DG.Tweening;
using FenvoVan.ConfigHub;
using Spine.Unity;
using ObviLia.Account;
using FenvoVan.UI;
using ObviLia.Network.API.ILProtocol;
using HazzardTask;

public class UITaskSafeBox : UIBasicTask
{
    public delegate void EventDelegate();

    /// <summary>
    /// Set by DoBackToMapInit and cleared once ShowStartNotificationUI runs; hasStartNotificationUI
    /// reads it.
    /// </summary>
    private bool willShowStartNotification;
    /// <summary>
    /// -1 means not read yet. The code sets 0 for empty and due a refill, 1 below the openable
    /// amount, 2 openable and 3 full.
    /// </summary>
    private int loadedStatus = -1;

    public UITaskSafeBox() :
        base()
    {
        taskId = 1001;
        taskName = "SafeBox";

        taskMinLevel = 9;

        taskAppLaunchGroup = 700;
        taskAppLaunchPriority = 703;

        isRepeat = true;
        isCountDown = true;

        isAppLaunchForceToShow = true;
    }

    public event EventDelegate eventChangeStateToNormal;
    public event EventDelegate eventChangeStateToOpenable;
    public event EventDelegate eventChangeStateToFull;
    public event EventDelegate eventRefreshCountDown;

    /// <summary>
    /// True while the highest stage is below taskMinLevel. A pending level-up process counts one
    /// stage less, so max stage 9 with it showing gives 8 and returns true.
    /// </summary>
    public override bool hasChestIconOnMapButton
    {
        get {
            if (SaGameConfig.GetISAuditedVersion())
            {
                return false;
            }
            int stageLevel = UIUserDatasMgr.getMaxStageLevel();
            if (UIUserDatasMgr.GetShowLevelUpProcess())
            {
                stageLevel--;
            }
            return stageLevel < taskMinLevel; 
        }
    }

    public override bool hasTaskButtonInMap {
        get {
            if (SaGameConfig.GetISAuditedVersion())
            {
                return false;
            }
            // At exactly taskMinLevel the button waits until the start notification is marked
            // shown. Above that level it shows.
            if (UIUserDatasMgr.getMaxStageLevel() == taskMinLevel) {
                return UITasksMgr.GetInstance().GetStartNotificationShowed(taskId);
            } else {
                return UIUserDatasMgr.getMaxStageLevel() > taskMinLevel; 
            }
        }
    }

    public override bool hasAppLaunchNotificationUI {
        get {
            return false;
        }
    }

    public override bool hasStartNotificationUI {
        get {
            if (SaGameConfig.GetISAuditedVersion())
            {
                return false;
            }
            return UIUserDatasMgr.getMaxStageLevel() == taskMinLevel && willShowStartNotification;
        }
    }

    /// <summary>
    /// Seeds the store with the first-fill amount. The countdown starts only if that amount already
    /// reaches the openable or full threshold. The final status set here is nonzero, so the closing
    /// OnUpdateTime does not add the second-fill amount on top.
    /// </summary>
    public override void OnAccept()
    {
        this.SetLoadedStatus(0);
        int coins = SaGameConfig.GetSafeBox1stCoins();
        UITasksMgr.GetInstance().AddTaskItems(UITaskItem.Coins, coins);

        if (coins >= GetMaxCoins())
        {
            this.SetLoadedStatus(3);
            UITasksMgr.GetInstance().SetTaskStartCountDown(1001, GetCountDownTimes());
        }
        else if (coins >= GetOpenableCoins())
        {
            this.SetLoadedStatus(2);
            UITasksMgr.GetInstance().SetTaskStartCountDown(1001, GetCountDownTimes());
        }
        else
        {
            this.SetLoadedStatus(1);
        }

        this.OnUpdateTime();
    }

    /// <summary>
    /// Clears the static score-panel data and the cached status, then nulls all four events. This
    /// drops any handlers subscribed earlier, including those of an existing UITaskSafeBoxButton.
    /// </summary>
    public override void OnStart()
    {
        showIconInScorePanel = false;
        lastStarToBonusList = new List<StarToCoinInfo>();
        this.loadedStatus = -1;
        willShowStartNotification = false;
        eventChangeStateToNormal = null;
        eventChangeStateToOpenable = null;
        eventChangeStateToFull = null;
        eventRefreshCountDown = null;
        this.OnUpdateTime();
    }

    /// <summary>
    /// When an openable or full store's countdown reaches zero, its coins are removed, the task is
    /// marked unfinished and status 0 is set. The block below then refills it.
    /// </summary>
    public override void OnUpdateTime()
    {
        if (SaGameConfig.GetISAuditedVersion())
        {
            return;
        }
        int loadedStatus = GetLoadedStatus();
        if (loadedStatus == 2 || loadedStatus == 3)
        {
            if (eventRefreshCountDown != null) {
                eventRefreshCountDown();
            }

            if (UITasksMgr.GetInstance().GetTaskRemainTimes(taskId, true) == 0)
            {
                int currentCoins = UITasksMgr.GetInstance().GetTaskItemsCount(UITaskItem.Coins);
                UITasksMgr.GetInstance().DeleteTaskItem(UITaskItem.Coins, currentCoins);
                UITasksMgr.GetInstance().SetTaskIsFinished(taskId, false);

                this.SetLoadedStatus(0);
            }
        }

        // Status 0 read from a missing PlayerPrefs key (GetInt returns 0) also leads here. The
        // refill picks its status and countdown the same way OnAccept does.
        if (GetLoadedStatus() == 0)
        {
            int coins = SaGameConfig.GetSafeBox2ndCoins();
            UITasksMgr.GetInstance().AddTaskItems(UITaskItem.Coins, coins);
            if (coins >= GetMaxCoins()) {
                this.SetLoadedStatus(3);
                UITasksMgr.GetInstance().SetTaskStartCountDown(1001, GetCountDownTimes());
            } else if (coins >= GetOpenableCoins()){
                this.SetLoadedStatus(2);
                UITasksMgr.GetInstance().SetTaskStartCountDown(1001, GetCountDownTimes());
            } else {
                this.SetLoadedStatus(1);
            }
        }
    }

    /// <summary>
    /// Only the first call does anything beyond clearing the flag. It marks the notification as
    /// shown and leaves willShowStartNotification true only if a level-up process is showing
    /// outside the audited version.
    /// </summary>
    public override void DoBackToMapInit()
    {
        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
        {
            UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);
            if (UIUserDatasMgr.GetShowLevelUpProcess() && !SaGameConfig.GetISAuditedVersion())
            {
                willShowStartNotification = true;
                return;
            }
        }
        willShowStartNotification = false;
    }

    /// <summary>
    /// Pays only for stars beyond the count saved for this stage. coinsOfStars is cumulative, so
    /// each new star adds the difference from the previous entry, capped at GetMaxCoins.
    /// </summary>
    public override void LevelCompletedProcess()
    {
        showIconInScorePanel = false;

        if (SaGameConfig.GetISAuditedVersion())
        {
            return;
        }

        var stageLevel = UIUserDatasMgr.GetCurrentStageLevel();

        if (stageLevel < taskMinLevel)
        {
            return;
        }

        var lastStars = GetLastStarsOfLevel(stageLevel);

        lastStarToBonusList.Clear();

        var currentStars = UIUserDatasMgr.GetStarByStageLevel(stageLevel);

        if (currentStars <= lastStars)
        {
            return;
        }

        showIconInScorePanel = true;

        int currentCoin = UITasksMgr.GetInstance().GetTaskItemsCount(UITaskItem.Coins);
        var coinsOfStars = GetCoinsOfStars();

        int tmpAllCoin = currentCoin;
        // Example: coinsOfStars [10, 25, 45], lastStars 1, currentStars 3, 90 coins, max 100. For
        // star 2, diff is 15 and the total 105 is trimmed to 100, so diff becomes 10 and overflow
        // is 1. For star 3, diff 20 trims to 0, so overflow is 2.
        for (int l = lastStars; l != currentStars; ++l)
        {
            StarToCoinInfo starToCoinInfo = new StarToCoinInfo();
            starToCoinInfo.starIndex = l + 1;
            int diff = l == 0 ? coinsOfStars[0] : coinsOfStars[l] - coinsOfStars[l - 1];
            tmpAllCoin += diff;
            if (tmpAllCoin >= GetMaxCoins())
            {
                diff = diff - (tmpAllCoin - GetMaxCoins());
                if (diff == 0)
                {
                    starToCoinInfo.overflow = 2;
                }
                else
                {
                    starToCoinInfo.overflow = 1;
                }
                tmpAllCoin = GetMaxCoins();
            }
            else
            {
                starToCoinInfo.overflow = 0;

            }
            starToCoinInfo.coins = diff;
            lastStarToBonusList.Add(starToCoinInfo);
            // The first overflow moves the full status from 0 to 1. DoGameStartInit later turns 1
            // into 2.
            if (starToCoinInfo.overflow > 0 && GetCoinsFullStatus() == 0)
            {
                SetCoinsFullStatus(1);
            }
        }

        if (tmpAllCoin >= GetMaxCoins())
        {
            SetLoadedStatus(3);
        }
        else if (tmpAllCoin >= GetOpenableCoins())
        {
            SetLoadedStatus(2);

        }
        else
        {
            SetLoadedStatus(1);
        }

        // The countdown starts only when this pass crosses the openable threshold, so a store that
        // was already openable keeps its running timer.
        if (currentCoin < GetOpenableCoins() && tmpAllCoin >= GetOpenableCoins())
        {
            UITasksMgr.GetInstance().SetTaskStartCountDown(taskId, GetCountDownTimes());
        }

        // Only the net gain is added. The star count is saved afterwards, so the same stars are
        // not paid again.
        UITasksMgr.GetInstance().AddTaskItems(UITaskItem.Coins, tmpAllCoin - currentCoin);
        SetLastStarsOfLevel(stageLevel, currentStars);
    }

    public override void DoGameStartInit()
    {
        if (GetCoinsFullStatus() == 1)
        {
            SetCoinsFullStatus(2);
        }
    }

    /// <summary>
    /// Records today's showing and opens the gold reserve panel. Closing it hands back through
    /// showAppLaunchNotificationUICallback.
    /// </summary>
    public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowAppLaunchNotificationUI(finishedCallback);

        UITasksMgr.GetInstance().SetAppLaunchSingleTodayIsShowed(taskId);
        SaUIMgr.Current.showGoldReservePanel(ShowAppLaunchNotificationUIFinished, SaStaIapPageId.PromoteDialog);
    }

    private void ShowAppLaunchNotificationUIFinished()
    {
        showAppLaunchNotificationUICallback();
    }

    /// <summary>
    /// Steps run in this order: hide the level gift box, then show the new-feature panel with the
    /// loaded icon. On close, ShowGoldReseve shows the task button and the gold reserve panel.
    /// Closing that panel sends SHOW_UI and reports the notification finished.
    /// </summary>
    public override void ShowStartNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowStartNotificationUI(finishedCallback);

        willShowStartNotification = false;

        TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, taskMinLevel);

        NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 3);

        GameObject taskIcon = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "GoldPrefabs");
        TaskMapLogic taskMapLogic = GameObject.Find("GameLogic").GetComponent<TaskMapLogic>();
        taskIcon.GetComponent<Image>().sprite = taskMapLogic.GetFeatureSpriteByName("ui_jinbichubei_jingui");

        SaUIMgr.Current.showNewElementPanel(newGainInfo, taskIcon, null, ShowGoldReseve);
    }

    private void ShowGoldReseve()
    {
        UITasksMgr.GetInstance().TaskButtonAppear(taskId);
        SaUIMgr.Current.showGoldReservePanel(StartNotificationUICloseCallback, SaStaIapPageId.PromoteDialog);
    }

    private void StartNotificationUICloseCallback()
    {
        TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
        showStartNotificationUICallback();
    }

    /// <summary>
    /// The key is per task and stage, e.g. Task_1001_Level_12_LastStars. An unsaved stage reads 0,
    /// so every star on it counts as new.
    /// </summary>
    private int GetLastStarsOfLevel(int level)
    {
        var lastStars = PlayerPrefs.GetInt("Task_" + taskId + "_Level_" + level + "_LastStars");
        
        return lastStars;
    }

    private void SetLastStarsOfLevel(int level, int stars)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_Level_" + level + "_LastStars", stars);
        SaAppMgr.SavePrefs();
    }

    public override int countDownTimes {
		get {
            return GetCountDownTimes();
		}
	}

    /// <summary>
    /// Config values are multiplied by 3600 into seconds, so 24 gives 86400. The first-fill value
    /// applies until the task has a finished count above zero.
    /// </summary>
    private static int GetCountDownTimes()
    {
        var tasks = UITasksMgr.GetInstance().GetTaskFinishedTimes(1001);
        if (tasks == 0)
        {
            return SaGameConfig.GetSafeBox1stCountDown() * 3600;
        }
        return SaGameConfig.GetSafeBox2ndCountDown() * 3600;
    }

    public static List<int> GetCoinsOfStars()
    {
        return SaGameConfig.GetSafeBoxStarToCoins();
    }

    /// <summary>
    /// Reads PlayerPrefs once, then serves the cached field until SetLoadedStatus changes it.
    /// </summary>
    public int GetLoadedStatus()
    {
        if (loadedStatus == -1)
        {
            loadedStatus = PlayerPrefs.GetInt("Task_" + taskId + "_LoadedStatus");
        }
		return loadedStatus;
	}

	/// <summary>
	/// Saves first, then updates the cache and raises the event for the new status. Statuses 0 and
	/// 1 both raise the normal event.
	/// </summary>
	private void SetLoadedStatus(int status)
    {
        PlayerPrefs.SetInt("Task_" + taskId + "_LoadedStatus", status);
        SaAppMgr.SavePrefs();
        loadedStatus = status;
		if (status == 0 || status == 1)
        {
            if (eventChangeStateToNormal != null)
            {
                eventChangeStateToNormal();
            }
        }
        if (status == 2)
        {
            if (eventChangeStateToOpenable != null)
            {
                eventChangeStateToOpenable();
            }
        }
        if (status == 3)
        {
            if (eventChangeStateToFull != null)
            {
                eventChangeStateToFull();
            }
        }
    }
 
    public static int GetOpenableCoins()
    {
        return SaGameConfig.GetSafeBoxOpenableCoins();
    }

    public static int GetMaxCoins()
    {
        return SaGameConfig.GetSafeBoxFullCoins();
    }

    public static bool GetShowIconInScorePanel()
    {
        return showIconInScorePanel;
    }

    /// <summary>
    /// Set by LevelCompletedProcess when the stage just completed earned new stars, and reset by
    /// OnStart.
    /// </summary>
    private static bool showIconInScorePanel = false;

    /// <summary>
    /// True only if new stars were paid and the audited version is off. IsIAPNoAD must be false,
    /// the full status must be 2, and the "bbanner_0" banner must exist. It is false while
    /// needShowFullAtGameEnd is set and showFullAtGameEnd is not.
    /// </summary>
    public static bool GetShowADInScorePanel()
    {
        if (!GetShowIconInScorePanel())
        {
            return false;
        }
        if (SaGameConfig.GetISAuditedVersion())
        {
            return false;
        }
        if (DDJni.IsIAPNoAD())
        {
            return false;
        }
        if (GetCoinsFullStatus() != 2)
        {
            return false;
        }
        if (!DGAd.HasBbanner("bbanner_0"))
        {
            return false;
        }
        if (UIUserDatasMgr.needShowFullAtGameEnd && !UIUserDatasMgr.showFullAtGameEnd)
        {
            return false;
        }
        return true;
    }

    public static bool GetShowCountDown()
    {
        return GetCurrentStorage() >= GetOpenableCoins();
    }

    /// <summary>
    /// Remaining seconds of the store's countdown. RefreshTime formats it as hh:mm:ss.
    /// </summary>
    public static float GetCountDown()
    {
        float remainTime = UITasksMgr.GetInstance().GetTaskRemainTimes(1001, true);
        return remainTime;
    }

    public static int GetCurrentStorage()
    {
        var currentStorage = UITasksMgr.GetInstance().GetTaskItemsCount(UITaskItem.Coins);
        return currentStorage;
    }

    /// <summary>
    /// Empties the store and marks the task unfinished. It sets status 0 through the instance, so
    /// subscribed buttons switch to normal, and resets the full status. The next OnUpdateTime
    /// refills it.
    /// </summary>
    public static void SetCoinsIsCollect()
    {
        UITasksMgr.GetInstance().DeleteTaskItem(UITaskItem.Coins, GetCurrentStorage());
        UITasksMgr.GetInstance().SetTaskIsFinished(1001, false);
        //the box's status changed to normal
        var task = UITasksMgr.GetInstance().GetTaskById(1001) as UITaskSafeBox;
        task.SetLoadedStatus(0);
        SetCoinsFullStatus(0);
    }

    public static bool GetIsFirstEnterFull()
    {
        // A missing key defaults to 1, so this reads true until false is saved.
        return PlayerPrefs.GetInt("Task_SafeBox_IsFirstEnterFull", 1) == 1 ? true : false;
    }

    public static void SetIsFirstEnterFull(bool b)
    {
        PlayerPrefs.SetInt("Task_SafeBox_IsFirstEnterFull", b ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// One entry per newly earned star. starIndex counts from 1, and coins is the amount actually
    /// added after trimming.
    /// </summary>
    public struct StarToCoinInfo
    {
        public int starIndex;
        public int coins;
        public int overflow;
    }

    /// <summary>
    /// Rebuilt by each LevelCompletedProcess. GetLastStarToBonus returns this same list object.
    /// </summary>
    private static List<StarToCoinInfo> lastStarToBonusList = new List<StarToCoinInfo>();

    public static List<StarToCoinInfo> GetLastStarToBonus()
    {
        return lastStarToBonusList;
    }

    /// <summary>
    /// True while the countdown still has time left.
    /// </summary>
    public static bool CanBuy()
    {
        return GetCountDown() > 0;
    }

    /// <summary>
    /// -1 means not loaded yet. Values 0, 1 and 2 are set by SetCoinsIsCollect,
    /// LevelCompletedProcess and DoGameStartInit.
    /// </summary>
    private static int coinsFullStatus = -1;

    public static int GetCoinsFullStatus()
    {
        if (coinsFullStatus == -1)
        {
            coinsFullStatus = PlayerPrefs.GetInt("Task_SafeBox_CoinsFullStatus");
             
        }
        return coinsFullStatus;
    }

    public static void SetCoinsFullStatus(int status)
    {
        coinsFullStatus = status;
        PlayerPrefs.SetInt("Task_SafeBox_CoinsFullStatus", status);
        SaAppMgr.SavePrefs();
    }

}

/// <summary>
/// Map button for the store. It shows the coin count, the box animation per status and, once
/// openable, the countdown.
/// </summary>
public class UITaskSafeBoxButton : MonoBehaviour
{
    public Text currentCoin;
    public Image fullImage;
    public Text countDownText;
    public SkeletonGraphic boxAni;

    float timer = 0;

    /// <summary>
    /// Subscribes to the task's events, then applies the current status directly, because no event
    /// fires for a state reached before this button existed.
    /// </summary>
    void Start()
    {
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);

        var task = UITasksMgr.GetInstance().GetTaskById(1001) as UITaskSafeBox;
        task.eventRefreshCountDown += RefreshTime;
        task.eventChangeStateToNormal += ChangeStateToNormal;
        task.eventChangeStateToOpenable += ChangeStateToOpenable;
        task.eventChangeStateToFull += ChangeStateToFull;

        var status = task.GetLoadedStatus();

        // Statuses 0 and 1 show the normal state, 2 shows openable, and any other value, including
        // 3, shows full.
        if (task.GetLoadedStatus() == 1 || task.GetLoadedStatus() == 0)
        {
            ChangeStateToNormal();
        }
        else if (task.GetLoadedStatus() == 2)
        {
            ChangeStateToOpenable();
        }
        else
        {
            ChangeStateToFull();
        }

        RefreshTime();
    }

    /// <summary>
    /// Removes the same four handlers, so the task stops calling into this component after it is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        var task = UITasksMgr.GetInstance().GetTaskById(1001) as UITaskSafeBox;
        task.eventRefreshCountDown -= RefreshTime;
        task.eventChangeStateToNormal -= ChangeStateToNormal;
        task.eventChangeStateToOpenable -= ChangeStateToOpenable;
        task.eventChangeStateToFull -= ChangeStateToFull;
    }

    void ChangeStateToNormal()
    {
        fullImage.gameObject.SetActive(false);
        countDownText.gameObject.SetActive(false);
        boxAni.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_20_1", true);
        currentCoin.text = UITaskSafeBox.GetCurrentStorage().ToString();
    }

    void ChangeStateToOpenable()
    {
        fullImage.gameObject.SetActive(false);
        countDownText.gameObject.SetActive(true);
        boxAni.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_20_2_1", true);
    }

    void ChangeStateToFull()
    {
        fullImage.gameObject.SetActive(true);
        countDownText.gameObject.SetActive(true);
        boxAni.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_20_2_2", true);
    }

    /// <summary>
    /// Example: 3725.4 seconds left. Whole hours are 1, the remainder 125.4 floors to 125, giving 2
    /// minutes and 5 seconds, shown as "01:02:05".
    /// </summary>
    void RefreshTime()
    {
        currentCoin.text = UITaskSafeBox.GetCurrentStorage().ToString();

        var remainTime = UITaskSafeBox.GetCountDown();
        String hour = string.Format("{0:D2}", Mathf.FloorToInt(remainTime) / 3600);
        String minute = string.Format("{0:D2}", Mathf.FloorToInt(remainTime % 3600) / 60);
        String seconds = string.Format("{0:D2}", Mathf.FloorToInt(remainTime % 3600) % 60);
        countDownText.text = hour + ":" + minute + ":" + seconds;
    }

    public void OnClick() {
        SaSFX.Current.PlayButtonSound();
        SaUIMgr.Current.showGoldReservePanel(null, SaStaIapPageId.Map);
    }
}

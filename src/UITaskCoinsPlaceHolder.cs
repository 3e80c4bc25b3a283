using DG;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Map button for the coin task: shows its countdown text, loops a Spine animation and opens the
/// skip panel when tapped.
/// </summary>
public class CoinsPlaceHolderButton : MonoBehaviour
{
    private void Start()
    {
        Button component = base.GetComponent<Button>();
        component.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClick));
        Spine.AnimationState animationState = this.spineAni.GetComponent<SkeletonGraphic>().AnimationState;
        animationState.SetAnimation(0, "animation_24_2", true);
        // Subscribed here and removed in OnDestroy; the handlers must be the same methods in both
        // places or the removal has no effect.
        UITaskCoinsPlaceHolder.Current.eventRefreshCountDown += new UICoinsTask.CoinsTaskEventNoArgs(this.RefreshTime);
        UITaskCoinsPlaceHolder.Current.eventChangeStep += new UICoinsTask.CoinsTaskEventWithStep(this.ChangeStep);
        UITaskCoinsPlaceHolder.Current.eventTaskFinished += new UICoinsTask.CoinsTaskEventNoArgs(this.TaskFinished);
        // Applies the current step once at start, because no step-change event may fire while this
        // button exists.
        this.ChangeStep(UITaskCoinsPlaceHolder.Current.GetTaskStep());
    }

    private void OnDestroy()
    {
        UITaskCoinsPlaceHolder.Current.eventRefreshCountDown -= new UICoinsTask.CoinsTaskEventNoArgs(this.RefreshTime);
        UITaskCoinsPlaceHolder.Current.eventChangeStep -= new UICoinsTask.CoinsTaskEventWithStep(this.ChangeStep);
        UITaskCoinsPlaceHolder.Current.eventTaskFinished -= new UICoinsTask.CoinsTaskEventNoArgs(this.TaskFinished);
    }

    private void ChangeStep(int step)
    {
        if (step == 0)
        {
            int num = UITaskCoinsPlaceHolder.Current.GetActivityTime();
            // Formats as HH:MM:SS; for example 5400 seconds gives "01:30:00". Hours are not
            // wrapped at 24, so 90000 shows as "25:00:00".
            string str0 = string.Format("{0:D2}", Mathf.FloorToInt((float)num) / 3600);
            string str1 = string.Format("{0:D2}", Mathf.FloorToInt((float)(num % 3600)) / 60);
            string str2 = string.Format("{0:D2}", Mathf.FloorToInt((float)(num % 3600)) % 60);
            this.timeText.GetComponent<Text>().text = str0 + ":" + str1 + ":" + str2;
        }
        else if (step == 5)
        {
            // Step 5 shows dashes instead of a time.
            this.timeText.GetComponent<Text>().text = "--:--:--";
        }
        else if (step == 3)
        {
            this.timeText.GetComponent<Text>().text = "00:00:00";
            UITaskCoinsPlaceHolder.Current.eventRefreshCountDown -= new UICoinsTask.CoinsTaskEventNoArgs(this.RefreshTime);
        }
        else
            this.RefreshTime();
    }

    private void Update() { }

    private void RefreshTime()
    {
        float countDown = UITaskCoinsPlaceHolder.Current.GetCountDown();
        string str0 = string.Format("{0:D2}", Mathf.FloorToInt(countDown) / 3600);
        // The remainder is taken before flooring, so fractional seconds are dropped; for example
        // 3725.8 gives "01:02:05".
        string str1 = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600f) / 60);
        string str2 = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600f) % 60);
        this.timeText.GetComponent<Text>().text = str0 + ":" + str1 + ":" + str2;
    }

    /// <summary>
    /// Detaches from the parent first so the button leaves the layout at once, then destroys
    /// the detached button's GameObject.
    /// </summary>
    private void TaskFinished()
    {
        base.transform.parent = null;
        UnityEngine.Object.Destroy(base.gameObject);
    }

    public void OnClick()
    {
        SaSFX.Current.PlayButtonSound();
        // Opening the panel marks the start notification as shown, so hasStartNotificationUI and
        // hasAppLaunchNotificationUI return false from then on.
        UITasksMgr.GetInstance().SetStartNotificationShowed(UITaskCoinsPlaceHolder.Current.taskId, true);
        SaUIMgr.Current.showCoinActivitesPanel(SaStaIapPageId.Map, new IsSkipCallBack(this.ShowNextTask), null);
    }

    private void ShowNextTask() { UITaskCoinsPlaceHolder.Current.ShowNextTask(null); }

    public GameObject timeText;
    public GameObject spineAni;
}

/// <summary>
/// Skip panel for the coin-task wait. Players either pay coins at once or watch rewarded videos
/// until the count reaches the configured number.
/// </summary>
public class TheBonusActivitesPanel : MonoBehaviour
{
    /// <summary>
    /// Static, so it holds the last panel that started a video even after that panel is destroyed.
    /// </summary>
    public static MonoBehaviour videoSender = null;

    public IsSkipCallBack skipCall;
    public IsSkipCallBack notSkipCall;

    public GameObject bgImage;
    public GameObject bgObj;
    public GameObject timeText;
    public GameObject coinText;
    public GameObject videoText;
    public GameObject watchButton;

    public SaStaIapPageId pageId;
    private GameObject canvas;

    private bool isVideo;

    private void Start()
    {
        this.canvas = CRScaleCanvas.Canvas.gameObject;
        this.bgImage.GetComponent<Image>().sprite = SaResourcesLoader.GetInstance().LoadAsset<UnityEngine.Sprite>(SaConst.kAssetBundlePublicUI, "ui_xiacihuodong_tu");
        // Shows the video progress as watched/needed; the count is read from prefs, so it survives
        // a panel close or an app restart.
        this.videoText.GetComponent<Text>().text = UITaskCoinsPlaceHolder.Current.GetWatchVideoTimes() + "/" + SaGameConfig.GetCoinsTaskSkipNeedVideos() + " " + I2.Loc.ScriptLocalization.Get("Unlock");
        this.coinText.GetComponent<Text>().text = SaGameConfig.GetCoinsTaskSkipNeededCoins() + " " + I2.Loc.ScriptLocalization.Get("Unlock");
        UITaskCoinsPlaceHolder.Current.eventRefreshCountDown += new UICoinsTask.CoinsTaskEventNoArgs(this.RefreshTime);
        UITaskCoinsPlaceHolder.Current.eventChangeStep += new UICoinsTask.CoinsTaskEventWithStep(this.ChangeStep);
        this.ChangeStep(UITaskCoinsPlaceHolder.Current.GetTaskStep());
    }

    private void RefreshTime()
    {
        float countDown = UITaskCoinsPlaceHolder.Current.GetCountDown();
        string str0 = string.Format("{0:D2}", Mathf.FloorToInt(countDown) / 3600);
        string str1 = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600f) / 60);
        string str2 = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600f) % 60);
        this.timeText.GetComponent<Text>().text = str0 + ":" + str1 + ":" + str2;
    }

    private void ChangeStep(int step)
    {
        // The step argument is ignored and the stored step is read again, so the display always
        // follows the persisted state.
        step = UITaskCoinsPlaceHolder.Current.GetTaskStep();
        if (step == 0)
        {
            int num = UITaskCoinsPlaceHolder.Current.GetActivityTime();
            string str0 = string.Format("{0:D2}", Mathf.FloorToInt((float)num) / 3600);
            string str1 = string.Format("{0:D2}", Mathf.FloorToInt((float)(num % 3600)) / 60);
            string str2 = string.Format("{0:D2}", Mathf.FloorToInt((float)(num % 3600)) % 60);
            this.timeText.GetComponent<Text>().text = str0 + ":" + str1 + ":" + str2;
        }
        else if (step == 5)
        {
            this.timeText.GetComponent<Text>().text = "--:--:--";
        }
        else if (step == 3)
        {
            this.timeText.GetComponent<Text>().text = "00:00:00";
            UITaskCoinsPlaceHolder.Current.eventRefreshCountDown -= new UICoinsTask.CoinsTaskEventNoArgs(this.RefreshTime);
        }
        else
            this.RefreshTime();
    }

    private void Update() { }

    private void OnDestroy()
    {
        UITaskCoinsPlaceHolder.Current.eventRefreshCountDown -= new UICoinsTask.CoinsTaskEventNoArgs(this.RefreshTime);
        UITaskCoinsPlaceHolder.Current.eventChangeStep -= new UICoinsTask.CoinsTaskEventWithStep(this.ChangeStep);
        // Removes both video result subscriptions, so a video result that arrives after the panel
        // is closed does not call into a destroyed object.
        Platform.UnityMessenger.eventRewardedVideoResult -= new CRUnityMessenger.OnUnityMessengerBool(this.OnVideoDismiss);
        SaAdManagers.GetInstance().eventVideoAdResult -= new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
    }

    public void Close()
    {
        SaSFX.Current.PlayButtonClose();
        // The not-skipped callback runs before the exit animation starts.
        if (this.notSkipCall != null)
        {
            this.notSkipCall();
        }
        ClosePanel();
    }

    private void ClosePanel()
    {
        // The GameObject is destroyed only when the exit animation reports it has finished.
        BgAnimation animation = this.bgObj.GetComponent("BgAnimation") as BgAnimation;
        animation.finishCall = new AnimationFinish(this.closeObj);
        animation.PalyEixtAnimation();
    }

    private void closeObj() { GameObject.Destroy(this.gameObject); }

    public void StartButtonCall()
    {
        SaSFX.Current.PlayButtonClose();
        // Coins are taken only when the balance covers the full price. Otherwise the purchase
        // panel opens and the task is left unchanged.
        if (UIUserDatasMgr.GetInstance().Coins >= SaGameConfig.GetCoinsTaskSkipNeededCoins())
        {
            UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins - SaGameConfig.GetCoinsTaskSkipNeededCoins(), true, true);
            // Statistics are recorded after the coins are deducted and before the skip, with the
            // same price.
            SaStaRecord.OnPay(SaGameConfig.GetCoinsTaskSkipNeededCoins(), 52, DGSta.IapType.Coins, pageId, UIUserDatasMgr.GetCurrentStageLevel());
            UITaskCoinsPlaceHolder.Current.Skip();
            if (skipCall != null)
            {
                skipCall();
            }
            ClosePanel();
        }
        else
        {
            SaUIMgr.Current.showIAPPanel(pageId);
        }
    }

    public void WatchVideoStart()
    {
        // If the video cannot be shown, nothing is subscribed and the button stays enabled.
        String skey = DGSta.GetToken(45, -1);
        if (SaAdManagers.GetInstance().ShowVideoAd(skey))
        {
            videoSender = this;
            // The button is disabled for 2 seconds to stop double taps. OnVideoDismiss cancels the
            // timer and re-enables the button at once if a result arrives sooner.
            this.watchButton.GetComponent<Button>().interactable = false;
            Invoke("OpenVideoButton", 2.0f);
            SaAdManagers.GetInstance().eventVideoAdResult -= new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
            SaAdManagers.GetInstance().eventVideoAdResult += new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
        }
        else
        {
            this.isVideo = false;
        }
    }

    private void OpenVideoButton() { this.watchButton.GetComponent<Button>().interactable = true; }

    private void OnVideoDismiss(bool result)
    {
        CancelInvoke("OpenVideoButton");
        OpenVideoButton();
        // Unsubscribes on every result, so each successful start receives only one callback.
        SaAdManagers.GetInstance().eventVideoAdResult -= new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
        if (result)
        {
            // Only a completed video counts. The count is saved before the threshold check, so
            // partial progress is kept.
            UITaskCoinsPlaceHolder.Current.SetWatchVideoTimes(UITaskCoinsPlaceHolder.Current.GetWatchVideoTimes() + 1);
            int watchVideoTimes = UITaskCoinsPlaceHolder.Current.GetWatchVideoTimes();
            this.videoText.GetComponent<Text>().text = watchVideoTimes + "/" + SaGameConfig.GetCoinsTaskSkipNeedVideos() + " " + I2.Loc.ScriptLocalization.Get("Unlock");
            // Uses >=, so a count already past the threshold, for example after the config was
            // lowered, still skips.
            if (watchVideoTimes >= SaGameConfig.GetCoinsTaskSkipNeedVideos())
            {
                UITaskCoinsPlaceHolder.Current.Skip();
                if (skipCall != null)
                {
                    skipCall();
                }
                ClosePanel();
            }
        }
    }
}

/// <summary>
/// Repeating coin task with id 300. Current returns null when the manager has no task 300 of this
/// type.
/// </summary>
public class UITaskCoinsPlaceHolder : UICoinsTask
{
    private SaTimer nextTaskTimer = null;

    public static UITaskCoinsPlaceHolder Current {
        get { return UITasksMgr.GetInstance().GetTaskById(300) as UITaskCoinsPlaceHolder; }
    }

    public UITaskCoinsPlaceHolder()
    {
        this.isCountDown = true;
        this.isRepeat = true;
        this.taskId = 300;
        this.taskName = "CoinsPlaceHolder";
        // A priority of -1 is passed for the start notification, while the app-launch notification
        // uses group 301 and priority 302.
        this.taskStartNotificationPriority = -1;
        this.taskAppLaunchGroup = 301;
        this.taskAppLaunchPriority = 302;
    }

    public override void SetConfig(int time, int chances, System.Collections.Generic.List<int> arg1 = null,
                                   System.Collections.Generic.List<int> arg2 = null)
    {
        base.SetConfig(time, chances, arg1, arg2);
        // The waiting time stored in prefs comes from the game config, not from the time argument;
        // the time argument goes to _taskTime.
        PlayerPrefs.SetInt("Task_" + this.taskId + "_Time", SaGameConfig.GetCoinsTaskWaitingTime());
        _taskTime = time;
        SaAppMgr.SavePrefs();
    }

    public override void OnAccept()
    {
        base.OnAccept();
        EnterTask();
    }

    public override void OnStart()
    {
        base.OnStart();
        // Starting the task cancels a pending next-task transition, so it cannot fire after the
        // restart.
        if (this.nextTaskTimer != null)
        {
            this.nextTaskTimer.Invalid();
            this.nextTaskTimer = null;
        }
    }

    public override bool hasTaskButtonInMap { get { return true; } }

    public override bool hasStartNotificationUI
    {
        get
        {
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
                return false;
            return true;
        }
    }

    public override bool hasAppLaunchNotificationUI
    {
        get
        {
            if (UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
                return false;
            return true;
        }
    }

    public override void ShowStartNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        this.showStartNotificationUICallback = finishedCallback;
        // Marks the notification as shown before opening the panel, so it is not offered again
        // even if the panel is dismissed.
        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId))
            UITasksMgr.GetInstance().SetStartNotificationShowed(this.taskId, true);
        SaUIMgr.Current.showCoinActivitesPanel(SaStaIapPageId.Map, () => { ShowNextTask(finishedCallback); },
                                               () => { finishedCallback(); });
    }

    public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
    {
        this.showAppLaunchNotificationUICallback = finishedCallback;
        if (!UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId))
            UITasksMgr.GetInstance().SetStartNotificationShowed(this.taskId, true);
        SaUIMgr.Current.showCoinActivitesPanel(SaStaIapPageId.Map, () => { ShowNextTask(finishedCallback); },
           () => { finishedCallback(); });

    }

    /// <summary>
    /// On server time sync, step 5 (unknown time) moves back to step 1 and updates at once. Step 0
    /// enters the task. On failure nothing changes, but the launch wait flag is always cleared.
    /// </summary>
    protected override void EventServerTimeCallback(bool succeed, double timestamp)
    {
        if (succeed)
        {
            if (GetTaskStep() == 5)
            {
                SetTaskStep(1);
                OnUpdateTime();
            }
            else if (GetTaskStep() == 0)
            {
                EnterTask();
            }
        }
        this.isAppLaunchNotificationWaitingForLoad = false;
    }

    public override void OnUpdateTime()
    {
        base.OnUpdateTime();
        // Without a valid server time, expiry is not judged.
        if (!SaTime.Current.IsTimeValid) return;

        // Step 1 ends when the expire time reaches zero or more. It moves to 3, reports the coins
        // task as completed and then clears data, which resets the video count.
        if (GetTaskStep() == 1 && GetExpireTime() >= 0f)
        {
            SetTaskStep(3);

            UITasksMgr.GetInstance().SetTaskIsFinished(taskId, false);
            UITasksMgr.GetInstance().OnCoinsTaskCompleted(taskId, false);
            TaskFinished();
            ClearData();
        }
    }

    protected override void ClearData()
    {
        base.ClearData();
        this.SetWatchVideoTimes(0);
    }

    public override bool EnterTask()
    {
        bool flag = base.EnterTask();
        if (flag)
        {
            // Entering a fresh round resets the shown flag, so the notification appears again for
            // each round.
            UITasksMgr.GetInstance().SetStartNotificationShowed(this.taskId, false);
        }
        return flag;
    }

    public void Skip() { ForceFinished(true); }

    // 下一个活动转场
    public void ShowNextTask(UITask.TaskProcessFinishedCallback callback)
    {
        // A 0.001-second timer moves the transition to a later timer tick rather than running it
        // inside the current call. OnStart can cancel it.
        this.nextTaskTimer = new SaTimer(
            .001f,
            delegate (SaTimer timer)
            {
                // Single-shot: the timer invalidates itself before starting the next task.
                nextTaskTimer.Invalid();
                nextTaskTimer = null;
                UITasksMgr.GetInstance().ShowNextCoinsTask(() =>
                {
                    if (callback != null) { callback(); }
                });
            },
            false);
        SaTimerMgr.Current.AddTimer(this.nextTaskTimer);
    }

    public void SetWatchVideoTimes(int times)
    {
        PlayerPrefs.SetInt("Task_" + this.taskId + "WatchVideo", times);
    }

    public int GetWatchVideoTimes() { return PlayerPrefs.GetInt("Task_" + this.taskId + "WatchVideo", 0); }
}

/*
 * Runs a timed classic mode as a step machine whose step is saved in PlayerPrefs. Step 0 lasts
 * until the map entry starts an opening countdown (step 1). When that countdown ends, the step
 * becomes 2 if server time is valid and 5 if it is not. In steps 2 and 3 the class keeps three
 * bonus fire dates (mode 0 daily, 1 weekly, 2 monthly), reschedules overdue ones on the first
 * update of a new UTC day, and toggles between 2 and 3 by whether any bonus is claimable. A
 * successful server time callback moves step 5 back into 2 or 3. Listeners hear eventChangeStep on
 * every step write and eventRefreshCountDown on timer updates.
 */
using System;
using UnityEngine;
using DG;

public class UITaskClassicTime : UIBasicTask {

	public delegate void ClassicEventWithStep(int step);
	public delegate void ClassicEvent();
	/// <summary>
	/// Both events are set to null in OnStart, so subscribers have to register after the task has
	/// started.
	/// </summary>
	public event ClassicEventWithStep eventChangeStep;
	public event ClassicEvent eventRefreshCountDown;

	/// <summary>
	/// Server timestamp of the previous update in steps 2 or 3. It starts at 0, so the first such
	/// update compares against the Unix epoch and runs the rollover check.
	/// </summary>
	private int lastUpdateTime;
	/// <summary>
	/// Cached step; -1 means it has not yet been read from PlayerPrefs, which GetTaskStep does on
	/// demand.
	/// </summary>
	protected int currentStep = -1;

	public UITaskClassicTime() {
        taskId               = 3001;
        taskName             = "ClassicTime";
        taskMinLevel         = 1;
        isCountDown          = true;
    }

	/// <summary>
	/// Looks the task up by the same id as taskId; the as cast yields null if the manager holds a
	/// task of another type under that id.
	/// </summary>
	public static UITaskClassicTime Current {
        get {
            return UITasksMgr.GetInstance().GetTaskById(3001) as UITaskClassicTime;
        }
    }
		
	public override void OnAccept() {

    }

    /// <summary>
    /// Schedules a local notification for the moment the opening countdown ends. This happens only
    /// if SaPush.IsInformed, only in step 1 and only while seconds remain; the awaken time is
    /// recorded as now plus those seconds.
    /// </summary>
    public override void OnOpenSystemPush() {

        if(false == SaPush.IsInformed) {
            return;
        }

        int pushId = 11213;

        if(GetTaskStep() == 1) {
            float remainTimes = GetOpeningRemainTimes();
            if(remainTimes > 0) {
                double fireTimestamp = DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
                SaPush.SetAwakenPushTime(pushId, fireTimestamp + remainTimes);
                DDJni.SetNotification(PushInfo.PushClassicTime(), string.Empty, (int)remainTimes, pushId);
            }
        }
	}

    /// <summary>
    /// Reports retention for the same push id that OnOpenSystemPush schedules.
    /// </summary>
    public override void OnCheckPushRetain() {
        int pushId = 11213;
        double currentTimestamp = DG.Utils.ConvertToUnixTimestamp(DateTime.Now);
        SaPush.CheckRetain(pushId, DGSta.NoticeType.ClassicOpen, currentTimestamp);
    }

	/// <summary>
	/// Resetting currentStep makes GetTaskStep reload the step from PlayerPrefs. Removing the
	/// handler before adding it keeps exactly one registration even if start runs more than once.
	/// </summary>
	public override void OnStart() {
		eventRefreshCountDown = null;
		eventChangeStep = null;
		currentStep = -1;

        SaTime.Current.eventServerTime -= EventServerTimeCallback; 
        SaTime.Current.eventServerTime += EventServerTimeCallback;

        // A saved step 2 without valid server time drops to 5 and waits for
        // EventServerTimeCallback.
        if(GetTaskStep() == 2) {
            if(!SaTime.Current.IsTimeValid) {
                SetTaskStep(5);
            }
        }

		OnUpdateTime();
	}

    /// <summary>
    /// Same handler and time checks as OnStart, but subscribers and the cached step are kept.
    /// </summary>
    public override void OnRestart() {
        SaTime.Current.eventServerTime -= EventServerTimeCallback; 
        SaTime.Current.eventServerTime += EventServerTimeCallback;

        if(GetTaskStep() == 2) {
            if(!SaTime.Current.IsTimeValid) {
                SetTaskStep(5);
            }
        }
    }

    /// <summary>
    /// The step 1 block can switch the step to 2, and then the second block runs in the same call
    /// and handles the new step at once.
    /// </summary>
    public override void OnUpdateTime() {
        
        if(GetTaskStep() == 1) {
            // When the opening countdown reaches 0, all three fire dates are seeded from server
            // time at the next day, week and month boundaries computed by DG.Utils.
            float remainTimes = UITasksMgr.GetInstance().GetTaskRemainTimes(taskId, true);
            if(remainTimes == 0) {
                if(SaTime.Current.IsTimeValid) {
                    SetTaskStep(2);
                    int timestamp = (int)(SaTime.Current.ServerTime);
                    SetBonusCountDownFireDate(0, DG.Utils.GetNextUnixDayWithUnixTimestamp(timestamp));
                    SetBonusCountDownFireDate(1, DG.Utils.GetNextUnixWeekWithUnixTimestamp(timestamp));
                    SetBonusCountDownFireDate(2, DG.Utils.GetNextUnixMonthWithUnixTimestamp(timestamp));
                }else {
                    // Without valid server time the fire dates cannot be seeded, so step 5 waits
                    // for the server time callback.
                    SetTaskStep(5);
                }
            }
            if(eventRefreshCountDown != null) {
                eventRefreshCountDown();
            }
        }

        if(GetTaskStep() == 2 || GetTaskStep() == 3) {
            
            int timestamp = (int)(SaTime.Current.ServerTime);
            
            // The bonus checks run only when this update falls on a different UTC day than the
            // previous update.
            if(!DG.Utils.bSameUtcDayWithUnixTimestamp(lastUpdateTime, timestamp)) {
                bool bIsGoOnCountDown = false;
                // For each mode, 0 means the bonus is claimable. A claimable daily bonus whose
                // score was never uploaded is treated as expired, so the day resets without a
                // reward. Any other claimable bonus keeps the task in step 3.
                for(int i = 0; i != 3; i ++) {
                    float remainTimes = GetBonusRemainTimes(i);
                    if(remainTimes == 0) {
                        if(i == 0 && !GetDailyScoreIsUploaded()) {
                            remainTimes = -1f;
                        }else {
                            bIsGoOnCountDown = true;
                        }
                    }
                    // -1 means the bonus is unset or more than one period overdue. The fire date
                    // is rescheduled from now and that period's leaderboard cache is dropped. The
                    // daily reset also clears the upload and play flags.
                    if(remainTimes == -1f) {
                        if(i == 0) {
                            SetBonusCountDownFireDate(0, DG.Utils.GetNextUnixDayWithUnixTimestamp(timestamp));
                            SetDailyScoreIsUploaded(false);
                            SetDailyPlayIsFinished(false);
                            SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Day, null);   
                        }else if(i == 1) {
                            SetBonusCountDownFireDate(1, DG.Utils.GetNextUnixWeekWithUnixTimestamp(timestamp));
                            SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Week, null); 
                        }else if(i == 2) {
                            SetBonusCountDownFireDate(2, DG.Utils.GetNextUnixMonthWithUnixTimestamp(timestamp));
                            SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Month, null);   
                        }
                    }
                }
                // Only the move between 2 and 3 happens here; step 3 marks that at least one bonus
                // is claimable.
                if(bIsGoOnCountDown == true) {
                    if(GetTaskStep() == 2) {
                        SetTaskStep(3);
                    }
                }else {
                    if(GetTaskStep() == 3) {
                        SetTaskStep(2);
                    }
                }
            }
            // Updated on every call, not only on rollover, so the day check always compares
            // consecutive updates.
            lastUpdateTime = timestamp;
            if(eventRefreshCountDown != null) {
                eventRefreshCountDown();
            }
        }
    }

    public override void DoBackToMapInit() {
        EnterClassic();
    }

    /// <summary>
    /// Persists the step first and then caches it and notifies, so listeners that read GetTaskStep
    /// or PlayerPrefs see the new value.
    /// </summary>
    protected void SetTaskStep(int step) {
        PlayerPrefs.SetInt("Task_" + taskId + "_Step", step);  
        SaAppMgr.SavePrefs();  
        currentStep = step;
        if(eventChangeStep != null) {
            eventChangeStep(step);
        }
    }

	/// <summary>
	/// Acts only when a server time fetch succeeds while in step 5, and it reads
	/// SaTime.Current.ServerTime rather than the timestamp argument. It repeats the rollover rules
	/// of OnUpdateTime, sets step 3 or 2 directly, then calls OnUpdateTime so listeners refresh.
	/// </summary>
	private void EventServerTimeCallback(bool succeed, double timestamp) {

        if(succeed && GetTaskStep() == 5) {
                
            int timestampInt = (int)(SaTime.Current.ServerTime);
            bool bIsGoOnCountDown = false;
            for(int i = 0; i != 3; i ++) {
                float remainTimes = GetBonusRemainTimes(i);
                if(remainTimes == 0) {
                    if(i == 0 && !GetDailyScoreIsUploaded()) {
                        remainTimes = -1f;
                    }else {
                        bIsGoOnCountDown = true;
                    }
                }
                if(remainTimes == -1f) {
                    if(i == 0) {
                        SetBonusCountDownFireDate(0, DG.Utils.GetNextUnixDayWithUnixTimestamp(timestampInt));
                        SetDailyScoreIsUploaded(false);
                        SetDailyPlayIsFinished(false);
                        SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Day, null);   
                    }else if(i == 1) {
                        SetBonusCountDownFireDate(1, DG.Utils.GetNextUnixWeekWithUnixTimestamp(timestampInt));
                        SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Week, null); 
                    }else if(i == 2) {
                        SetBonusCountDownFireDate(2, DG.Utils.GetNextUnixMonthWithUnixTimestamp(timestampInt));
                        SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Month, null);   
                    }
                }
            }
            if(bIsGoOnCountDown == true) {
                SetTaskStep(3);
            }else {
                SetTaskStep(2);
            }
            OnUpdateTime();
        }
    }

    /// <summary>
    /// Only step 0 starts the opening countdown. The configured delay is multiplied by 60 first, so
    /// a value of 30 gives a countdown of 1800.
    /// </summary>
    private void EnterClassic() {
        if(GetTaskStep() == 0) {
			UITasksMgr.GetInstance().SetTaskStartCountDown(taskId, (SaGameConfig.GetClassicTimeOpeningDelay() * 60));
			SetTaskStep(1);
		}
	}

    /// <summary>
    /// Each mode has its own key, for example Task_3001_Mode_1_FireDate for mode 1; a stored 0
    /// means unset.
    /// </summary>
    private void SetBonusCountDownFireDate(int mode, int fireDate) {
        PlayerPrefs.SetInt("Task_" + taskId + "_Mode_" + mode + "_FireDate", fireDate);

        SaAppMgr.SavePrefs();  
    }

	/// <summary>
	/// Unsubscribes itself first, so one upload request is handled once. The uploaded flag is set
	/// only on success while in step 2.
	/// </summary>
	private void UploadScoreFinished(bool succeed) {
        SaActivityMgr.Instance.eventUploadClassicData -= UploadScoreFinished;
		if(GetTaskStep() == 2 && succeed) {
			SetDailyScoreIsUploaded(true);
		}
	}

    private void SetDailyScoreIsUploaded(bool b) {
        PlayerPrefs.SetInt("Task_" + taskId + "DailyScoreIsUploaded", b ? 1 : 0);
        SaAppMgr.SavePrefs();  
    }

    public bool GetDailyScoreIsUploaded() {
        int isUploaded = PlayerPrefs.GetInt("Task_" + taskId + "DailyScoreIsUploaded", 0);
        return isUploaded == 1 ? true : false;
    }

    public void SetDailyPlayIsFinished(bool b) {
        PlayerPrefs.SetInt("Task_" + taskId + "_DailyPlayIsFinished", b ? 1 : 0);
        SaAppMgr.SavePrefs();
    }

    /// <summary>
    /// Before step 2 the daily play is never reported as finished, whatever is stored.
    /// </summary>
    public bool GetDailyPlayIsFinished() {
        if(GetTaskStep() <= 1) {
            return false;
        }
        int isFinished = PlayerPrefs.GetInt("Task_" + taskId + "_DailyPlayIsFinished", 0);
        return isFinished == 1 ? true : false;
    }

    /// <summary>
    /// Returns true until SetIsFirstPlay(false) stores 0.
    /// </summary>
    public bool GetIsFirstPlay() {
        int isFirstPlay = PlayerPrefs.GetInt("Task_" + taskId + "_FirstPlay", 1);    
        return isFirstPlay == 1 ? true : false; 
    }

    public void SetIsFirstPlay(bool b) {
        PlayerPrefs.SetInt("Task_" + taskId + "_FirstPlay", b ? 1 : 0);
        SaAppMgr.SavePrefs();  
    }

	public int GetTaskStep() {
		if(currentStep == -1) {
			currentStep = PlayerPrefs.GetInt("Task_" + taskId + "_Step", 0);  
		}
		return currentStep;
	}

    public int GetBonusCountDownFireDate(int mode) {
        return PlayerPrefs.GetInt("Task_" + taskId + "_Mode_" + mode + "_FireDate", 0);
    }

	public float GetOpeningRemainTimes() {

		if(GetTaskStep() == 1) {
			return UITasksMgr.GetInstance().GetTaskRemainTimes(taskId, true);
		}
		return 0f;
	}

    /// <summary>
    /// Returns the seconds left before the fire date, 0 while the bonus is claimable (up to one
    /// period past the fire date), or -1 when the date is unset or further overdue. Example for
    /// mode 0 with fire date T: at T-100 it returns 100, at T+3600 it returns 0, and at T+90000 the
    /// difference -90000 is below -86400, so it returns -1.
    /// </summary>
    public float GetBonusRemainTimes(int mode) {

        int fireDate = GetBonusCountDownFireDate(mode);
        if(fireDate == 0) {
            return -1;
        }
        double currentTimeStamp = SaTime.Current.ServerTime;
        double remainTimes = fireDate - currentTimeStamp;
        if(mode == 0) {
            if(remainTimes > 0) {
                return (float)remainTimes;
            }else if(remainTimes < -86400) { // now - days* 24h
                return -1;
            }else {
                return 0;
            }
        }else if(mode == 1) {
            if(remainTimes > 0) {
                return (float)remainTimes;
            }else if(remainTimes < -604800) { // now - weeks* 24*7 h
                return -1;
            }else {
                return 0;
            }
        }else if(mode == 2) {
            if(remainTimes > 0) {
                return (float)remainTimes;
            }else if(remainTimes < -2419200 && !DG.Utils.bSameUtcMonthWithUnixTimestamp(fireDate, currentTimeStamp)) { // now - 4weeks* 24*7*4 h
                return -1;
            }else {
                return 0;
            }
        }
        // Any mode other than 0 to 2 reads as unset.
        return -1f;
    }

    /// <summary>
    /// Marks one bonus as collected and clears that period's leaderboard cache. With valid server
    /// time it schedules the next boundary. Otherwise it stores 0, so GetBonusRemainTimes returns
    /// -1 and a later rollover reschedules the date.
    /// </summary>
    public void SetBonusIsCollect(int mode) {
        
        if(SaTime.Current.IsTimeValid) {
            int timestamp = (int)(SaTime.Current.ServerTime);
            if(mode == 0) {
                SetBonusCountDownFireDate(0, DG.Utils.GetNextUnixDayWithUnixTimestamp(timestamp));
                SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Day, null);   
                SetDailyScoreIsUploaded(false);
                SetDailyPlayIsFinished(false);
            }else if(mode == 1) {
                SetBonusCountDownFireDate(1, DG.Utils.GetNextUnixWeekWithUnixTimestamp(timestamp));
                SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Week, null); 
            }else if(mode == 2) {
                SetBonusCountDownFireDate(2, DG.Utils.GetNextUnixMonthWithUnixTimestamp(timestamp));
                SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Month, null);   
            }
        }else {
            if(mode == 0) {
                SetBonusCountDownFireDate(0, 0);
                SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Day, null);   
                SetDailyScoreIsUploaded(false);
                SetDailyPlayIsFinished(false);
            }else if(mode == 1) {
                SetBonusCountDownFireDate(1, 0);
                SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Week, null); 
            }else if(mode == 2) {
                SetBonusCountDownFireDate(2, 0);
                SaActivityMgr.Instance.SetClassicLeaderboardCache(SaClassicModel.Time, SaRankPeriod.Month, null);   
            }
        }

        // If no bonus is still claimable, the step moves to 2, or to 5 without valid time. Unlike
        // the rollover, a daily bonus at 0 with no uploaded score still counts as claimable here.
        bool bIsGoOnCountDown = false;
        for(int i = 0; i != 3; i ++) {
            float remainTimes = GetBonusRemainTimes(i);
            if(remainTimes == 0) {
                bIsGoOnCountDown = true;
            }
        }
        if(bIsGoOnCountDown == false) {
            if(SaTime.Current.IsTimeValid) {
                SetTaskStep(2);
            }else {
                SetTaskStep(5);
            }
        }

    }

    /// <summary>
    /// The subscription is added after the save request, and UploadScoreFinished removes it when
    /// the event fires.
    /// </summary>
    public void UploadScore(uint[] score) {
        SaActivityMgr.Instance.SaveClassicData(SaClassicModel.Time, score);
        SaActivityMgr.Instance.eventUploadClassicData += UploadScoreFinished;
    }
	
}

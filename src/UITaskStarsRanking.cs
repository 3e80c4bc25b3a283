/*
 * Runs a timed star leaderboard task and keeps its progress in PlayerPrefs under
 * "Task_<taskId>_..." keys. The step value drives everything. OnAccept sets 0. EnterStarsRanking
 * moves 0 to 4 and asks the activity manager to enter. EnterStarRankingDone sets 1, or 5 when
 * server time is not valid, or goes back to 0 on failure. OnUpdateTime moves 1 to 2 once the
 * stored fire date passes. The server-time callback moves 5 to 1, and SetCollectBonusInner sets 3.
 * Step changes, countdown ticks and accept results go out through events that the map button
 * listens to. The static helpers all go through the Current lookup.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using TinyTeam.UI;

public class UITaskStarsRanking : UIEventTask
{
	public delegate void EventDelegate();
	public delegate void EventDelegate1Arg(int step);
	public delegate void EventDelegateSucceed(int rank);
	
	public event EventDelegate eventRefreshCountDown;
	public event EventDelegate1Arg eventChangeStep;
	public event EventDelegateSucceed eventSucceed;
	
	private SaTimer nextTaskTimer;
	private bool willShowEndProgressUI = false;
	private int lastLevelStar = 0;
	protected int endGameUIShowTimes = 0;
	protected int lastcollections = -1;
	private int currentStep = -1;
	public UITaskStarsRanking()
	{
		taskId = 2003;
		taskName = "StarsRanking";
		// The minimum level comes from game config, not a constant.
		taskMinLevel = SaGameConfig.GetStarsLeaderboardOpenLevel();
		taskAppLaunchGroup = 200;
		taskAppLaunchPriority = 201;
		taskBackToMapProgressPriority = 801;
		isCountDown = true;
	}
	public static UITaskStarsRanking Current
	{
		get
		{
			// Returns null if the task registered under this id is not this type.
			UITaskStarsRanking task = UITasksMgr.GetInstance().GetTaskById(2003) as UITaskStarsRanking;
			return task;
		}
	}
	public override void OnStart()
	{
		// A timer left from an earlier run is invalidated so it cannot fire into the restarted
		// task.
		if (nextTaskTimer != null)
		{
			nextTaskTimer.Invalid();
			nextTaskTimer = null;
		}
		// Drops stale listeners and resets the cached step, so the step is read again from
		// PlayerPrefs. eventSucceed is not cleared here.
		eventRefreshCountDown = null;
		eventChangeStep = null;
		currentStep = -1;
		lastLevelStar = 0;
		endGameUIShowTimes = 0;
		SaActivityMgr.Instance.eventEnterActivity -= EnterStarRankingDone;
		SaActivityMgr.Instance.eventStarLeaderBoard -= OnChapterLeaderBoard;
		// Removing before adding keeps at most one subscription when OnStart runs again.
		SaTime.Current.eventServerTime -= EventServerTimeCallback;
		SaTime.Current.eventServerTime += EventServerTimeCallback;
		if (SaTime.Current.IsTimeValid)
		{
			isAppLaunchNotificationWaitingForLoad = false;
		}
		else
		{
			isAppLaunchNotificationWaitingForLoad = true;
		}
		// A running countdown cannot be checked without server time, so it is parked in step 5
		// until EventServerTimeCallback brings it back.
		if (GetTaskStepInner() == 1 && !SaTime.Current.IsTimeValid)
		{
			SetTaskStep(5);
		}
		OnUpdateTime();
	}
	public override void OnRestart()
	{
		SaTime.Current.eventServerTime -= EventServerTimeCallback;
		SaTime.Current.eventServerTime += EventServerTimeCallback;
		if (GetTaskStepInner() == 1 && !SaTime.Current.IsTimeValid)
		{
			SetTaskStep(5);
		}
	}
	public override bool hasChestIconOnMapButton
	{
		get
		{
			// While a level-up is still being shown, the newest level is not counted yet. For
			// example, with max 20, a pending level-up and taskMinLevel 20, the check becomes 19 <
			// 20, which is true.
			int maxStageLevel = UIUserDatasMgr.getMaxStageLevel();
			if (UIUserDatasMgr.GetShowLevelUpProcess())
			{
				maxStageLevel--;
			}
			return maxStageLevel < taskMinLevel;
		}
	}
	public override bool hasTaskButtonInMap
	{
		get
		{
			return UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId);
		}
	}
	public override bool hasAppLaunchNotificationUI
	{
		get
		{
			// Needs valid server time. It then shows either the first-time introduction or, in
			// step 2, the ended leaderboard.
			if (!SaTime.Current.IsTimeValid)
			{
				return false;
			}
			if (!UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId))
			{
				return true;
			}
			if (GetTaskStep() == 2)
			{
				return true;
			}
			return false;
		}
	}
	public override bool hasStartNotificationUI
	{
		get
		{
			return !UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId);
		}
	}
	public override bool hasBackToMapProgressUI
	{
		get
		{
			// Shown when the last level recorded stars, or when the countdown has ended.
			if(GetLastCollections() > 0)
			{
				return true;
			}
			if (GetTaskStep() == 2)
			{
				return true;
			}
			return false;
		}
	}
	public override bool hasEndProgressUI
	{
		get
		{
			return false;
		}
	}
	public override void OnAccept()
	{
		SetTaskStep(0);
		// The flag set here makes later calls use the "2" leaderboard APIs and the open level.
		SetUsingNewVersion(true);
	}
	public override void OnCheckPushRetain()
	{
		if (GetUsingNewVersion())
		{
			UITasksMgr.GetInstance().CheckTermlyTaskBonusNotificationRetain(taskId);
			int nextTaskId = UITasksMgr.GetInstance().GetNextTermlyTaskId();
			UITasksMgr.GetInstance().CheckTermlyTaskOpenNotificationRetain(nextTaskId);
		}
	}
	public override void OnUpdateTime()
	{
		if (!SaTime.Current.IsTimeValid)
		{
			return;
		}
		// Only step 1 counts down. Once the fire date is reached, SetTaskStep(2) notifies
		// listeners, and the refresh event still fires on the same call.
		if(GetTaskStepInner() == 1)
		{
			long fireDate = UITasksMgr.GetInstance().GetCountDownFireDate(this.taskId);
			double serverTime = SaTime.Current.ServerTime;
			if(fireDate <= serverTime)
			{
				SetTaskStep(2);
			}
			if(eventRefreshCountDown != null)
			{
				eventRefreshCountDown();
			}
		}
	}
	public override void DoBackToMapInit()
	{
		// A task still in step 4 goes back to 0 so that EnterStarsRanking, which acts only in step
		// 0, can try again.
		if (GetTaskStep() == 4)
		{
			SetTaskStep(0);
			EnterStarsRanking();
		}
	}
	public override void DoGameStartInit()
	{
		//first level will have UI Progress,so set this.
		SetLastCollections(0);
		lastLevelStar =  UIUserDatasMgr.GetStarByStageLevel(UIUserDatasMgr.GetCurrentStageLevel());
	}
	public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowAppLaunchNotificationUI (finishedCallback);
		// The first time, it marks the introduction as shown, reveals the map button and plays the
		// new-feature panel. It then enters the leaderboard, shows the ranking panel, and only
		// after that closes re-shows the map UI and finishes.
		if (!UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId))
		{
			UITasksMgr.GetInstance().SetStartNotificationShowed(this.taskId, true);
			UITasksMgr.GetInstance().TaskButtonAppear(taskId);
			NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId(NewGainType.FEATURE, (int)EASPECIAL_FUNCTION_ANI_TYPE.STAR_TOURNAMENT);
			GameObject newFeature = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "starTournament");
			TaskMapLogic mapLogic = GameObject.Find("GameLogic").GetComponent<TaskMapLogic>();
			newFeature.GetComponent<UnityEngine.UI.Image>().sprite = mapLogic.GetFeatureSpriteByName("ui_xxjs");
			SaUIMgr.Current.showNewElementPanel(newGainInfo, newFeature, null, delegate ()
			{
				EnterStarsRanking();
				SaUIMgr.Current.showStarsRankingPanel(delegate()
				{
					Ixberex.TSingleton<Ixberex.EventSystem>.S.Send(eUILevelMapMessage.SHOW_UI);
					finishedCallback();
				});
			});
		}
		else if (GetTaskStep() == 2)
		{
			SaUIMgr.Current.showStarsRankingPanel(delegate ()
			{
				// The ranking panel's close defers the next termly task by one short timer. The
				// timer is stored so OnStart can cancel it. This branch ends through
				// ShowNextTermlyTaskFinished rather than finishedCallback.
				this.nextTaskTimer = new SaTimer(0.001f, ShowNextTermlyTaskFinished);
				SaTimerMgr.Current.AddTimer(nextTaskTimer);
			});
		}
	}
	public void ShowNextTermlyTaskFinished(SaTimer timer)
	{
		// Clears the timer before showing the next termly task, then finishes through
		// showAppLaunchNotificationUICallback.
		nextTaskTimer.Invalid();
		nextTaskTimer = null;
		UITasksMgr.GetInstance().ShowNextTermlyTask(delegate ()
		{
			showAppLaunchNotificationUICallback();
		});
	}
	public override void ShowStartNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowStartNotificationUI(finishedCallback);
		if (!UITasksMgr.GetInstance().GetStartNotificationShowed(this.taskId))
		{
			UITasksMgr.GetInstance().SetStartNotificationShowed(this.taskId, true);
		}
		UITasksMgr.GetInstance().TaskButtonAppear(taskId);
		// Also hides the map gift box at taskMinLevel. Here the ranking panel is opened first and
		// EnterStarsRanking runs right after.
		Ixberex.TSingleton<Ixberex.EventSystem>.S.Send(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX, taskMinLevel);
		NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId(NewGainType.FEATURE,
		(int)EASPECIAL_FUNCTION_ANI_TYPE.STAR_TOURNAMENT);
		GameObject newFeature = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "starTournament");
		TaskMapLogic mapLogic = GameObject.Find("GameLogic").GetComponent<TaskMapLogic>();
		newFeature.GetComponent<UnityEngine.UI.Image>().sprite = mapLogic.GetFeatureSpriteByName("ui_xxjs");
		SaUIMgr.Current.showNewElementPanel(newGainInfo, newFeature, null, delegate ()
		{
			SaUIMgr.Current.showStarsRankingPanel(delegate()
			{
				Ixberex.TSingleton<Ixberex.EventSystem>.S.Send(eUILevelMapMessage.SHOW_UI);
				finishedCallback();
			});
			EnterStarsRanking();
		});
	}
	public override void LevelCompletedProcess()
	{
		// Refreshes whichever cached leaderboard matches the version flag.
		if (GetUsingNewVersion())
		{
			SaActivityMgr.Instance.UpdateCachedStarLeaderboard2();
		}
		else
		{
			SaActivityMgr.Instance.UpdateCachedStarLeaderboard();
		}
		int step = GetTaskStep();
		// Stars count toward the collection only while the task is running, in step 1 or 5.
		if(step != 1 && step != 5)
		{
			return;
		}
		int stageStar =  BridgeMgr.Instance.GameBridgeImp.GetStars();
		SetLastCollections(stageStar);
	}
	public override void ShowEndProgressUI(UITask.TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowEndProgressUI(finishedCallback);
		// Fetches the leaderboard on the 1st, 4th, 7th and later calls. For example, the counter
		// becomes 1, and 1 % 3 == 1, so it fetches; 2 and 3 do not. The handler is subscribed
		// before the request and removes itself when the result arrives.
		if ((++endGameUIShowTimes) % 3 == 1)
		{ 
			SaActivityMgr.Instance.eventStarLeaderBoard += OnChapterLeaderBoard;
			if (Current.GetUsingNewVersion())
			{
				SaActivityMgr.Instance.StarLeaderboard2(Current.GetOpenLevel(), 60);
			}
			else
			{
				SaActivityMgr.Instance.StarLeaderboard(Current.GetAcceptedLevel(), 60);
			}
		}
		// The panel is shown from the cache as it is now; a fetch started above only updates the
		// cache later. With no cached ranks it finishes without a panel.
		if (Current.GetUsingNewVersion())
		{
			SaRank[] ranks = SaActivityMgr.Instance.GetStarLeaderboard2Cache();
			if (ranks == null || ranks.Length == 0)
			{
				finishedCallback();
				return;
			}
		}
		else
		{
			SaRank[] ranks = SaActivityMgr.Instance.GetStarLeaderboardCache();
			if (ranks == null || ranks.Length == 0)
			{
				finishedCallback();
				return;
			}
		}
		
		SaUIMgr.Current.showStarsRankingPanel(delegate()
		{
			finishedCallback();
		}, true);
	}
	private void OnChapterLeaderBoard(SaRank[] ranks, string activityId)
	{
		// Unsubscribes first so each request is answered only once.
		SaActivityMgr.Instance.eventStarLeaderBoard -= OnChapterLeaderBoard;
		if (Current.GetUsingNewVersion())
		{
			SaActivityMgr.Instance.SetStarLeaderboard2Cache(ranks);
		}
		else
		{
			SaActivityMgr.Instance.SetStarLeaderboardCache(ranks);
		}
	}
	public override void ShowBackToMapProgressUI(UITask.TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowBackToMapProgressUI(finishedCallback);
		if (GetTaskStep() == 2)
		{
			SaUIMgr.Current.showStarsRankingPanel(delegate()
			{
				finishedCallback();
			}, false, false);
		}
		else if(GetLastCollections() > 0)
		{
			// Reads the collection and then clears it, along with the first-collection flag, so
			// the stars fly only once.
			int collects = GetLastCollections();
			bool bShowRankingPanel = GetIsFirstCollections();
			SetLastCollections(0);
			SetIsFirstCollections(false);
			TaskMapPanel mapPanel = GameObject.Find("GameLogic").GetComponent<TaskMapPanel>();
			GameObject node = mapPanel.GetNeedButton(UIUserDatasMgr.GetCurrentStageLevel());
			// Falls back to the world origin when the current stage has no map button.
			Vector3 fromPos = Vector3.zero;
			if(node != null)
			{
				fromPos = node.transform.position;
			}
			Vector3 toPos = currentTaskButton.transform.position;
			
			SaUIMgr.Current.ShowGetCollectBonusFlyIcon(fromPos, toPos, collects, taskName,delegate()
			{
				// After the flying icons land, the button jumps. The ranking panel opens only for
				// the first collection.
				currentTaskButton.GetComponent<UITaskStarsRankingButton>().StarJump();
				if (bShowRankingPanel)
				{
					SaUIMgr.Current.showStarsRankingPanel(delegate()
					{
						finishedCallback();
					}, false, false);
				}
				else
				{
					finishedCallback();
				}
			});
		}
		else
		{
			finishedCallback();
		}
	}
	public int GetAcceptedLevel()
	{
		return PlayerPrefs.GetInt("Task_" + taskId + "_AcceptedLevel", 0);
	}
	private void SetAcceptedLevel(int level)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_AcceptedLevel", level);
		SaAppMgr.SavePrefs();
	}
	public int GetOpenLevel()
	{
		return PlayerPrefs.GetInt("Task_" + taskId + "_OpenLevel", 0);
	}
	private void SetOpenLevel(int level)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_OpenLevel", level);
		SaAppMgr.SavePrefs();
	}
	/// <summary>
	/// Persists the step, updates the cache and notifies listeners, in that order. Listeners that
	/// read GetTaskStep then see the new value.
	/// </summary>
	private void SetTaskStep(int step)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_Step", step);
		SaAppMgr.SavePrefs();
		currentStep = step;
		if(eventChangeStep != null)
		{
			eventChangeStep(step);
		}
	}
	private int GetTaskStepInner()
	{
		// -1 means the step has not been loaded yet; a missing key reads as step 0.
		if(currentStep == -1)
		{
			currentStep = PlayerPrefs.GetInt("Task_" + taskId + "_Step", 0);
		}
		return currentStep;
	}
	private void EnterStarsRanking()
	{
		// Acts only from step 0 with valid time. Step 4 marks a request in flight, so repeated
		// calls do nothing until the callback runs.
		if (GetTaskStep() == 0 && SaTime.Current.IsTimeValid)
		{
			SetTaskStep(4);
			if (GetUsingNewVersion())
			{
				if (UITasksMgr.GetInstance().GetIsFirstTermlyTask())
				{
					UITasksMgr.GetInstance().SetIsFirstTermlyTask(false);
					SaStaRecord.OnEventOpenStarRank1st();
				}
				// Subscribes before the request so the result is not missed. The stored open level
				// is what later leaderboard2 queries use.
				SaActivityMgr.Instance.eventEnterActivity += EnterStarRankingDone;
				SetOpenLevel(SaGameConfig.GetStarsLeaderboardOpenLevel());
				SaActivityMgr.Instance.EnterStarActivity2(SaGameConfig.GetStarsLeaderboardOpenLevel(), SaGameConfig.GetStarsLeaderboardDuration(), 0);
			}
			else
			{
				SaActivityMgr.Instance.eventEnterActivity += EnterStarRankingDone;
				SaActivityMgr.Instance.EnterStarActivity(SaGameConfig.GetStarsLeaderboardOpenLevel(), 0);
			}
		}
	}
	private void EnterStarRankingDone(bool succeed,string activityId, SaActivityInfo info)
	{
		// Unsubscribes at once, so each enter attempt is handled a single time.
		SaActivityMgr.Instance.eventEnterActivity -= EnterStarRankingDone;
		if (succeed)
		{
			if (GetUsingNewVersion())
			{
				SaStaRecord.OnEnterActivity(SaStaRecord.ELeaderBoardActivityType.e201_StarTournament202509,
				UITasksMgr.GetInstance().GetTaskFinishedTimes(taskId) + 1,
				SaGameConfig.GetStarsLeaderboardDuration() * 60,
				UIUserDatasMgr.getMaxStageLevel());
			}
			if (SaTime.Current.IsTimeValid)
			{
				SetAcceptedLevel(UIUserDatasMgr.getMaxStageLevel());
				SetTaskStep(1);
				// The activity's end time becomes the countdown fire date that OnUpdateTime
				// compares against.
				UITasksMgr.GetInstance().SetCountDownFireDate(this.taskId, info.endTime);
				if (eventSucceed != null)
				{
					eventSucceed(info.rank);
				}
				if (this.eventRefreshCountDown != null)
				{
					this.eventRefreshCountDown();
				}
			}
			else
			{
				SetAcceptedLevel(UIUserDatasMgr.getMaxStageLevel());
				// Without valid time the entry is kept, but waits in step 5.
				SetTaskStep(5);
				UITasksMgr.GetInstance().SetCountDownFireDate(this.taskId, info.endTime);
			}
			if (GetUsingNewVersion())
			{
				UITasksMgr.GetInstance().SetupTermlyTaskBonusNotification(taskId, GetBonusNotificationText());
				int nextTaskId = UITasksMgr.GetInstance().GetNextTermlyTaskId();
				string content = (UITasksMgr.GetInstance().GetTaskById(nextTaskId) as UITermlyTask).GetOpenNotificationText();
				// Schedules the end-of-task notification, plus the next termly task's opening
				// notification at this task's fire date, cast to int.
				UITasksMgr.GetInstance().SetupTermlyTaskOpenNotification(nextTaskId, (int)UITasksMgr.GetInstance().GetCountDownFireDate(taskId), content);
			}
		}
		else
		{
			// A failed entry returns to step 0 so it can be tried again.
			SetTaskStep(0);
		}
	}
	private void SetUsingNewVersion(bool b)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_UsingNewVersion", b ? 1 : 0);
		SaAppMgr.SavePrefs();
	}
	public void SetCollectBonusInner(int rank, bool bPromote)
	{
		// Step 3 makes the map button destroy itself. The task's notifications are then cleared
		// and the task is reported completed.
		SetTaskStep(3);
		UITasksMgr.GetInstance().ClearTermlyTaskBonusNotifications(taskId);
		UITasksMgr.GetInstance().SetTaskIsFinished(taskId, false);
		UITasksMgr.GetInstance().OnTermlyTaskCompleted(taskId, bPromote);
		if (UITaskStarsRanking.Current.GetUsingNewVersion())
		{
			SaStaRecord.OnActivityAward(SaStaRecord.ELeaderBoardActivityType.e201_StarTournament202509, UITasksMgr.GetInstance().GetTaskFinishedTimes(UITaskStarsRanking.Current.taskId), rank, UIUserDatasMgr.getMaxStageLevel());
		}
	}
	private void EventServerTimeCallback(bool succeed, double timestamp)
	{
		// Resumes a parked countdown as soon as server time arrives and checks it immediately. The
		// launch wait flag is cleared whatever the result.
		if (succeed && this.GetTaskStepInner() == 5)
		{
			SetTaskStep(1);
			OnUpdateTime();
		}
		isAppLaunchNotificationWaitingForLoad = false;
	}
	private void SetLastCollections(int num)
	{
		// Keeps the in-memory copy and the stored value in step.
		lastcollections = num;
		PlayerPrefs.SetInt("Task_" + taskId + "_LastCollections", num);
		SaAppMgr.SavePrefs();
	}
	public static void TryToEnterStarsRanking()
	{
		Current.EnterStarsRanking();
	}
	public static int GetTaskStep()
	{
		return Current.GetTaskStepInner();
	}
	public static float GetCountDown()
	{
		// Reads the remaining time for id 2003 from the task manager rather than through Current.
		float t = UITasksMgr.GetInstance().GetTaskRemainTimesReal(2003, true);
		return t;
	}
	public static void SetCollectBonus(int rank = 0, bool bPromote = false)
	{
		Current.SetCollectBonusInner(rank, bPromote);
	}
	public bool GetUsingNewVersion()
	{
		// A missing key counts as the old version until OnAccept sets it.
		return PlayerPrefs.GetInt("Task_" + taskId + "_UsingNewVersion", 0) == 1 ? true : false;
	}
	public string GetBonusNotificationText()
	{
		return PushInfo.PushCollectStarEnd();
	}
	public int GetLastCollections()
	{
		// Lazily loaded, with -1 meaning not loaded yet.
		if(lastcollections == -1)
		{
			lastcollections = PlayerPrefs.GetInt("Task_" + taskId + "_LastCollections", 0);
		}
		return lastcollections;
	}
	protected void SetIsFirstCollections(bool b)
	{
		PlayerPrefs.SetInt("Task_"+ taskId+"_IsFirstCollections",b?1:0);
		SaAppMgr.SavePrefs();
	}
	public bool GetIsFirstCollections()
	{
		// Defaults to true, so the first collection opens the ranking panel until
		// SetIsFirstCollections(false) is called.
		return PlayerPrefs.GetInt("Task_" + taskId + "_IsFirstCollections", 1) == 1 ? true : false;
    }
}

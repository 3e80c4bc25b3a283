/*
 * Runs a repeatable crown collection task (id 1000). Completing a gold level awards one crown,
 * once per level, and crowns pay for lucky wheel spins whose cost comes from a config list indexed
 * by completed spins. At game start a first play holds a temporary crown and, from level 5, a
 * crown tip is shown. At level end, crowns are awarded and the chapter leaderboard may appear. On
 * return to the map the level button animates, and the first time the crowns match the target the
 * player is guided to the wheel button. Each UI step ends by invoking the matching show callback
 * field.
 */
using UnityEngine;
using System.Collections.Generic;

using DG;

public class UITaskCollectCrowns : UIEventTask {

	/// <summary>
	/// Set by LevelCompletedProcess, reported through hasEndMajorBonusUI and GetShowCrownInGameEnd,
	/// and reset in OnStart.
	/// </summary>
	private bool needShowBonusUI = false;

	/// <summary>
	/// True when this return to the map should end by pointing at the wheel button instead of
	/// finishing directly.
	/// </summary>
	private bool showFirstOpenCrown = false;
	
	/// <summary>
	/// Clone of the task button placed over the black panel during wheel guidance; OnClickStart
	/// destroys it.
	/// </summary>
	private GameObject mapButton;
	private GameObject BlackPanel;
	
    public UITaskCollectCrowns() {
        taskId          = 1000;
        taskName        = "CollectCrowns";
        taskMinLevel    = 1;
        isRepeat        = true;
        taskBackToMapProgressPriority = 1001;
    }
	
	public static UITaskCollectCrowns Current {
        get {
            return UITasksMgr.GetInstance().GetTaskById(1000) as UITaskCollectCrowns;
        }
    }

    public override void OnStart() {
        currentTaskButton = null;
        needShowBonusUI = false;
        showFirstOpenCrown = false;

        mapButton = null;
		BlackPanel = null;
    }	

	/// <summary>
	/// Crown flight animations apply only from max stage level 5 upward.
	/// </summary>
	public bool hasFlyCrown () {
		return UIUserDatasMgr.getMaxStageLevel () >= 5 ? true : false;
	}
	
    public override bool hasTaskButtonInMap {
        get {
            return (UIUserDatasMgr.getMaxStageLevel() >= taskMinLevel);
        }
    }

    /// <summary>
    /// Shows the back-to-map step while a level-up process is pending and the button for the level
    /// below the max level has not been flagged as transformed.
    /// </summary>
    public override bool hasBackToMapProgressUI {
        get {
            bool showLevelUpProcess = UIUserDatasMgr.GetShowLevelUpProcess();
            if(showLevelUpProcess) {
                int maxLevel  = UIUserDatasMgr.getMaxStageLevel() - 1;
                return !GetIsPresentButtonTransform(maxLevel);
            }
            return false;
        }
    }

	public override bool hasGameStartTargetUI {
		get {
			int currentStageLevel = UIUserDatasMgr.GetCurrentStageLevel();
			if (currentStageLevel == 1) {//第一关不需要进入关卡消耗皇冠
				return false;
			}
			// Later levels show the start target only on a first play, which matches the temporary
			// crown added in DoGameStartInit.
			if (UIUserDatasMgr.GetLevelIsFirstPlay(currentStageLevel)) {
				return true;
			}
			else{
				return false;
			}
		}
	}

    public override bool hasEndMajorBonusUI {
        get {
            return needShowBonusUI;
        }
    }

    public override bool hasTempItemsInGame {
        get {
            return (true);
        }
    }
    public override bool hasTaskProgressInGame {
        get {
            return (true);
        }
    }

    public override GameObject GenTaskButtonInMap() {
        currentTaskButton = base.GenTaskButtonInMap ();
		return currentTaskButton;
	}

    public override void DoBackToMapInit() {
		int currentLevel = UIUserDatasMgr.GetCurrentStageLevel();
        int maxLevel  = currentLevel;
		bool isShowLevelUpProcess = UIUserDatasMgr.GetShowLevelUpProcess ();
		TaskMapPanel mapPanel = GameObject.Find ("GameLogic").GetComponent<TaskMapPanel> ();
		GameObject btn = mapPanel.GetNeedButton (maxLevel);
		// The wheel guidance happens once: only when the stored crowns equal the current target
		// exactly and the global WheelIsFirstShow flag is still set.
		if (GetRemainderCrowns() == GetCrownTarget() && GetIsFirstShowWheel()) {
			SetNotFirstShowWheel ();
			showFirstOpenCrown = true;
		} else {
			// Otherwise the guiding finger child on the map button is hidden if it exists.
			if (currentTaskButton.transform.Find ("Finger")) {
				GameObject finger = currentTaskButton.transform.Find ("Finger").gameObject;
				finger.SetActive (false);
			}
			showFirstOpenCrown = false;
		}
		TaskButtonSet taskButtonSet = null;
		if (btn != null) {
			taskButtonSet = btn.GetComponent<TaskButtonSet> ();
		}
		if (taskButtonSet != null) {
			if (isShowLevelUpProcess || taskButtonSet.addStar != 0) {
				if (isShowLevelUpProcess && !GetIsPresentButtonTransform (maxLevel) && btn != null) {
					// A level that had no stars before this run (star minus addStar is 0) starts
					// without its crown so the crown can fly in. Otherwise the crown is shown if
					// the level has gold.
					if (taskButtonSet.star - taskButtonSet.addStar == 0 && hasFlyCrown()) {
						taskButtonSet.SetCrownState (false);
					} else if (taskButtonSet.hasGold) {
						taskButtonSet.SetCrownState (true);
					} else {
						taskButtonSet.SetCrownState (false);
					}
					// Tells the map button to show the crown count minus one in its Start, which
					// is the value before the flying crown lands.
					if (currentTaskButton != null && taskButtonSet.hasGold && hasFlyCrown()) {
						currentTaskButton.GetComponent<UITaskCollectCrownsButton> ().isUpdate = true;
					}
				}
			}
		}
    }
    
    /// <summary>
    /// Finishes at once when the current level has no button or no crown flight applies. Otherwise
    /// the gold-king change plays and continues in CrownFlyToButton.
    /// </summary>
    public override void ShowBackToMapProgressUI (UITask.TaskProcessFinishedCallback finishedCallback) {
        base.ShowBackToMapProgressUI (finishedCallback);
		TaskMapPanel mapPanel = GameObject.Find ("GameLogic").GetComponent<TaskMapPanel>();
		TaskMapLogic mapLogic = GameObject.Find ("GameLogic").GetComponent <TaskMapLogic>();
		GameObject btn = mapPanel.GetNeedButton (UIUserDatasMgr.GetCurrentStageLevel());
		if (btn == null) {
			finishedCallback ();
			return;
		}
		TaskButtonSet taskButtonSet = btn.GetComponent<TaskButtonSet> ();
		if (taskButtonSet.hasGold && UIUserDatasMgr.GetShowLevelUpProcess () && hasFlyCrown()) {
			taskButtonSet.SetButtonChangeToGoldKing (CrownFlyToButton);
		} else {
			finishedCallback ();
		}
    }

	private void CrownFlyToButton () {
		TaskMapPanel mapPanel = GameObject.Find ("GameLogic").GetComponent<TaskMapPanel>();
		GameObject btn = mapPanel.GetNeedButton (UIUserDatasMgr.GetCurrentStageLevel());
		TaskButtonSet taskButtonSet = btn.GetComponent<TaskButtonSet> ();
		// In the normal case the step finishes before the crown moves. On the first wheel unlock,
		// GuidancePointWheelButton is passed instead, so the step finishes only once the cloned
		// button is used.
		if (!showFirstOpenCrown && hasFlyCrown()) {
			ShowBackToMapProgressUIFinished ();
			taskButtonSet.WhereaBouts (null);
		} else {
			showFirstOpenCrown = false;
			taskButtonSet.WhereaBouts (GuidancePointWheelButton);
		}
		
	}
	
	/// <summary>
	/// Dims the map and hands the panel to the real button so a click there destroys it. The button
	/// is cloned onto the canvas at the same position with an animated finger. The clone's call2
	/// removes the clone on click, and its call finishes the back-to-map step after the wheel panel
	/// reports back.
	/// </summary>
	private void GuidancePointWheelButton() {
		BlackPanel = SaUIMgr.Current.showBackPanel ();

		UITaskCollectCrownsButton buttonScript = currentTaskButton.GetComponent<UITaskCollectCrownsButton> ();
		buttonScript.backPanel = BlackPanel;
		
		BlackPanelShowAni blackShowAni = BlackPanel.GetComponent<BlackPanelShowAni>();
		blackShowAni.ShowAnimation();

		mapButton = Object.Instantiate (currentTaskButton.gameObject);
		mapButton.transform.SetParent(CRScaleCanvas.Canvas, false);
		mapButton.transform.position = currentTaskButton.transform.position;
		GameObject finger = mapButton.transform.Find ("Finger").gameObject;
		TaskMapLogic.Current.ShowObjAni(finger);
		UITaskCollectCrownsButton button = mapButton.GetComponent<UITaskCollectCrownsButton>();
		button.call = ButtonCall;
		button.call2 = OnClickStart;
	}

	private void OnClickStart () {
		Object.Destroy (mapButton.gameObject);
		mapButton = null;
	}

	private void ButtonCall() {
		ShowBackToMapProgressUIFinished ();
	}

	private void ShowBackToMapProgressUIFinished() {
        showBackToMapProgressUICallback();
    }

    public override void ShowGameStartTargetUI (UITask.TaskProcessFinishedCallback finishedCallback) {
        base.ShowGameStartTargetUI (finishedCallback);
		// Below level 5 (GetCrownLeaderboardStartLevel) the step completes without a tip.
		if (UIUserDatasMgr.GetCurrentStageLevel () >= GetCrownLeaderboardStartLevel ()) {
			SaUIMgr.Current.ShowGetCrownTipPannel(ShowGameStartTargetUIFinished);			
		} else {
			showGameStartTargetUICallback();
		}
    }

    private void ShowGameStartTargetUIFinished() {
        showGameStartTargetUICallback();
    }

	public override void ShowEndMajorBonusUI (UITask.TaskProcessFinishedCallback finishedCallback){
		base.ShowEndMajorBonusUI (finishedCallback);
		if (UIUserDatasMgr.GetCurrentStageLevel () >= GetCrownLeaderboardStartLevel ()) {//现有等级为5级以上才显示结算榜
			SaRank[] chapterLeaderboardCache	= SaFBData.Current.GetChapterLeaderboardCache(UIUserDatasMgr.GetStageIdByLevel(UIUserDatasMgr.GetCurrentStageLevel()));
			if (chapterLeaderboardCache != null && chapterLeaderboardCache.Length > 0)
			{
				// This user's rank in the cached chapter board. It stays -1 when the user is
				// absent, which still passes the display check below.
				int index = -1;
				string uid	= SaFBData.Current.Account.UserId;
				for (int i = 0; i < chapterLeaderboardCache.Length; i ++)
				{
					if (uid.Equals(chapterLeaderboardCache[i].uid))
					{
						index = chapterLeaderboardCache[i].rank;
						break;
					}
				}
				if (index > GetCrownLeaderboardDisplayRank())
				{
					ShowEndMajorBonusUIFinished ();
				}
				else
				{
					// An out-of-range stored index is replaced by the last entry. For example,
					// with 50 cached ranks and index -1 it becomes 49, and the dialog receives 50.
					if(UIUserDatasMgr.oldChapterLeaderIndex < 0 || UIUserDatasMgr.oldChapterLeaderIndex > chapterLeaderboardCache.Length) {
						UIUserDatasMgr.oldChapterLeaderIndex  = chapterLeaderboardCache.Length - 1;
					}
					SaUIMgr.Current.ShwoCrownRanking(chapterLeaderboardCache,UIUserDatasMgr.oldChapterLeaderIndex + 1,CloseChapterLeaderboard);
				}
			}else{
				ShowEndMajorBonusUIFinished ();
			}
		}
		else{
			ShowEndMajorBonusUIFinished ();
		}
		
	}

	private void CloseChapterLeaderboard(UIDialog dialog, string button) {
		ShowEndMajorBonusUIFinished ();
	}
	
	private void ShowEndMajorBonusUIFinished() {
        showEndMajorBonusUICallback();
    }
    
    public bool GetShowCrownInGameEndInner() {
       return needShowBonusUI;
    }

	/// <summary>
	/// Temporary crowns are cleared at every start. A first play of the level holds one crown
	/// during the game, which GetTempItemsInGame and GetTaskProgressItemNum report.
	/// </summary>
	public override void DoGameStartInit() {
        UITasksMgr.GetInstance().ClearTempTaskItems (UITaskItem.Crown);
        int currentLevel = UIUserDatasMgr.GetCurrentStageLevel ();
        if (UIUserDatasMgr.GetLevelIsFirstPlay (currentLevel)) {
            UITasksMgr.GetInstance ().AddTempTaskItems (UITaskItem.Crown, 1);
        }
	}

	/// <summary>
	/// Awards one permanent crown the first time a gold level is completed; the per-level flag
	/// keyed by taskName blocks repeats.
	/// </summary>
	public override void LevelCompletedProcess() {
		int currentLevel = UIUserDatasMgr.GetCurrentStageLevel();
		bool isShowGold = UIUserDatasMgr.getGoldByLevel(currentLevel);
		if(isShowGold && !GetIsRecivedGoldByLevel(currentLevel)) {
			UITasksMgr.GetInstance ().AddTaskItems (UITaskItem.Crown, 1);
			SetIsRecivedGoldByLevel (currentLevel);
            needShowBonusUI = true;
		}else {
			needShowBonusUI = false;
		}
	}

    public override void GetTempItemsInGame(out UITaskItem tempItem, out int count) {
        tempItem = UITaskItem.Crown;
        count = UITasksMgr.GetInstance ().GetTempTaskItemsCount (UITaskItem.Crown);
    }

	public override Sprite GetTaskIcon() {
		return UITasksData.GetInstance().GetTaskIconByTaskName(taskName);
	}

    public override Sprite GetTaskProgressItemIcon() {
        return UITasksData.GetInstance().GetTaskProgressIconByTaskItem(UITaskItem.Crown);
    }

    public override int GetTaskProgressItemNum()
    {
        return UITasksMgr.GetInstance().GetTempTaskItemsCount(UITaskItem.Crown);
    }

	private void SetIsRecivedGoldByLevel(int level){
		PlayerPrefs.SetInt("Task_" + taskName + "_Level_" + level + "_RecivedGold", 1);
		SaAppMgr.SavePrefs();
	}

	private bool GetIsFirstShowWheel() {
		// This key is global and not scoped to the task or the level.
		int isFirst = PlayerPrefs.GetInt ("WheelIsFirstShow", 1);
		return isFirst == 1 ? true : false;
	}

	private void SetNotFirstShowWheel() {
		PlayerPrefs.SetInt ("WheelIsFirstShow", 0);
		SaAppMgr.SavePrefs ();
	}

	private bool GetIsRecivedGoldByLevel(int level) {
		int isRecivedGold = PlayerPrefs.GetInt("Task_" + taskName + "_Level_" + level + "_RecivedGold", 0);
		return isRecivedGold == 1 ? true : false;
	}

	private void SetIsPresentButtonTransform(int level) {
		PlayerPrefs.SetInt("Task_" + taskName + "_Level_" + level + "_PresentButtonTransform", 1);
		SaAppMgr.SavePrefs();
	}

	private bool GetIsPresentButtonTransform(int level) {
		int isPresentButtonTransform = PlayerPrefs.GetInt("Task_" + taskName + "_Level_" + level + "_PresentButtonTransform", 0);
		return isPresentButtonTransform == 1 ? true : false;
	}

	public static int GetRemainderCrowns() {
		return UITasksMgr.GetInstance ().GetTaskItemsCount (UITaskItem.Crown);
	}

	public static int GetCrownTarget() {// 获得当前大转盘需要的皇冠数目
		int times = UITasksMgr.GetInstance ().GetTaskFinishedTimes (1000);
		List<int> crowns = SaGameConfig.GetCrownsTargets ();
		// Targets are clamped to the last entry: with targets 10, 20, 30 and five spins done, the
		// target is 30.
		if (times >= crowns.Count) {
			return  crowns[crowns.Count -1];
		}
		return crowns[times];
	}

	public int GetCrownCollectedTimes() {// 获得大转盘已经印证的次数
		return UITasksMgr.GetInstance ().GetTaskFinishedTimes (taskId);
	}

	public int GetCrownTargetOfTimes(int times) {//获得指定次数需要的皇冠数目

		List<int> crowns = SaGameConfig.GetCrownsTargets();
		if (times >= crowns.Count) {
			return  crowns[crowns.Count -1];
		}
		return crowns[times];
		
	}

	public static bool GetCrownBonusIsReady() {// 是否收集够皇冠
		int remainderCrowns = UITasksMgr.GetInstance().GetTaskItemsCount (UITaskItem.Crown);
		return remainderCrowns >= GetCrownTarget () ? true : false;
	}

	public static void SetCrownBonusIsCollect() {// 开始转大转盘
		// The amount removed is the target for the current spin count, which is evaluated before
		// SetTaskIsFinished runs.
		UITasksMgr.GetInstance().DeleteTaskItem (UITaskItem.Crown, GetCrownTarget ());
		UITasksMgr.GetInstance ().SetTaskIsFinished (1000, false);
	}

	public static List<BrPropId> GetCrownBonus() {//刷新道具种类，记录道具个数
		List<int> index;
		List<int> nums;
		List<int> weight;
		// The first four spins (0 to 3 completed) use the first bonus table and later spins use
		// the second. The three methods below make the same choice, so they describe one table
		// while the count is unchanged.
		if (UITasksMgr.GetInstance ().GetTaskFinishedTimes (1000) < 4) {
			SaGameConfig.GetCrownsBonus1st (out index, out nums, out weight);
		} else {
			SaGameConfig.GetCrownsBonus2nd (out index, out nums, out weight);
		}
		List<BrPropId> propIds = new List<BrPropId>();
		foreach (int i in index) {
			propIds.Add ((BrPropId)i);
		}
		return propIds;
	}

	public static List<int> GetCrownBonusNums() {//刷新道具种类，记录道具个数
		List<int> index;
		List<int> nums;
		List<int> weight;
		if (UITasksMgr.GetInstance ().GetTaskFinishedTimes (1000) < 4) {
		
			SaGameConfig.GetCrownsBonus1st (out index, out nums, out weight);
		} else {
			SaGameConfig.GetCrownsBonus2nd (out index, out nums, out weight);
		}
		return nums;
	}

	public static int GetCrownBonusIndex() {//按权重概率抽取道具种类下标

		List<int> index;
		List<int> nums;
		List<int> weight;
		if (UITasksMgr.GetInstance ().GetTaskFinishedTimes (1000) < 4) {
			SaGameConfig.GetCrownsBonus1st (out index, out nums, out weight);
		} else {
			SaGameConfig.GetCrownsBonus2nd (out index, out nums, out weight);
		}
		// Expands the weights into repeated indices. Weights 2 and 1 give 0, 0, 1, and
		// Random.Range over 0 to 3 (upper bound exclusive) picks index 0 two times in three. At
		// least one weight must be positive.
		List<int> weights = new List<int> ();
		for (int i = 0; i != weight.Count; i++) {
			for (int j = weight [i], k = 0; k != j; k++) {
				weights.Add (i);
			}
		}
		int indexOfIndex = UnityEngine.Random.Range(0, weights.Count);
		var influenceIndex = weights [indexOfIndex];
		return influenceIndex;
	}

	public static int GetCrownLeaderboardStartLevel() {//排行榜开始显示展示层级
		return 5;
	}

	
	public static int GetCrownLeaderboardMaxCell() {//排行榜数据最大缓存数量
		return 100;
	}
	
	public static int GetCrownLeaderboardDisplayRank() {//排行榜展示上限
		return 100;
	}

	public static bool GetShowCrownInGameEnd() {
        // Reads through Current, so a task must be registered under id 1000.
        var sta = Current;
        return sta.GetShowCrownInGameEndInner();
    }
}

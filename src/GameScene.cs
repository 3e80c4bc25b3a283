/*
 * Drives a level's UI flow around the game. Awake sizes the bottom bar and content area for the ad
 * height and iPhone X padding, then OnEnter starts a chain of panels in which each panel's
 * callback calls the next step, ending in EnterGame. The fail, pause and success paths branch on
 * play mode: TimeScore and DropCollect use the classic panels, while other modes run the task flow
 * with hearts, saved level data, bonus panels and a move to the map or the next level. starNum,
 * scoreNum and bFirstPlay carry results from ShowSuccess to ShowGameRecord. Leaderboard fetches
 * are chained through SaFBData events; each handler removes itself, and OnDestroy removes any that
 * are left.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using DG;
using UnityEngine.UI;

public class GameScene : MonoBehaviour, LoadingTransitionDelegate
{
	public Text gameStatusText;
	public Button settingButton;
	public Button failButton;
	public Button successButton;
	public Button nextStepButton;

	/// <summary>
	/// Read by NextStepTest. Only ShowGameRecord assigns it, setting it to "ShowTaskMinorBonus".
	/// </summary>
	private string nextStep;

	public GameObject bottomBar;
	public GameObject uiContent;
	/// <summary>
	/// Star count picked at random in ShowSuccess and passed to the score panel.
	/// </summary>
	private int starNum;
	private int scoreNum;                     //(游戏成功时)临时保存的本次得分

	/// <summary>
	/// Kept here because EnterGame, OnQuitConfirm and RetainGiveUp set the stored first-play flag
	/// to false, while ShowSuccess and ShowGameRecord still need the value from when the level was
	/// loaded.
	/// </summary>
	private bool bFirstPlay;

	private void Start()
	{
		int level = UIUserDatasMgr.GetCurrentStageLevel();
		// The field is only ever set to true here, so it stays at its default of false when the
		// level has been played before.
		if(UIUserDatasMgr.GetLevelIsFirstPlay(level)) {
			bFirstPlay = true;
		}

		UITasksMgr.GetInstance().DoGameStartInit();
	}

	private void Awake()
	{
		bool hasAd = false;;
		hasAd = false;

		// The bar is sized to the ad height, and the content's bottom offset is set to the same
		// value so the content sits above the bar.
		float fAdHeight = DDJni.GetAdHeight();
		RectTransform rectTransform = bottomBar.GetComponent<RectTransform>();
		if(null != rectTransform) {
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, fAdHeight);
		}
		rectTransform = uiContent.GetComponent<RectTransform>();
		if(null != rectTransform) {
			rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, fAdHeight);
		}
			
		// yHeight is read before the iPhone X padding is added, so hiding the bar later takes back
		// only the ad height. With an ad height of 50 and padding of 34, the content offset goes
		// 50, then 84, then 34 after hiding.
		float yHeight = bottomBar.GetComponent<RectTransform>().sizeDelta.y;
		//IphoneX比较特殊，有额外的安全区
		if(DDJni.IsIphoneX()) {
			Rect safetyArea = DDJni.GetSafetyArea(true);
			// The inset is the canvas height minus the safe rect's yMax, truncated to int. For
			// example, 812 − 778 gives 34, which is added to the bar height and to the content's
			// bottom offset.
			int downHeight = (int)(Utils.GetCanvasSize().y - safetyArea.yMax);

			rectTransform = bottomBar.GetComponent<RectTransform>();
			if(null != rectTransform) {
				rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + downHeight);
			}
			rectTransform = uiContent.GetComponent<RectTransform>();
			if(null != rectTransform) {
				rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, rectTransform.offsetMin.y + downHeight);
			}
		}

		if(!hasAd) {
			//不能展示Ad的情况下. 广告栏隐藏下移bottomBar与内容区
			bottomBar.SetActive(false);
			RectTransform contentRect = uiContent.GetComponent<RectTransform>();
			if(null != contentRect) {
				// Hiding the bar moves the content's bottom edge down by yHeight, giving the ad
				// space back to the content.
				contentRect.offsetMin = new Vector2(contentRect.offsetMin.x, contentRect.offsetMin.y - yHeight);
			}
		}else {
			//关卡内显示
			string adToken = DGSta.GetToken(SaStaAdPosition.GameControl, UIUserDatasMgr.getMaxStageLevel());
			SaAdManagers.ShowBanner(true, false, adToken);
		}

		// Stores this scene's content area as the static DG.UIDialog parent. It stays set until
		// something else assigns it.
		DG.UIDialog.currentParent = uiContent.transform;
	}

	/// <summary>
	/// 加载进来,场景过渡完成之后的回调
	/// </summary>
	public void OnEnter()
	{
		ShowTarget();
	}

	/// <summary>
	/// 通过上一个界面传过来的参数决定下一步
	/// </summary>
	/// <param name="next">Next.</param>
	public void NextStepTest(string next)
	{
		// Before ShowGameRecord runs, nextStep is null, so calls do nothing. A value that matches
		// none of the four names also does nothing.
		if(nextStep == null) {
			return;
		}

		if(nextStep == "ShowGameRecord") {
			ShowGameRecord();
		}else if(nextStep == "ShowTaskMajorBonus") {
			ShowTaskMajorBonus();
		}else if(nextStep == "ShowTaskMinorBonus") {
			ShowTaskMinorBonus();
		}else if(nextStep == "BackToGame") {
			BackToGame();
		}
	}


	/// <summary>
	/// 显示本关卡的分数目标
	/// 如果本关是通关剧情引导关,显示通关剧情动画.
	/// 如果后续还有龙和小怪的任务在进行. 显示分步动画;
	/// </summary>
	private void ShowTarget()
	{
		gameStatusText.text = "游戏准备中...";
		settingButton.gameObject.SetActive(false);
		failButton.gameObject.SetActive(false);
		successButton.gameObject.SetActive(false);
		nextStepButton.gameObject.SetActive(false);

		// A heart is spent when the level starts; ShowSuccess gives one back with WinAddOneHeart
		// on a task-mode win.
		UIUserDatasMgr.GetInstance().ReduceOneHeart();

		// Starts the start-up chain: the target panel calls ShowTaskPreIntro, which calls
		// ShowTools, which runs EnterGame two seconds later.
		SaUIMgr.Current.ShowGameTargetPannel(ShowTaskPreIntro);
	}

	/// <summary>
	/// 游戏预引导
	/// </summary>
	private void ShowTaskPreIntro()
	{
		UITasksMgr.GetInstance().ShowTaskPreIntro(ShowTools);
	}

	/// <summary>
	/// 显示道具栏
	/// </summary>
	private void ShowTools()
	{
		gameStatusText.text = "准备游戏道具...";
		// Invoke finds the method by its name string, so renaming EnterGame would silently stop
		// the game from starting.
		Invoke("EnterGame", 2);
	}
		

	/// <summary>
	/// 游戏开始
	/// </summary>
	private void EnterGame()
	{
		gameStatusText.text = "游戏中";
		settingButton.gameObject.SetActive(true);
		failButton.gameObject.SetActive(true);
		successButton.gameObject.SetActive(true);

		int currentLevel = UIUserDatasMgr.GetCurrentStageLevel();
		// Marks the level as played as soon as play begins; bFirstPlay keeps the earlier value for
		// this run.
		UIUserDatasMgr.SetLevelIsFirstPlay(currentLevel, false);
	}


	/// <summary>
	/// Shows the pause.
	/// </summary>
	public void ShowPause()
	{
		// In the classic modes the pause panel gets three callbacks: resume does nothing, the
		// second reloads the game scene and the third goes to the lobby. Other modes open the quit
		// flow instead.
		if(UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.TimeScore 
			|| UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.DropCollect) {
			//经典模式显示经典模式的暂停界面
			SaUIMgr.Current.showPausePanel(
				() => {
			},
				() => {
				BridgeMgr.Instance.GameBridgeImp.LoadGameScene();
			},
				() => {
				BridgeMgr.Instance.UIBridgeImp.GotoLobby();
			}
			);
		}else {

			ShowQuit();
		}
	}


	/// <summary>
	/// Shows the quit.
	/// </summary>
	public void ShowQuit()
	{
		SaUIMgr.Current.showLoadOutPanel(
			onEndGame,
			null
		);
	}

	/// <summary>
	/// On end game.
	/// </summary>
	private void onEndGame()
	{
		//退关逻辑
		OnQuitConfirm();
	}

	/// <summary>
	/// 退关逻辑
	/// </summary>
	public void OnQuitConfirm()
	{
		int level = UIUserDatasMgr.GetCurrentStageLevel();
		// Quitting also clears first-play, then opens the retry panel with true as its third
		// argument, where RetainGiveUp passes false.
		UIUserDatasMgr.SetLevelIsFirstPlay(level, false);

		SaUIMgr.Current.ShowGameRetryPannel(
			ReplayPlayOn,
			ReplayGiveUp,
			true
		);
	}


	/// <summary>
	/// 游戏失败的逻辑
	/// </summary>
	public void ShowFail()
	{
		if(UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.TimeScore 
			|| UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.DropCollect) {
			//经典模式显示经典模式的续命界面
			SaUIMgr.Current.ShowContinueClassicPanel(
				delegate {
				// Both classic continue callbacks report Continue to the game bridge with a reborn
				// type's name: NoReborn for the first, and the chosen BrRebornType for the second.
				BridgeMgr.Instance.GameBridgeImp.OnUIEvent (BrUIEvent.Continue, BrRebornType.NoReborn.ToString ());
			},
				(BrRebornType val) => {
				BridgeMgr.Instance.GameBridgeImp.OnUIEvent (BrUIEvent.Continue, val.ToString ());
			}
			);

		}else {

			// Task mode resets the reborn step to 0 and clears used potions before opening the
			// continue panel.
			UIDatasMgr.GetInstance().SetRebornStep(0);
			UIDatasMgr.GetInstance().ClearUsePotion();

			showContinuePanel();
		}
	}

	private void showContinuePanel()
	{
		SaUIMgr.Current.SetContinueSuccedPanel(
			FailedPlayOn,
			FailedGiveUp
		);
	}

	/// <summary>
	/// 放弃游戏，回到地图界面
	/// </summary>
	public void FailedGiveUp()
	{
		//主线不需要显示二次确认界面直接回到出错界面.
		if(UIUserDatasMgr.GetInstance().HasExitConfirmPannel()) {
			// When an exit confirm is required, its continue choice goes back to the continue
			// panel through RetainPlayOn. Otherwise the give-up runs at once.
			SaUIMgr.Current.ShowExitConfirmPanel(
				RetainPlayOn,
				RetainGiveUp
			);
		}else {
			RetainGiveUp();
		}
	}

	/// <summary>
	/// 失败续命继续玩回调
	/// </summary>
	public void FailedPlayOn()
	{

	}


	/// <summary>
	/// 退关确认界面放弃回调
	/// </summary>
	public void RetainGiveUp()
	{
		// Giving up records the failure with the task manager and clears first-play before
		// offering a retry.
		UITasksMgr.GetInstance().LevelFailedProcess();
		int level = UIUserDatasMgr.GetCurrentStageLevel();
		UIUserDatasMgr.SetLevelIsFirstPlay(level, false);

		SaUIMgr.Current.ShowGameRetryPannel(
			ReplayPlayOn,
			ReplayGiveUp,
			false
		);
	}

	/// <summary>
	/// 退关确认界面继续玩回调,回到失败续命界面
	/// </summary>
	public void RetainPlayOn()
	{
		SaUIMgr.Current.SetContinueSuccedPanel(
			FailedPlayOn,
			FailedGiveUp
		);
	}

	/// <summary>
	/// 失败查看详情界面放弃回调,直接回到地图
	/// </summary>
	public void ReplayGiveUp()
	{
		BridgeMgr.Instance.UIBridgeImp.GotoLobby();
	}

	/// <summary>
	/// 失败查看详情界面继续玩的回调,回到对应关卡的新手引导界面
	/// </summary>
	public void ReplayPlayOn()
	{
		// The retry panel's play-on opens the current level's task panel, whose callback leads to
		// the lobby through ReplayGiveUp.
		SaUIMgr.Current.SetGameTaskFBPanel(
			ReplayGiveUp, 
			UIUserDatasMgr.GetCurrentStageLevel()
		);
	}

	/// <summary>
	/// 游戏成功的逻辑
	/// </summary>
	public void ShowSuccess(bool hasCrown)
	{
		if(UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.TimeScore 
			|| UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.DropCollect) {
			// A classic win saves the score, cast to int, together with the score array under the
			// current mode. The end panel then offers the lobby or a replay.
			int score = (int)BridgeMgr.Instance.GameBridgeImp.GetScore();
			uint[] socres = BridgeMgr.Instance.GameBridgeImp.GetScoreArray();
			UIUserDatasMgr.SaveClassicScore(UIUserDatasMgr.GetInstance().GetPlayMode(), score, socres);

			//经典模式显示经典模式的获胜界面
			SaUIMgr.Current.ShowClassicEndPanel(
				delegate {
				BridgeMgr.Instance.UIBridgeImp.GotoLobby();
			},
				delegate {
				BridgeMgr.Instance.GameBridgeImp.LoadGameScene();
			}
			);
		}else {
			//增加心数
			UIUserDatasMgr.GetInstance().WinAddOneHeart();

			int level = UIUserDatasMgr.GetCurrentStageLevel();
			int maxStageLevel = UIUserDatasMgr.getMaxStageLevel();

			//随机生成星级与分数
			starNum = UnityEngine.Random.Range(1, 3);
			// Unity's integer Random.Range excludes its maximum, so starNum is 1 or 2 and scoreNum
			// falls between 200 and 1499.
			scoreNum = UnityEngine.Random.Range(200, 1500);

			//设置本关第一次进入的金币奖励爆到领奖状态中
			if(bFirstPlay) {
				// The gold reward is only set to claimable on a first clear of the level.
				UIUserDatasMgr.setGoldByLevel(UIUserDatasMgr.GetCurrentStageLevel(), true);
			}

			//调用上传数据到服务器
			OnSaveData();

			////设置本关进度为已经完成,并保存本关的最佳星级与最佳分数
			UIUserDatasMgr.SaveGameLevelData(level, starNum, scoreNum, bFirstPlay);
			UITasksMgr.GetInstance().LevelCompletedProcess();

			//检查是否是通关剧情关
			if(level == maxStageLevel) {
				// maxStageLevel was read before SaveGameLevelData, so this tests whether the level
				// just cleared was the furthest one before this win.
				UITasksMgr.GetInstance().OnLevelUp();
			}

			gameStatusText.text = "YOU WIN!!!";
			settingButton.gameObject.SetActive(false);
			failButton.gameObject.SetActive(false);
			successButton.gameObject.SetActive(false);
			nextStepButton.gameObject.SetActive(true);
			// Success chain: the crown panel leads to ShowTaskMajorBonus, then ShowGameRecord,
			// then ShowTaskMinorBonus or BackToMap, then ShowTasksRecord, then BackToGame.
			ShowWinGetCrown();
		}
	}

	/// <summary>
	/// 显示获得皇冠界面
	/// </summary>
	public void ShowWinGetCrown()
	{
		SaUIMgr.Current.showWinGetCrownPanel(
			ShowTaskMajorBonus,
			false
		);
	}

	/// <summary>
	/// 显示主要任务完成界面
	/// </summary>
	public void ShowTaskMajorBonus()
	{
		UITasksMgr.GetInstance().ShowTaskMajorBonus(ShowGameRecord);
	}

	/// <summary>
	/// 显示本次游戏的分数和星级
	/// </summary>
	public void ShowGameRecord()
	{
		gameStatusText.text = "展示游戏分数和星级";
		nextStep = "ShowTaskMinorBonus";
		SaUIMgr.Current.showGameAccountFBPanel(
			starNum, 
			scoreNum, 
			bFirstPlay,
			ShowTaskMinorBonus,
			BackToMap
		);
	}

	/// <summary>
	/// 显示次要任务完成界面
	/// </summary>
	public void ShowTaskMinorBonus()
	{
		UITasksMgr.GetInstance().ShowTaskMinorBonus(ShowTasksRecord);
	}

	public void ShowTasksRecord()
	{
		UITasksMgr.GetInstance().ShowTaskRecord(BackToGame);
	}

	/// <summary>
	/// 直接回到地图界面
	/// </summary>
	public void BackToMap()
	{
		SaLoadingTransition.GetInstance().TransitionSceneAsync(
			"TaskMap", 
			SaLoadingTransition.TransitionType.LoadingAnimation
		);
	}


	/// <summary>
	/// 游戏成功直接退出本关
	/// 判断下一关是否存在.如果存在,直接去下一关否则回到地图
	/// </summary>
	public void BackToGame()
	{
		// When the max level is above 4, the player goes to the TaskMap scene. Otherwise the
		// current level goes up by one and the game scene reloads; for example, current level 3
		// loads level 4.
		if(UIUserDatasMgr.getMaxStageLevel() > 4) {         //第四关是教学关卡
			SaLoadingTransition.GetInstance().TransitionSceneAsync(
				"TaskMap",
				SaLoadingTransition.TransitionType.LoadingAnimation
			);
		}else {
			UIUserDatasMgr.SetCurrentStageLevel(UIUserDatasMgr.GetCurrentStageLevel() + 1);
			UIUserDatasMgr.SetLastMaxStageLevel(UIUserDatasMgr.getMaxStageLevel());
			BridgeMgr.Instance.GameBridgeImp.LoadGameScene();
		}
	}

	/// <summary>
	/// 获取章节榜,传入stageId
	/// </summary>
	public void OnChapter()
	{
		// The subscription is made before the request, and OnChapterLeaderBoard removes it on the
		// first reply.
		SaFBData.Current.eventChapterLeaderBoard += OnChapterLeaderBoard;
		SaFBData.Current.ChapterLeaderBoard(UIUserDatasMgr.GetStageIdByLevel(UIUserDatasMgr.GetCurrentStageLevel()));
	}

	/// <summary>
	/// 章节榜回掉
	/// </summary>
	void OnChapterLeaderBoard(SaRank[] ranks, int chapterId)
	{
		SaFBData.Current.eventChapterLeaderBoard -= OnChapterLeaderBoard;
	}

	/// <summary>
	/// 关卡数据保存
	/// </summary>
	public void OnSaveData()
	{
		// Only subscribes. The handler removes itself on its first event and, on success, requests
		// the chapter and friend leaderboards.
		SaFBData.Current.eventLevelDataUpdate += OnLevelDataUpdate;
	}

	/// <summary>
	/// 数据保存回调
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	void OnLevelDataUpdate(bool success)
	{
		SaFBData.Current.eventLevelDataUpdate -= OnLevelDataUpdate;
		if (success) {
			OnChapter();
			OnFriendLeaderBoard();
		}
	}

	/// <summary>
	/// 游戏过关后获取好友榜
	/// </summary>
	void OnFriendLeaderBoard ()
	{
		// The friend board is only requested when logged in; its ranks are stored for the
		// end-of-level screen.
		if (SaFBData.Current.IsLogin()) {
			SaFBData.Current.eventFriendLeaderBoard += OnLeaderBoard;
			SaFBData.Current.FridendLeaderBoard();
		}
	}

	/// <summary>
	/// 获取好友榜回调
	/// </summary>
	/// <param name="ranks">Ranks.</param>
	void OnLeaderBoard(SaRank[] ranks)
	{
		SaFBData.Current.eventFriendLeaderBoard -= OnLeaderBoard;
		//保存游戏结算界面的好友排行榜数据
		UIUserDatasMgr.setGameEndlevelRanks(ranks);
	}

	void OnDestroy () 
	{
		// SaFBData.Current can be null at teardown. Removing a handler that was never added is
		// harmless for C# events.
		if (null != SaFBData.Current) {
			SaFBData.Current.eventChapterLeaderBoard -= OnChapterLeaderBoard;
			SaFBData.Current.eventLevelDataUpdate -= OnLevelDataUpdate;
			SaFBData.Current.eventFriendLeaderBoard -= OnLeaderBoard;
		}
	}
}

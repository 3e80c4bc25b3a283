/*
 * Runs the new stars leaderboard task, id 206, on top of UITaskRank. It chooses the panels shown
 * on returning to the map, on app launch, at task start and at task end, and each chain ends in
 * the given finishedCallback. Its constructor sets no collectedItem, it reports no in-game
 * progress, and it takes its progress count from the game bridge's star total. Step 2 from
 * GetTaskStep routes to the new stars ranking panel. The launch callback is kept in
 * showAppLaunchNotificationUICallback for ShowNextTermlyTaskFinished, which nextTaskTimer fires.
 */
using UnityEngine;
using Ixberex;

public class UITaskNewStarsRanking : UITaskRank
{
	public UITaskNewStarsRanking()
	{
		// taskId and rankType hold 206 as a number and as a string, matching the lookup in
		// Current.
		taskId		= 206;
		taskName = "NewStarsRanking";		//参考UISAConfig	NextUITaskType
		rankType = "206";
	}

	public static UITaskNewStarsRanking Current
	{
		get
		{
			return UITasksMgr.GetInstance().GetTaskById(206) as UITaskNewStarsRanking;
		}
	}


	public override void SetTestConfig()
	{
		// Passes 28 to SetConfig directly, where the other ranking tasks pass 1*60*60.
		SetConfig(28);
	}
	//因为背包—新星排行榜足球图标无收集变化（收集新星后，显示数量应该有变化吧，目前背包显示数字是缓存的），
	public override bool hasTaskProgressInGame{
		get{ 
			// Returns false whatever the star count is.
			return false;
		}
	}
	public override void ShowBackToMapProgressUI(TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowBackToMapProgressUI(finishedCallback);
		
		if( GetTaskStep() == 2)
		{
			SaUIMgr.Current.showNewStarsRankingPanel( () => {
				finishedCallback();
			}, false, false);
		}else
		{
			if( GetLastCollections()>0)
			{
				// Read into locals before both are reset, so the flight still shows the old count.
				// Returning to the map again shows no flight unless a new count has been recorded.
				int lastCollections = GetLastCollections();
				bool bShowRankingPanel = GetIsFirstCollections();
				
				SetLastCollections(0);
				SetIsFirstCollections(false);

				TaskMapPanel taskMapPanel = GameObject.Find("GameLogic").GetComponent<TaskMapPanel>();
				var btnPos = taskMapPanel.GetNeedButton(UIUserDatasMgr.GetCurrentStageLevel());
				Vector3 fromPos = Vector3.zero;
				// If the current stage has no button, the icon starts at the world origin.
				if( btnPos!=null)
				{
					fromPos = btnPos.transform.position;
				}
				Vector3 toPos = currentTaskButton.transform.position;

				SaUIMgr.Current.ShowGetCollectBonusFlyIcon( fromPos, toPos, lastCollections, taskName, ()=>{
					currentTaskButton.GetComponent<UITaskNewStarsRankingButton>().StarJump();
					if( bShowRankingPanel)
					{
						SaUIMgr.Current.showNewStarsRankingPanel( () => {
							finishedCallback();
						}, false, false);
					}else{
						finishedCallback();
						
					}
					
				});
			}else
			{
				finishedCallback();
			}
			
		}
	}

	public override void ShowAppLaunchNotificationUI(TaskProcessFinishedCallback finishedCallback)
	{
		// Kept for ShowNextTermlyTaskFinished, which ends this launch later from a timer.
		showAppLaunchNotificationUICallback = finishedCallback;
		
		if( !UITasksMgr.GetInstance().GetStartNotificationShowed(taskId) )
		{
			// Flagged before the panels open, so any later launch goes to the step-2 branch.
			UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);
			
			UITasksMgr.GetInstance().TaskButtonAppear(taskId);
			
			NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 7);
			
			GameObject elementPanelGo = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "starTournament");
			TaskMapLogic taskMapLogic = GameObject.Find("GameLogic").GetComponent<TaskMapLogic>();
			// Throws if GameLogic is absent or lacks TaskMapLogic, or if the asset lacks an Image,
			// because Find and GetComponent then return null.
			elementPanelGo.GetComponent<UnityEngine.UI.Image>().sprite = taskMapLogic.GetFeatureSpriteByName( "ui_xxjs" );
			
			SaUIMgr.Current.showNewElementPanel(newGainInfo, elementPanelGo, currentTaskButton.transform, ()=>{
				EnterTask();
				SaUIMgr.Current.showRankingExplainPanell( RankingExplainPanel.RankingExplainStatus.newstars, () => {
					Ixberex.TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
					finishedCallback();
				});
			});
		}else
		{
			if( GetTaskStep()==2)
			{
				SaUIMgr.Current.showNewStarsRankingPanel( () => {
					// A 0.001-second timer starts the next termly task, rather than the panel's
					// callback starting it directly.
					nextTaskTimer = new SaTimer(0.001f, ShowNextTermlyTaskFinished, false);
					SaTimerMgr.Current.AddTimer(nextTaskTimer);
				}, false, false);
			}
		}
		
	}
	
	SaTimer nextTaskTimer = null;
	public void ShowNextTermlyTaskFinished( SaTimer timer)
	{
		// Invalidating and nulling the timer stops it from firing again. The stored launch
		// callback runs once the next termly task finishes.
		nextTaskTimer.Invalid();
		nextTaskTimer = null;
		
		UITasksMgr.GetInstance().ShowNextTermlyTask( () => {
			showAppLaunchNotificationUICallback();
		});
	}
	
	public override void ShowStartNotificationUI(TaskProcessFinishedCallback finishedCallback)
	{
		//任务面板开始
		base.ShowStartNotificationUI(finishedCallback);
		
		NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 7);
		
		GameObject elementPanelGo = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "starTournament");
		TaskMapLogic taskMapLogic = GameObject.Find("GameLogic").GetComponent<TaskMapLogic>();
		elementPanelGo.GetComponent<UnityEngine.UI.Image>().sprite = taskMapLogic.GetFeatureSpriteByName( "ui_xxjs" );
		
		SaUIMgr.Current.showNewElementPanel(newGainInfo, elementPanelGo, currentTaskButton.transform, ()=>{
			EnterTask();
			
			//有显示过了情况
			if( GetCollections()>0)
			{
				SaUIMgr.Current.showNewStarsRankingPanel( () => {
					Ixberex.TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
					finishedCallback();
				}, false, false);
			}else
			{
				SaUIMgr.Current.showRankingExplainPanell( RankingExplainPanel.RankingExplainStatus.newstars, () => {
					Ixberex.TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
					finishedCallback();
				});
			}
		});
	}

	

	public override void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowEndProgressUI(finishedCallback);

		// Uses the leaderboard cached under "206". When it is empty or missing, no end panel
		// opens.
		SaRank[] ranks = SaActivityMgr.Instance.GetElementLeaderboardCache( taskId.ToString());
		if( ranks==null || ranks.Length==0)
		{
			finishedCallback();
		}else
		{
			SaUIMgr.Current.showNewStarsRankingPanel( () => {
				finishedCallback();
			}, true, false);
		}

	}
	//重写父类方法
	public override int GetTaskProgressItemNum()
	{
		// Replaces the base count with the game bridge's current star total, queried on every
		// call.
		return BridgeMgr.Instance.GameBridgeImp.GetStars();
	}


	//任务结束按钮开始拖倒地图中时候提示的内容
	public override string GetBonusNotificationText()
	{
		return PushInfo.PushCollectStarEnd();
	}

	public override string GetOpenNotificationText()
	{
		return PushInfo.PushCollectStar();
	}
}

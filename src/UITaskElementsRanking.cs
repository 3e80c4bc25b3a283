/*
 * Runs the elements leaderboard task, id 205, on top of UITaskRank. It decides which panels show
 * on returning to the map, on app launch, at task start and at task end, chaining them through
 * callbacks that finally call the given finishedCallback. Step 2 from GetTaskStep routes to the
 * elements ranking panel. Before the new-element panel opens, the loaded ElementsRanking object
 * gets its Image sprite from TaskMapLogic. The launch callback is saved in
 * showAppLaunchNotificationUICallback for ShowNextTermlyTaskFinished, which nextTaskTimer fires.
 */
using UnityEngine;
using Ixberex;

public class UITaskElementsRanking : UITaskRank
{
	public UITaskElementsRanking()
	{
		// taskId and rankType hold 205 as a number and as a string, and both must match the id
		// used by Current.
		taskId	= 205;
		taskName = "ElementsRanking";		//参考UISAConfig	NextUITaskType
		rankType = "205";
		collectedItem = UITaskItem.Elements;
	}

	public static UITaskElementsRanking Current
	{
		get
		{
			return UITasksMgr.GetInstance().GetTaskById(205) as UITaskElementsRanking;
		}
	}

	public override void SetTestConfig()
	{
		SetConfig(1*60*60);
	}

	public override void ShowBackToMapProgressUI(TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowBackToMapProgressUI(finishedCallback);
		// Step 2 opens the ranking panel at once and skips the collection flight.
		if( GetTaskStep() == 2)
		{
			SaUIMgr.Current.showElementsRankingPanel( () => {
				finishedCallback();
			}, false, false);
		}else
		{
			if( GetLastCollections()>0)
			{
				// The count and flag are read into locals and then reset. The flight callback uses
				// the old values, and a second return to the map shows no flight.
				int lastCollections = GetLastCollections();
				bool bShowRankingPanel = GetIsFirstCollections();
				
				SetLastCollections(0);
				SetIsFirstCollections(false);

				TaskMapPanel taskMapPanel = GameObject.Find("GameLogic").GetComponent<TaskMapPanel>();
				var btnPos = taskMapPanel.GetNeedButton(UIUserDatasMgr.GetCurrentStageLevel());
				// Stays at the world origin when the current stage has no button.
				Vector3 fromPos = Vector3.zero;
				if( btnPos!=null)
				{
					fromPos = btnPos.transform.position;
				}
				Vector3 toPos = currentTaskButton.transform.position;

				SaUIMgr.Current.ShowGetCollectBonusFlyIcon( fromPos, toPos, lastCollections, taskName, ()=>{
					currentTaskButton.GetComponent<UITaskElementsRankingButton>().StarJump();
					if( bShowRankingPanel)
					{
						SaUIMgr.Current.showElementsRankingPanel( () => {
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
		// Saved so that the timer-driven ShowNextTermlyTaskFinished can finish this launch.
		showAppLaunchNotificationUICallback = finishedCallback;
		
		if( !UITasksMgr.GetInstance().GetStartNotificationShowed(taskId) )
		{
			// Set before the panels run, so later launches go to the step-2 check instead.
			UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);
			UITasksMgr.GetInstance().TaskButtonAppear(taskId);
			
			NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 21);
			
			GameObject elementPanelGo = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "ElementsRanking");
			TaskMapLogic taskMapLogic = GameObject.Find("GameLogic").GetComponent<TaskMapLogic>();
			// GameObject.Find and GetComponent give null when GameLogic, TaskMapLogic or the Image
			// is absent, and this line then throws. The scene and the asset must provide all
			// three.
			elementPanelGo.GetComponent<UnityEngine.UI.Image>().sprite = taskMapLogic.GetFeatureSpriteByName( "ui_yuansujihuo_paizi" );
			
			SaUIMgr.Current.showNewElementPanel(newGainInfo, elementPanelGo, currentTaskButton.transform, ()=>{
				EnterTask();
				SaUIMgr.Current.showRankingExplainPanell( RankingExplainPanel.RankingExplainStatus.elements, () => {
					Ixberex.TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
					finishedCallback();
				});
			});
		}else
		{
			if( GetTaskStep()==2)
			{
				SaUIMgr.Current.showElementsRankingPanel( () => {
					// Deferred by a 0.001-second timer instead of starting the next termly task
					// inside the panel's callback.
					nextTaskTimer = new SaTimer(0.001f, ShowNextTermlyTaskFinished, false);
					SaTimerMgr.Current.AddTimer(nextTaskTimer);
				}, false, false);
			}
		}
	}
	
	SaTimer nextTaskTimer = null;
	public void ShowNextTermlyTaskFinished( SaTimer timer)
	{
		// Relies on nextTaskTimer and showAppLaunchNotificationUICallback both having been set in
		// ShowAppLaunchNotificationUI.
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
		
		NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 21);
		
		GameObject elementPanelGo = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "ElementsRanking");
		TaskMapLogic taskMapLogic = GameObject.Find("GameLogic").GetComponent<TaskMapLogic>();
		elementPanelGo.GetComponent<UnityEngine.UI.Image>().sprite = taskMapLogic.GetFeatureSpriteByName( "ui_yuansujihuo_paizi" );
		
		SaUIMgr.Current.showNewElementPanel(newGainInfo, elementPanelGo, currentTaskButton.transform, ()=>{
			EnterTask();
			
			//有显示过了情况
			if( GetCollections()>0)
			{
				SaUIMgr.Current.showElementsRankingPanel( () => {
					Ixberex.TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
					finishedCallback();
				}, false, false);
			}else
			{
				SaUIMgr.Current.showRankingExplainPanell( RankingExplainPanel.RankingExplainStatus.elements, () => {
					Ixberex.TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
					finishedCallback();
				});
			}
		});
	}

	

	public override void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowEndProgressUI(finishedCallback);

		// Reads the leaderboard cached under "205". With nothing cached, the callback runs
		// straight away and no panel opens.
		SaRank[] ranks = SaActivityMgr.Instance.GetElementLeaderboardCache( taskId.ToString());
		if( ranks==null || ranks.Length==0)
		{
			finishedCallback();
		}else
		{
			SaUIMgr.Current.showElementsRankingPanel( () => {
				finishedCallback();
			}, true, false);
		}

	}
	

	//任务结束按钮开始拖倒地图中时候提示的内容
	public override string GetBonusNotificationText()
	{
		return PushInfo.PushCollectCandyEnd();
	}

	public override string GetOpenNotificationText()
	{
		return PushInfo.PushCollectCandy();
	}

}

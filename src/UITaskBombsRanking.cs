/*
 * Defines the bombs leaderboard task, id 203, on top of UITaskRank. It picks which panels appear
 * when the player returns to the map, when the app launches, when the task starts and when it
 * ends. Each Show method chains panels through callbacks, and most of them end by calling the
 * finishedCallback they were given. Task step 2, from GetTaskStep, jumps straight to the bombs
 * ranking panel. On launch, the callback is kept in showAppLaunchNotificationUICallback so that
 * ShowNextTermlyTaskFinished, fired by nextTaskTimer, can finish the same sequence.
 */
using UnityEngine;
using Ixberex;

public class UITaskBombsRanking : UITaskRank
{
	public UITaskBombsRanking()
	{
		// taskId and rankType carry the same id as a number and as a string. Current looks the
		// task up by 203, so all three must agree.
		taskId		= 203;
		taskName = "BombsRanking";		//参考UISAConfig	NextUITaskType
		rankType = "203";
		collectedItem = UITaskItem.Bombs;
	}

	public static UITaskBombsRanking Current
	{
		get
		{
			// The as cast yields null if no task 203 is registered or if that task is of another
			// type.
			return UITasksMgr.GetInstance().GetTaskById(203) as UITaskBombsRanking;
		}
	}

	public override void SetTestConfig()
	{
		// 1*60*60 evaluates to 3600.
		SetConfig(1*60*60);
	}

	public override void ShowBackToMapProgressUI(TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowBackToMapProgressUI(finishedCallback);

		if( GetTaskStep() == 2)
		{
			SaUIMgr.Current.showBombsRankingPanel( () => {
				finishedCallback();
			}, false, false);
		}else
		{
			if( GetLastCollections()>0)
			{
				// Both values are copied into locals before being reset. The fly-icon callback
				// still sees them, and a later return to the map does not replay the same
				// collection.
				int lastCollections = GetLastCollections();
				bool bShowRankingPanel = GetIsFirstCollections();
				
				SetLastCollections(0);
				SetIsFirstCollections(false);

				TaskMapPanel taskMapPanel = GameObject.Find("GameLogic").GetComponent<TaskMapPanel>();
				var btnPos = taskMapPanel.GetNeedButton(UIUserDatasMgr.GetCurrentStageLevel());
				Vector3 fromPos = Vector3.zero;
				// When the current stage has no button, the icon flies from the world origin.
				if( btnPos!=null)
				{
					fromPos = btnPos.transform.position;
				}
				Vector3 toPos = currentTaskButton.transform.position;

				SaUIMgr.Current.ShowGetCollectBonusFlyIcon( fromPos, toPos, lastCollections, taskName, ()=>{
					currentTaskButton.GetComponent<UITaskBombsRankingButton>().StarJump();
					if( bShowRankingPanel)
					{
						SaUIMgr.Current.showBombsRankingPanel( () => {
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
		// Stored for ShowNextTermlyTaskFinished, which runs later from a timer and must end this
		// same launch sequence.
		showAppLaunchNotificationUICallback = finishedCallback;
		
		if( !UITasksMgr.GetInstance().GetStartNotificationShowed(taskId) )
		{
			// Marked as shown before any panel opens, so the next launch takes the else branch
			// even if this chain never completes.
			UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);
			
			UITasksMgr.GetInstance().TaskButtonAppear(taskId);
			
			NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 19);
			
			GameObject elementPanelGo = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "bombsRanking");
			
			SaUIMgr.Current.showNewElementPanel(newGainInfo, elementPanelGo, currentTaskButton.transform, ()=>{
				EnterTask();

				SaUIMgr.Current.showRankingExplainPanell( RankingExplainPanel.RankingExplainStatus.bombs, () => {
					Ixberex.TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
					finishedCallback();
				});
			});
		}else
		{
			if( GetTaskStep()==2)
			{
				SaUIMgr.Current.showBombsRankingPanel( () => {
					// The next termly task starts from a 0.001-second timer rather than directly
					// inside the panel's close callback.
					nextTaskTimer = new SaTimer(0.001f, ShowNextTermlyTaskFinished, false);
					SaTimerMgr.Current.AddTimer(nextTaskTimer);
				}, false, false);
			}
		}
		
	}
	
	SaTimer nextTaskTimer = null;
	public void ShowNextTermlyTaskFinished( SaTimer timer)
	{
		// Invalidating and clearing the timer stops it from firing again.
		// showAppLaunchNotificationUICallback must already have been set by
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
		
		NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 19);
		
		GameObject elementPanelGo = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "bombsRanking");
		
		SaUIMgr.Current.showNewElementPanel(newGainInfo, elementPanelGo, currentTaskButton.transform, ()=>{
			EnterTask();
			
			//有显示过了情况
			if( GetCollections()>0)
			{
				SaUIMgr.Current.showBombsRankingPanel( () => {
					Ixberex.TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
					finishedCallback();
				}, false, false);
			}else
			{
				SaUIMgr.Current.showRankingExplainPanell( RankingExplainPanel.RankingExplainStatus.bombs, () => {
					Ixberex.TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
					finishedCallback();
				});
			}
		});
	}

	

	public override void ShowEndProgressUI(TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowEndProgressUI(finishedCallback);

		// The cached leaderboard is keyed by the task id as text, "203". A missing or empty cache
		// finishes without opening the panel.
		SaRank[] ranks = SaActivityMgr.Instance.GetElementLeaderboardCache( taskId.ToString());
		if( ranks==null || ranks.Length==0)
		{
			finishedCallback();
		}else
		{
			SaUIMgr.Current.showBombsRankingPanel( () => {
				finishedCallback();
			}, true, false);
		}

	}
	//任务结束按钮开始拖倒地图中时候提示的内容
	public override string GetBonusNotificationText()
	{
		return PushInfo.PushCollectBombEnd();
	}

	public override string GetOpenNotificationText()
	{
		return PushInfo.PushCollectBomb();
	}

}

/*
 * Configures the daily bonus as a repeating task unlocked at level 6 and decides when its panels
 * appear. At app launch it shows while server time is valid and the player has not signed in
 * today. It also shows once as a start notification on the first return to the map with a
 * level-up, which shows the new-feature panel and then the daily award panel before reporting
 * back.
 */
using UnityEngine;
using Ixberex;


public class UIDailyBonus : UIBasicTask
{
	private bool willShowStartNotification = false;

	public UIDailyBonus()
	{
		taskId = 1003;
		taskName = "DailyBonus";
		taskMinLevel = 6;
		taskAppLaunchGroup = 800;
		taskAppLaunchPriority = 801;
		taskStartNotificationPriority = 801;
		isRepeat = true;
		isCountDown = false;
		isAppLaunchForceToShow = true;
	}
	
	public override void OnStart ()
	{
		willShowStartNotification = false;
		// Removing before adding keeps a single subscription when OnStart runs more than once.
		SaTime.Current.eventServerTime -= this.EventServerTimeCallback;
		SaTime.Current.eventServerTime += this.EventServerTimeCallback;
		if(SaTime.Current.IsTimeValid)
		{
			isAppLaunchNotificationWaitingForLoad = false;
		}else
		{
			// The launch notification waits until SaTime has a server time;
			// EventServerTimeCallback clears this flag whatever the outcome.
			isAppLaunchNotificationWaitingForLoad = true;
		}
	}
	public override void OnOpenSystemPush ()
	{
		SaPush.SetDailyBonusPush(true);
	}
	public override bool hasChestIconOnMapButton
	{
		get
		{
			int level = UIUserDatasMgr.getMaxStageLevel();
			if(UIUserDatasMgr.GetShowLevelUpProcess())
				level -= 1;
			return level < taskMinLevel;
		}
	}

	
	public override bool hasAppLaunchNotificationUI
	{
		get
		{
			if(SaTime.Current.IsTimeValid && !UIUserDatasMgr.bSignedToday())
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
		    return UIUserDatasMgr.getMaxStageLevel() == taskMinLevel && willShowStartNotification;
		}
	}
	

	
	public override void DoBackToMapInit()
	{
		
		if(!UITasksMgr.GetInstance().GetStartNotificationShowed(taskId))
		{
			// The shown flag is set on the first call even without a level-up, so the start
			// notification can only be armed on that first call.
			UITasksMgr.GetInstance().SetStartNotificationShowed(taskId, true);
			if(UIUserDatasMgr.GetShowLevelUpProcess())
			{
				willShowStartNotification = true;
				return;
			}
		}
		willShowStartNotification = false;
	}
	
	
	public override void ShowAppLaunchNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowAppLaunchNotificationUI(finishedCallback);
		SaUIMgr.Current.showDailyAwardPanel(ShowAppLaunchNotificationUIFinished, ShowAppLaunchNotificationUIFinished);
	}
	private void ShowAppLaunchNotificationUIFinished()
	{
		showAppLaunchNotificationUICallback();
	}
	
	private void EventServerTimeCallback(bool succeed, double time)
	{
		isAppLaunchNotificationWaitingForLoad = false;
	}
	
	public override void ShowStartNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowStartNotificationUI(finishedCallback);
		willShowStartNotification = false;
		TSingleton<EventSystem>.S.Send(eUILevelMapMessage.HIDE_LEVEL_GIFTBOX,new object[]{taskMinLevel});
		NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 2);
		GameObject dailyBonusBtnPrefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>("unimapui", "DailyBonus");
		SaUIMgr.Current.showNewElementPanel(newGainInfo, dailyBonusBtnPrefab, null, ShowDailyBonus);
	}
	private void ShowDailyBonus()
	{
		SaUIMgr.Current.showDailyAwardPanel(ShowUI,ShowUI);
	}
	private void ShowUI()
	{
		showStartNotificationUICallback();
	}
	

	public static bool HasDailyBonus()
	{
		if(SaTime.Current.IsTimeValid && !UIUserDatasMgr.bSignedToday())
		{
			return true;
		}
		return false;
	}

}

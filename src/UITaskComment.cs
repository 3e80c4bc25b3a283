/*
 * Shows the feedback prompt as a start notification only when all of these hold: max stage is 7,
 * the comment status is waiting, the pop count is at most 1, and the prompt has not been marked
 * for that level. Showing it marks the level first, so it appears once per level.
 */
using UnityEngine;

public class UITaskComment : UIEventTask
{
	public const int kMaxAppearNum = 1;

	public UITaskComment()
	{
		taskId = 2007;
		taskName = "Comment";
		taskMinLevel = 7;
	}
	
	public override bool hasStartNotificationUI
	{
		get
		{
		    int level = UIUserDatasMgr.getMaxStageLevel();
			if(!GetLevelWillShowNotice(level))
				return false;
			// Stored values 0 and 1 still allow the prompt.
			if(PlayerPrefs.GetInt("KCommentPopNum",0) > 1)
				return false;
			if(UIDatasMgr.getGameCommentStatus()!=UIDatasMgr.kWaitingComment)
				return false;
			if(GetLevelIsNotice(level))
				return false;
			return true;
		}
	}
	

	
	public override void ShowStartNotificationUI(UITask.TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowStartNotificationUI (finishedCallback);
		SetLevelIsNotice(UIUserDatasMgr.getMaxStageLevel(), true);
		SaUIMgr.Current.ShowFeedBack( new CanCelFeedBackCallFun(OnFeedBackCallback),null);
	}
	
	void OnFeedBackCallback()
	{
		showStartNotificationUICallback();
	}

	private bool GetLevelWillShowNotice(int level)
	{
		return level == taskMinLevel;
	}
	
	private bool GetLevelIsNotice(int level)
	{
		return PlayerPrefs.GetInt("Task_" + taskId + "_LevelIsNotice_" + level, 0) == 1 ? true : false;
	}
	
	private void SetLevelIsNotice(int level, bool b)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_LevelIsNotice_" + level, b ? 1 : 0);
		SaAppMgr.SavePrefs();
	}
	
}

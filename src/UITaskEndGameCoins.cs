/*
 * Controls a free-coins button at level end. The first completion of each level arms it and
 * records that in PlayerPrefs, and IsShowFreeButton adds the remaining conditions.
 */
using UnityEngine;


public class UITaskEndGameCoins : UIBasicTask
{
	public UITaskEndGameCoins()
	{
		taskId = 1008;
		taskName = "EndGameCoins";
		taskMinLevel = SaGameConfig.GetEndGameCoinOpenLevel();
	}

	public static UITaskEndGameCoins Current
	{
		get
		{
			return UITasksMgr.GetInstance().GetTaskById(1008) as UITaskEndGameCoins;
		}
	}

	public override void LevelCompletedProcess ()
	{
		int level = UIUserDatasMgr.GetCurrentStageLevel();
		{
			if(!GetFreeButtonIsShowed(level))
			{
				isShowFreeButton = true;
				SetFreeButtonIsShowed(level, true);
			}else
			{
				isShowFreeButton = false;
			}
		}
	}
	
	public bool IsShowFreeButton()
	{   	
		if(DDJni.IsIAPNoAD())
			return false;
		if(!UITasksMgr.GetInstance().GetTaskIsAccept(taskId))
			return false;
		int level = UIUserDatasMgr.GetCurrentStageLevel();
		// Only the newest cleared level qualifies, e.g. with max stage 12 the current level must
		// be 11. A no-ads purchase or an unaccepted task also hides the button.
		if(level != UIUserDatasMgr.getMaxStageLevel() - 1)
		{
			return false;
		}
		return isShowFreeButton;
	}
	
	private bool GetFreeButtonIsShowed(int level)
	{
		int b = PlayerPrefs.GetInt("Task_" + taskId + "_Level_" + level + "_FreeButtonIsShowed", 0);
		return b == 1 ? true : false;
	}
	
	private void SetFreeButtonIsShowed(int level, bool b)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_Level_" + level + "_FreeButtonIsShowed", b ? 1 : 0);
		SaAppMgr.SavePrefs();
	}

	private bool isShowFreeButton;
}

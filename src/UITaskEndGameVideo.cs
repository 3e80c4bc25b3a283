/*
 * Tracks wins per day to pace an end-of-game video offer, storing every counter in PlayerPrefs
 * under task-id keys. Each newest level counts once. SetVideoIsPresented records a showing and the
 * win count at that moment, while HasGameEndVideo returns false without reading any of them.
 */
using UnityEngine;


public class UITaskEndGameVideo : UIBasicTask
{
	private bool isShowVideo;

	public UITaskEndGameVideo()
	{
		taskId = 1009;
		taskName = "EndGameVideo";
		taskMinLevel = 1;
	}
	
	public static UITaskEndGameVideo Current
	{
		get
		{
			return UITasksMgr.GetInstance().GetTaskById(1009) as UITaskEndGameVideo;
		}
	}

	public override void LevelCompletedProcess ()
	{
		int maxStage = UIUserDatasMgr.getMaxStageLevel();
		int level = UIUserDatasMgr.GetCurrentStageLevel();
		// Counts a win only for the newest cleared level and only once per level, guarded by the
		// processed flag.
		if(level == maxStage - 1 && !GetLevelIsProcessed(level))
		{
			SetLevelIsProcessed(level, true);
			// Server time is truncated to int seconds so it can be stored with PlayerPrefs.SetInt.
			int now = (int)DDJni.GetServerTime();
			int last = GetLastWinTime();
			// The last win time is rewritten only on a new day, so this compares against the first
			// win of the current day.
			if(DG.Utils.bSameDayWithUnixTimestamp(now, last))
			{
				SetDailyWins(GetDailyWins() + 1);
			}else
			{
				// A new day restarts at one win and clears both the presentation count and the
				// wins-at-last-showing marker.
				SetDailyWins(1);
				SetDailyPresentedTimes(0);
				SetLastWinTime(now);
				SetLastAppearWins(0);
			}
		}
	}
	
	//dailyWins
	private int GetDailyWins()
	{
		int num = PlayerPrefs.GetInt("Task_" + taskId + "_DailyWins", 0);
		return num;
	}
	
	private void SetDailyWins(int wins)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_DailyWins", wins);
		SaAppMgr.SavePrefs();
	}
	

	
	//daily presented times
	private int GetDailyPresentedTimes()
	{
		int num = PlayerPrefs.GetInt("Task_" + taskId + "_DailyPresentedTimes", 0);
		return num;
	}
	private void SetDailyPresentedTimes(int times)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_DailyPresentedTimes", times);
		SaAppMgr.SavePrefs();
	}
	
	//lastWinTime
	private int GetLastWinTime()
	{
		int num = PlayerPrefs.GetInt("Task_" + taskId + "_LastWinTime", 0);
		return num;
	}
	
	private void SetLastWinTime(int timeStamp)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_LastWinTime", timeStamp);
		SaAppMgr.SavePrefs();
	}
	
	//level is process ?
	private bool GetLevelIsProcessed(int level)
	{
		int num = PlayerPrefs.GetInt("Task_" + taskId + "_Level_" + level + "_IsProcessed", 0);
		return num == 1 ? true : false;
	}
	
	private void SetLevelIsProcessed(int level, bool b)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_Level_" + level + "_IsProcessed", b ? 1 : 0);
		SaAppMgr.SavePrefs();
	}
	
	
	//the game last appear wins
	private int GetLastAppearWins()
	{
		int num = PlayerPrefs.GetInt("Task_" + taskId + "_LastAppearWins", 0);
		return num;
	}
	
	private void SetLastAppearWins(int level)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_LastAppearWins", level);
		SaAppMgr.SavePrefs();
	}
	
	public bool HasGameEndVideo() {
		return false;
	}

	public void SetVideoIsPresented() {
		SetDailyPresentedTimes(GetDailyPresentedTimes() + 1);
		SetLastAppearWins(GetDailyWins());
	}

}

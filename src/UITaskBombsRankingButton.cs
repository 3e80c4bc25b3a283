/*
 * Drives the map button for the bombs ranking task. It shows the countdown and the player's rank,
 * switches colour and animation between steps 1 and 2, and on click opens either the ranking panel
 * or the explanation panel. Task and activity handlers are added in Start and removed in
 * OnDestroy. Start also applies the current activity info and task step at once, without waiting
 * for an event.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using System.Collections.Generic;

public class UITaskBombsRankingButton : MonoBehaviour
{
	public Text			timeText;
	public Text			rankText;
	public SkeletonGraphic	animation;
	
	private bool		firstLoad = true;

	private void Start()
	{
		Button button = GetComponent<Button>();
		button.onClick.AddListener(OnClick);
		
		SaActivityMgr.Instance.eventActivityInfo += OnActivityInfo;
		OnActivityInfo(SaActivityMgr.Instance.Info);
		
		UITaskBombsRanking	task = UITaskBombsRanking.Current;
		task.eventRefreshCountDown += RefreshTime;
		task.eventChangeStep += ChangeStep;
		task.eventSucceed += AcceptSucceed;
		ChangeStep(task.GetTaskStep());
	}
	
	private void OnDestroy()
	{
		UITaskBombsRanking	task = UITaskBombsRanking.Current;
		task.eventRefreshCountDown -= RefreshTime;
		task.eventChangeStep -= ChangeStep;
		task.eventSucceed -= AcceptSucceed;

		SaActivityMgr.Instance.eventActivityInfo -= OnActivityInfo;
	}

	private void OnActivityInfo(Dictionary<string, SaActivityInfo> info)
	{
		// Ignores the dictionary passed in and reads the rank of the activity keyed "203" from the
		// manager.
		rankText.text = SaActivityMgr.Instance.GetInfo("203").rank.ToString();
	}

	private void RefreshTime()
	{
		float seconds = UITaskBombsRanking.Current.GetCountDown();
		string hh = string.Format("{0:D2}", Mathf.FloorToInt(seconds/3600) );
		string mm = string.Format("{0:D2}", Mathf.FloorToInt((seconds%3600)/60) );
		string ss = string.Format("{0:D2}", Mathf.FloorToInt((seconds%3600)%60));
		timeText.text = hh + ":" + mm + ":" + ss;
	}
	
	/// <summary>
	/// Step 3 removes the button. Step 2 detaches the countdown handler so the "Claim" text set by
	/// ActivityEnd is not overwritten. Steps outside 1–3 show a blank timer.
	/// </summary>
	private void ChangeStep(int step)
	{
		if(3 == step)
		{			
			GameObject.Destroy(this.gameObject);
		}			
		else if(1==step || 2==step)
		{	
		if(1==step)
		{
			if(firstLoad)
			{	
				firstLoad = false;				
			}	
			ActivityStart();
		}
		else if(2==step)
		{
			UITaskBombsRanking.Current.eventRefreshCountDown -= RefreshTime;
			ActivityEnd();
		}
		}
		else
		{
			timeText.text = "--:--:--";
		}
	}
	
	/// <summary>
	/// Shows the rank reported when accepting the task succeeds.
	/// </summary>
	private void AcceptSucceed(int rank)
	{
		rankText.text = rank.ToString();
	}

	void ActivityStart()
	{
		timeText.GetComponent<Outline>().effectColor = new Color(59f/255f, 103f/255f, 0f);
		animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
		animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_15_green1", true);
	}

	void ActivityEnd()
	{
		timeText.text = "Claim";
		timeText.GetComponent<Outline>().effectColor = new Color(145f/255f, 0f/255f, 21f/255f);
		animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
		animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_15_red1", true);
	}
	
	/// <summary>
	/// Plays the one-shot jump for the current step, then queues that step's loop with no delay.
	/// Other steps leave the tracks cleared.
	/// </summary>
	public void StarJump()
	{
		animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
		if(UITaskBombsRanking.Current.GetTaskStep() == 1)
		{
			animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_15_green2", false);
			animation.GetComponent<SkeletonGraphic>().AnimationState.AddAnimation(0, "animation_15_green1", true, 0f);
		}
		else if(UITaskBombsRanking.Current.GetTaskStep() == 2)
		{
			animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_15_red2", false);
			animation.GetComponent<SkeletonGraphic>().AnimationState.AddAnimation(0, "animation_15_red1", true, 0f);
		}
	}
	
	/// <summary>
	/// Opens the ranking panel when collections are above zero or in step 2. Otherwise it shows the
	/// explanation panel, entering the task first when the step is 0.
	/// </summary>
	public void OnClick()
	{
		SaSFX.Current.PlayButtonSound();
        int	step = UITaskBombsRanking.Current.GetTaskStep();
        if(UITaskBombsRanking.Current.GetCollections()>0 || step == 2)
        {
            SaUIMgr.Current.showBombsRankingPanel(null, false, true);
        }
        else
        {
           	if(0==step)
			{
				UITaskBombsRanking.Current.EnterTask();
			}
			SaUIMgr.Current.showRankingExplainPanell(RankingExplainPanel.RankingExplainStatus.bombs,null);
        }
	}
}

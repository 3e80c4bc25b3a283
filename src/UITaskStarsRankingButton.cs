/*
 * Drives the star leaderboard's map button. It shows the player's rank, a countdown or "Claim",
 * and an animation colour chosen by the task step. It subscribes to the task's events and the
 * activity-info event in Start, and removes them in OnDestroy. Clicking tries to enter the
 * leaderboard and then opens the ranking panel.
 */
using UnityEngine;
using Spine.Unity;
using TinyTeam.UI;

public class UITaskStarsRankingButton : MonoBehaviour {
	public UnityEngine.UI.Text timeText;
	public UnityEngine.UI.Text rankText;
	public SkeletonGraphic animation;
    private bool firstLoad = true;

    void Start () 
	{
		UnityEngine.UI.Button btn = GetComponent<UnityEngine.UI.Button> ();
		btn.onClick.AddListener (OnClick);
		SaActivityMgr.Instance.eventActivityInfo += OnActivityInfo;
		// Fills the rank at once instead of waiting for the next activity-info event.
		OnActivityInfo (SaActivityMgr.Instance.Info);

		UITaskStarsRanking task = UITaskStarsRanking.Current;
		task.eventRefreshCountDown += RefreshTime;
		task.eventChangeStep += ChangeStep;
		task.eventSucceed += AcceptSucceed;
		// Applies the current step immediately, because step events fire only on changes.
		ChangeStep (UITaskStarsRanking.GetTaskStep ());
	}
	
	void OnDestroy()
	{
		UITaskStarsRanking task = UITaskStarsRanking.Current;
		task.eventRefreshCountDown -= RefreshTime;
		task.eventChangeStep -= ChangeStep;
		task.eventSucceed -= AcceptSucceed;
		SaActivityMgr.Instance.eventActivityInfo -= OnActivityInfo;
	}
	private void OnActivityInfo(System.Collections.Generic.Dictionary<string, SaActivityInfo> info)
	{
		// The activity key depends on the version flag: "201" for the new version, "star"
		// otherwise.
		if (UITaskStarsRanking.Current.GetUsingNewVersion())
		{
			rankText.text = SaActivityMgr.Instance.GetInfo("201").rank.ToString();
		}
		else
		{
			rankText.text = SaActivityMgr.Instance.GetInfo("star").rank.ToString();
		}
	}
	private void RefreshTime()
	{
		float time = UITaskStarsRanking.GetCountDown ();
		// Splits the remaining seconds into two-digit fields. For example, 3725 gives 01:02:05.
		string hour = string.Format ("{0:D2}", Mathf.FloorToInt (time / 3600));
		string minute = string.Format ("{0:D2}", Mathf.FloorToInt (time % 3600 / 60));
		string second = string.Format ("{0:D2}", Mathf.FloorToInt (time % 3600 % 60));
		timeText.text = hour + ":" + minute + ":" + second;
	}
	private void ChangeStep(int step)
	{
		if (step == 3)
		{
			// Step 3 means the reward is collected: the button is detached and its GameObject
			// destroyed.
			this.transform.parent = null;
			GameObject.Destroy(this.gameObject);
		}
		else if (step != 1 && step != 2)
		{
			// Steps 0, 4 and 5 show a placeholder instead of a countdown.
			timeText.text = "--:--:--";
		}
		else if (step == 1)
		{
			if (firstLoad)
            {
                firstLoad = false;
            }
			ActivityStart();
		}
		else if (step == 2)
		{
			// When the countdown ends, ticks are no longer shown, and the button switches to the
			// red "Claim" look.
			UITaskStarsRanking.Current.eventRefreshCountDown -= RefreshTime;
			ActivityEnd();
		}
	}
	private void AcceptSucceed(int rank)
	{
		rankText.text = rank.ToString();
	}
	private void ActivityStart()
	{
		// Running steps get a green outline and a looping green idle animation.
		timeText.GetComponent<UnityEngine.UI.Outline>().effectColor = new Color(59/255f, 103.0f/255, 0);
		
		animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
		animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_14_green1", true);
	}
	private void ActivityEnd()
	{
		timeText.text = "Claim";
		timeText.GetComponent<UnityEngine.UI.Outline>().effectColor = new Color(145/255f, 0, 21/255f);

		animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
		animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_14_red1", true);
	}
	public void StarJump()
	{
		animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
		// Plays a one-shot jump and then queues the looping idle of the same colour. In other
		// steps the tracks are only cleared.
		if(UITaskStarsRanking.GetTaskStep() == 1)
		{
			animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation (0, "animation_14_green2", false);
			animation.GetComponent<SkeletonGraphic>().AnimationState.AddAnimation(0, "animation_14_green1", true, 0);
		}
		else if(UITaskStarsRanking.GetTaskStep() == 2)
		{
			animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation (0, "animation_14_red2", false);
			animation.GetComponent<SkeletonGraphic>().AnimationState.AddAnimation(0, "animation_14_red1", true, 0);
		}
		
	}
	public void OnClick()
	{
		SaSFX.Current.PlayButtonSound ();
		// Entering happens only if the task is in step 0. The panel opens either way.
		UITaskStarsRanking.TryToEnterStarsRanking();
		SaUIMgr.Current.showStarsRankingPanel(null, false, true);
	}
}

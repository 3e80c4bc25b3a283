/*
 * Drives the map button for the star ranking task: it shows the countdown and the player's rank,
 * and switches colours and Spine loops with the task step. Start hooks the task's countdown, step
 * and accept events plus SaActivityMgr's info event, and applies the current state once; OnDestroy
 * unhooks them all. A click opens the ranking panel when there is something to collect or the
 * activity has ended. Otherwise it shows the explanation panel, entering the task first if it has
 * not been started.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Spine.Unity;

public class UITaskNewStarsRankingButton : MonoBehaviour {

	public Text timeText;
    public Text rankText;
    public SkeletonGraphic animation;
    bool firstLoad = true;
    #region Mono
	void Start () {
		Button button = this.GetComponent<Button>();
        button.onClick.AddListener(this.OnClick);


        SaActivityMgr.Instance.eventActivityInfo += OnActivityInfo;
        // Called once by hand so the rank shows before the first info event arrives.
        OnActivityInfo(SaActivityMgr.Instance.Info);

        UITaskNewStarsRanking task = UITaskNewStarsRanking.Current;
		task.eventRefreshCountDown += RefreshTime;
		task.eventChangeStep += ChangeStep;
		task.eventSucceed += AcceptSucceed;

		ChangeStep(task.GetTaskStep());
	}

    

    void OnDestroy()
	{
		UITaskNewStarsRanking task = UITaskNewStarsRanking.Current;
		task.eventRefreshCountDown -= RefreshTime;
		task.eventChangeStep -= ChangeStep;
		task.eventSucceed -= AcceptSucceed;
        SaActivityMgr.Instance.eventActivityInfo -= OnActivityInfo;

    }
    /// <summary>
    /// Ignores the passed dictionary and reads the rank of the "206" entry from the manager.
    /// </summary>
    void OnActivityInfo(Dictionary<string, SaActivityInfo> info)
    {
        rankText.text = SaActivityMgr.Instance.GetInfo("206").rank.ToString();
    }

    /// <summary>
    /// Uses the same split as the panel, so 3725 seconds read 01:02:05.
    /// </summary>
    void RefreshTime()
	{
        
        float time = UITaskNewStarsRanking.Current.GetCountDown();
		string hour = string.Format ("{0:D2}", Mathf.FloorToInt( time/3600 )); 
		string minute = string.Format ("{0:D2}", Mathf.FloorToInt((time%3600)/60 ) );
		string second = string.Format ("{0:D2}", Mathf.FloorToInt((time%3600)%60 ) );
		this.timeText.text= hour + ":" + minute + ":" + second;

	}

	/// <summary>
	/// Step 3 removes the button. Step 2 unhooks the countdown so it cannot overwrite the "Claim"
	/// label set by ActivityEnd.
	/// </summary>
	void ChangeStep(int step)
	{
		if (step == 3)
		{
			Destroy(this.gameObject);
		}
		else if (step != 1 && step != 2)
		{
			this.timeText.text = "--:--:--";
		}
		else if (step == 1 )
		{
            if (firstLoad)
            {                
                firstLoad = false;
            }
			ActivityStart();
		}
        else if (step == 2 )
		{
			UITaskNewStarsRanking.Current.eventRefreshCountDown -= RefreshTime;
			ActivityEnd();
		}
	}

	void AcceptSucceed(int rank)
	{
		this.rankText.text = rank.ToString();
	}
    void ActivityStart()
    {        
        timeText.GetComponent<Outline>().effectColor = new Color(59f / 255f, 103f / 255f, 0f / 255f);
        animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
        animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_14_green1",true); 
        
    }
    void ActivityEnd()
    {
        timeText.text = "Claim";
        timeText.GetComponent<Outline>().effectColor = new Color(145 / 255f, 0f / 255f, 21 / 255f);
        animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
        animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_14_red1", true);
      
    }

    /// <summary>
    /// Plays the step's one-shot animation, then queues its looping idle with no delay, returning
    /// to the loop used by ActivityStart or ActivityEnd. Other steps leave the tracks cleared.
    /// </summary>
    public void StarJump()
    {
   
        animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
        if (UITaskNewStarsRanking.Current.GetTaskStep() == 1)
        {
            animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_14_green2", false);
            animation.GetComponent<SkeletonGraphic>().AnimationState.AddAnimation(0, "animation_14_green1",true,0);
        }
        else if (UITaskNewStarsRanking.Current.GetTaskStep() == 2)
        {
            animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_14_red2", false);
            animation.GetComponent<SkeletonGraphic>().AnimationState.AddAnimation(0, "animation_14_red1", true, 0);
        }
        

    }
    #endregion

    #region Button Events
    public void OnClick()
	{
        SaSFX.Current.PlayButtonSound();
        int step = UITaskNewStarsRanking.Current.GetTaskStep();
        // Any uncollected count or an ended activity opens the ranking panel; otherwise step 0
        // enters the task before the rules panel opens.
        if (UITaskNewStarsRanking.Current.GetCollections()>0 || step == 2)
        {
            SaUIMgr.Current.showNewStarsRankingPanel(null,false,true);
            
        }
        else
        {
            if (step == 0)
            {
                UITaskNewStarsRanking.Current.EnterTask();
            }
            SaUIMgr.Current.showRankingExplainPanell(RankingExplainPanel.RankingExplainStatus.newstars, null);
        }
            
    }

	#endregion 
}

/*
 * Map button for the element ranking: it shows the player's rank and the countdown, recolours its
 * label and animation for the running or ended step, and on click opens either the ranking panel
 * or the explanation panel. Start subscribes to the activity info and to the task's countdown,
 * step and accept events and applies the current step. OnDestroy removes those subscriptions.
 */
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UITaskElementsRankingButton : MonoBehaviour
{
    public Text timeText;
    public Text rankText;
    public SkeletonGraphic animation;
    private bool firstLoad = true;

    void Start()
    {
        Button button = this.GetComponent<Button>();
        button.onClick.AddListener(OnClick);

        SaActivityMgr.Instance.eventActivityInfo += this.OnActivityInfo;
        // Called once directly so the rank shows before the first info event arrives.
        this.OnActivityInfo(SaActivityMgr.Instance.Info);

        UITaskElementsRanking task = UITaskElementsRanking.Current;
        task.eventRefreshCountDown += this.RefreshTime;
        task.eventChangeStep += this.ChangeStep;
        task.eventSucceed += this.AcceptSucceed;

        this.ChangeStep(task.GetTaskStep());
    }

    void OnDestroy()
    {
        UITaskElementsRanking task = UITaskElementsRanking.Current;
        task.eventRefreshCountDown -= this.RefreshTime;
        task.eventChangeStep -= this.ChangeStep;
        task.eventSucceed -= this.AcceptSucceed;

        SaActivityMgr.Instance.eventActivityInfo -= this.OnActivityInfo;

    }

    /// <summary>
    /// Ignores its argument and reads the rank from the manager's info under a fixed activity id.
    /// </summary>
    private void OnActivityInfo(Dictionary<string, SaActivityInfo> info)
    {
        this.rankText.text = SaActivityMgr.Instance.GetInfo("205").rank.ToString();
    }

    /// <summary>
    /// Same hh:mm:ss split as the ranking panel; for example, 3725 seconds show as 01:02:05.
    /// </summary>
    void RefreshTime()
    {
        float sec = UITaskElementsRanking.Current.GetCountDown();
        string next = string.Format("{0:D2}", Mathf.FloorToInt(sec / 3600));
        string nexta = string.Format("{0:D2}", Mathf.FloorToInt((sec % 3600) / 60));
        string nextb = string.Format("{0:D2}", Mathf.FloorToInt((sec % 3600) % 60));
        this.timeText.text = next + ":" + nexta + ":" + nextb;
    }

    /// <summary>
    /// Step 3 destroys the button, and steps other than 1 and 2 blank the timer. Step 1 shows the
    /// green running state. Step 2 stops the countdown and shows the red Claim state.
    /// </summary>
    private void ChangeStep(int step)
    {
        if (step == 3)
        {
            GameObject.Destroy(gameObject);
        }
        else if (step != 1 && step != 2)
        {
            this.timeText.text = "--:--:--";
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
            UITaskElementsRanking.Current.eventRefreshCountDown -= this.RefreshTime;
            ActivityEnd();
        }

    }
    /// <summary>
    /// Shows the rank delivered with the accept-success event.
    /// </summary>
    private void AcceptSucceed(int rank)
    {
        this.rankText.text = rank.ToString();
    }
    private void ActivityStart()
    {
        timeText.GetComponent<Outline>().effectColor = new Color(0.23137255f, 0.40392157f, 0, 1);
        animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
        animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_16_green1", true);
    }
    private void ActivityEnd()
    {
        timeText.text = "Claim";
        timeText.GetComponent<Outline>().effectColor = new Color(0.5686275f, 0, 0.08235294f, 1);
        animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
        animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_16_red1", true);
    }
    /// <summary>
    /// Plays the one-shot jump for the current step, then queues its looping idle animation on the
    /// same track.
    /// </summary>
    public void StarJump()
    {
        animation.GetComponent<SkeletonGraphic>().AnimationState.ClearTracks();
        if (UITaskElementsRanking.Current.GetTaskStep() == 1)
        {
            animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_16_green2", false);
            animation.GetComponent<SkeletonGraphic>().AnimationState.AddAnimation(0, "animation_16_green1", true, 0);
        }
        else if (UITaskElementsRanking.Current.GetTaskStep() == 2)
        {
            animation.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_16_red2", false);
            animation.GetComponent<SkeletonGraphic>().AnimationState.AddAnimation(0, "animation_16_red1", true, 0);
        }

    }

    /// <summary>
    /// Opens the ranking panel when there are collections or the season has ended. Otherwise it
    /// enters the task on step 0 and shows the elements explanation.
    /// </summary>
    public void OnClick()
    {
        SaSFX.Current.PlayButtonSound();
        int step = UITaskElementsRanking.Current.GetTaskStep();
        if (UITaskElementsRanking.Current.GetCollections() > 0 || step == 2)
        {
            SaUIMgr.Current.showElementsRankingPanel(null, false, true);
        }
        else
        {

            if (step == 0)
                UITaskElementsRanking.Current.EnterTask();
            SaUIMgr.Current.showRankingExplainPanell(RankingExplainPanel.RankingExplainStatus.elements, null);
        }
    }
}

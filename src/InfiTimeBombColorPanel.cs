/*
 * Shows a time-limited activity with a single bonus prop, its countdown, and a Start or Continue
 * button. Start loads the background sprite from the daily-task asset bundle, reads the bonus,
 * subscribes to the task's countdown and step events, and draws the current state. ChangeStep sets
 * up two states: step 0 shows the full duration and hides the close button, and later steps show
 * the close button with a looping reward animation. Closing defers destruction to the background
 * exit animation, and OnDestroy removes the subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;


public class InfiTimeBombColorPanel : MonoBehaviour {
	public CloseCallBack closeCallback;

	public GameObject bgObj;
	public Button closeButton;
    public Button continueButton;

	public Text remainAndAllText;
	public Image progressIcon;
	public Text timeText;
	public Image toolIcon;
	public Text continueText;
	public GameObject lightSpine;
	public Image bgIcon;

	/// <summary>
	/// Read once in Start and reused both for the icon and for the save in ChangeStep.
	/// </summary>
	private BrProp rewardTool;

	void Start () {
		SaSFX.Current.PlayDialogPop();
		bgIcon.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundleDailyTask, "ui_laohujiemian_diban");
		rewardTool = UITaskInfBombColorOfTime.Current.GetBonus();
		toolIcon.sprite = GetStageData.GetToolSpriteByPropId(rewardTool.propId);
		UITaskInfBombColorOfTime taskData = UITaskInfBombColorOfTime.Current;
        taskData.eventRefreshCountDown += RefreshTime;
		taskData.eventChangeStep += ChangeStep;

		RefreshTime();
		// Called after RefreshTime so the step-specific text replaces the live countdown.
		ChangeStep(taskData.GetTaskStep());
	}

	void Update () {
		
	}

	void OnDestroy()
    {
        UITaskInfBombColorOfTime taskData = UITaskInfBombColorOfTime.Current;
        taskData.eventRefreshCountDown -= RefreshTime;
		taskData.eventChangeStep -= ChangeStep;
    }

	void RefreshTime()
    {
        float countDown = UITaskInfBombColorOfTime.Current.GetCountDown();
        string hour = string.Format("{0:D2}", Mathf.FloorToInt(countDown) / 3600);
        string minute = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) / 60);
        string second = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) % 60);
        timeText.text = hour + ":" + minute + ":" + second;
    }

	void ChangeStep(int step)
    {
        if (step == 0) {
				int countDown = UITaskInfBombColorOfTime.Current.GetActivityTime();
				string hour = string.Format("{0:D2}", Mathf.FloorToInt(countDown) / 3600);
				string minute = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) / 60);
				string second = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) % 60);
				timeText.text = hour + ":" + minute + ":" + second;
				continueText.text = "Start";
				// At step 0 the only way out is the Start button.
				closeButton.gameObject.SetActive(false);
        } else {
				// The "Start" text is left by the step-0 branch, so this saves the bonus on a step
				// change from 0 to 1 while the panel is open; a bonus with propNum 0 is not saved.
				if (step == 1 && continueText.text.Equals("Start") && rewardTool.propNum != 0) {
					SaUiRewardMgr.Current.SaveLocalRewardProp(rewardTool, true);
				}
				continueText.text = "Continue";
                int remainderChallengeChances = UITaskInfBombColorOfTime.Current.GetRemainderChallengeChances();
				// Tracks are cleared first, so the reward animation restarts from its beginning on
				// each step change past 0.
				Spine.AnimationState te = lightSpine.GetComponent<SkeletonGraphic>().AnimationState;
				te.ClearTracks();
				te.SetAnimation(0,"animation_reward",true); //循环
				lightSpine.GetComponent<SkeletonGraphic>().timeScale = 1;
				closeButton.gameObject.SetActive(true);
        }
		// Steps above 1 show dashes instead of a time.
		if (step > 1) {
			timeText.text = "--:--:--";
		}
    }

	public void Close(){
		SaSFX.Current.PlayButtonClose();
		ClosePanel();
	}

	private void ClosePanel () {
		BgAnimation bgAnimation = bgObj.GetComponent("BgAnimation") as BgAnimation;
		// Destruction waits for the exit animation to finish.
		bgAnimation.finishCall = closeObj;
		bgAnimation.PalyEixtAnimation();
	}

	void closeObj () {
		if (closeCallback != null) {
			closeCallback();
		}
		Destroy(gameObject);
	}

	public void OtherActivites(){
		
	}

	public void Continue(){
		SaSFX.Current.PlayButtonSound();
		// Only a task still at step 0 is entered; the panel closes either way.
		if (UITaskInfBombColorOfTime.Current.GetTaskStep() == 0) {
			UITaskInfBombColorOfTime.Current.EnterTask();
		}
		ClosePanel();
	}
}

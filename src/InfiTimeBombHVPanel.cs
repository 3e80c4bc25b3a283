/*
 * Shows the dialog of the timed task bound to UITaskInfBombHVOfTime.Current. Start subscribes to
 * its countdown and step events and loads the reward tool's sprite. It then calls RefreshTime and
 * ChangeStep once, so the view matches the current step before any event fires, and OnDestroy
 * removes both handlers. Close and Continue both play the background exit animation, and
 * closeCallback runs and the object is destroyed only when that animation finishes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InfiTimeBombHVPanel : MonoBehaviour
{
	public CloseCallBack closeCallback;
	public GameObject bgObj;
	public Button closeButton;
	public Button continueButton;
	public UnityEngine.UI.Text remainAndAllText;
	public Image progressIcon;
	public UnityEngine.UI.Text timeText;
	public Image toolIcon;
	/// <summary>
	/// Fetched once in Start; ChangeStep reads its propNum to decide whether to save it when the
	/// task reaches step 1.
	/// </summary>
	private BrProp rewardTool;
	public UnityEngine.UI.Text continueText;
    public Image bgIcon;

	void Start()
	{
        SaSFX.Current.PlayDialogPop();
        bgIcon.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundleDailyTask, "ui_tuzikuaidi_diban");
        UITaskInfBombHVOfTime timer = UITaskInfBombHVOfTime.Current;
		timer.eventRefreshCountDown += this.RefreshTime;
		timer.eventChangeStep += this.ChangeStep;
		this.rewardTool = timer.GetBonus ();
		this.toolIcon.sprite = GetStageData.GetToolSpriteByPropId (this.rewardTool.propId);
		// ChangeStep runs after RefreshTime, so at step 0 the activity length, and past step 1 the
		// dashes, replace the countdown text.
		RefreshTime ();
		ChangeStep ( timer.GetTaskStep() ); 
	}

	void Update()
	{
	}

	void OnDestroy()
	{
		UITaskInfBombHVOfTime timer = UITaskInfBombHVOfTime.Current;
		timer.eventRefreshCountDown -= this.RefreshTime;
		timer.eventChangeStep -= this.ChangeStep;
	}

	public void Close()
	{
		SaSFX.Current.PlayButtonClose ();
		ClosePanel ();
	}
	void ClosePanel()
	{
		//Close dialog
		BgAnimation bgme =  ( this.bgObj.GetComponent("BgAnimation") as BgAnimation );
		bgme.finishCall = new AnimationFinish (this.closeObj);
		bgme.PalyEixtAnimation ();
	}
	void closeObj()
	{
		if (this.closeCallback != null) {
			this.closeCallback ();
		}

		//Close dialog
		Destroy(base.gameObject);
	}

	public void OtherActivites()
	{
	}

    public void Continue()
	{
		SaSFX.Current.PlayButtonSound ();
		// Only step 0 enters the task; at any other step Continue just closes the panel.
		if (UITaskInfBombHVOfTime.Current.GetTaskStep() == 0) {
			UITaskInfBombHVOfTime.Current.EnterTask ();
		}
		ClosePanel ();
	}
	void RefreshTime()
	{
		float count = UITaskInfBombHVOfTime.Current.GetCountDown();
		// Example: a count of 3725.9 floors to 3725 and gives 01, 02 and 05, so the text is
		// 01:02:05; hours do not wrap at 24.
		string hour = string.Format("{0:D2}", Mathf.FloorToInt(count)/3600);
		string minute = string.Format("{0:D2}", Mathf.FloorToInt(count%3600f)/60);
		string second = string.Format("{0:D2}",Mathf.FloorToInt( count % 3600f)%60);
		this.timeText.text = hour+":"+minute+":"+second;
	}
	void ChangeStep(int step)
	{
		if (step == 0) {
			this.continueText.text = "Start";
			int time =  UITaskInfBombHVOfTime.Current.GetActivityTime();
			string hour = string.Format("{0:D2}", Mathf.FloorToInt(time)/3600);
			string minute = string.Format("{0:D2}",Mathf.FloorToInt(time%3600)/60);
			string second = string.Format("{0:D2}",Mathf.FloorToInt(time%3600)%60);
			this.timeText.text = hour+":"+minute+":"+second;
			this.closeButton.gameObject.SetActive (false);
		}else
		{
			// The reward is saved only if this open panel sees step 1 while its button still reads
			// Start, meaning it was showing step 0, and only when propNum is non-zero.
			if (step == 1 && this.continueText.text.Equals ("Start") && this.rewardTool.propNum != 0) {
				SaUiRewardMgr.Current.SaveLocalRewardProp (this.rewardTool,true);
			}
			this.continueText.text = "Continue";
			int num = UITaskInfBombHVOfTime.Current.GetRemainderChallengeChances ();
			this.closeButton.gameObject.SetActive (true);
		}
		if (step > 1) {
			this.timeText.text = "--:--:--";
		}

	}
}

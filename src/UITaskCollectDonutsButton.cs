/*
 * Drives the donut task button on the map. Start wires the click to open the collection panel,
 * subscribes to the task's countdown, step and finished events, then sets the timer label for the
 * current step. The counter text and fill show progress toward the last target. The button
 * destroys itself when the task finishes, and OnDestroy removes all three handlers.
 */
using UnityEngine;
using DG;

public class UITaskCollectDonutsButton : MonoBehaviour {
	public GameObject timeText;
	public GameObject boxFill;
	public GameObject boxNumText;

	// Use this for initialization
	void Start () {
		UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button>();
		button.onClick.AddListener(OnClick);
		UITaskCollectDonuts.Current.eventRefreshCountDown += this.RefreshTime;
		UITaskCollectDonuts.Current.eventChangeStep += this.ChangeStep;
		UITaskCollectDonuts.Current.eventTaskFinished += this.TaskFinsh;
		this.ChangeStep(UITaskCollectDonuts.Current.GetTaskStep());
	}
	public void InitButtonText()
	{
		int currentNum = UITaskCollectDonuts.Current.GetItemsCollected();
		int maxCount = UITaskCollectDonuts.Current.GetTargets().Count;
		boxNumText.GetComponent<UnityEngine.UI.Text>().text = currentNum.ToString() + "/" + UITaskCollectDonuts.Current.GetTargets()[maxCount - 1].ToString();
		// Fill is the collected share of the last target, e.g. 15 of 40 gives 0.375; the float
		// casts avoid integer division.
		boxFill.GetComponent<UnityEngine.UI.Image>().fillAmount = (float)currentNum / (float)(UITaskCollectDonuts.Current.GetTargets()[maxCount - 1]);

	}
	private void TaskFinsh()
	{
		// Detaching first takes the button out of its parent's hierarchy at once, since Destroy
		// completes only at the end of the frame.
		transform.parent = null;
		Destroy(gameObject);
	}
	private void RefreshTime() {
		float time = UITaskCollectDonuts.Current.GetCountDown();
		string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
		string min = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
		string sec = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
		timeText.GetComponent<UnityEngine.UI.Text>().text = hour + ":" + min + ":" + sec;

	}
	private void ChangeStep(int step) {
		// Same step handling as the collection panel: the step is reread from the task, and step 3
		// stops countdown updates for this button.
		step = UITaskCollectDonuts.Current.GetTaskStep();
		if(step == 0)
		{
			int time = UITaskCollectDonuts.Current.GetActivityTime();
			string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
			string min = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
			string sec = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
			timeText.GetComponent<UnityEngine.UI.Text>().text = hour + ":" + min + ":" + sec;
		}else
		if(step == 5)
		{
			timeText.GetComponent<UnityEngine.UI.Text>().text = "--:--:--";
		}else
			if(step == 3)
		{
			timeText.GetComponent<UnityEngine.UI.Text>().text = "00:00:00";
			UITaskCollectDonuts.Current.eventRefreshCountDown -= this.RefreshTime;
		}else
			this.RefreshTime();
	}

	void OnDestroy()
	{
		UITaskCollectDonuts.Current.eventRefreshCountDown -= this.RefreshTime;
		UITaskCollectDonuts.Current.eventChangeStep -= this.ChangeStep;	
		UITaskCollectDonuts.Current.eventTaskFinished -= this.TaskFinsh;
	}
	public void OnClick()
	{
		SaSFX.Current.PlayButtonSound();
		SaUIMgr.Current.showCollectionDonutsPanel(null);
	}
	/// <summary>
	/// Works like InitButtonText but with a count given by the caller, so an earlier value can be
	/// shown.
	/// </summary>
	public void SetButtonText(int getNum)
	{
		int maxCount = UITaskCollectDonuts.Current.GetTargets().Count;
		boxNumText.GetComponent<UnityEngine.UI.Text>().text = getNum.ToString() + "/" +  UITaskCollectDonuts.Current.GetTargets()[maxCount - 1].ToString();
		boxFill.GetComponent<UnityEngine.UI.Image>().fillAmount = (float)getNum / (float)(UITaskCollectDonuts.Current.GetTargets()[maxCount - 1]);
	}

}

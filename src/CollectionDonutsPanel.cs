/*
 * Shows the donut collection task as a panel. Start subscribes to the task's countdown and step
 * events, fills each reward slot and the progress slider from the collected count and configured
 * targets, and sets the timer label for the current step. Closing plays the background exit
 * animation; only when it finishes are both handlers removed, the optional callback run and the
 * panel destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CollectionDonutsPanel : MonoBehaviour {
	public PanelCloseCallBack callback;

	public Text timeText;
	public Text iconText;
	public GameObject bgObj;
	[HideInInspector]
	public List<BrProp> BonusId;
	public GameObject sliderBar;
	public GameObject[] collectionDonutsContent;

	/// <summary>
	/// Slider positions for reaching each target in order. InitSlider indexes this by target index,
	/// so it covers at most four targets.
	/// </summary>
	private float[] sliderNum = new float[4] { 0.15f, 0.4f, 0.65f, 0.9f };

	// Use this for initialization
	void Start () {
		UITaskCollectDonuts.Current.eventRefreshCountDown += this.RefreshTime;
		UITaskCollectDonuts.Current.eventChangeStep += this.ChangeStep;
		InitBoxAndDonuts();
		InitSlider();
		ChangeStep(UITaskCollectDonuts.Current.GetTaskStep());
	}
	
	// Update is called once per frame
	void Update () {
	}
	/// <summary>
	/// Formats seconds as hours, minutes and seconds, e.g. 3725.4 gives 01:02:05. The hour field is
	/// padded to two digits but not capped.
	/// </summary>
	private void RefreshTime() {
		float time = UITaskCollectDonuts.Current.GetCountDown();
		string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
		string min = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
		string sec = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
		timeText.GetComponent<Text>().text = hour + ":" + min + ":" + sec;
		
	}
	private void ChangeStep(int step) {
		// The step is reread from the task rather than taken from the argument. Step 0 shows the
		// full activity length, 5 shows dashes, 3 shows zeros and stops countdown updates, and any
		// other step shows the live countdown.
		step = UITaskCollectDonuts.Current.GetTaskStep();
		if(step == 0)
		{
			int time = UITaskCollectDonuts.Current.GetActivityTime();
			string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
			string min = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
			string sec = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
			timeText.GetComponent<Text>().text = hour + ":" + min + ":" + sec;
		}else
			if(step == 5)
			{
				timeText.GetComponent<Text>().text = "--:--:--";
			}else
				if(step == 3)
				{
					timeText.GetComponent<Text>().text = "00:00:00";
					UITaskCollectDonuts.Current.eventRefreshCountDown -= this.RefreshTime;
				}else
					this.RefreshTime();
	}
	private void InitBoxAndDonuts()
	{
		int currentNum = UITaskCollectDonuts.Current.GetItemsCollected();
		int maxCount = UITaskCollectDonuts.Current.GetTargets().Count;
		// Shows collected over the last target; an empty target list makes maxCount - 1 negative
		// and the index throws.
		iconText.text = currentNum + "/" + UITaskCollectDonuts.Current.GetTargets()[maxCount - 1];
		for(int i = 0; i != collectionDonutsContent.Length; i++)
		{
			GameObject boxAndDonut = collectionDonutsContent[i];
			// Slot state passed to SetDate: 0 while the target is unreached, 1 once it is reached
			// but its bonus is not collected, 2 after collecting. Targets need an entry for every
			// slot.
			if(currentNum < UITaskCollectDonuts.Current.GetTargets()[i])
			{
				boxAndDonut.GetComponent<BoxAndDonut>().SetDate(UITaskCollectDonuts.Current.GetBonusChests(i),UITaskCollectDonuts.Current.GetTargets()[i],i,0);
			}else
				if(!UITaskCollectDonuts.Current.GetBonusOfStepIsCollected(i))
				{
					boxAndDonut.GetComponent<BoxAndDonut>().SetDate(UITaskCollectDonuts.Current.GetBonusChests(i),UITaskCollectDonuts.Current.GetTargets()[i],i,1);
				}else
				{
					boxAndDonut.GetComponent<BoxAndDonut>().SetDate(UITaskCollectDonuts.Current.GetBonusChests(i),UITaskCollectDonuts.Current.GetTargets()[i],i,2);
				}
		}
	}
	private void InitSlider()
	{
		int currentNum = UITaskCollectDonuts.Current.GetItemsCollected();
		float sliderPer = 0;
		int i = 0;
		for(; i != UITaskCollectDonuts.Current.GetTargets().Count; i++)
		{
			if(currentNum >= UITaskCollectDonuts.Current.GetTargets()[i])
			{
				sliderPer = sliderNum[i];
			}else
			{
				break;
			}
		}
		if(i == UITaskCollectDonuts.Current.GetTargets().Count)
		{
			sliderBar.GetComponent<Slider>().value = sliderPer;
			return;
		}
		if(i != 0)
		{
			float nextStepNum = UITaskCollectDonuts.Current.GetTargets()[i] - UITaskCollectDonuts.Current.GetTargets()[i - 1];
			float nextStepPer = sliderNum[i] - sliderNum[i - 1];
			int num = currentNum - UITaskCollectDonuts.Current.GetTargets()[i - 1];
			// Interpolates between neighbouring positions. With targets 10 and 20 and 15
			// collected, 0.15 + (5 / 10) * 0.25 gives 0.275. Dividing by the float nextStepNum
			// keeps the fraction from truncating.
			sliderPer += ((currentNum - UITaskCollectDonuts.Current.GetTargets()[i - 1]) / nextStepNum) * nextStepPer;
		}else
		{
			// Before the first target the slider scales up from zero, e.g. 5 of 10 gives 0.075.
			sliderPer += ((float)currentNum / UITaskCollectDonuts.Current.GetTargets()[i] * sliderNum[i]);
		}
		sliderBar.GetComponent<Slider>().value = sliderPer;
	}
	public void Close()
	{
		SaSFX.Current.PlayButtonClose();
		ClosePanel();
	}
	public void Continue()
	{
		SaSFX.Current.PlayButtonSound();
		ClosePanel();
	}
	public void ClosePanel()
	{
		BgAnimation bgAni=(BgAnimation)bgObj.GetComponent("BgAnimation");
		bgAni.finishCall=new AnimationFinish(this.closeObj);
		bgAni.PalyEixtAnimation();
	}
	private void closeObj()
	{
		UITaskCollectDonuts.Current.eventRefreshCountDown -= this.RefreshTime;
		UITaskCollectDonuts.Current.eventChangeStep -= this.ChangeStep;
		if(callback!=null)
		{
			callback();
		}
		Destroy(this.gameObject);
	}
}

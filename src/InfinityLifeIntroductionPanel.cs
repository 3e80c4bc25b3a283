/*
 * Shows the milestone panel of the level-based task, with three reward boxes, each reached after a
 * further number of cleared levels. Start pulls the increment and bonus lists from
 * UITaskInfLifesOfLevel.Current, and PanelInit turns them into level targets and box states. Start
 * then subscribes to the countdown and step events, sets the slider in InitFillState and, when
 * isLevelUp is set, animates the slider one level further. A box click opens that box's bubble,
 * and Update goes back to the default bubble three seconds later. Handlers are removed in
 * closeObj, at the end of the exit animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfinityLifeIntroductionPanel : MonoBehaviour
{
	/// <summary>
	/// Per-milestone increments, not absolute levels; PanelInit sums them into levels.
	/// </summary>
	[HideInInspector]
	public List<int> neededLevels;
	[HideInInspector]
	public List<BrProp> BonusId;

	public PanelCloseCallBack enterTask;
	public PanelCloseCallBack callback;
	public GameObject bgObj;
	public GameObject timeText;
	public GameObject[] levelButton;
	public GameObject [] boxButton;
	public GameObject fillside;
	[HideInInspector]
	public int curLevel;
	[HideInInspector]
	public bool isLevelUp;

	/// <summary>
	/// Set once the first unreached box shows its bubble, so the boxes after it start hidden.
	/// </summary>
	bool isShowAwadSide = false;
	public GameObject sureButton;
	int[] levels;
	/// <summary>
	/// Index of the default open bubble; Update returns to it three seconds after a box click.
	/// </summary>
	int curShowAwad;

	public GameObject closeButton;

	void Start () {

        SaSFX.Current.PlayDialogPop();
        neededLevels = UITaskInfLifesOfLevel.Current.GetBonusNeededLevels ();
		BonusId = UITaskInfLifesOfLevel.Current.GetBonus ();
		PanelInit ();
		UITaskInfLifesOfLevel.Current.eventRefreshCountDown += this.RefreshTime;
		UITaskInfLifesOfLevel.Current.eventChangeStep += this.ChangeStep;
		ChangeStep (UITaskInfLifesOfLevel.Current.GetTaskStep());
		InitFillState ();
		LevelUpProgress ();
	}

	void LevelUpProgress ()
    {
		if (isLevelUp) {
			Invoke ("FillUpAni",0.2f);
			// Both buttons shrink to zero while the slider fills; FillOver's ShowAwadSide grows
			// back only sureButton.
			sureButton.transform.localScale = new Vector3 (0, 0, 0);
			closeButton.transform.localScale = new Vector3 (0, 0, 0);
		}
	}
	void PanelInit ()
    {
		if (neededLevels!= null)
        {
			levels = new int[neededLevels.Count];
			int actLevel = 0;
			int state = UITaskInfLifesOfLevel.Current.GetTaskStep ();
			// Before the task starts, targets count from curLevel; after that they count from the
			// level stored when the task was accepted.
			if (state == 0) {
				sureButton.transform.Find ("ContinueText").GetComponent<Text> ().text = "Start";
				actLevel = curLevel;
			} else  {
				actLevel = UITaskInfLifesOfLevel.Current.GetTaskAcceptLevel ();
			}
			// The loop runs to levelButton.Length but indexes levels, neededLevels and boxButton
			// with the same i, so each needs at least that many entries.
			for (int i = 0; i != levelButton.Length;++i)
            {
				if (i != 0)
				{
					// Targets are cumulative: accepted at 40 with increments 5, 10 and 15 gives
					// 45, 55 and 70.
					levels [i] = levels [i - 1] + neededLevels [i];
				}else
				{
					levels [i] = actLevel + neededLevels [i];
				}
				levelButton[i].transform.Find("Text").GetComponent<Text>().text = ""+levels[i];

				if (levels [i] / 1000 > 0)
					levelButton [i].transform.Find ("Text").GetComponent<Text> ().fontSize = 18;
				else if (levels [i] / 100 > 0)
					levelButton [i].transform.Find ("Text").GetComponent<Text> ().fontSize = 20;
				else
					levelButton [i].transform.Find ("Text").GetComponent<Text> ().fontSize = 28;
				

				boxButton[i].transform.Find("AwadSide/Text").GetComponent<Text>().text += levels[i];
				UITaskInfLifeButton bt =  boxButton[i].GetComponent<UITaskInfLifeButton> ();
				bt.id = i+1;
				bt.needlevel = levels[i];
				bt.callBack = new UITaskInfLifeButton.ButtonOnClickCallBack (this.BoxButtonCall);
				bt.SetState(curLevel);
				// Only the first box whose target is still above curLevel opens its bubble at
				// start.
				if (curLevel < levels [i] && !isShowAwadSide) {
					curShowAwad = i;
					boxButton[i].transform.Find("AwadSide").localScale = new Vector3(1,1,1);
					isShowAwadSide = true;
				} else {
					boxButton [i].transform.Find ("AwadSide").localScale = new Vector3 (0, 0, 0);
				}

			}
		}
		if (BonusId != null)
        {
			for (int j = 0; j != boxButton.Length;++j)
            {

				boxButton[j].transform.Find("AwadSide/Image").GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(BonusId[j].propId);
				boxButton[j].transform.Find("AwadSide/Image/imageNum").GetComponent<Text>().text = BonusId[j].propNum+"Min";
			}
		}

	}
	void InitFillState ()
    {
		int actLevel = 0;
		int state = UITaskInfLifesOfLevel.Current.GetTaskStep ();
		if (state == 0) {
			actLevel = curLevel;
		} else  {
			actLevel = UITaskInfLifesOfLevel.Current.GetTaskAcceptLevel ();
		}
		// donelevel counts levels cleared since the start level; the first milestone takes 0.1 of
		// the slider and each of the next two takes 0.45.
		int donelevel = curLevel - actLevel;
		// Exactly three milestones are assumed; past the last one the slider is full.
		if (donelevel < neededLevels [0])
        {
			fillside.GetComponent<Slider> ().value = (float)donelevel / (float)neededLevels [0] * 0.1f;
		} else if ((donelevel - neededLevels [0]) < neededLevels [1])
        {
			// Example: with increments 5, 10 and 15 and donelevel 8, 8 is not below 5 but 3 is
			// below 10, so the value is 0.1 + 3/10 × 0.45 = 0.235.
			fillside.GetComponent<Slider> ().value = 0.1f + (float)(donelevel - neededLevels [0]) / (float)neededLevels [1] * 0.45f;
		} else if ((donelevel - neededLevels [0] - neededLevels [1]) < neededLevels [2])
        {
			fillside.GetComponent<Slider> ().value = 0.55f + (float)(donelevel - neededLevels [0]-neededLevels[1]) / (float)neededLevels [2] * 0.45f;
		} else {
			fillside.GetComponent<Slider> ().value = 1f;
		}
	}

	bool isDown = false;
	float waitTime = 0;
	void Update ()
    {
		if (isDown)
        {
			// waitTime is reset on each click, so the three-second delay restarts with every
			// click.
			waitTime += Time.deltaTime;

			if (waitTime > 3f)
            {
				// Looks for the first box whose bubble scale is exactly 1, the value the open
				// tween ends on.
				int index = 0;
				for (; index != boxButton.Length; ++index) {
					if (boxButton [index].transform.Find ("AwadSide").localScale.x == 1f) {

						break;
					}
				}
				// If the open bubble is already the default one nothing changes; otherwise it
				// closes and the default one reopens.
				if (index == curShowAwad)
                {
					isDown = false;

				} else
                {
					UITaskInfLifeButton bt = boxButton [index].GetComponent<UITaskInfLifeButton> ();
					bt.CloseAwadSide ();

					UITaskInfLifeButton btns = boxButton [curShowAwad].GetComponent<UITaskInfLifeButton> ();
					btns.ShowAwadSide ();
					isDown = false;
				}

			}
		}
	}

	void RefreshTime()
    {
		float count = UITaskInfLifesOfLevel.Current.GetCountDown();
		string hour = string.Format("{0:D2}", Mathf.FloorToInt(count)/3600);
		string minute = string.Format("{0:D2}", Mathf.FloorToInt(count%3600f)/60);
		string second = string.Format("{0:D2}",Mathf.FloorToInt( count % 3600f)%60);
		this.timeText.GetComponent<Text>().text = hour+":"+minute+":"+second;
	}
	void ChangeStep(int step)
    {
		// The argument is replaced by the step read back from the task.
		step = UITaskInfLifesOfLevel.Current.GetTaskStep ();
		if (step == 0)
		{
			int time =  UITaskInfLifesOfLevel.Current.GetActivityTime();
			string hour = string.Format("{0:D2}", Mathf.FloorToInt(time)/3600);
			string minute = string.Format("{0:D2}",Mathf.FloorToInt(time%3600)/60);
			string second = string.Format("{0:D2}",Mathf.FloorToInt(time%3600)%60);
			this.timeText.GetComponent<Text>().text = hour+":"+minute+":"+second;
		}else
		if (step == 5)
		{
			this.timeText.GetComponent<Text>().text = "--:--:--";;
		}
		else
		if (step == 3)
		{
			// At step 3 the clock stays at zero because the countdown handler is removed, so later
			// ticks cannot overwrite it.
			this.timeText.GetComponent<Text>().text = "00:00:00";
			UITaskInfLifesOfLevel.Current.eventRefreshCountDown -= this.RefreshTime;
		}
		else {
			RefreshTime ();
		}
	}

	public void Close()
    {
		SaSFX.Current.PlayButtonClose ();
		ClosePanel ();
	}
	public void ClosePanel()
	{
		//Close dialog
		BgAnimation bgme =  ( this.bgObj.GetComponent("BgAnimation") as BgAnimation );
		bgme.finishCall = new AnimationFinish (this.closeObj);
		bgme.PalyEixtAnimation ();
	}
	void closeObj()
	{
		// Handlers are removed before the callback runs and the object is destroyed.
		UITaskInfLifesOfLevel.Current.eventRefreshCountDown -= this.RefreshTime;
		UITaskInfLifesOfLevel.Current.eventChangeStep -= this.ChangeStep;


		if (this.callback != null)
        {
			this.callback ();
		}

		//Close dialog
		Destroy (this.gameObject);
	}
	public void Continue()
	{
		SaSFX.Current.PlayButtonSound ();
		// enterTask runs before the exit animation, while this panel is still subscribed to step
		// changes.
		if (this.enterTask != null)
		{
			this.enterTask ();
		}
		ClosePanel ();
	}
	void BoxButtonCall(int id)
	{
		isDown = true;
		waitTime = 0;
		// The first pass closes every other open bubble; the second opens the clicked one only if
		// it is closed, so clicking an open bubble leaves it open.
		for (int i = 0; i != boxButton.Length; i++)
		{
			UITaskInfLifeButton bth = boxButton [i].GetComponent<UITaskInfLifeButton> ();
			if (boxButton [i].transform.Find ("AwadSide").localScale.x == 1f && id != bth.id)
			{
				bth.CloseAwadSide ();
			}
		}

		for (int i = 0; i != boxButton.Length; i++)
		{
			UITaskInfLifeButton bth = boxButton [i].GetComponent<UITaskInfLifeButton> ();
			if (boxButton [i].transform.Find ("AwadSide").localScale.x == 0f && id == bth.id)
			{
				bth.ShowAwadSide ();
			}
		}

	}

	void ChangeAwad(GameObject obj,bool isClose)
	{
		UITaskInfLifeButton bt =  obj.GetComponent<UITaskInfLifeButton> ();
		if (isClose)
		{
			bt.CloseAwadSide ();
		}else
		{
			bt.ShowAwadSide ();
		}
	}

	void FillUpAni()
	{
		// Counts curLevel+1 from the accepted level and maps it with the same three segments as
		// InitFillState to get the slider target.
		int donelevel = curLevel+1 - UITaskInfLifesOfLevel.Current.GetTaskAcceptLevel ();
		float toValue = 0;
		if (donelevel < neededLevels [0])
		{
			toValue = (float)donelevel / (float)neededLevels [0] * 0.1f;

		} else if ((donelevel - neededLevels [0]) < neededLevels [1])
		{
			toValue = 0.1f + (float)(donelevel - neededLevels [0]) / (float)neededLevels [1] * 0.45f;
		} else if ((donelevel - neededLevels [0] - neededLevels [1]) < neededLevels [2])
		{
			toValue =  0.55f + (float)(donelevel - neededLevels [0]-neededLevels[1]) / (float)neededLevels [2] * 0.45f;
		} else {
			toValue = 1f;
		}
		// iTween calls FillUp by name each frame with the current value, linearly over 1 s, and
		// then calls FillOver when done.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", fillside.GetComponent<Slider>().value, "to", toValue, "onupdatetarget", this.gameObject, "onupdate", "FillUp", "easeType", "linear", "time", 1f,"oncomplete","FillOver"));
	}
	void FillUp(float t)
	{
		fillside.GetComponent<Slider> ().value = t;
	}
	void FillOver()
	{
		for (int i = 0; i != boxButton.Length; ++i)
		{
			UITaskInfLifeButton bt = boxButton [i].GetComponent<UITaskInfLifeButton> ();
			bt.SetState (curLevel+1);
		}
		bool isReady = false;
		// Opens the bubble of the first milestone still ahead and closes those already reached; a
		// target equal to the new level whose bubble still reads open also shows that bonus's
		// reward panel.
		for (int j = 0; j != levelButton.Length; j++)
		{
			if (curLevel+1 < levels [j] && !isReady) {
				if (boxButton [j].transform.Find ("AwadSide").localScale.x == 0)
				{
					UITaskInfLifeButton bh = boxButton [j].GetComponent<UITaskInfLifeButton> ();
					bh.ShowAwadSide ();
				}

				isReady = true;
			} else if (curLevel+1 >= levels [j])
			{
				if (boxButton [j].transform.Find ("AwadSide").localScale.x == 1f)
				{
					UITaskInfLifeButton bh = boxButton [j].GetComponent<UITaskInfLifeButton> ();
					bh.CloseAwadSide ();
				}
			}
			if (curLevel+1 == levels [j]) {
				if (boxButton [j].transform.Find ("AwadSide").localScale.x == 1f) {
					SaUIMgr.Current.showGetAwadPanel (this.BonusId [j],0,null);
				}
			}
		}

		ShowAwadSide ();

	}

	/// <summary>
	/// Tweens sureButton's scale from 0 to 1 over 0.3 s, not any box bubble.
	/// </summary>
	public void ShowAwadSide() {
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "onupdatetarget", this.gameObject, "onupdate", "ChangeAwadScale", "easeType", "linear", "time", 0.3f));
	}
	void ChangeAwadScale( float t ) {
		sureButton.transform.localScale = new Vector3 (t, t, t);
	}
}

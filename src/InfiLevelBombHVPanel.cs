/*
 * Shows a level-based activity with a countdown, a slider and three reward boxes placed at
 * milestone levels. Start subscribes to the task's countdown and step events and reads the current
 * max stage, the start level, the level intervals and the bonus list. initData must run before
 * initButtonLevel, and both before any slider or button code, because those read startLevel,
 * levelIntervals and the milestone fields. When isLevelUp is set, the slider animates from the
 * previous level's value to the current one. If the current level equals a milestone, it then
 * opens a reward popup for that box with RefreshUI as the callback. Closing plays the background
 * exit animation before the object is destroyed, and OnDestroy drops the event subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfiLevelBombHVPanel : MonoBehaviour {

	public CloseCallBack closeCallback;
	public CountDownStartCallback countDownStartCallback;

	public GameObject bgObj;
	public Button closeButton;
    public Text timeText;
    public Text levelText1;
	public Text levelText2;
	public Text levelText3;
    public Text continueText;
    public Slider slider;
	public List<Toggle> toggles;
	public List<Image> levelButtonImages;
	public List<Sprite> boxSprites;
	public List<Sprite> levelSprites;
	/// <summary>
	/// Read in Start to choose between an animated fill from the previous level and a static draw.
	/// </summary>
	public bool isLevelUp;

	/// <summary>
	/// Indexed by box position 0 to 2, so it needs at least three entries, as levelIntervals does.
	/// </summary>
	private List<BrProp> rewardTools;
	private int firstButtonLevel;
	private int secondButtonLevel;
	private int thirdButtonLevel;
	private int currentLevel; // 当前打到的关卡
	private int startLevel; // 活动起始关卡
	private List<int> levelIntervals; // 到达第n个领取按钮需要通过的关卡数
	private BrProp rewardTool; // 奖励道具
	private float progressValue; // 进度条进度
	private bool isSame;

	private GameObject showObj; //显示对象
	private GameObject hideObj; //隐藏对象

	void Start () {
		SaSFX.Current.PlayDialogPop();
		// The background and close button start at zero scale; CloseButtonIn is handed to
		// BgAnimation as its enterFinishCall.
		bgObj.transform.localScale = new Vector3(0f, 0f, 0f);
		closeButton.transform.localScale = new Vector3(0f, 0f, 0f);
		BgAnimation bgAnimation = bgObj.GetComponent<BgAnimation>();
        bgAnimation.enterFinishCall = CloseButtonIn;

		UITaskInfBombHVOfLevel taskData = UITaskInfBombHVOfLevel.Current;
        // Both handlers are removed in OnDestroy.
        taskData.eventRefreshCountDown += RefreshTime;
		taskData.eventChangeStep += ChangeStep;

		RefreshTime();
		// Runs after RefreshTime so step 0 can replace the live countdown with the full activity
		// time, and steps above 1 with dashes.
		ChangeStep(taskData.GetTaskStep());

		initData();
		initButtonLevel();
		if (isLevelUp) {
			// Only an exact match with a milestone triggers the box-opening path; any other level
			// just animates the fill.
			if (currentLevel == firstButtonLevel || currentLevel == secondButtonLevel || currentLevel == thirdButtonLevel) {
				RefreshSlideToBox();
			} else {
				refreshSlide();
				initBox();
				initButtonState();
			}
		} else {
			initSlide();
			initBox();
			initButtonState();
		}
	}
	
	void Update () {
		
	}

	void RefreshSlideToBox () {
		// The level is dropped by one to draw the slider, boxes and buttons as they were before
		// this level, then restored to compute the fill target.
		currentLevel--;
		initSlide();
		initBox();
		initButtonState();
		float lastValue = slider.value;
		currentLevel++;
		initProgress();
		// Fills linearly over 1 s from the old value to the new one, then opens the reached box.
		iTween.ValueTo (gameObject, iTween.Hash ("from", lastValue , "to", progressValue, "onupdatetarget" , gameObject, "onupdate", "FillUp", "easeType", "linear", "time", 1f, "oncomplete", "PlayOpenBoxAnimation"));
	}

	void refreshSlide () {
		currentLevel--;
		initSlide();
		float lastValue = slider.value;
		currentLevel++;
		initProgress();
		// Same fill as RefreshSlideToBox but without opening a box.
		iTween.ValueTo (gameObject, iTween.Hash ("from", lastValue , "to", progressValue, "onupdatetarget" , gameObject, "onupdate", "FillUp", "easeType", "linear", "time", 1f));
	}

	void PlayOpenBoxAnimation () {
		int currentBoxIndex = 0;
		// Picks the box whose milestone equals the current level; if none matches, index 0 is
		// used.
		if (currentLevel == firstButtonLevel) {
			currentBoxIndex = 0;
		} else if (currentLevel == secondButtonLevel) {
			currentBoxIndex = 1; 
		} else if (currentLevel == thirdButtonLevel) {
			currentBoxIndex = 2;
		}
		rewardTool = rewardTools[currentBoxIndex];
		// RefreshUI is passed as the popup's callback.
		SaUIMgr.Current.showGetInfiLevelBombHVPanel(rewardTool, RefreshUI);
	}

	void RefreshUI () {
		initBox();
		initButtonState();
	}
	
	/// <summary>
	/// boxState indexes boxSprites, so there must be at least three sprites; state 2 also disables
	/// the toggle.
	/// </summary>
	void SetBoxState (int boxIndex, int boxState) {
		toggles[boxIndex].transform.GetChild(0).GetComponent<Image>().sprite = boxSprites[boxState];
		toggles[boxIndex].transform.GetChild(0).GetComponent<Image>().SetNativeSize();
		if (boxState == 2) {
			toggles[boxIndex].enabled = false;
		}
	}

	void SetButtonState (int buttonIndex, int buttonState) {
		// State 0 and 1 index levelSprites.
		levelButtonImages[buttonIndex].sprite = levelSprites[buttonState];
	}

	void FillUp (float t) {
		slider.value = t;
	}

#region  init UI
	private void initData () {
		currentLevel = UIUserDatasMgr.getMaxStageLevel();
		// 如果未进入活动，起始关卡为当前关卡；否则起始关卡为进入活动的关卡
		if (UITaskInfBombHVOfLevel.Current.GetTaskStep () == 0) {
			startLevel = currentLevel;
		} else {
			startLevel = UITaskInfBombHVOfLevel.Current.GetTaskAcceptLevel();
		}
		levelIntervals = UITaskInfBombHVOfLevel.Current.GetBonusNeededLevels();
		rewardTools = UITaskInfBombHVOfLevel.Current.GetBonus();
		rewardTool = new BrProp(rewardTools[0].propId, 0);
	}

	private void initButtonLevel () {
		firstButtonLevel = startLevel + levelIntervals[0];
		secondButtonLevel = firstButtonLevel + levelIntervals[1];
		thirdButtonLevel = secondButtonLevel + levelIntervals[2];
		levelText1.text = "" + firstButtonLevel;
		levelText2.text = "" + secondButtonLevel;
		levelText3.text = "" + thirdButtonLevel;
	}

	private void initButtonState () {
		// All buttons are reset to state 0 first, so only the ranges below mark any as reached.
		for (int i = 0; i < levelButtonImages.Count; i ++) {
			SetButtonState(i, 0);
		}
		// With milestones 12, 15 and 20: level 11 marks none, 14 marks the first, 17 the first
		// two, and 20 or more all three.
		if (currentLevel < firstButtonLevel) {
			return;
		} else if (currentLevel >= firstButtonLevel && currentLevel < secondButtonLevel) {
			SetBoxState(0, 2);
			SetButtonState(0, 1);
		} else if (currentLevel >= secondButtonLevel && currentLevel < thirdButtonLevel) {
			for (int i = 0; i < 2; i ++) {
				SetBoxState(i, 2);
				SetButtonState(i, 1);
			}
		} else {
			for (int i = 0; i < levelButtonImages.Count; i ++) {
				SetBoxState(i, 2);
				SetButtonState(i, 1);
			}
		}
	}

	private void initBox () {
		int currentIndex = 0;
		foreach (Toggle box in toggles) {
			// Each call adds another listener to every toggle.
			box.onValueChanged.AddListener((bool value) => {ChooseBox(box, value);});
			box.transform.GetChild(0).GetComponent<Image>().sprite = boxSprites[0];
			box.transform.GetChild(0).GetComponent<Image>().SetNativeSize();

			BrProp boxTool = rewardTools[currentIndex];
			// Path: child 0 is the box image, its child 0 the detail panel holding the prop icon
			// (child 0) and amount text (child 1).
			box.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(boxTool.propId);
			box.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Text>().text = boxTool.propNum + "min";
			currentIndex ++;
		}
	}

	private void initSlide () {
		initProgress();
		slider.value = progressValue;
	}

	private void initProgress () {
		// Slider positions of the three milestones; each segment is filled in proportion to the
		// levels passed within it.
		float value1 = 0.18f;
		float value2 = 0.58f;
		float value3 = 1.0f;
		// With start 10, intervals [3, 3, 5] and current 14, pass is 4 and lands in the second
		// segment: 0.18 + 0.40 / 3 × 1 ≈ 0.313.
		int pass = currentLevel - startLevel;
		// Once all intervals are passed, the slider is full. The integer interval is promoted to
		// float, so the division does not truncate.
		if (levelIntervals[0] > pass) {
			progressValue = value1 / levelIntervals[0] * pass;
		} else if (levelIntervals[0] + levelIntervals[1] > pass) {
			progressValue = value1 + (value2 - value1) / levelIntervals[1] * (pass - levelIntervals[0]);
		} else if (levelIntervals[0] + levelIntervals[1] + levelIntervals[2] > pass) {
			progressValue = value2 + (value3 - value2) / levelIntervals[2] * (pass - levelIntervals[0] - levelIntervals[1]);
		} else {
			progressValue = value3;
		}
	}
#endregion

#region  time
	void OnDestroy()
    {
        UITaskInfBombHVOfLevel taskData = UITaskInfBombHVOfLevel.Current;
        taskData.eventRefreshCountDown -= RefreshTime;
		taskData.eventChangeStep -= ChangeStep;
    }

	void RefreshTime()
    {
        float countDown = UITaskInfBombHVOfLevel.Current.GetCountDown();
        // With 3725.7 s left: 3725 / 3600 = 1 hour, 125 / 60 = 2 minutes, 125 % 60 = 5 seconds,
        // giving "01:02:05".
        string hour = string.Format("{0:D2}", Mathf.FloorToInt(countDown) / 3600);
        string minute = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) / 60);
        string second = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) % 60);
        timeText.text = hour + ":" + minute + ":" + second;
    }

	void ChangeStep(int step)
    {
        // Step 0 shows the full activity duration and "Start"; every other step shows "Continue".
        if (step == 0) {
            int countDown = UITaskInfBombHVOfLevel.Current.GetActivityTime();
            string hour = string.Format("{0:D2}", Mathf.FloorToInt(countDown) / 3600);
            string minute = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) / 60);
            string second = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) % 60);
            timeText.text = hour + ":" + minute + ":" + second;
			continueText.text = "Start";
        } else {
			continueText.text = "Continue";
		}
		// Steps above 1 hide the time entirely, overriding the step-0 text.
		if (step > 1) {
			timeText.text = "--:--:--";
		}
    }
#endregion

#region  event
	void ChooseBox (Toggle box, bool isOn) {
		if (isOn) {
			// Toggling a box on shows its detail panel with the prop icon and amount; toggling it
			// off hides it.
			box.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
		} else {
			box.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
		}
	}

    
	public void ShowAwadSide(float delay = 0f) {
        // Scales and fades showObj from 0 to 1 over 0.3 s after the given delay.
        iTween.ValueTo (gameObject, iTween.Hash ("from", 0 , "to", 1 ,"onupdatetarget" , gameObject, "onupdate", "showHint", "easeType", "linear", "time", 0.3f, "delay", delay));
	}

	void showHint(float t)
    {
		showObj.transform.localScale = new Vector3(t, t, t);
		Color color = showObj.transform.GetComponent<Image>().color;
		showObj.transform.GetComponent<Image>().color = new Color (color.r, color.g, color.b, t);
	}

	void hideHint(float t)
    {
		hideObj.transform.localScale = new Vector3(t, t, t);
		Color color = hideObj.transform.GetComponent<Image>().color;
		hideObj.transform.GetComponent<Image>().color = new Color (color.r, color.g, color.b, t);
	}

    public void CloseAwadSide(float delay = 0f) {
        // Reverse of ShowAwadSide: hideObj goes from 1 to 0.
        iTween.ValueTo (gameObject, iTween.Hash ("from", 1 , "to", 0 ,"onupdatetarget" , gameObject, "onupdate", "hideHint", "easeType", "linear", "time", 0.3f, "delay", delay));
    }

    void CloseButtonIn () {
        ItweenUI itweenUI = closeButton.GetComponent<ItweenUI>();
		// Grows the close button from 0 to 0.6 with an easeOutBack over 0.4 s.
		itweenUI.ScaleChange(0, 0.6f, "easeOutBack", 0.4f, 0f);
    }

    public void Close(){
        SaSFX.Current.PlayButtonClose();
        ClosePanel();
    }

	public void ClosePanel () {
        BgAnimation bgAnimation = bgObj.GetComponent("BgAnimation") as BgAnimation;
        bgAnimation.enterAnimationType = 0;
        // The object is destroyed only from this finish callback, once the exit animation ends.
        bgAnimation.finishCall = closeObj;
        bgAnimation.PalyEixtAnimation();
    }

    void closeObj () {
        // The callback is optional.
        if (closeCallback != null) {
			closeCallback();
		}
		Destroy(gameObject);
    }

	public void Continue(){
        SaSFX.Current.PlayButtonSound();
		// Only a task that has not started yet is entered; the panel closes in either case.
		if (UITaskInfBombHVOfLevel.Current.GetTaskStep() == 0) {
            UITaskInfBombHVOfLevel.Current.EnterTask();
        }
        ClosePanel();
    }
#endregion
}

/*
 * Drives the map button for the race winning-streak task, bound to
 * UITaskWinningStreakRace.Current. Start wires both button variants to OnClick and subscribes to
 * the task's countdown, step and finished events, and OnDestroy removes them. InitFill decides
 * which variant stays visible and caches its fill image and texts. RefreshTime and ChangeStep then
 * keep the clock and progress bar current until the finished event destroys the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskWinningStreakRaceButton : MonoBehaviour {

	public GameObject winningStreakRaceTimes;
	public GameObject winningStreakRaceTime;

	private Image fill;
	private Text fillText;
	private Text timeText;

	/// <summary>
	/// InitFill has to come first because it assigns the timeText, fill and fillText fields used by
	/// the two calls after it.
	/// </summary>
	void Start(){
		winningStreakRaceTimes.GetComponent<Button>().onClick.AddListener(OnClick);
		winningStreakRaceTime.GetComponent<Button>().onClick.AddListener(OnClick);
		UITaskWinningStreakRace currentTask = UITaskWinningStreakRace.Current;
		currentTask.eventRefreshCountDown += RefreshTime;
		currentTask.eventChangeStep += ChangeStep;
		currentTask.eventTaskFinished += TaskFinished;
		InitFill ();
		RefreshTime();
		ChangeStep(UITaskWinningStreakRace.Current.GetTaskStep());
	}

	/// <summary>
	/// A nonzero chance count selects the counted variant showing remaining over total, for example
	/// 3 of 4 gives 0.75 and "3/4". Otherwise the record variant shows the current record clamped
	/// to the cap, so record 9 with cap 6 reads "6/6".
	/// </summary>
	private void InitFill(){
		if (UITaskWinningStreakRace.Current.GetChallengeChances() != 0) {
			winningStreakRaceTime.SetActive (false);
			fill = winningStreakRaceTimes.transform.Find("Fill").GetComponent<Image>();
			fillText = winningStreakRaceTimes.transform.Find("Text").GetComponent<Text>();
			timeText = winningStreakRaceTimes.transform.Find("Spine/timeText").GetComponent<Text>();
			fill.fillAmount = (float)UITaskWinningStreakRace.Current.GetRemainderChallengeChances () / (float)UITaskWinningStreakRace.Current.GetChallengeChances ();
			fillText.text = UITaskWinningStreakRace.Current.GetRemainderChallengeChances () + "/" + UITaskWinningStreakRace.Current.GetChallengeChances ();
		} else {
			winningStreakRaceTimes.SetActive (false);
			fill = winningStreakRaceTime.transform.Find("Fill").GetComponent<Image>();
			fillText = winningStreakRaceTime.transform.Find("Text").GetComponent<Text>();
			timeText = winningStreakRaceTime.transform.Find("Spine/timeText").GetComponent<Text>();
			int maxLv = UITaskWinningStreakRace.Current.GetMaxLimited();
			int currentLv = UITaskWinningStreakRace.Current.GetCurrentRecord ();
			currentLv = currentLv > maxLv ? maxLv : currentLv;
			fill.fillAmount = (float)(currentLv)/(float)maxLv;
			fillText.text = currentLv + "/" + maxLv;
		}
	}

	void OnDestroy(){
		UITaskWinningStreakRace currentTask = UITaskWinningStreakRace.Current;
		currentTask.eventRefreshCountDown -= RefreshTime;
		currentTask.eventChangeStep -= ChangeStep;
		currentTask.eventTaskFinished -= TaskFinished;
	}

	/// <summary>
	/// Converts the countdown to HH:MM:SS with unwrapped hours: 3725.4 seconds shows 01:02:05.
	/// </summary>
	private void RefreshTime(){
		float remainTime = UITaskWinningStreakRace.Current.GetCountDown();
		string h = string.Format("{0:D2}", Mathf.FloorToInt(remainTime) / 3600);
		string m = string.Format("{0:D2}", Mathf.FloorToInt(remainTime % 3600f) / 60);
		string s = string.Format("{0:D2}", Mathf.FloorToInt(remainTime % 3600f) % 60);
		timeText.text = h + ":" + m + ":" + s;
	}

	/// <summary>
	/// Step 0 shows the activity duration, step 1 switches to the live countdown and rebuilds the
	/// fill, and step 3 zeroes the clock. Any other step shows dashes.
	/// </summary>
	private void ChangeStep(int step){
		switch (step) {
		case 0:
			{
				int leftTime = UITaskWinningStreakRace.Current.GetActivityTime ();
				string h = string.Format ("{0:D2}", Mathf.FloorToInt (leftTime) / 3600);
				string m = string.Format ("{0:D2}", Mathf.FloorToInt (leftTime % 3600) / 60);
				string s = string.Format ("{0:D2}", Mathf.FloorToInt (leftTime % 3600) % 60);
				timeText.text = h + ":" + m + ":" + s;
				if (UITaskWinningStreakRace.Current.GetChallengeChances() != 0) {
					// Before entry, all chances show as unused, so the bar is full.
					fill.fillAmount = (float)UITaskWinningStreakRace.Current.GetChallengeChances () / (float)UITaskWinningStreakRace.Current.GetChallengeChances ();
					fillText.text = UITaskWinningStreakRace.Current.GetChallengeChances () + "/" + UITaskWinningStreakRace.Current.GetChallengeChances ();
				}
				break;
			}
		case 3:
			{
				timeText.text = "00:00:00";
				// Stops countdown ticks from replacing the zeroed clock. The second removal in
				// OnDestroy is harmless.
				UITaskWinningStreakRace.Current.eventRefreshCountDown -= RefreshTime;
				break;
			}
		case 1:
			{
				RefreshTime ();
				InitFill();
				break;
			}
		default:
			{
				timeText.text = "--:--:--";
				break;
			}
		}
	}

	private void TaskFinished(){
		Destroy(gameObject);
	}

	public void OnClick(){
		SaSFX.Current.PlayButtonSound();
		SaUIMgr.Current.ShowWinningStreakRacePanel (null, false);
	}
}

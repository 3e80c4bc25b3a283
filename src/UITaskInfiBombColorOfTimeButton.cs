/*
 * Entry button for the color-of-time bomb task, showing its countdown and the challenge chances
 * left. Start hooks up the click and the countdown, step-change and task-finished events, then
 * draws the current step. ChangeStep picks full activity time, a live countdown with a chances
 * gauge, a frozen zero, or dashes. TaskFinished removes the button, and OnDestroy unsubscribes all
 * three handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskInfiBombColorOfTimeButton : MonoBehaviour {
	public Text timeText;
	public GameObject fill;
	public Text fillText;
	// Use this for initialization
	void Start () {
		// A Button is expected on this same object.
		Button btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
		UITaskInfBombColorOfTime taskData = UITaskInfBombColorOfTime.Current;
        taskData.eventRefreshCountDown += RefreshTime;
        taskData.eventChangeStep += ChangeStep;
		taskData.eventTaskFinished += TaskFinished;

		// First draw; ChangeStep goes after RefreshTime so the step text has the final say.
		RefreshTime();
        ChangeStep(taskData.GetTaskStep());
	}

	private void InitFill () {
		// Both counts are cast to float, so 3 remaining of 4 fills 0.75 and reads "3/4".
		fill.GetComponent<Image>().fillAmount = (float)UITaskInfBombColorOfTime.Current.GetRemainderChallengeChances() / (float)UITaskInfBombColorOfTime.Current.GetChallengeChances();
		fillText.text = UITaskInfBombColorOfTime.Current.GetRemainderChallengeChances() + "/" + UITaskInfBombColorOfTime.Current.GetChallengeChances();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDestroy()
    {
        UITaskInfBombColorOfTime taskData = UITaskInfBombColorOfTime.Current;
        taskData.eventRefreshCountDown -= RefreshTime;
        taskData.eventChangeStep -= ChangeStep;
		taskData.eventTaskFinished -= TaskFinished;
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
        switch (step)
        {
            case 0:
                // Before the task is entered, the whole activity duration is displayed.
                int countDown = UITaskInfBombColorOfTime.Current.GetActivityTime();
				string hour = string.Format("{0:D2}", Mathf.FloorToInt(countDown) / 3600);
				string minute = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) / 60);
				string second = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) % 60);
				timeText.text = hour + ":" + minute + ":" + second;
                break;
            
            case 1:
				// At step 1 the live countdown is shown and the gauge is filled.
				RefreshTime();
				InitFill();
                break;

			case 3:
				// At step 3 the time is fixed at zero and countdown ticks are unsubscribed so it
				// stays there.
				timeText.text = "00:00:00";
				UITaskInfBombColorOfTime.Current.eventRefreshCountDown -= RefreshTime;
				break;

            default:
                // Step 2 and any unlisted step show dashes.
                timeText.text = "--:--:--";
                break;
        }
    }

	void TaskFinished () {
		transform.parent = null;
		// Destroys the detached button object, not just this script.
		Destroy(gameObject);
	}

	public void OnClick(){
		SaSFX.Current.PlayButtonSound ();
		// Opens the color panel without a close callback.
		SaUIMgr.Current.showInfiTimeBombColorPanel(null);
	}
}

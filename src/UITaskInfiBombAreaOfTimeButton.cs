/*
 * Entry button for the area-of-time bomb task that shows its countdown and remaining challenge
 * chances. Start wires the click and subscribes to the countdown, step-change and task-finished
 * events, then draws the current step. ChangeStep switches between full activity time, a live
 * countdown with a chances gauge, a frozen zero, and dashes. TaskFinished removes the button, and
 * OnDestroy drops all three subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskInfiBombAreaOfTimeButton : MonoBehaviour {

	public Text timeText;
	public GameObject fill;
	public Text fillText;
	// Use this for initialization
	void Start () {
		// Needs a Button on the same object.
		Button btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
		UITaskInfBombAreaOfTime taskData = UITaskInfBombAreaOfTime.Current;
        taskData.eventRefreshCountDown += RefreshTime;
        taskData.eventChangeStep += ChangeStep;
		taskData.eventTaskFinished += TaskFinished;

		// Initial draw; ChangeStep runs last so its step text wins.
		RefreshTime();
        ChangeStep(taskData.GetTaskStep());
	}

	private void InitFill () {
		// The float casts keep the ratio fractional: 2 chances left of 5 gives 0.4 and the text
		// "2/5".
		fill.GetComponent<Image>().fillAmount = (float)UITaskInfBombAreaOfTime.Current.GetRemainderChallengeChances() / (float)UITaskInfBombAreaOfTime.Current.GetChallengeChances();
		fillText.text = UITaskInfBombAreaOfTime.Current.GetRemainderChallengeChances() + "/" + UITaskInfBombAreaOfTime.Current.GetChallengeChances();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDestroy()
    {
        UITaskInfBombAreaOfTime taskData = UITaskInfBombAreaOfTime.Current;
        taskData.eventRefreshCountDown -= RefreshTime;
        taskData.eventChangeStep -= ChangeStep;
		taskData.eventTaskFinished -= TaskFinished;
    }

	void RefreshTime()
    {
        float countDown = UITaskInfBombAreaOfTime.Current.GetCountDown();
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
                // Before the task starts, the full activity duration is shown instead of a
                // countdown.
                int countDown = UITaskInfBombAreaOfTime.Current.GetActivityTime();
				string hour = string.Format("{0:D2}", Mathf.FloorToInt(countDown) / 3600);
				string minute = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) / 60);
				string second = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) % 60);
				timeText.text = hour + ":" + minute + ":" + second;
                break;
            
            case 1:
				// In a running task the live countdown and chances gauge are drawn.
				RefreshTime();
				InitFill();
                break;

			case 3:
				// Step 3 pins the time at zero and stops countdown updates so later ticks cannot
				// overwrite it.
				timeText.text = "00:00:00";
				UITaskInfBombAreaOfTime.Current.eventRefreshCountDown -= RefreshTime;
				break;

            default:
                // Step 2 and any other value show dashes.
                timeText.text = "--:--:--";
                break;
        }
    }

	void TaskFinished () {
		transform.parent = null;
		// The button object is destroyed; detaching from the parent first takes it out of the
		// layout at once.
		Destroy(gameObject);
	}

	public void OnClick(){
		SaSFX.Current.PlayButtonSound ();
		// Opens the area panel with no close callback.
		SaUIMgr.Current.showInfiTimeBombAreaPanel(null);
	}
}

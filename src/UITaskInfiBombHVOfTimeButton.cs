/*
 * Keeps the menu button of the timed bomb task in step with UITaskInfBombHVOfTime.Current. Start
 * hooks its countdown, step and finish events, which OnDestroy removes, and draws the current
 * step. The remaining-chances fill is redrawn only on step changes, not on countdown ticks, and
 * the finish event destroys the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UITaskInfiBombHVOfTimeButton :MonoBehaviour
{
	public UnityEngine.UI.Text timeText;
	public GameObject fill;
	public UnityEngine.UI.Text fillText;

	void Start()
    {
		Button btn = GetComponent<Button>();
		btn.onClick.AddListener(OnClick);

		UITaskInfBombHVOfTime current = UITaskInfBombHVOfTime.Current;
		current.eventRefreshCountDown += this.RefreshTime;
		current.eventChangeStep += this.ChangeStep;
		current.eventTaskFinished += this.TaskFinished;

		// Only ChangeStep runs here; for steps other than 0, 3 and 5 it draws the countdown and
		// the chance fill itself.
		ChangeStep ( current.GetTaskStep() ); 
	}

	void InitFill()
	{
		// Remaining chances over total chances: 2 of 5 gives 0.4 and the text 2/5.
		fill.GetComponent<Image> ().fillAmount = (float)UITaskInfBombHVOfTime.Current.GetRemainderChallengeChances () / (float)UITaskInfBombHVOfTime.Current.GetChallengeChances ();
		this.fillText.text = UITaskInfBombHVOfTime.Current.GetRemainderChallengeChances()+"/"+UITaskInfBombHVOfTime.Current.GetChallengeChances();
	}

	void Update ()
	{

	}

	void OnDestroy()
    {
		UITaskInfBombHVOfTime current = UITaskInfBombHVOfTime.Current;
		current.eventRefreshCountDown -= this.RefreshTime;
		current.eventChangeStep -= this.ChangeStep;
		current.eventTaskFinished -= this.TaskFinished;
	}
	void RefreshTime()
    {
		float count = UITaskInfBombHVOfTime.Current.GetCountDown();
		string hour = string.Format("{0:D2}", Mathf.FloorToInt(count)/3600);
		string minute = string.Format("{0:D2}", Mathf.FloorToInt(count%3600f)/60);
		string second = string.Format("{0:D2}",Mathf.FloorToInt( count % 3600f)%60);
		this.timeText.text = hour+":"+minute+":"+second;
	}
	void ChangeStep(int step)
    {
        if (step == 0)
        {
            // Step 0 shows the full activity length, not a countdown.
            int time = UITaskInfBombHVOfTime.Current.GetActivityTime();
            string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
            string minute = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
            string second = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
            this.timeText.text = hour + ":" + minute + ":" + second;
        }
        else
        if (step == 5)
        {
            this.timeText.text = "--:--:--";
        }
        else
        if (step == 3)
        {
            // Step 3 keeps the clock at zero by removing the countdown handler.
            this.timeText.text = "00:00:00";
            UITaskInfBombHVOfTime.Current.eventRefreshCountDown -= this.RefreshTime;
        }else
		{ 
			RefreshTime ();
			InitFill ();
		}
	}

	void TaskFinished()
    {
		base.transform.parent = null;
		Destroy (base.gameObject);
	}

	public void OnClick()
    {
		SaSFX.Current.PlayButtonSound ();
		SaUIMgr.Current.showInfiTimeBombHVPanel (null);
	}

}

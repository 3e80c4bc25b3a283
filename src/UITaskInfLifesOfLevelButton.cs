/*
 * Keeps the menu button of the level-based task in step with UITaskInfLifesOfLevel.Current: Start
 * hooks its countdown, step and finish events, and OnDestroy removes all three. Start also shows
 * how many milestones the highest cleared level already covers, as text and as fill. The finish
 * event detaches and destroys the button. A click opens the introduction panel and passes
 * StartTask to it as a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UITaskInfLifesOfLevelButton :MonoBehaviour
{
	public GameObject timeText;
	public GameObject boxFill;
	public GameObject boxNumText;

	void Start()
    {
		Button btn = GetComponent<Button>();
		btn.onClick.AddListener(OnClick);

		UITaskInfLifesOfLevel.Current.eventRefreshCountDown += this.RefreshTime;
		UITaskInfLifesOfLevel.Current.eventChangeStep += this.ChangeStep;
		UITaskInfLifesOfLevel.Current.eventTaskFinished += this.TaskFinsh;

		int count = UITaskInfLifesOfLevel.Current.GetBonusNeededLevels ().Count;
		int maxStageLevel = UIUserDatasMgr.getMaxStageLevel ();
		int level;
		// Before the task starts, counting begins at the highest level itself, so no milestone
		// with a positive increment is counted.
		if (UITaskInfLifesOfLevel.Current.GetTaskStep () == 0)
        {
			level = maxStageLevel;
		} else
        {
			level = UITaskInfLifesOfLevel.Current.GetTaskAcceptLevel ();
		}
		int num = 0;
		// Example: accepted at 40, highest level 58, increments 5, 10 and 15: 18 ≥ 5 moves on to
		// 45, 13 ≥ 10 moves on to 55, and 3 < 15 is skipped, giving 2/3.
		for (int i = 0; i != count; ++i)
        {
			if (maxStageLevel - level >= UITaskInfLifesOfLevel.Current.GetBonusNeededLevels () [i])
            {
				++num;
				level += UITaskInfLifesOfLevel.Current.GetBonusNeededLevels () [i];
			}
		}
		boxNumText.GetComponent<Text> ().text = num + "/" + count;
		boxFill.GetComponent<Image> ().fillAmount =(float)num / (float)count;

		ChangeStep ( UITaskInfLifesOfLevel.Current.GetTaskStep() ); 
	}

	void TaskFinsh()
    {
		base.transform.parent = null;
		Destroy (base.gameObject);
	}

	void OnDestroy()
    {
		UITaskInfLifesOfLevel.Current.eventRefreshCountDown -= this.RefreshTime;
		UITaskInfLifesOfLevel.Current.eventChangeStep -= this.ChangeStep;
		UITaskInfLifesOfLevel.Current.eventTaskFinished -= this.TaskFinsh;
    }
	void ChangeStep(int step)
    {
		// The argument is ignored and the step is read again from the task; steps other than 0, 3
		// and 5 leave the text to the countdown event.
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
		}else
        if (step == 3)
        {
			// Step 3 keeps the clock at zero by dropping the countdown handler.
			this.timeText.GetComponent<Text>().text = "00:00:00";
			UITaskInfLifesOfLevel.Current.eventRefreshCountDown -= this.RefreshTime;
		}
	}

	void Update () {

	}
	void RefreshTime()
    {
		float count = UITaskInfLifesOfLevel.Current.GetCountDown();
		string hour = string.Format("{0:D2}", Mathf.FloorToInt(count)/3600);
		string minute = string.Format("{0:D2}", Mathf.FloorToInt(count%3600f)/60);
		string second = string.Format("{0:D2}",Mathf.FloorToInt( count % 3600f)%60);
		this.timeText.GetComponent<Text>().text = hour+":"+minute+":"+second;
	}

	void TaskFinished()
    {
		base.transform.parent = null;
		Destroy (base.gameObject);
	}

	public void OnClick()
    {
		SaSFX.Current.PlayButtonSound ();
		SaUIMgr.Current.ShowInfinityLifePanel (false, UIUserDatasMgr.getMaxStageLevel(), new PanelCloseCallBack (UITaskInfLifesOfLevel.Current.StartTask), null);
	}


}

/*
 * Keeps the menu button of the level-based bomb task in step with UITaskInfBombHVOfLevel.Current.
 * Start hooks its countdown, step and finish events, which OnDestroy removes, fills in the
 * milestone progress and then draws the clock. Step changes decide what the clock shows, the
 * finish event destroys the button, and a click opens the level panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UITaskInfiBombHVOfLevelButton :MonoBehaviour
{
	public Text timeText;
	public UnityEngine.UI.Text progressText;
	public UnityEngine.UI.Image progressImage;

	void Start()
    {
		Button btn = GetComponent<Button>();
		btn.onClick.AddListener(OnClick);

		UITaskInfBombHVOfLevel current = UITaskInfBombHVOfLevel.Current;
		current.eventRefreshCountDown += this.RefreshTime;
		current.eventChangeStep += this.ChangeStep;
		current.eventTaskFinished += this.TaskFinished;

		initProgress();
		// RefreshTime runs before ChangeStep, so only step 1 keeps the live countdown; every other
		// step overwrites it.
		RefreshTime ();
		ChangeStep ( current.GetTaskStep() ); 
	}
	void initProgress()
    {
		int count = UITaskInfBombHVOfLevel.Current.GetBonusNeededLevels().Count;
		int maxStageLevel = UIUserDatasMgr.getMaxStageLevel();
		int level = 0;

		// Counting from the highest level before the task starts leaves num at 0 unless an
		// increment is zero or less.
		if (UITaskInfBombHVOfLevel.Current.GetTaskStep () == 0)
        {
			level = maxStageLevel;
		} else
        {
			level = UITaskInfBombHVOfLevel.Current.GetTaskAcceptLevel ();
		}

		int num = 0;
		// Milestones are taken in list order, and each one reached moves the running level on by
		// its increment.
		for (int i = 0; i != count; ++i) {
			if (maxStageLevel - level >= UITaskInfBombHVOfLevel.Current.GetBonusNeededLevels () [i]) {
				++num;
				level += UITaskInfBombHVOfLevel.Current.GetBonusNeededLevels () [i];
			}
		}

		progressText.text = num + "/" + count;
		// Example: 2 of 3 milestones gives the text 2/3 and a fill of about 0.67.
		progressImage.fillAmount = num / (float)count;
	}

	void OnDestroy()
    {
		UITaskInfBombHVOfLevel current = UITaskInfBombHVOfLevel.Current;
		current.eventRefreshCountDown -= this.RefreshTime;
		current.eventChangeStep -= this.ChangeStep;
		current.eventTaskFinished -= this.TaskFinished;
	}
	void RefreshTime()
    {
		float count = UITaskInfBombHVOfLevel.Current.GetCountDown();
		string hour = string.Format("{0:D2}", Mathf.FloorToInt(count)/3600);
		string minute = string.Format("{0:D2}", Mathf.FloorToInt(count%3600f)/60);
		string second = string.Format("{0:D2}",Mathf.FloorToInt( count % 3600f)%60);
		this.timeText.text = hour+":"+minute+":"+second;
	}
	void ChangeStep(int step)
    {
        switch (step)
        {
            case 0:
                int time = UITaskInfBombHVOfLevel.Current.GetActivityTime();
                string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
                string minute = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
                string second = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
                this.timeText.text = hour + ":" + minute + ":" + second;
                break;
            // Step 1 leaves the text to the countdown event.
            case 1:
                break;
            case 3:
                // Removing the handler keeps later ticks from overwriting the zero.
                this.timeText.text = "00:00:00";
                UITaskInfBombHVOfLevel.Current.eventRefreshCountDown -= this.RefreshTime;
                break;
            // Every other step, such as 2 or 5, shows dashes.
            default:
                this.timeText.text = "--:--:--";
                break;
        }
		
	}

	void TaskFinished()
    {
		// Detaching from the parent before destroying the button drops it out of its menu layout at
		// once.
		base.transform.parent = null;
		Destroy (base.gameObject);
	}

	public void OnClick()
    {
		SaSFX.Current.PlayButtonSound ();
		SaUIMgr.Current.showInfiLevelBombHVPanel (false,null);
	}


	void Update() {

	}
}

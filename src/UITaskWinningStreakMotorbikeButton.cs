/*
 * Drives a small map button for the motorbike winning-streak task. Start subscribes to the
 * countdown, step and finished events of UITaskWinningStreakMotorbike.Current, and OnDestroy
 * removes them again. InitFill picks which of two button variants to show and caches that
 * variant's fill image and texts. It must therefore run before RefreshTime or ChangeStep write to
 * timeText. Each step then sets the clock to the activity duration, a live countdown, a zeroed
 * clock or dashes. The finished event destroys the button, and clicking either variant plays a
 * sound and opens the motorbike panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskWinningStreakMotorbikeButton : MonoBehaviour {

    public GameObject winningStreakMotorbikeTimes;
    public GameObject winningStreakMotorbikeTime;

    private Image fill;
    private Text fillText;
    private Text timeText;

    /// <summary>
    /// The calls run in this order because InitFill assigns the fill and text fields that the two
    /// later calls write to.
    /// </summary>
    void Start(){
        winningStreakMotorbikeTimes.GetComponent<Button>().onClick.AddListener(OnClick);
        winningStreakMotorbikeTime.GetComponent<Button>().onClick.AddListener(OnClick);
        UITaskWinningStreakMotorbike currentTask = UITaskWinningStreakMotorbike.Current;
        currentTask.eventRefreshCountDown += RefreshTime;
        currentTask.eventChangeStep += ChangeStep;
        currentTask.eventTaskFinished += TaskFinished;
        InitFill();
        RefreshTime();
        ChangeStep(UITaskWinningStreakMotorbike.Current.GetTaskStep());
    }

    /// <summary>
    /// With challenge chances, the counted variant shows remaining over total: 2 left of 5 gives a
    /// fill of 0.4 and "2/5". Otherwise the record variant shows the current record against the
    /// level cap. The variant not used is hidden either way.
    /// </summary>
    private void InitFill(){
        if (UITaskWinningStreakMotorbike.Current.GetChallengeChances() != 0) {
            winningStreakMotorbikeTime.SetActive(false);
            fill = winningStreakMotorbikeTimes.transform.Find("Fill").GetComponent<Image>();
            fillText = winningStreakMotorbikeTimes.transform.Find("Text").GetComponent<Text>();
            timeText = winningStreakMotorbikeTimes.transform.Find("Spine/timeText").GetComponent<Text>();
            fill.fillAmount = (float)UITaskWinningStreakMotorbike.Current.GetRemainderChallengeChances () / (float)UITaskWinningStreakMotorbike.Current.GetChallengeChances ();
            fillText.text = UITaskWinningStreakMotorbike.Current.GetRemainderChallengeChances () + "/" + UITaskWinningStreakMotorbike.Current.GetChallengeChances ();
        } else {
            winningStreakMotorbikeTimes.SetActive(false);
            fill = winningStreakMotorbikeTime.transform.Find("Fill").GetComponent<Image>();
            fillText = winningStreakMotorbikeTime.transform.Find("Text").GetComponent<Text>();
            timeText = winningStreakMotorbikeTime.transform.Find("Spine/timeText").GetComponent<Text>();
            int maxLv = UITaskWinningStreakMotorbike.Current.GetMaxLimited();
            int currentLv = UITaskWinningStreakMotorbike.Current.GetCurrentRecord();
            // The record is clamped to the cap, so record 7 with cap 5 reads "5/5" with a full bar
            // instead of overflowing.
            currentLv = currentLv > maxLv ? maxLv : currentLv;
            fill.fillAmount = (float)(currentLv) / (float)maxLv;
            fillText.text = currentLv.ToString() + "/" + maxLv.ToString();
        }
    }

    /// <summary>
    /// Detaches from the task's events so they stop calling into this destroyed button.
    /// </summary>
    void OnDestroy(){
        UITaskWinningStreakMotorbike currentTask = UITaskWinningStreakMotorbike.Current;
        currentTask.eventRefreshCountDown -= RefreshTime;
        currentTask.eventChangeStep -= ChangeStep;
        currentTask.eventTaskFinished -= TaskFinished;
    }

    /// <summary>
    /// Splits the remaining seconds into zero-padded hours, minutes and seconds: 3725.4 gives
    /// 01:02:05. Hours are not wrapped, so 100000 seconds shows 27:46:40.
    /// </summary>
    private void RefreshTime(){
        float remainTime = UITaskWinningStreakMotorbike.Current.GetCountDown();
        string h = string.Format("{0:D2}", Mathf.FloorToInt(remainTime) / 3600);
        string m = string.Format("{0:D2}", Mathf.FloorToInt(remainTime % 3600f) / 60);
        string s = string.Format("{0:D2}", Mathf.FloorToInt(remainTime % 3600f) % 60);
        timeText.text = h + ":" + m + ":" + s;
    }

    /// <summary>
    /// Step 0 shows the activity duration, step 1 starts the live countdown and re-runs InitFill,
    /// and step 3 freezes the clock at zero. Every other step shows dashes.
    /// </summary>
    private void ChangeStep(int step){
        switch (step) {
        case 0:
            {
                int leftTime = UITaskWinningStreakMotorbike.Current.GetActivityTime();
                string h = string.Format("{0:D2}", Mathf.FloorToInt((float)leftTime) / 3600);
                string m = string.Format("{0:D2}", Mathf.FloorToInt((float)leftTime % 3600) / 60);
                string s = string.Format("{0:D2}", Mathf.FloorToInt((float)leftTime % 3600) % 60);
                timeText.text = h + ":" + m + ":" + s;
                if (UITaskWinningStreakMotorbike.Current.GetChallengeChances() != 0) {
                    // Before the task is entered, every chance counts as unused, so the bar is
                    // full and reads, for example, "5/5".
                    fill.fillAmount = (float)UITaskWinningStreakMotorbike.Current.GetChallengeChances () / (float)UITaskWinningStreakMotorbike.Current.GetChallengeChances ();
                    fillText.text = UITaskWinningStreakMotorbike.Current.GetChallengeChances () + "/" + UITaskWinningStreakMotorbike.Current.GetChallengeChances ();
                }
                break;
            }
        case 3:
            {
                timeText.text = "00:00:00";
                // Unsubscribing stops later countdown ticks from overwriting the zeroed clock.
                // Removing the handler again in OnDestroy does nothing.
                UITaskWinningStreakMotorbike.Current.eventRefreshCountDown -= RefreshTime;
                break;
            }
        case 1:
            {
                RefreshTime();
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
        // Destroying the GameObject also triggers OnDestroy, which detaches the remaining
        // handlers.
        Destroy(gameObject);
    }

    public void OnClick(){
        SaSFX.Current.PlayButtonSound();
        SaUIMgr.Current.ShowWinningStreakMotorbikePanel (null, false);
    }
}

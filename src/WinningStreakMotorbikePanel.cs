/*
 * Shows the motorbike winning-streak panel for UITaskWinningStreakMotorbike.Current. Start hooks
 * the task's countdown and step events, sets the poster, fills the info area, builds a row of six
 * reward cells and applies the current step. isChallenge chooses between two layouts: a chance
 * counter with a progress bar, or a plain one with an optional other-activities button.
 * RefreshTime and ChangeStep write to whichever layout's clock is active. When isGameEndShow is
 * set, the end of the bgAnimation enter animation triggers a cell's unlock animation. Every exit
 * path plays the bgAnimation exit animation, whose finish runs closeCallBack and destroys the
 * panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;

public class WinningStreakMotorbikePanel : MonoBehaviour {

    public CloseCallBack closeCallBack;

    public Text timeText;
    public Text buttonText;
    public GameObject otherBtn;
    public BgAnimation bgAnimation;
    public GameObject prefabCell;
    public GameObject cellPanel;
    public GameObject infoPanel;
    public GameObject infoPanel_1;
    public GameObject jindu;
    public Text timeText_1;
    public Text fillText;
    public Image posterImage;

    /// <summary>
    /// Read in Start and later. When set, it mutes the open sound, hides the other-activities
    /// button, shifts the cell levels and enables the unlock animation.
    /// </summary>
    public bool isGameEndShow { get; set;}

    /// <summary>
    /// True whenever the task reports a nonzero number of challenge chances. It decides the layout
    /// and which clock text gets written.
    /// </summary>
    private bool isChallenge
    {
        get
        {
            bool b = UITaskWinningStreakMotorbike.Current.GetChallengeChances () == 0 ? false : true;
            return b;
        }
    }

    void Start(){
        if(!isGameEndShow){
            SaSFX.Current.ShowPanelSound();
        }
        UITaskWinningStreakMotorbike currentTask = UITaskWinningStreakMotorbike.Current;
        currentTask.eventRefreshCountDown += RefreshTime;
        currentTask.eventChangeStep += ChangeStep;
        bgAnimation.enterFinishCall = EnterFinishCall;
        posterImage.sprite = SaResourcesLoader.GetInstance().LoadAsset<UnityEngine.Sprite>(SaConst.kAssetBundleDailyTask, "ui_lianshengmoto_diban");
        RefreshUi();
        RefreshTime();
        CreatorCell();
        ChangeStep(UITaskWinningStreakMotorbike.Current.GetTaskStep());
    }

    /// <summary>
    /// Detaches from the task's events so they stop reaching this destroyed panel.
    /// </summary>
    void OnDestroy(){
        UITaskWinningStreakMotorbike currentTask = UITaskWinningStreakMotorbike.Current;
        currentTask.eventRefreshCountDown -= RefreshTime;
        currentTask.eventChangeStep -= ChangeStep;
    }

    private void RefreshUi(){
        if (isChallenge) {
            infoPanel.SetActive(false);
            infoPanel_1.SetActive(true);
            int remainingTimes;
            // Before the task is entered, every chance counts as remaining, so 5 chances show 5/5.
            // Afterwards the remainder is used: 3 left gives 0.6 and "3/5".
            if (UITaskWinningStreakMotorbike.Current.GetTaskStep () == 0) {
                remainingTimes = UITaskWinningStreakMotorbike.Current.GetChallengeChances ();
            } else {
                remainingTimes = UITaskWinningStreakMotorbike.Current.GetRemainderChallengeChances ();
            }
            int num = UITaskWinningStreakMotorbike.Current.GetChallengeChances ();
            jindu.GetComponent<Image>().fillAmount = (float)remainingTimes / (float)num;
            fillText.text = remainingTimes + "/" + num;
        } else {
            infoPanel.SetActive(true);
            infoPanel_1.SetActive(false);
            // The other-activities button appears only after the task is entered, outside the
            // end-of-game view, and when the daily list reports it available.
            if (isGameEndShow || (UITaskWinningStreakMotorbike.Current.GetTaskStep () == 0)) {
                otherBtn.SetActive(false);
            } else {
                otherBtn.SetActive (UITaskDailyList.Current.GetIsAvailable ());
            }
        }
    }

    /// <summary>
    /// Builds exactly six cells for records starting two below the current one, never below 1. Each
    /// cell's level is maxStageLevel + l - currentRecord - num. With record 5 and max stage 20
    /// outside the end-of-game view, records 3 to 8 get levels 17 to 22 against a cap of 20.
    /// </summary>
    private void CreatorCell(){
        int currentRecord = UITaskWinningStreakMotorbike.Current.GetCurrentRecord ();
        int maxStagrLevel = UIUserDatasMgr.getMaxStageLevel();
        int remindLevel = currentRecord - 2;
        remindLevel = Mathf.Max (remindLevel, 1);
        int num = 1;
        // In the end-of-game view the cap drops by one, and a row starting at record 1 sets num to
        // 0. With record 2 and max stage 20, records 1 to 6 get levels 18 to 23 against a cap of
        // 19. The cell for record 2 therefore sits exactly at the cap and keeps its Animator.
        if (isGameEndShow) {
            maxStagrLevel -= 1;
            if (remindLevel == 1) {
                num = 0;
            }
        }
        for (int i = 0; i != 6; i++) {
            int l = remindLevel + i;
            int c = maxStagrLevel + l - currentRecord - num;
            BrPropId prop = UITaskWinningStreakMotorbike.Current.GetPropIdOfRecord (l);
            WinningStreakCellData data = new WinningStreakCellData {
                index = i,
                level = c,
                maxLevel = maxStagrLevel,
                prop = prop.Contents()
            };
            GameObject cell = GameObject.Instantiate(prefabCell);
            cell.transform.SetParent(cellPanel.transform,false);
            WinningStreakMotorbikeCell cellClass = cell.GetComponent<WinningStreakMotorbikeCell>();
            cellClass.SetData(data);
        }
    }

    /// <summary>
    /// Runs when bgAnimation finishes entering, and only the end-of-game view animates a cell.
    /// </summary>
    private void EnterFinishCall(){
        if (isGameEndShow) {
            Invoke("PlayAnimation",0f);
        }
    }

    /// <summary>
    /// Records up to 3 animate the child at index record - 1, so record 2 animates child 1. Above
    /// 3, the row starts at record - 2, so child 3 holds record + 1, which CreatorCell placed
    /// exactly at its cap. The row first runs an ItweenUI position change, and its callback hides
    /// child 1's light and animates child 3.
    /// </summary>
    private void PlayAnimation(){
        int currentRecord = UITaskWinningStreakMotorbike.Current.GetCurrentRecord ();
        if (currentRecord < 1) {
            return;
        }
        if (currentRecord > 3) {
            cellPanel.GetComponent<ItweenUI>().PostionXChange(58.5f,-58.5f,"easeOutBack",0.3f,0f,"time");
            cellPanel.GetComponent<ItweenUI>().callBackNoKey = delegate(){
                cellPanel.transform.GetChild (1).GetComponent<WinningStreakMotorbikeCell> ().light.gameObject.SetActive (false);
                cellPanel.transform.GetChild(3).GetComponent<WinningStreakMotorbikeCell>().PlayAnimation();
            };
        } else {
            cellPanel.transform.GetChild(currentRecord - 1).GetComponent<WinningStreakMotorbikeCell>().PlayAnimation();
        }

    }

    /// <summary>
    /// Formats the countdown as HH:MM:SS, so 3725 seconds shows 01:02:05. The result goes only to
    /// the active layout's clock.
    /// </summary>
    private void RefreshTime(){
        float remainTime = UITaskWinningStreakMotorbike.Current.GetCountDown();
        string h = string.Format("{0:D2}", Mathf.FloorToInt(remainTime) / 3600);
        string m = string.Format("{0:D2}", Mathf.FloorToInt(remainTime % 3600f) / 60);
        string s = string.Format("{0:D2}", Mathf.FloorToInt(remainTime % 3600f) % 60);
        if (isChallenge) {
            timeText_1.text = h + ":" + m + ":" + s;
        } else {
            timeText.text = h + ":" + m + ":" + s;
        }
    }

    /// <summary>
    /// Step 0 shows the activity duration, labels the button Start and hides the Close child of
    /// bgAnimation. Any other step labels it Continue. Steps above 1 put dashes in timeText, which
    /// is the plain layout's clock.
    /// </summary>
    private void ChangeStep(int step){
        if (step == 0) {
            int leftTime = UITaskWinningStreakMotorbike.Current.GetActivityTime();
            string h = string.Format("{0:D2}", Mathf.FloorToInt((float)leftTime) / 3600);
            string m = string.Format("{0:D2}", Mathf.FloorToInt((float)leftTime % 3600) / 60);
            string s = string.Format("{0:D2}", Mathf.FloorToInt((float)leftTime % 3600) % 60);
            if (isChallenge) {
                timeText_1.text = h + ":" + m + ":" + s;
            } else {
                timeText.text = h + ":" + m + ":" + s;
            }
            buttonText.text = "Start";
            bgAnimation.transform.Find ("Close").gameObject.SetActive (false);
        } else {
            buttonText.text = "Continue";
        }
        if (step > 1) {
            timeText.text = "--:--:--";
        }

    }

    public void OnClose(){
        SaSFX.Current.PlayButtonClose();
        bgAnimation.finishCall = OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation ();
    }

    /// <summary>
    /// Closes this panel and opens the daily activities list. Both handlers passed to it look up
    /// the chosen task by id and show its start notification with an empty callback.
    /// </summary>
    public void OtherActivites(){
        SaSFX.Current.PlayButtonClose();
        bgAnimation.finishCall = OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation ();
        SaUIMgr.Current.ShowDailyActivitiesListPanel (SaStaIapPageId.Map, delegate(int taskId) {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
            task.ShowStartNotificationDirectly(delegate {
            });
        }, delegate(int taskId) {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
            task.ShowStartNotificationDirectly(delegate {
            });
        }, null);
    }

    /// <summary>
    /// Enters the task only from step 0. In any step, the panel then plays its exit animation and
    /// closes.
    /// </summary>
    public void OnStart(){
        SaSFX.Current.PlayButtonSound();
        int taskStep = UITaskWinningStreakMotorbike.Current.GetTaskStep ();
        if (taskStep == 0) {
            UITaskWinningStreakMotorbike.Current.EnterTask();
        }
        bgAnimation.finishCall = OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation();
    }

    /// <summary>
    /// Shared finish for every exit path; the callback runs before the panel is destroyed.
    /// </summary>
    private void OnExitAnimationFinish(){
        if (closeCallBack != null) {
            closeCallBack();
        }
        Destroy(gameObject);
    }

}

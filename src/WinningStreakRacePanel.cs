/*
 * Shows the racing streak panel. WinningStreakRacePanel listens to the race task's countdown and
 * step events and shows either the challenge-progress panel or the info panel. It also creates six
 * WinningStreakRaceCell prefabs, one per record, each listing that record's reward props. Cells
 * whose stage label is below the player's max stage are drawn as reached; the rest are dimmed.
 * When the panel is shown after a game ends, the enter animation triggers an unlock animation on
 * the cell for the current record. Every close path plays the exit animation, then calls
 * closeCallBack and destroys the panel, and OnDestroy removes the event subscriptions added in
 * Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Each sprite array is indexed with 0 for the reached look and 1 for the dimmed look; the unlock
/// animation switches a dimmed cell to index 0.
/// </summary>
public class WinningStreakRaceCell : MonoBehaviour {

    public Text level;
    public Image kuang;
    public Image luntai;
    public Image light;
    public Image guang;
    public Sprite[] lightImg;
    public Sprite[] luntaiImg;
    public Sprite[] kuangImg;
    public GameObject rewardPanel;

    [HideInInspector]
    private int index;
    private int num;
    private int count;
    private float speed = 0.5f;
    private float[] aniTime = { 0.3f, 0.3f, 1.6f };

    public void SetData (WinningStreakCellData data)
    {
        Vector2 originSize = rewardPanel.GetComponent<RectTransform>().sizeDelta;
        // The reward panel is sized for four props, so each missing prop shrinks it by a quarter;
        // e.g. height 200 with 3 props gives a distance of 1 * 50 = 50, which is taken off both
        // the frame and the reward panel.
        float distance = (4 - data.prop.Count) * (originSize.y / 4);
        index = data.index;
        // The first of the six cells never shows its light.
        if (index == 0) {
            light.gameObject.SetActive(false);
        }
        // Reached cells lose their Animator, so the tyre image stays still; the cell one below
        // maxLevel also gets its glow turned on.
        if (data.level < data.maxLevel) {
            Destroy(luntai.GetComponent<Animator>());
            kuang.sprite =kuangImg[0];
            light.sprite = lightImg[0];
            luntai.sprite = luntaiImg[0];
            if (data.level == data.maxLevel - 1) {
                guang.gameObject.SetActive(true);
            }
        } else {
            // A dimmed cell gets its level text at alpha 0.4, the dimmed sprites and an invisible
            // glow; the later unlock animation undoes each of these.
            Color color = level.GetComponent<Text>().color;
            color.a = 0.4f;
            level.GetComponent<Text>().color = color;
            kuang.sprite = kuangImg[1];
            light.sprite = lightImg[1];
            luntai.sprite = luntaiImg[1];
            AlphaChage(0);
        }
        Vector2 originSize1 = kuang.GetComponent<RectTransform>().sizeDelta;
        kuang.GetComponent<RectTransform>().sizeDelta = new Vector2(originSize1.x, originSize1.y - distance);
        // The label shows the stored level plus one, e.g. level 19 displays "20".
        level.text = data.level + 1 + "";
        rewardPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(originSize.x, originSize.y - distance);
        count = rewardPanel.transform.childCount;
        // Children are read from last to first, so prop i goes into child count - i - 1, and
        // children with no prop are hidden; in dimmed cells each shown prop drops to alpha 0.6.
        for (int i = 0; i != count; i++)
        {
            Transform propImage = rewardPanel.transform.GetChild(count - i - 1);
            if (i < data.prop.Count) {
                if(data.level >= data.maxLevel) {
                    Color color = propImage.GetComponent<Image>().color;
                    color.a = 0.6f;
                    propImage.GetComponent<Image>().color = color;
                }
                propImage.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(data.prop[i].propId);
            } else {
                propImage.gameObject.SetActive(false);
            }
        }
    }

    public void PlayAnimation ()
    {
        // Calls Animation immediately and then every 0.1 seconds; the num counter decides what
        // each tick does.
        InvokeRepeating("Animation", 0f, 0.1f);
    }

    private void Animation ()
    {
        // num starts at 0, so the tyre starts at the fourth tick (about 0.3 s), the reveal happens
        // at the fifth, and repeating stops at the seventh tick, once num exceeds 5.
        if (num > 5) {
            CancelInvoke();
            return;
        }
        if (num == 3) {
            // Switches the light to its reached sprite, starts the tyre animation and begins
            // polling for it to finish.
            light.sprite = lightImg[0];
            luntai.GetComponent<Animator>().SetBool("luntaiAni", true);
            StartCoroutine(WaitAnimation());
        } else if (num == 4) {
            // The reveal undoes SetData's dimming: full-alpha text, the glow fading 0 to 1 over
            // 0.2 s, the reached frame, and full-alpha props.
            Color color = level.GetComponent<Text>().color;
            color.a = 1;
            level.GetComponent<Text>().color = color;
            guang.gameObject.SetActive(true);
            FadeInOrOut(0, 1, "linear", 0.2f);

            kuang.sprite = kuangImg[0];
            for (int i = 0; i != count; i++)
            {
                Transform propImage = rewardPanel.transform.GetChild(count - i - 1);
                if (propImage.gameObject.activeSelf) {
                    Color color1 = propImage.GetComponent<Image>().color;
                    color1.a = 1;
                    propImage.GetComponent<Image>().color = color1;
                    // Each visible prop gets a punch-scale, each one 0.13 s after the previous, in
                    // the same last-to-first order as SetData.
                    iTween.PunchScale(propImage.gameObject, iTween.Hash("amount", new Vector3(1.6f, 1.6f, 1.6f), "time", 1f, "delay", 0.13f * i));
                }
            }
        }
        num++;
    }

    public void FadeInOrOut(float from, float to, string easeType, float changeTime, float delay = 0)
    {
        // The tween runs on the glow object but calls AlphaChage on this cell for each value
        // between from and to; the glow image's alpha follows that value.
        iTween.ValueTo(guang.gameObject, iTween.Hash("from", from, "to", to, "onupdatetarget", gameObject, "onupdate", "AlphaChage", "time", changeTime, "delay", delay, "oncomplete", string.Empty));
    }

    private void AlphaChage(float t)
    {
        Color color = guang.transform.GetComponent<Image>().color;
        guang.transform.GetComponent<Image>().color = new Color(color.r, color.g, color.b, t);
    }

    private IEnumerator WaitAnimation ()
    {
        // Waits one frame after the bool is set so the Animator has changed state before it is
        // read.
        yield return null;
        Animator ani = luntai.GetComponent<Animator>();
        AnimatorStateInfo state = ani.GetCurrentAnimatorStateInfo(0);    //动画状态机
        // Once the "luntai" state has passed one full play (normalizedTime above 1), the bool is
        // cleared; otherwise a new coroutine checks again on the next frame.
        if (state.IsName("luntai") && state.normalizedTime > 1)
        {
            ani.SetBool("luntaiAni", false);
        }
        else
        {
            StartCoroutine(WaitAnimation());
        }
    }

}

public class WinningStreakRacePanel : MonoBehaviour
{ 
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

    public bool isGameEndShow { get; set; }
    private bool isChallenge
    {
        get
        {
            // Any nonzero chance count puts the panel in challenge mode, which picks the panel
            // layout and which time text is updated.
            bool rt = UITaskWinningStreakRace.Current.GetChallengeChances() == 0 ? false : true;
            return rt;
        }
    }
     
    private void Start()
    {
        // isGameEndShow must be set before Start runs; it is read here and again in RefreshUi,
        // CreatorCell and EnterFinishCall.
        if (!isGameEndShow)
        {
            SaSFX.Current.ShowPanelSound();
        }
        UITaskWinningStreakRace task = UITaskWinningStreakRace.Current;
        // These subscriptions are removed in OnDestroy.
        task.eventRefreshCountDown += RefreshTime;
        task.eventChangeStep += ChangeStep;
        bgAnimation.enterFinishCall = EnterFinishCall;
        posterImage.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundleDailyTask, "ui_liansheng_dikuang");
        RefreshUi();
        RefreshTime();
        CreatorCell();
        // Runs after RefreshTime, so at step 0 the activity-time text replaces the countdown text.
        ChangeStep(UITaskWinningStreakRace.Current.GetTaskStep());
    }

    private void OnDestroy()
    {
        UITaskWinningStreakRace task = UITaskWinningStreakRace.Current;
        task.eventRefreshCountDown -= RefreshTime;
        task.eventChangeStep -= ChangeStep;
    }

    private void RefreshUi ()
    {
        if(isChallenge){
            infoPanel.SetActive(false);
            infoPanel_1.SetActive(true);
            int now;
            // Before the task starts, the full chance count is shown; afterwards, the remaining
            // count, e.g. 2 of 4 fills the bar to 0.5 and reads "2/4".
            if (UITaskWinningStreakRace.Current.GetTaskStep() == 0)
            {
                now = UITaskWinningStreakRace.Current.GetChallengeChances();
            }
            else
            {
                now = UITaskWinningStreakRace.Current.GetRemainderChallengeChances();
            }
            int end = UITaskWinningStreakRace.Current.GetChallengeChances();
            jindu.GetComponent<Image>().fillAmount = ((float)now / (float)end);
            fillText.text = now + "/" + end;
        }
        else{
        infoPanel.SetActive(true);
        infoPanel_1.SetActive(false);
        // The button for other activities is hidden after a game end or at step 0; otherwise it
        // follows the daily list's availability.
        if (isGameEndShow || UITaskWinningStreakRace.Current.GetTaskStep() == 0)
        {
            otherBtn.SetActive(false);
        }
        else
        {
            otherBtn.SetActive(UITaskDailyList.Current.GetIsAvailable());
        }
        }
    }

    //设置Cell
    private void CreatorCell ()
    {
        int curRecord = UITaskWinningStreakRace.Current.GetCurrentRecord();

        int maxLevel = UIUserDatasMgr.getMaxStageLevel();
        // The six cells cover records from two below the current record, never starting below 1.
        int level = curRecord - 2;
        level = Mathf.Max(level, 1);
        int chaValue = 1;
        if (isGameEndShow)
        {
            // After a game end the max stage is reduced by one, and when the cells start at record
            // 1, chaValue becomes 0. This makes the current record's cell the last dimmed one,
            // ready for the unlock animation.
            maxLevel = maxLevel - 1;
            if (level == 1)
            {
                chaValue = 0;
            }
        }
        for (int i = 0; i != 6; i++)
        {
            int rLevel = level + i;

            // Example: curRecord 4, maxLevel 20, not after a game end, gives records 2 to 7 with
            // labels 17, 18, 19, 20, 21 and 22, so record 4 (label 19) is reached with its glow,
            // and record 5 onward is dimmed.
            int levelLab = maxLevel + rLevel - curRecord - chaValue;

            // Records above 3 all get Pack4 from the task's fallback.
            BrPropId prop = UITaskWinningStreakRace.Current.GetPropIdOfRecord(rLevel);

            WinningStreakCellData cellData = new WinningStreakCellData
            {
                index = i,
                level = levelLab,
                maxLevel = maxLevel,
                prop = prop.Contents()
            };

            GameObject go = Instantiate(prefabCell);
            // Passing false keeps the prefab's local layout instead of its world position under
            // the cell panel.
            go.transform.SetParent(cellPanel.transform, false);
            WinningStreakRaceCell cell = go.GetComponent<WinningStreakRaceCell>();
            cell.SetData(cellData);
        }
    }

    private void EnterFinishCall ()
    {
        if (isGameEndShow)
        {
            // Only the game-end view animates cells once the enter animation finishes.
            Invoke("PlayAnimation", 0f);
        }
    }

    //播放Cell动画
    private void PlayAnimation ()
    {
        int counts = UITaskWinningStreakRace.Current.GetCurrentRecord();
        // With no record yet there is no cell to unlock.
        if (counts < 1)
        {
            return;
        }
        if (counts > 3)
        {
            // For records above 3 the cells start at curRecord - 2, so the panel first slides over
            // by one cell. After the slide it hides the light on child 1, fades the glow on child
            // 2 and animates child 3.
            cellPanel.GetComponent<ItweenUI>().PostionXChange(58.5f, -58.5f, "easeOutBack", 0.3f, 0f, "time");
            cellPanel.GetComponent<ItweenUI>().callBackNoKey = () =>
            {
                cellPanel.transform.GetChild(1).GetComponent<WinningStreakRaceCell>().light.gameObject.SetActive (false);
                cellPanel.transform.GetChild(2).GetComponent<WinningStreakRaceCell>().FadeInOrOut(1, 0, "linear", 0.2f);
                cellPanel.transform.GetChild(3).GetComponent<WinningStreakRaceCell>().PlayAnimation();
            };
        } else {
            // For records 2 and 3 the cells start at record 1, so child counts - 1 is the current
            // record; the previous cell's glow fades out first.
            if (counts > 1)
            {
                cellPanel.transform.GetChild(counts - 2).GetComponent<WinningStreakRaceCell>().FadeInOrOut(1, 0, "linear", 0.2f);
            }
            cellPanel.transform.GetChild(counts - 1).GetComponent<WinningStreakRaceCell>().PlayAnimation();
        }
    }

    #region 按钮事件
    private void RefreshTime()
    {
        float target = UITaskWinningStreakRace.Current.GetCountDown();
        // The countdown is split into zero-padded hours, minutes and seconds, e.g. 3725 becomes
        // 01:02:05.
        string hour = string.Format("{0:D2}", Mathf.FloorToInt(target) / 3600);
        string min = string.Format("{0:D2}", Mathf.FloorToInt(target % 3600f) / 60);
        string sec = string.Format("{0:D2}", Mathf.FloorToInt(target % 3600f) % 60);
        if (isChallenge)
        {
            timeText_1.text = hour + ":" + min + ":" + sec;
        }
        else
        {
            timeText.text = hour + ":" + min + ":" + sec;
        }
    }

    private void ChangeStep(int step)
    {
        if(step == 0)
        {
            // At step 0 the full activity time is shown instead of the countdown, and the Close
            // button is hidden, which leaves Start as the way to leave the panel.
            int target = UITaskWinningStreakRace.Current.GetActivityTime();
            string hour = string.Format("{0:D2}", Mathf.FloorToInt(target) / 3600);
            string min = string.Format("{0:D2}", Mathf.FloorToInt(target % 3600) / 60);
            string sec = string.Format("{0:D2}", Mathf.FloorToInt(target % 3600) % 60);
            if (isChallenge)
            {
                timeText_1.text = hour + ":" + min + ":" + sec;
            }
            else
            {
                timeText.text = hour + ":" + min + ":" + sec;
            }
            buttonText.text = "Start";
            bgAnimation.transform.Find("Close").gameObject.SetActive(false);
        }
        else
        {   
            buttonText.text = "Continue";
        }
        // Past step 1 the countdown shows dashes, but only in timeText, not in the challenge-mode
        // timeText_1.
        if (step > 1)
        {
            timeText.text = "--:--:--";
        }
    }

    public void OnClose()
    {
        SaSFX.Current.PlayButtonClose();
        bgAnimation.finishCall = OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation();
    }

    /// <summary>
    /// Closes this panel and opens the daily activities list; both list callbacks show the chosen
    /// task's start notification, with an empty completion callback.
    /// </summary>
    public void OtherActivites ()
    {
        SaSFX.Current.PlayButtonClose();
        bgAnimation.finishCall = OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation();
        SaUIMgr.Current.ShowDailyActivitiesListPanel(SaStaIapPageId.Map, (int taskId) => {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
            task.ShowStartNotificationDirectly(() => { });
        }, (int taskId) => {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
            task.ShowStartNotificationDirectly(() => { });
        },null);
    }

    public void OnStart ()
    {
        SaSFX.Current.PlayButtonSound();
        var step = UITaskWinningStreakRace.Current.GetTaskStep();
        // Only step 0 enters the task; at later steps the button just closes the panel.
        if (step == 0)
        {
            UITaskWinningStreakRace.Current.EnterTask();
        }
        bgAnimation.finishCall = OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation();
    }
    #endregion


    private void OnExitAnimationFinish()
    {
        // closeCallBack runs before the panel is destroyed, and destroying it triggers OnDestroy,
        // which removes the task event handlers.
        if (closeCallBack != null)
        {
            closeCallBack();
        }
        Destroy(gameObject);
    }
}

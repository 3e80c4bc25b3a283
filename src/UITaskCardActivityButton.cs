/*
 * Drives the map button for the card activity. In Start it subscribes to UITaskCardDaysChest
 * events, which OnDestroy drops. It shows the countdown, a badge with the openings left and a
 * Spine effect that reflects that count, and it opens the activity panel on tap. Every countdown
 * tick runs RefreshTime, which also calls initProgress, so the badge and effect are rechecked on
 * each tick. When the task finishes, the button removes itself.
 */
using DG.Tweening;

using Ixberex;

using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class UITaskCardActivityButton : MonoBehaviour
{
    public GameObject buttonSpine;
    public GameObject iconObj;
    public Text timeText;
    public Text progressText;
    public Image progressImage;
    public GameObject signImage;
    public Text signText;
    public GameObject iconEffect;
    public delegate void CardActivityButtonCall();
    public CardActivityButtonCall call;
    public CardActivityButtonCall call2;
    /// <summary>
    /// Last effect set: 1 for no openings left, 2 for openings available, 4 for the cannot-open
    /// state, and 0 before any.
    /// </summary>
    int isCardCnt = 0;

    // Use this for initialization
    void Start()
    {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
        UITaskCardDaysChest task = UITaskCardDaysChest.Current;
        task.eventRefreshCountDown += RefreshTime;
        task.eventChangeStep += ChangeStep;
        task.eventTaskFinished += TaskFinished;
        task.eventBuySucceed += initProgress;
        initProgress();
        ChangeStep(UITaskCardDaysChest.Current.GetTaskStep());
    }

    // Update is called once per frame
    void Update()
    {
    }
    void initProgress()
    {
        // At step 6, the badge and effect are left unchanged.
        if (UITaskCardDaysChest.Current.GetTaskStep() == 6)
        {
            return;
        }

        if (UITaskCardDaysChest.Current.GetCurCanOpenCardTimes() == 0)
        {
            if (signImage.activeSelf)
            {
                signImage.SetActive(false);
            }
            // Switches only when a different effect is playing, so a tick does not restart the
            // looping animation.
            if (isCardCnt != 1)
            {
                ChangeEffect(true);
            }
        }
        else
        {
            if (!signImage.activeSelf)
            {
                signImage.SetActive(true);
            }
            signText.text = "" + UITaskCardDaysChest.Current.GetCurCanOpenCardTimes();
            if (isCardCnt != 2)
            {
                ChangeEffect(false);
            }
        }
    }
    /// <summary>
    /// Both branches set the same outline colour; they differ only in the looping animation and the
    /// value stored in isCardCnt.
    /// </summary>
    void ChangeEffect(bool isTrue)
    {
        if(isTrue)
        {
            timeText.GetComponent<Outline>().effectColor = new Color(59f / 255.0f, 103f / 255.0f, 0);
            Spine.AnimationState animationState = iconEffect.GetComponent<SkeletonGraphic>().AnimationState;
            animationState.ClearTracks();
            animationState.SetAnimation(0, "animation_25_1", true);
            isCardCnt = 1;
        }
        else
        {
            timeText.GetComponent<Outline>().effectColor = new Color(59f / 255.0f, 103f / 255.0f, 0);
            Spine.AnimationState animationState = iconEffect.GetComponent<SkeletonGraphic>().AnimationState;
            animationState.ClearTracks();
            animationState.SetAnimation(0, "animation_25_2", true);
            isCardCnt = 2;
        }
    }
    /// <summary>
    /// Used for the Default step: hides the badge, changes the clock outline colour and plays the
    /// fourth effect.
    /// </summary>
    void OnShowCanNoOpen()
    {
        if (signImage.activeSelf)
        {
            signImage.SetActive(false);
        }
        timeText.GetComponent<Outline>().effectColor = new Color(145f / 255.0f, 0, 21 / 255.0f);
        Spine.AnimationState animationState = iconEffect.GetComponent<SkeletonGraphic>().AnimationState;
        animationState.ClearTracks();
        animationState.SetAnimation(0, "animation_25_4", true);
        isCardCnt = 4;
    }
    void OnDestroy()
    {
        UITaskCardDaysChest task = UITaskCardDaysChest.Current;
        task.eventRefreshCountDown -= RefreshTime;
        task.eventChangeStep -= ChangeStep;
        task.eventTaskFinished -= TaskFinished;
        task.eventBuySucceed -= initProgress;
    }

    void RefreshTime()
    {
        // The same hh:mm:ss split as the panel's clock, e.g. 59.9 s gives 00:00:59.
        float totalSecond = UITaskCardDaysChest.Current.GetCountDown();
        int hour = Mathf.FloorToInt(totalSecond) / 3600;
        int minute = Mathf.FloorToInt(totalSecond % 3600) / 60;
        int second = Mathf.FloorToInt(totalSecond % 3600) % 60;

        string h = string.Format("{0:D2}", hour);
        string m = string.Format("{0:D2}", minute);
        string s = string.Format("{0:D2}", second);
        timeText.text = h + ":" + m + ":" + s;
        initProgress();
    }
    /// <summary>
    /// Hide only formats the clock, without running initProgress. Finish also unsubscribes
    /// RefreshTime, so later ticks cannot overwrite 00:00:00.
    /// </summary>
    void ChangeStep(int step)
    {
        switch (step)
        {
            case (int)UITaskCardDaysChest.TaskStep.Hide:
                float totalSecond = UITaskCardDaysChest.Current.GetCountDown();
                int hour = Mathf.FloorToInt(totalSecond) / 3600;
                int minute = Mathf.FloorToInt(totalSecond % 3600) / 60;
                int second = Mathf.FloorToInt(totalSecond % 3600) % 60;

                string h = string.Format("{0:D2}", hour);
                string m = string.Format("{0:D2}", minute);
                string s = string.Format("{0:D2}", second);
                timeText.text = h + ":" + m + ":" + s;
                break;
            case (int)UITaskCardDaysChest.TaskStep.Show:
                RefreshTime();
                break;
            case (int)UITaskCardDaysChest.TaskStep.Finish:
                timeText.text = "00:00:00";
                UITaskCardDaysChest.Current.eventRefreshCountDown -= RefreshTime;
                break;
            case (int)UITaskCardDaysChest.TaskStep.Default:
                RefreshTime();
                OnShowCanNoOpen();
                break;
            default:
                timeText.text = "--:--:--";
                break;
        }
    }
    void TaskFinished()
    {
        transform.parent = null;
        // The detached button's GameObject is destroyed.
        Destroy(gameObject);
    }
    /// <summary>
    /// call runs before the panel opens, and OnClosePanel forwards the panel's close to call2.
    /// </summary>
    public void OnClick()
    {
        SaSFX.Current.PlayButtonSound();
        if (call != null)
        {
            call();
        }
        SaUIMgr.Current.ShowCardActivityPanel(OnClosePanel,true);
    }
    void OnClosePanel()
    {
        if (call2 != null)
        {
            call2();
        }
    }
}

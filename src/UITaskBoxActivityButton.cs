/*
 * Drives the map button of the seven-day chest task: a countdown, a badge with the number of
 * chests waiting to be opened, and a Spine animation for the current state. Start hooks the task's
 * countdown, step, finish and refresh events, and OnDestroy unhooks them. Each countdown tick
 * redraws both the time and the badge. Taps run the optional call delegate, open the chest panel
 * and run call2 when that panel closes.
 */
using UnityEngine;
using UnityEngine.Events;
using Spine;
using Spine.Unity;
using UnityEngine.UI;
using DG.Tweening;
using Ixberex;
using I2.Loc;
using DG.Tweening.Core.Easing;

public class UITaskBoxActivityButton : MonoBehaviour
{
    public delegate void BoxActivityButtonCall();
    public BoxActivityButtonCall call;
    public BoxActivityButtonCall call2;
    public GameObject buttonSpine;
    public GameObject iconObj;
    public Text timeText;
    public Text progressText;
    public Image progressImage;
    public GameObject signImage;
    public Text signText;
    public GameObject iconEffect;
    /// <summary>
    /// Last animation started: 1 for no chests pending, 2 for chests pending, 4 for all chests
    /// opened. initProgress uses it to avoid restarting an animation that is already playing.
    /// </summary>
    private int isBoxCnt = 0;

    void Start()
    {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);

        UITask7DaysChest task = UITask7DaysChest.Current;

        // The same handlers are removed in OnDestroy, so a destroyed button is no longer called by
        // the task.
        task.eventRefreshCountDown += RefreshTime;
        task.eventChangeStep += ChangeStep;
        task.eventTaskFinished += TaskFinished;
        task.eventBuySucceed += initProgress;
        
        initProgress();
        ChangeStep(UITask7DaysChest.Current.GetTaskStep());
    }
    void Update()
    {
    }

    private void initProgress()
    {
        // In CANOPEN the animation set by OnShowCanNoOpen is kept, so the badge and effect are
        // left untouched.
        if (UITask7DaysChest.Current.GetTaskStep() == TaskProcessType.CANOPEN.ToInt())
        {
            return;
        }
        if (UITask7DaysChest.Current.GetCurCanOpenBoxTimes() == 0)
        {
            if (signImage.activeSelf)
            {
                signImage.SetActive(false);
            }
            if (isBoxCnt != 1)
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
            // The badge text is the stored pending count, e.g. 2 after two chests unlock.
            signText.text = "" + UITask7DaysChest.Current.GetCurCanOpenBoxTimes();
            if (isBoxCnt != 2)
            {
                ChangeEffect(false);
            }
            
        }
    }

    private void ChangeEffect(bool isTrue)
    {
        if (isTrue)
        {
            timeText.GetComponent<Outline>().effectColor = new Color(0.2313726f, 0.4039216f,0f);
            Spine.AnimationState spineAnimationState = iconEffect.GetComponent<SkeletonGraphic>().AnimationState;
            spineAnimationState.ClearTracks();
            spineAnimationState.SetAnimation(0, "animation_22_1", true);
            isBoxCnt = 1;
        }
        else
        {
            timeText.GetComponent<Outline>().effectColor = new Color(0.2313726f, 0.4039216f, 0f);
            Spine.AnimationState spineAnimationState = iconEffect.GetComponent<SkeletonGraphic>().AnimationState;
            spineAnimationState.ClearTracks();
            spineAnimationState.SetAnimation(0, "animation_22_2", true);
            isBoxCnt = 2;
        }
    }
    

    private void OnShowCanNoOpen()
    {
        if (signImage.activeSelf)
        {
            signImage.SetActive(false);
        }
        timeText.GetComponent<Outline>().effectColor = new Color(0.5686275f, 0f, 0.08235294f);
        Spine.AnimationState spineAnimationState = iconEffect.GetComponent<SkeletonGraphic>().AnimationState;
        spineAnimationState.ClearTracks();
        spineAnimationState.SetAnimation(0, "animation_22_4", true);
        isBoxCnt = 4;
    }

    void OnDestroy()
    {
        UITask7DaysChest task = UITask7DaysChest.Current;
        task.eventRefreshCountDown -= RefreshTime;
        task.eventChangeStep -= ChangeStep;
        task.eventTaskFinished -= TaskFinished;
        task.eventBuySucceed -= initProgress;
    }

    private void RefreshTime()
    {
        float seconds = UITask7DaysChest.Current.GetCountDown();
        // Splits seconds into hours, minutes and seconds, each padded to two digits: 3725 seconds
        // gives 01:02:05. Hours are not wrapped at 24.
        string hour = string.Format("{0:D2}", (Mathf.FloorToInt(seconds) / 3600));
        string min = string.Format("{0:D2}", (Mathf.FloorToInt(seconds % 3600) / 60));
        string sec = string.Format("{0:D2}", (Mathf.FloorToInt(seconds % 3600) % 60));
        timeText.text = hour + ":" + min + ":" + sec;
        // Each tick also refreshes the badge, so pending counts changed elsewhere show up on the
        // next tick.
        initProgress();
    }

    private void ChangeStep(int step)
    {
        switch (step)
        {
            case (int)TaskProcessType.IDLE:
                {
                    float seconds = UITask7DaysChest.Current.GetCountDown();
                    string hour = string.Format("{0:D2}", (Mathf.FloorToInt(seconds) / 3600));
                    string min = string.Format("{0:D2}", (Mathf.FloorToInt(seconds % 3600) / 60));
                    string sec = string.Format("{0:D2}", (Mathf.FloorToInt(seconds % 3600) % 60));
                    timeText.text = hour + ":" + min + ":" + sec;
                }
                break;
            case (int)TaskProcessType.INPROGRESS:
                {
                    RefreshTime();
                }
                break;
            case (int)TaskProcessType.FINISHED:
                {
                    timeText.text = "00:00:00";
                    // Stops countdown updates once finished, so the time stays at zero.
                    UITask7DaysChest.Current.eventRefreshCountDown -= RefreshTime;
                }
                break;
            case (int)TaskProcessType.CANOPEN:
                {
                    RefreshTime();
                    // Hides the badge and switches to the all-opened animation after the time is
                    // drawn.
                    OnShowCanNoOpen();
                }
               
                break;
            default:
                {
                    timeText.text = "--:--:--";
                }
                break;
        }
    }

    private void TaskFinished()
    {
        // Detaches the button from its parent before the object is destroyed.
        transform.parent = null;
        // Destroys the detached button's GameObject.
        Destroy(gameObject);
    }

    public void OnClick()
    {
        // call runs before the panel opens; the guidance clone uses it to remove itself and the
        // dimming panel.
        SaSFX.Current.PlayButtonSound();
        if (call != null)
        {
            call();
        }
        // OnClosePanel runs when the panel closes and forwards to call2.
        SaUIMgr.Current.ShowBoxActivityPanel(OnClosePanel, true);
    }


    private void OnClosePanel()
    {
        if ( call2 != null )
        {
            call2();
        }
    }


}

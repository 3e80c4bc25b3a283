using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using I2.Loc;
using Spine.Unity;

/// <summary>
/// Map button for the daily placeholder activity. It shows the countdown for the current step and
/// removes itself when the task finishes.
/// </summary>
public class UITaskDailyPlaceHolderButton : MonoBehaviour
{

    public GameObject timeText;
    public GameObject spineAni;

    // Use this for initialization
    void Start()
    {
        // 处理点击
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);

        SkeletonGraphic sg = spineAni.GetComponent<SkeletonGraphic>();
        Spine.AnimationState aniState = sg.AnimationState;
        aniState.SetAnimation(0, "animation_11_2", true);

        UIDailyTask.DailyTaskEventNoArgs refreshCountDownCB = RefreshTime;
        UIDailyTask.DailyTaskEventWithStep changeStepCB = ChangeStep;
        UIDailyTask.DailyTaskEventNoArgs taskFinishedCB = TaskFinished;
        UITaskDailyPlaceHolder.Current.eventRefreshCountDown += refreshCountDownCB;
        UITaskDailyPlaceHolder.Current.eventChangeStep += changeStepCB;
        UITaskDailyPlaceHolder.Current.eventTaskFinished += taskFinishedCB;

        ChangeStep(UITaskDailyPlaceHolder.Current.GetTaskStep());
    }

    void OnDestroy()
    {
        // Fresh delegates are built here on purpose: delegates with the same target and method
        // compare equal, so removal matches the ones added in Start.
        UIDailyTask.DailyTaskEventNoArgs refreshCountDownCB = RefreshTime;
        UIDailyTask.DailyTaskEventWithStep changeStepCB = ChangeStep;
        UIDailyTask.DailyTaskEventNoArgs taskFinishedCB = TaskFinished;
        UITaskDailyPlaceHolder.Current.eventRefreshCountDown -= refreshCountDownCB;
        UITaskDailyPlaceHolder.Current.eventChangeStep -= changeStepCB;
        UITaskDailyPlaceHolder.Current.eventTaskFinished -= taskFinishedCB;
    }

    private void ChangeStep(int step)
    {
        // Step 0 shows the full activity length, step 5 shows a blank timer, and step 3 shows zero
        // and stops updates. Any other step shows the live countdown.
        if (step == 0)
        {
            int time = UITaskDailyPlaceHolder.Current.GetActivityTime();
            string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
            string minute = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
            string second = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
            timeText.GetComponent<Text>().text = hour + ":" + minute + ":" + second;
        }
        else if (step == 5)
        {
            timeText.GetComponent<Text>().text = "--:--:--";
        }
        else if (step == 3)
        {
            timeText.GetComponent<Text>().text = "00:00:00";

            UITaskDailyPlaceHolder.Current.eventRefreshCountDown -= RefreshTime;
        }
        else
        {
            RefreshTime();
        }
    }

    private void Update()
    {
        
    }

    private void RefreshTime()
    {
        float time = UITaskDailyPlaceHolder.Current.GetCountDown();

        string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
        string minute = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
        string second = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
        timeText.GetComponent<Text>().text = hour + ":" + minute + ":" + second;
    }

    private void TaskFinished()
    {
        // The object is detached first so it leaves the layout in this frame, before Destroy takes
        // effect.
        transform.parent = null;
        Object.Destroy(gameObject);
    }

    // 事件
    public void OnClick()
    {
        SaSFX.Current.PlayButtonSound();
        // Marked as shown before the panel opens, so the start notification does not pop up again.
        UITasksMgr.GetInstance().SetStartNotificationShowed(UITaskDailyPlaceHolder.Current.taskId, true);
        SaUIMgr.Current.showDailyActivitiesPanel(SaStaIapPageId.Map, delegate()
        {
            // 显示下一个每日活动的开始
            UITaskDailyPlaceHolder.Current.ShowNextTask(null);
        }, delegate ()
        {

        });
    }

}

using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using I2.Loc;

/// <summary>
/// Map-screen entry button for the daily booster list; it removes itself once the running daily
/// task reports it has finished.
/// </summary>
public class DailyTasksListButton : MonoBehaviour
{
	
	// Use this for initialization
	void Start ()
	{
		Button btn = GetComponent<Button>();
		btn.onClick.AddListener(OnClick);
        // Subscribed in Start and removed in OnDestroy, so the handler is only attached while this
        // component is alive.
        UITaskDailyList.Current.eventTaskFinished += TaskFinished;
    }

    void OnDestroy()
    {
        UITaskDailyList.Current.eventTaskFinished -= TaskFinished;
    }


    public void OnClick()
    {
        SaSFX.Current.PlayButtonSound();
        // The coin and video callbacks are identical: whichever way the booster is bought, the
        // start notification for that task is shown straight away.
        SaUIMgr.Current.ShowDailyActivitiesListPanel(SaStaIapPageId.Map, delegate (int taskId)
        {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
            task.ShowStartNotificationDirectly(delegate ()
            {
            });
        },
        delegate (int taskId)
        {
            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
            task.ShowStartNotificationDirectly(delegate ()
            {
            });
        },
        null);
    }

    private void TaskFinished()
    {
        // Detaching from the parent before Destroy moves the object out of the layout this frame,
        // because Destroy only takes effect at the end of the frame.
        transform.parent = null;
        Object.Destroy(gameObject);
    }
}

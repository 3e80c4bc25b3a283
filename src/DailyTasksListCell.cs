using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using I2.Loc;

/// <summary>
/// Table cell for one daily booster. It shows either its icon and name, or a lock with its unlock
/// level, plus a countdown when it is the running task.
/// </summary>
public class DailyTasksListCell : UITableViewCell
{
    public delegate void CellClickedDelegate(int index);

    public GameObject taskIconBgObj;
    public Image taskIconImage;
    public GameObject lockIconBgObj;
    public Text taskNameText;
    public Text taskLockText;
    public Image lockIconImage;
    public GameObject countDownObj;
    public Text countDownText;
    public GameObject selectedEffect;
    public Button respondButton;

    public CellClickedDelegate clickedCallback;

    [HideInInspector]
    public int taskId;
    [HideInInspector]
    public int unlockLevel;
    private bool isTaskActive;
    [HideInInspector]
    public bool isSelected;

    // Use this for initialization
    void Start ()
    {	
	}

    void OnDestroy()
    {
        // Unsubscribing is needed because the task outlives the cell. A cell that was never laid
        // out still looks up whatever task id it holds.
        UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
        task.eventRefreshCountDown -= RefreshCountDown;
        task.eventTaskFinished -= TaskFinished;
    }

    public void Layout()
    {
        UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
        // A cell counts as unlocked when the best stage reached is at least unlockLevel; equal
        // counts as unlocked.
        isTaskActive = UIUserDatasMgr.getMaxStageLevel() >= unlockLevel;

        // Cells are reused by the table view, so old handlers are removed first. Otherwise a
        // recycled cell would stay subscribed to an earlier task, or be subscribed twice.
        task.eventRefreshCountDown -= RefreshCountDown;
        task.eventTaskFinished -= TaskFinished;
        if (isTaskActive)
        {
            taskIconBgObj.SetActive(true);
            lockIconBgObj.SetActive(false);

            taskNameText.gameObject.SetActive(true);
            taskLockText.gameObject.SetActive(false);

            taskIconImage.sprite = task.GetTaskIcon();
            taskNameText.text = task.GetDisplayName();

            // Only the task that is currently running gets a countdown and live event handlers.
            if (UITasksMgr.GetInstance().GetUserDailyTask().taskId == taskId)
            {
                countDownObj.SetActive(true);
                task.eventRefreshCountDown += RefreshCountDown;
                task.eventTaskFinished += TaskFinished;

                // Fills the text immediately rather than waiting for the first refresh event.
                RefreshCountDown();
            }
            else
            {
                countDownObj.SetActive(false);
            }
            
        }
        else
        {
            taskIconBgObj.SetActive(false);
            lockIconBgObj.SetActive(true);

            taskNameText.gameObject.SetActive(false);
            taskLockText.gameObject.SetActive(true);

            countDownObj.SetActive(false);

            taskLockText.text = "Unlock At Level " + unlockLevel;
        }

        selectedEffect.SetActive(isSelected);
    }

    public void OnButtonClicked()
    {
        clickedCallback.Invoke(index);
    }

    public void RefreshCountDown()
    {
        UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
        float time = task.GetCountDown();

        // Hours are not wrapped at 24. For example, 7384 s gives "02:03:04", because 7384/3600 =
        // 2, 184/60 = 3 and 184%60 = 4.
        string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
        string minute = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
        string second = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
        countDownText.text = hour + ":" + minute + ":" + second + "    Running...";
    }

    public void TaskFinished()
    {
        countDownObj.SetActive(false);
    }
}

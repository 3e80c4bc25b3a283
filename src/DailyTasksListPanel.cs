using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using I2.Loc;

/// <summary>
/// Booster picker. It lists every daily task, keeps one selected index, and starts the selected
/// task for coins or after a rewarded video.
/// </summary>
public class DailyTasksListPanel : MonoBehaviour, UITableViewDelegate, UITableViewDataSource
{
    public delegate void BuyCallBack(int taskId);
    public delegate void CancelCallBack();

    public SaStaIapPageId pageId;

    public CancelCallBack closeCallback;
    public BuyCallBack coinCallback;
    public BuyCallBack videoCallback;

    public GameObject bgObj;
    public UITableView tableView;
    public Button coinButton;
    public Button videoButton;
    public GameObject coinDescriptionObj;
    public GameObject videoDescriptionObj;
    public GameObject prefabCell;
    public Text videoTimeText;
    public Text needCoinText;
    public Text coinTimeText;
    public GameObject tipsText;
    public GameObject guidancePre;
    public GameObject finger;

    private List<int> taskIds;
    private List<int> taskOpenLevels;
    /// <summary>
    /// Stays -1 while no task can be selected. In that state the buy buttons are hidden and the
    /// buy-finished handlers must not run, because they index taskIds with it.
    /// </summary>
    private int lastSelectedIndex = -1;
    private int buyNeedConis;
    private int videoDuration;
    private int coinDuration;

    // Use this for initialization
    void Start ()
	{
        taskIds = UITaskDailyList.Current.GetAllDailyTasks();
        taskOpenLevels = UITaskDailyList.Current.GetDailyTasksOpenLevels();

        int unlockLevel = UIUserDatasMgr.getMaxStageLevel();

        // 判断是否有正在进行的任务
        for (int i = 0; i != taskIds.Count; ++i)
        {
            int taskId = taskIds[i];
            // Only the running task is watched, so that its end can trigger automatic selection
            // once the panel has nothing selected.
            if (UITasksMgr.GetInstance().GetUserDailyTask().taskId == taskId)
            {
                UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
                task.eventTaskFinished += TaskFinished;
                break;
            }
        }

        // 以下是初始默认选择哪个活动
        for (int i = 0; i != taskIds.Count; ++i)
        {
            // 选择等级能抵达的位置
            if (unlockLevel >= taskOpenLevels[i])
            {
                UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskIds[i]) as UIDailyTask;
                // The running task is skipped because it cannot be bought again while it is
                // active.
                if (UITasksMgr.GetInstance().GetUserDailyTask().taskId != task.taskId)
                {
                    lastSelectedIndex = i;
                    break;
                }
            }
        }
        if (lastSelectedIndex == -1)
        {
            coinButton.gameObject.SetActive(false);
            videoButton.gameObject.SetActive(false);
            coinDescriptionObj.SetActive(false);
            videoDescriptionObj.gameObject.SetActive(false);
        }

        SaSFX.Current.PlayDialogPop();
        tableView.Datasource = this;
        tableView.Delegate = this;
        
        buyNeedConis = SaGameConfig.GetBuyDailyTaskNeededCoins();
        videoDuration = SaGameConfig.GetBuyDailyTaskVideoDuration();
        coinDuration = SaGameConfig.GetBuyDailyTaskCoinDuration();
        videoTimeText.text = "+ " + videoDuration + "min";
        needCoinText.text = buyNeedConis.ToString();
        coinTimeText.text = "+ " + coinDuration + "h";

        //新手引导
        if(UIUserDatasMgr.GetInstance().GetIsFirstGuid("DailyTasksList"))
        {
            // The guide starts only after the enter animation has finished, so the highlighted
            // button is already in its final place.
            BgAnimation bgAnim = (BgAnimation)bgObj.GetComponent("BgAnimation");
            bgAnim.enterFinishCall = GuidTask;
        }
	}

    void OnDestroy()
    {
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;

        CancelInvoke("AutoSelectTask");
        for (int i = 0; i != taskIds.Count; ++i)
        {
            int taskId = taskIds[i];

            UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskId) as UIDailyTask;
            task.eventTaskFinished -= TaskFinished;
        }
    }

    //新手引导
    public void GuidTask()
    {
        GameObject blackPanel = DG.UIDialog.NewInstance(guidancePre, null, false);
        GameObject go = blackPanel.transform.Find("Image").gameObject;
        Vector3 loPos = go.transform.localPosition;
        go.transform.localPosition = new Vector3(loPos.x, loPos.y + 100, loPos.z);

        BlackPanelShowAni bpsa = blackPanel.GetComponent<BlackPanelShowAni>();
        bpsa.blackPanelText.GetComponent<Text>().text = "Please select your favorite booster and press Start button." +
            "The booster will last for 2 hours. All Free!";
        bpsa.ShowAnimation();

        // The button is reparented above the dark overlay to highlight it. Its world position is
        // saved and restored so it does not jump.
        Vector3 pos = coinButton.transform.position;
        coinButton.transform.SetParent(blackPanel.transform, false);
        coinButton.transform.position = pos;

        finger.SetActive(true);
        bpsa.ShowFinger();

        // The first-time flag is cleared only when the highlighted coin button is actually
        // pressed. If the panel is closed instead, the guide shows again next time.
        coinButton.onClick.AddListener(delegate ()
        {
            UIUserDatasMgr.GetInstance().SetIsFirstGuid("DailyTasksList");
            Destroy(blackPanel);
        });      
    }

    // 回调方法
    public void OnCoinBuy()
    {
        SaSFX.Current.PlayButtonClose();
        BgAnimation bgAnim = (BgAnimation)bgObj.GetComponent("BgAnimation");
        bgAnim.finishCall = OnCoinBuyFinished;
        bgAnim.PalyEixtAnimation();
    }

    private void OnCoinBuyFinished()
    {
        int taskId = taskIds[lastSelectedIndex];
        // coinDuration is in hours. For example, 2 h gives 3600 × 2 = 7200 seconds.
        UITasksMgr.GetInstance().ForceAcceptDailyTask(taskId, 3600 * coinDuration);

        if (coinCallback != null)
        {
            coinCallback(taskId);
        }

        Destroy(gameObject);
    }

    public void OnWatchVideo()
    {
        SaSFX.Current.PlayButtonSound();
        // The ad is only counted as started if ShowVideoAd returns true. Otherwise nothing is
        // subscribed.
        string token = DGSta.GetToken(43, -1);
        if (SaAdManagers.GetInstance().ShowVideoAd(token))
        {
            videoButton.interactable = false;
            // The video button stays disabled for 2 s, so repeated taps cannot request several ads
            // at once.
            Invoke("OpenVideoButton", 2);
            SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
            SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
        }
    }

    private void OpenVideoButton() 
    {
        videoButton.interactable = true;
    }

    private void OnVideoDismiss(bool result)
    {
        // The dismiss handler cancels the pending re-enable and unsubscribes, so one ad result is
        // handled only once.
        CancelInvoke("OpenVideoButton");
        OpenVideoButton();
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        if (result)
        {
            BgAnimation bgAnim = (BgAnimation)bgObj.GetComponent("BgAnimation");
            bgAnim.finishCall = OnWatchVideoFinished;
            bgAnim.PalyEixtAnimation();
        }
    }

    private void OnWatchVideoFinished()
    {
        int taskId = taskIds[lastSelectedIndex];
        // videoDuration is in minutes. For example, 30 min gives 60 × 30 = 1800 seconds.
        UITasksMgr.GetInstance().ForceAcceptDailyTask(taskId, 60 * videoDuration);

        if (videoCallback != null)
        {
            videoCallback(taskId);
        }

        Destroy(gameObject);
    }

    public void OnClose()
    {   
        SaSFX.Current.PlayButtonClose();
        ClosePanel();
    }

    private void ClosePanel()
    {
        BgAnimation bgAnim = (BgAnimation)bgObj.GetComponent("BgAnimation");
        bgAnim.finishCall = closeObj;
        bgAnim.PalyEixtAnimation();
    }

    void closeObj()
    {
        if (closeCallback != null)
        {
            closeCallback();
        }
        Destroy(gameObject);
    }

    private void OnCellClickedAtIndex(int index)
    {
        // Clicking the cell that is already selected does nothing, which avoids an unneeded table
        // reload.
        if (lastSelectedIndex == index)
        {
            return;
        }

        int unlockLevel = UIUserDatasMgr.getMaxStageLevel();
        if (unlockLevel < taskOpenLevels[index])
        {
            // The localized text is used as a format string, and the level is inserted through its
            // {0} placeholder.
            string text = string.Format(ScriptLocalization.Get("Unlock At Level 51"), taskOpenLevels[index]);
            tipsText.GetComponent<UnlockItemTips>().ShowTips(text);
            return;
        }

        UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskIds[index]) as UIDailyTask;
        if (UITasksMgr.GetInstance().GetUserDailyTask().taskId == task.taskId)
        {
            return;
        }
        
        lastSelectedIndex = index;
        tableView.ReloadData();
    }

    public void TaskFinished()
    {
        // 如果已经自动选择了活动，则不处理活动结束的事件
        if (lastSelectedIndex != -1)
        {
            return;
        }
        // The invoke is delayed so selection runs after the finish event has been handled and the
        // running task has been cleared.
        Invoke("AutoSelectTask", 0.001f);
    }

    /// <summary>
    /// Uses the same rule as the initial pick in Start: the first unlocked task that is not
    /// running. The buy buttons are then shown or hidden to match.
    /// </summary>
    private void AutoSelectTask()
    {
        int unlockLevel = UIUserDatasMgr.getMaxStageLevel();

        for (int i = 0; i != taskIds.Count; ++i)
        {
            // 选择进度能抵达的位置
            if (unlockLevel >= taskOpenLevels[i])
            {
                UIDailyTask task = UITasksMgr.GetInstance().GetTaskById(taskIds[i]) as UIDailyTask;
                if (UITasksMgr.GetInstance().GetUserDailyTask().taskId != task.taskId)
                {
                    lastSelectedIndex = i;
                    break;
                }
            }
        }

        if (lastSelectedIndex == -1)
        {
            coinButton.gameObject.SetActive(false);
            videoButton.gameObject.SetActive(false);
            coinDescriptionObj.SetActive(false);
            videoDescriptionObj.gameObject.SetActive(false);
        }
        else
        {
            coinButton.gameObject.SetActive(true);
            videoButton.gameObject.SetActive(true);
            coinDescriptionObj.SetActive(true);
            videoDescriptionObj.gameObject.SetActive(true);
        }
         
        tableView.ReloadData();
    }

    #region UITableViewDelegate

    void UITableViewDelegate.OnScrollChanged(Vector2 pos)
    {

    }

    float UITableViewDelegate.HeightForIndex(UITableView tableview, int index)
    {
        return prefabCell.GetComponent<RectTransform>().rect.height;
    }

    #endregion

    #region UITableViewDataSource

    uint UITableViewDataSource.NumberOfCells(UITableView tableview)
    {
        return (uint)taskIds.Count;
    }

    UITableViewCell UITableViewDataSource.CellForIndex(UITableView tableview, int index)
    {
        // A cell is built from the prefab only when none can be reused. The click callback is set
        // once here because it does not change with the index.
        DailyTasksListCell cell = tableview.DequeueReusableCell() as DailyTasksListCell;
        if (cell == null)
        {
            GameObject go = Instantiate(prefabCell) as GameObject;
            cell = go.GetComponent<DailyTasksListCell>();
            cell.clickedCallback = OnCellClickedAtIndex;
        }
        cell.taskId = taskIds[index];
        cell.unlockLevel = taskOpenLevels[index];
        cell.isSelected = (lastSelectedIndex == index);
        cell.Layout();
        return cell;
    }

    #endregion
}

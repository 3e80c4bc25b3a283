using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Goal icon that flies from a collected piece to its task icon (the collectPool prefab, slot 0,
/// an Image). The task's logic count (getTaskElementNumFlag) rises at once; the shown count
/// (getTaskElementNum) rises when the icon arrives, and the flight is counted in
/// CRMgrGame.collectAinmationNum meanwhile.
/// </summary>
public class CRElememtUi : MonoBehaviour
{
    [HideInInspector]
    public GIElement elem;

    private int taskIndex;
    private int num;
    private float delay;

    public void InitUiElementPic(int taskId, int collectIndex)
    {
        Image image = GetComponent<Image>();
        if (image != null)
        {
            image.sprite = BridgeMgr.Instance.UIBridgeImp.GetCollectSpr(taskId);
        }
        // Pieces of one clear leave one after another.
        delay = Mathf.Max(collectIndex - 1, 0) * 0.03f;
    }

    public void UiElementDoAnimate(int taskIndex, int num)
    {
        this.taskIndex = taskIndex;
        this.num = num;
        CRMrgGameTask.Instance.getTaskElementNumFlag[taskIndex] += num;
        CRMgrGame.Instance.AddCollectAnimate();

        CRUiGameObjectMoveCtrl move = GetComponent<CRUiGameObjectMoveCtrl>();
        if (move == null)
        {
            move = gameObject.AddComponent<CRUiGameObjectMoveCtrl>();
        }
        move.StartMove(CRMrgGameTask.Instance.taskImages[taskIndex].transform, delay, "OnArrive");
    }

    void OnArrive()
    {
        CRMrgGameTask task = CRMrgGameTask.Instance;
        task.getTaskElementNum[taskIndex] += num;
        if (taskIndex < task.needNum.Count)
        {
            task.SetTaskText(taskIndex);
            if (task.getTaskElementNum[taskIndex] >= task.needNum[taskIndex]
                && BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel() != BrPlayModel.DropCollect)
            {
                task.taskFinishs[taskIndex].gameObject.SetActive(true);
                task.taskTexts[taskIndex].SetActive(false);
            }
        }
        if (task.collectShakeCtrl[taskIndex] != null)
        {
            task.collectShakeCtrl[taskIndex].Shake();
        }
        CRMgrGame.Instance.RemoveCollectAnimate();
        elem = null;
        CRMgrGame.Instance.collectPool.PutObject(gameObject, 0);
    }
}

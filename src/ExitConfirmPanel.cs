/*
 * Shows an exit confirmation dialog that lists the stage's task progress in a table view, with one
 * optional extra first row for a stage target that is only one or two items short. Start works out
 * the row count from cellData and that prompt row, and moves the table down for short lists. The
 * table callbacks then read count, haveItem, cellData and the prompt fields. playOnCall and
 * CloseCall share gameState, so only the first to reach its state change takes effect. Each plays
 * an exit animation whose finish handler, closePanel, calls closeCall only when closing and then
 * destroys the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExitConfirmPanel:SaDialog,UITableViewDelegate,UITableViewDataSource
{
    public Callback closeCall;
    public Callback payOnCall;
    public GameObject middlePannel;
    public GameObject bgObj;
    private string targetText;
    private string collectText;
    public GameObject prefabCell;
    public UITableView tableview;
    public List<UITaskProgress> cellData;
    /// <summary>
    /// Slot 0 is true when a prompt row is put before the task rows; slot 1 holds the
    /// bHaveActiveLose result.
    /// </summary>
    bool[] haveItem=new bool[2];
    float timer;
    bool timeStart;
    public Spine.Unity.SkeletonGraphic animal_Skeleton;
    private int gameState = 0;
    int count;
    int gameLevel;
    private Sprite m_taskSprite;
    protected void Awake()
    {
        base.Awake();
        tableview.Delegate = this;
        tableview.Datasource = this;
    }
    protected void Start()
    {
        base.Start();
        haveItem[1] = UIUserDatasMgr.GetInstance().bHaveActiveLose();
        cellData = UITasksMgr.GetInstance().GetTaskProgressInGame();
        gameLevel = UIUserDatasMgr.GetCurrentStageLevel();
        List<Sprite> taskPics = GetStageData.GetTaskPics(gameLevel, false);
        List<int> taskNum = GetStageData.GetTaskNeedNums(gameLevel, false);
        int[] nums = BridgeMgr.Instance.GameBridgeImp.GetCollectedNums();
        int index = 0;
        // nums is indexed with the same i as taskNum, so it must hold at least as many entries as
        // the stage has targets.
        for (int i = 0; i < taskNum.Count; i++)
        {
            // A target is prompted only when one or two items are still missing. Needing 10 with 8
            // collected gives 2 and is prompted; with 7 collected (3 left) or 10 collected (0
            // left) it is not. The break keeps only the first such target.
            bool bNeedPrompt = taskNum[i] - nums[i] <= 2 && taskNum[i] - nums[i] > 0;
            if (bNeedPrompt)
            {
                m_taskSprite = taskPics[ i];
                collectText = nums[i].ToString();
                targetText = "/" + taskNum[i].ToString();
                haveItem[0] = true;
                index = 1;
                break;
            }
        }
        count = cellData.Count + index;
        
        Vector3 pos = tableview.transform.localPosition;
        // One row moves the table down 130 units and two rows move it down 70, both with scrolling
        // turned off; three or more rows keep the original position and scrolling.
        if (count == 1)
        {
          
            tableview.transform.localPosition = new Vector3(pos.x,pos.y-130, pos.z);
            tableview.GetComponent<UnityEngine.UI.ScrollRect>().vertical = false;
        }
        else if (count == 2)
        {
            tableview.transform.localPosition = new Vector3(pos.x, pos.y - 70, pos.z);
            tableview.GetComponent<UnityEngine.UI.ScrollRect>().vertical = false;
        }
        timeStart = true;
        string skinName = UIUserDatasMgr.GetCurrentPetHeadSkin();
        animal_Skeleton.GetComponent<Spine.Unity.SkeletonGraphic>().initialSkinName = skinName;
        animal_Skeleton.GetComponent<Spine.Unity.SkeletonGraphic>().Initialize(true);
    }

    protected void OnEnable()
    {
        base.OnEnable();
    }

    public void playOnCall()
    {
        
        float delay = SaGameConfig.GetTimesShowDelay();
        // gameState is only checked when payOn fires, so a CloseCall made during the delay wins
        // and payOn then returns.
        Invoke("payOn", delay);
    }
    private void payOn()
    {
        if (gameState != 0)
        {
            return;
        }
        // State 2 means closePanel will skip closeCall and just destroy the panel once the exit
        // animation ends.
        gameState = 2;
        SaUIMgr.Current.PlayButtonSound();
        playAnimation();
        if (payOnCall != null)
        {
            payOnCall();
        }
        
       // Also removes a sibling ContinueGamePanel clone under the same parent, if one exists.
       Transform trans= transform.parent.Find("ContinueGamePanel(Clone)");
        if (trans)
        {
            Destroy(trans.gameObject);
        }
    }
    private void playAnimation()
    {
        BgAnimation bgAnim = (bgObj.GetComponent("BgAnimation")) as BgAnimation;
        bgAnim.finishCall = new AnimationFinish(closePanel);
        bgAnim.enterAnimationType = 6;
        bgAnim.PalyEixtAnimation();
    }
    public void CloseCall()
    {
        if (gameState != 0)
        {
            return;
        }
        gameState = 1;//关闭
        SaUIMgr.Current.PlayCloseSound();
        closeAnim();
      
    }
    private void closeAnim()
    {
        bgObj.AddComponent<ScaleTo>();
        ScaleTo scaleto = (bgObj.GetComponent("ScaleTo")) as ScaleTo;
        scaleto.finishCall = new AnimationFinish(closePanel);
        scaleto.startDelayTime = 0;
        scaleto.playEndscaleAnimation(0.2f);
    }
    private void closePanel()
    {
        if (gameState == 1 && closeCall != null)
        {
            closeCall();
        }
       
        Destroy(this.gameObject);
    }
   
    void UITableViewDelegate.OnScrollChanged(Vector2 pos)
    {
    }

    float UITableViewDelegate.HeightForIndex(UITableView tableview, int index)
    {
        // Every row has the same height, 80% of the prefab cell's rect height.
        return prefabCell.GetComponent<RectTransform>().rect.height*0.8f;
    }

    uint UITableViewDataSource.NumberOfCells(UITableView tableview)
    {
        return (uint)count;
    }

    UITableViewCell UITableViewDataSource.CellForIndex(UITableView tableview, int index)
    {
        ExitConfirmCell cell = tableview.DequeueReusableCell() as ExitConfirmCell;
        if (cell == null)
        {
            GameObject obj = Instantiate(prefabCell);

            cell = obj.GetComponent<ExitConfirmCell>();
        }
        // With a prompt row, index 0 is the prompt and index n shows cellData[n - 1]; without one,
        // index n shows cellData[n].
        if(index==0&& haveItem[0])
        {
            cell.rewardIcon.transform.GetComponent<UnityEngine.UI.Image>().sprite = m_taskSprite;
            cell.rewardIcon.transform.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
            cell.collectText.text = collectText;
            cell.totalText.text = targetText;
            // Cells are reused, so the tip text is cleared in case it holds a task row's text.
            cell.tipText.text = string.Empty;
        }
        else if (haveItem[0])
        {
            cell.SetTaskData(cellData[index - 1]);
        }
        else
        {
            cell.SetTaskData(cellData[index]);
        }
        return cell;
    }
}

/*
 * Implements a glove that fills up as elements are collected and then punches every cell in a
 * straight line from its own grid cell. Start finds the glove's row and column from its position
 * and registers it in the manager's list. CollectElement raises the ball marker one step at a
 * time. Once the count is reached, CheckLaunch fires Launch, which queues staggered vanishes and a
 * delayed vanish pass, and then the glove unregisters and destroys itself.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CRGFistGlove : MonoBehaviour
{
    public FistGloveDir gloveDir = FistGloveDir.Up;
    public Transform ballCtrl;

    public int colorIndex = 0;
    public int needNum;
    /// <summary>
    /// Bounded to needNum by CollectElement.
    /// </summary>
    private int collectNum = 0;
    private int mRow = 0, mCol = 0;

    void Start()
    {
        Vector3 pos = transform.position;
        GUtils.CalcIndex(ref pos, out mRow, out mCol);

        CRMgrGame.Instance.fistGloveList.Add(this);
    }

    public void CollectElement(float delay)
    {
        StartCoroutine(_CollectElement(delay));
    }

    /// <summary>
    /// The ball rises from y -0.4 to -0.05 as the count fills. With needNum 4 and two collected, y
    /// is -0.4+0.175 = -0.225. A needNum of 0 or less never moves the ball.
    /// </summary>
    private System.Collections.IEnumerator _CollectElement(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (needNum > 0) {
            collectNum = Mathf.Min(collectNum+1, needNum);
            float posY = -0.4f + 0.35f*collectNum/needNum;
            ballCtrl.localPosition = new Vector3(0f, posY, 0f);
        }
    }
    
    public bool CheckLaunch()
    {
        // Fires once the count is full and needNum is positive. Children are hidden at once, and
        // the object is destroyed after 2 seconds so coroutines started in Launch can finish.
        if (collectNum >= needNum && needNum > 0) {
            Launch();
            RemoveFromList();
            for (int i = 0; i < transform.childCount; i++) {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            Destroy(this.gameObject, 2f);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scans the 10 by 9 grid for cells strictly beyond the glove in its direction, excluding its
    /// own cell.
    /// </summary>
    private void Launch()
    {
        List<GIElement> tmpEList = new List<GIElement>();
        for (int row = 0; row < 10; row++) {
            for (int col = 0; col < 9; col++) {
                bool isInLaunchRange = false;
                if (gloveDir == FistGloveDir.Up) {
                    isInLaunchRange = (col == mCol) && (row < mRow);
                }else if (gloveDir == FistGloveDir.Down) {
                    isInLaunchRange = (col == mCol) && (row > mRow);
                }else if (gloveDir == FistGloveDir.Left) {
                    isInLaunchRange = (row == mRow) && (col < mCol);
                }else if (gloveDir == FistGloveDir.Right) {
                    isInLaunchRange = (row == mRow) && (col > mCol);
                }
                
                Transform fTrans = CRMgrGame.Instance.seats[row][col];
                if (fTrans != null && isInLaunchRange) {
                    List<GIElement> gList = CRMgrGame.Instance.elements[row][col];
                    if (gList != null) {
                        for (int i = gList.Count - 1; i >= 0; i--) {
                            GIElement element = gList[i];

                            bool isWall = element.GetComponent<CRGWall>() != null;
                            // Elements already claimed by a bomb are skipped. The ones picked here
                            // are marked so another effect does not take them a second time.
                            if (!element.addedByBomb) {
                                if (element.vanished || isWall) {
                                    element.addedByBomb = true;
                                    tmpEList.Add(element);
                                }
                            }
                        }
                    }
                }
            }
        }
        
        GUtils.SortCollectElement(tmpEList);
        for (int i = 0; i < tmpEList.Count; i++) {
            List<GIElement> sameEList = new List<GIElement>();
            GIElement element = tmpEList[i];
            
            int startDelay = 0;
            if (gloveDir == FistGloveDir.Left || gloveDir == FistGloveDir.Right) {
                element.vanishByType = BombVanishType.Row1;
                startDelay = Mathf.Abs(mCol - element.column);
            }else if (gloveDir == FistGloveDir.Up || gloveDir == FistGloveDir.Down) {
                element.vanishByType = BombVanishType.Col1;
                startDelay = Mathf.Abs(mRow - element.row);
            }

            sameEList.Add(element);
            // Each element vanishes on its own after 0.5 seconds plus 0.05 per cell of distance,
            // so one three cells away goes at 0.65 seconds.
            float delay = 0.5f+startDelay*0.05f;
            CRMgrGame.Instance.VanishWithDelay(delay, sameEList);
        }

        // The counter is raised here and lowered in _StartVanish once the vanish pass has started.
        CRMgrGame.Instance.breakTransNum++;
        StartCoroutine(_StartVanish(1f));

        // The suffix is picked by gloveDir's integer value, so the enum order must match this
        // array.
        string[] tails = {
            "_DU", "_RL", "_UD", "_LR", 
        };
        UnityEngine.Object reLoadPrefab = DG.ABMgr.Load("ActionPrefab/Quantao"+(colorIndex+1)+tails[(int)gloveDir], typeof(GameObject));
        GameObject fgObj = (GameObject)Instantiate(reLoadPrefab, CRMgrGame.Instance.elementLayer.transform);
        fgObj.transform.position = transform.position;
        fgObj.transform.localScale = Vector3.one*0.8f;
        float destroyTime = 1.5f;
        Destroy(fgObj, destroyTime);
    }

    private System.Collections.IEnumerator _StartVanish(float delay)
    {
        yield return new WaitForSeconds(delay);
        CRMgrGame.Instance.isElementVanished = true;
        CRMgrGame.Instance.SetCheckVanishTimes(0);
        CRMgrGame.Instance.BeginVanish();
        CRMgrGame.Instance.breakTransNum--;
    }

    private void RemoveFromList()
    {
        for (int i = CRMgrGame.Instance.fistGloveList.Count - 1; i >= 0; i--) {
            var obj = CRMgrGame.Instance.fistGloveList[i];
            if (obj != null && this == obj) {
                CRMgrGame.Instance.fistGloveList.Remove(this);
                break;
            }
        }
    }
}

/*
 * Meadow box that, in game state 1 or -2, fills the cells of its own row or column on the side
 * given by boxDir with new meadow elements. Start turns the box's position into a grid cell with
 * GUtils.CalcIndex and caches its Spine component. SpawnMeadows first scans that side of a fixed
 * 10-row by 9-column board and gives up if any cell there already holds a CRGMeadow. Otherwise
 * AddMeadowGO spawns, registers and tweens one prefab per eligible cell. After a spawn the box
 * leaves CRMgrGame.meadowBoxList, hides its children and is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CRGMeadowBox : MonoBehaviour {
    public MeadowBoxDir boxDir;
    /// <summary>
    /// Suffix for both the prefab path and the Spine animation names, e.g. 1 gives
    /// Prefabs/cheese/cheese1 and nailao1_baozha.
    /// </summary>
    public int meadowType = 1;

    /// <summary>
    /// Grid cell of the box, filled in Start; both stay 0 until Start has run.
    /// </summary>
    private int mRow;
    private int mCol;
    /// <summary>
    /// Count of successful spawns; reaching 1 triggers the box's removal.
    /// </summary>
    private int spawnTimes;

    private Component spineComp;

    private void Start() {
        Vector3 pos = transform.position;
        // CalcIndex takes the position by ref, so a local copy of the struct is passed and the
        // transform itself is not moved.
        GUtils.CalcIndex(ref pos, out mRow, out mCol);
        spineComp = gameObject.GetComponent("SkeletonAnimation");
    }

    public void SpawnMeadows() {
        // Only game states 1 and -2 allow spawning; in any other state the call does nothing.
        if (CRMgrGame.Instance.GameState == 1 || CRMgrGame.Instance.GameState == -2) {
            bool isPass = true;
            // Blocking scan over all 90 cells, marking those in line with the box on its boxDir
            // side; e.g. Up with mRow 4 marks column mCol, rows 0 to 3.
            for (int r = 0; r < 10; r++) {
                for (int c = 0; c < 9; c++) {
                    bool isDis = false;
                    if (boxDir == MeadowBoxDir.Up) {
                        isDis = c == mCol && r < mRow;
                    }
                    else if (boxDir == MeadowBoxDir.Down) {
                        isDis = c == mCol && r > mRow;
                    }
                    else if (boxDir == MeadowBoxDir.Left) {
                        isDis = r == mRow && c < mCol;
                    }
                    else if (boxDir == MeadowBoxDir.Right) {
                        isDis = r == mRow && c > mCol;
                    }
                    if (isDis) {
                        Transform seat = CRMgrGame.Instance.seats[r][c];
                        // A null seat means no playable cell there, so it cannot block.
                        if (seat != null) {
                            List<GIElement> list = CRMgrGame.Instance.elements[r][c];
                            if (list != null) {
                                for (int n = 0; n < list.Count; n++) {
                                    if (list[n].GetComponent<CRGMeadow>() != null) {
                                        isPass = false;
                                        // Pushing r and c to their limits ends both outer loops
                                        // after the break, so a single meadow is enough to cancel
                                        // the whole spawn.
                                        r = 10;
                                        c = 9;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Spawn ranges match the scan: e.g. Down covers rows mRow+1 to 9 and Right covers
            // columns mCol+1 to 8; the box's own cell is never included.
            if (isPass) {
                if (boxDir == MeadowBoxDir.Up) {
                    for (int i = 0; i < mRow; i++) {
                        AddMeadowGO(i, mCol);
                    }
                }
                else if (boxDir == MeadowBoxDir.Down) {
                    for (int i = mRow + 1; i < 10; i++) {
                        AddMeadowGO(i, mCol);
                    }
                }
                else if (boxDir == MeadowBoxDir.Left) {
                    for (int i = 0; i < mCol; i++) {
                        AddMeadowGO(mRow, i);
                    }
                }
                else if (boxDir == MeadowBoxDir.Right) {
                    for (int i = mCol + 1; i < 9; i++) {
                        AddMeadowGO(mRow, i);
                    }
                }
                spawnTimes++;
                // Once the box has spawned it is dropped from the manager's list, its children are
                // hidden and the object is destroyed 3 seconds later.
                if (spawnTimes >= 1) {
                    RemoveFromList();
                    for (int i = 0; i < transform.childCount; i++) {
                        transform.GetChild(i).gameObject.SetActive(false);
                    }
                    Destroy(gameObject, 3f);
                }
                if (spineComp != null) {
                    // Play the daiji2 animation once on track 0, then queue the next animation on
                    // the same track.
                    BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, "nailao" + meadowType + "_daiji2", false);
                    if (spawnTimes >= 1) {
                        BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation(spineComp, 0, "nailao" + meadowType + "_baozha", false);
                    }
                    else {
                        BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation(spineComp, 0, "nailao" + meadowType + "_daiji1", true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns one meadow into the cell at row, col, unless the cell is off the 10x9 board, has no
    /// seat, or already holds water, a flower or a bubble box.
    /// </summary>
    private void AddMeadowGO(int row, int col) {
        if (row >= 0 && row < 10 && col >= 0 && col < 9) {
            Transform elementNode = CRMgrGame.Instance.elementLayer.transform;
            Transform seat = CRMgrGame.Instance.seats[row][col];
            if (seat != null) {
                bool isAdd = true;
                List<GIElement> list = CRMgrGame.Instance.elements[row][col];
                if (list != null) {
                    for (int i = 0; i < list.Count; i++) {
                        if (list[i].GetComponent<CRGWater>() != null) {
                            isAdd = false;
                            break;
                        }
                        else if (list[i].GetComponent<CRGFlower>() != null) {
                            isAdd = false;
                            break;
                        }
                        else if (list[i].GetComponent<CRGBubbleBox>() != null) {
                            isAdd = false;
                            break;
                        }
                    }
                }
                if (isAdd) {
                    // The new element starts at the box's position under elementLayer and is
                    // registered at its target cell right away, before its move finishes.
                    GameObject prefab = (GameObject)DG.ABMgr.Load("Prefabs/cheese/cheese" + meadowType, typeof(GameObject));
                    GameObject go = (GameObject)Instantiate(prefab, elementNode);
                    go.transform.position = transform.position;
                    GIElement element = go.GetComponent<GIElement>();
                    CRMgrGame.Instance.AddGElement(row, col, element);
                    // Travel time at 8 units per second, e.g. a seat 2 units away gives 0.25 s.
                    float moveTime = Vector2.Distance(transform.position, seat.position) / 8;
                    iTween.MoveTo(go, iTween.Hash("position", seat.position, "time", moveTime, "easeType", "linear", "loopType", "none"));
                    // After arriving it bounces: first 0.1 further along boxDir's axis over 0.15
                    // s, then 0.2 back over 0.3 s.
                    if (boxDir == MeadowBoxDir.Up) {
                        iTween.MoveBy(go, iTween.Hash("y", 0.1f, "time", 0.15f, "easeType", "linear", "loopType", "none", "delay", moveTime));
                        iTween.MoveBy(go, iTween.Hash("y", -0.2f, "time", 0.3f, "easeType", "linear", "loopType", "none", "delay", moveTime + 0.15f));
                    }
                    else if (boxDir == MeadowBoxDir.Down) {
                        iTween.MoveBy(go, iTween.Hash("y", -0.1f, "time", 0.15f, "easeType", "linear", "loopType", "none", "delay", moveTime));
                        iTween.MoveBy(go, iTween.Hash("y", 0.2f, "time", 0.3f, "easeType", "linear", "loopType", "none", "delay", moveTime + 0.15f));
                    }
                    else if (boxDir == MeadowBoxDir.Left) {
                        iTween.MoveBy(go, iTween.Hash("x", -0.1f, "time", 0.15f, "easeType", "linear", "loopType", "none", "delay", moveTime));
                        iTween.MoveBy(go, iTween.Hash("x", 0.2f, "time", 0.3f, "easeType", "linear", "loopType", "none", "delay", moveTime + 0.15f));
                    }
                    else if (boxDir == MeadowBoxDir.Right) {
                        iTween.MoveBy(go, iTween.Hash("x", 0.1f, "time", 0.15f, "easeType", "linear", "loopType", "none", "delay", moveTime));
                        iTween.MoveBy(go, iTween.Hash("x", -0.2f, "time", 0.3f, "easeType", "linear", "loopType", "none", "delay", moveTime + 0.15f));
                    }
                    // A final 0.15 s move, starting at moveTime + 0.45, puts the element exactly
                    // on the seat, so the whole tween ends moveTime + 0.6 s after the spawn.
                    iTween.MoveTo(go, iTween.Hash("position", seat.position, "time", 0.15f, "easeType", "linear", "loopType", "none", "delay", moveTime + 0.45f));
                }
            }
        }
    }

    private void RemoveFromList() {
        // Scans backward and removes the first entry that is this box; null entries are skipped.
        for (int i = CRMgrGame.Instance.meadowBoxList.Count - 1; i >= 0; i--) {
            CRGMeadowBox box = CRMgrGame.Instance.meadowBoxList[i];
            if (box != null && this == box) {
                CRMgrGame.Instance.meadowBoxList.Remove(this);
                break;
            }
        }
    }
}

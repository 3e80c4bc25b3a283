/*
 * Wall element with up to four sides, indexed 0 top, 1 bottom, 2 left and 3 right, each with its
 * own GameObject, Spine component and life. Awake removes the sides that the seat's propSeat
 * already lets pass. BreakWall lowers the lives of the sides named in a GSeatPass mask and opens
 * propSeat on a side once its life reaches 0. Each side takes at most one hit until CRMgrGame
 * raises eventTransfer, which re-arms all sides, and the element is deleted when every side is at
 * 0.
 */
using UnityEngine;

public class CRGWall : GIElement {

    public GameObject[] wallObj;

    /// <summary>
    /// Per-side lives in side order; 0 means the side is broken or was never there.
    /// </summary>
    public int[] lifes = { 2, 2, 2, 2 };
    private Component[] spineComps = new Component[4];

    /// <summary>
    /// Per-side guard, set false by a hit and reset by OnListenTransfer.
    /// </summary>
    private bool[] canChangeLifes = { true, true, true, true };

    private void Awake() {
        base.Awake();

        priority = 0;
        vanished = false;
        transed = false;
        canDisBySpade = false;

        for (int i = 0; i < wallObj.Length; i++) {
            GameObject go = wallObj[i];
            spineComps[i] = go.GetComponent("SkeletonAnimation");
            // propSeat true means that side is passable, so no wall piece is kept there; index 0
            // uses top and the other sides are chosen below.
            bool isPass = seat.propSeat.top;
            if (i == 1) {
                isPass = seat.propSeat.bottom;
            }
            else if (i == 2) {
                isPass = seat.propSeat.left;
            }
            else if (i == 3) {
                isPass = seat.propSeat.right;
            }
            if (isPass) {
                Destroy(go);
                lifes[i] = 0;
                spineComps[i] = null;
            }
        }
    }

    private void Start() {
        base.Start();

        AddTransferEvent();
    }

    public bool HaveHor() {
        // True when the top or bottom side blocks passage, i.e. a piece using the H animations is
        // present.
        if (!seat.propSeat.top || !seat.propSeat.bottom) {
            return true;
        }
        return false;
    }

    public bool HaveVer() {
        // Same test for the left and right sides, which use the V animations.
        if (!seat.propSeat.left || !seat.propSeat.right) {
            return true;
        }
        return false;
    }

#region 切换动画
    private void AddTransferEvent() {
        CRMgrGame.Instance.eventTransfer += OnListenTransfer;
    }

    private void DelTransferEvent() {
        CRMgrGame.Instance.eventTransfer -= OnListenTransfer;
    }

    public void OnListenTransfer() {
        for (int i = 0; i < 4; i++) {
            canChangeLifes[i] = true;
        }
        addedByBomb = false;
    }
#endregion

    private void AddEffect(int index) {
        // The effect is placed half a cell from the centre toward the side that was hit.
        if (index == 0) {
            AddLifeChangeAnimation("ActionPrefab/E_gedang_H", this, new Vector3(0, GData.scaledElemSize / 2, 0));
        }
        else if (index == 1) {
            AddLifeChangeAnimation("ActionPrefab/E_gedang_H", this, new Vector3(0, -GData.scaledElemSize / 2, 0));
        }
        else if (index == 2) {
            AddLifeChangeAnimation("ActionPrefab/E_gedang_V", this, new Vector3(-GData.scaledElemSize / 2, 0, 0));
        }
        else if (index == 3) {
            AddLifeChangeAnimation("ActionPrefab/E_gedang_V", this, new Vector3(GData.scaledElemSize / 2, 0, 0));
        }
    }

    private void PlaySpine(int index) {
        // Life 1 loops the H1 or V1 idle; life 0 plays one of two break animations, picked 50/50
        // by Random.value.
        if (lifes[index] == 1) {
            if (index == 0 || index == 1) {
                BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComps[index], 0, "H1_daiji", true);
            }
            else if (index == 2 || index == 3) {
                BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComps[index], 0, "V1_daiji", true);
            }
        }
        else if (lifes[index] == 0) {
            if (index == 0 || index == 1) {
                string anim = Random.value < 0.5f ? "H1_suilie_Up" : "H1_suilie_Down";
                BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComps[index], 0, anim, false);
            }
            else if (index == 2 || index == 3) {
                string anim = Random.value < 0.5f ? "V1_suilie_Left" : "V1_suilie_Right";
                BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComps[index], 0, anim, false);
            }
        }
    }

    /// <summary>
    /// Dead only when every side's life is 0, including sides removed in Awake.
    /// </summary>
    private bool IsDead() {
        for (int i = 0; i < lifes.Length; i++) {
            if (lifes[i] > 0) {
                return false;
            }
        }
        return true;
    }

    private void SetPropSeat(int index, bool canPass) {
        if (index == 0) {
            seat.propSeat.top = canPass;
        }
        else if (index == 1) {
            seat.propSeat.bottom = canPass;
        }
        else if (index == 2) {
            seat.propSeat.left = canPass;
        }
        else if (index == 3) {
            seat.propSeat.right = canPass;
        }
    }

    private void WallLifeUpdate(GSeatPass vanishDir) {
        bool[] ifUpdate = new bool[4];
        // A side is hit only when its flag is in vanishDir, it is armed and it is still alive;
        // e.g. lifes {2,2,0,2} with Up|Left drops top to 1 and skips left.
        if ((vanishDir & GSeatPass.Up) == GSeatPass.Up && canChangeLifes[0] == true && lifes[0] > 0) {
            ifUpdate[0] = true;
        }
        if ((vanishDir & GSeatPass.Down) == GSeatPass.Down && canChangeLifes[1] == true && lifes[1] > 0) {
            ifUpdate[1] = true;
        }
        if ((vanishDir & GSeatPass.Left) == GSeatPass.Left && canChangeLifes[2] == true && lifes[2] > 0) {
            ifUpdate[2] = true;
        }
        if ((vanishDir & GSeatPass.Right) == GSeatPass.Right && canChangeLifes[3] == true && lifes[3] > 0) {
            ifUpdate[3] = true;
        }

        for (int i = 0; i < 4; i++) {
            if (ifUpdate[i] == true) {
                // Disarm the side so a second call before eventTransfer leaves it unchanged.
                canChangeLifes[i] = false;
                lifes[i]--;
                // At 0 the side opens in propSeat, and its object is destroyed 0.6 s later, after
                // its break animation has been set.
                if (lifes[i] <= 0) {
                    lifes[i] = 0;
                    SetPropSeat(i, true);
                    AddEffect(i);
                    PlaySpine(i);
                    Destroy(wallObj[i], 0.6f);
                }
                else {
                    AddEffect(i);
                    PlaySpine(i);
                }
            }
        }

        if (IsDead()) {
            // Unsubscribing before destruction keeps eventTransfer from calling into the destroyed
            // wall.
            DelTransferEvent();
            DeleteElement();
            Destroy(gameObject, 0.6f);
        }
    }

    /// <summary>
    /// The default None matches no side, so the call changes nothing.
    /// </summary>
    public void BreakWall(GSeatPass vanishDir = GSeatPass.None) {
        WallLifeUpdate(vanishDir);
    }
}

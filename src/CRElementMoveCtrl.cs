/*
 * Makes an element fall to a board seat with growing speed, then settles it. InitMove takes a list
 * of (row, col) steps and targets the seat at the next index. Update calls moveProcess each frame,
 * which moves the element down, and sideways toward the target, until it reaches the seat's
 * height. Then EndMoveProcess resets the move and calls DownEndComplete. That method checks
 * bubbles, type-1 wood/ice/soil, doors and drink bottles to decide whether a landing animation is
 * needed. If so, it starts a short coroutine that plays it only if the element stays still and
 * idle. Finally it marks the element, and the elements moved with it, as done.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class CRElementMoveCtrl : MonoBehaviour
{
    private Transform transForm;
    [HideInInspector]
    public List<Vector2> posInfo;
    [HideInInspector]
    public bool isMove;
    /// <summary>
    /// Units per second; the fall starts at this speed and ACC makes it faster every frame.
    /// </summary>
    const float SPEED_Y = -5.5f;
    float speedY = SPEED_Y;
    const float ACC = -2.25f;

    Vector2 toPos = Vector2.zero;
    Vector3 ResetPos = Vector3.zero;

    /// <summary>
    /// mIndex is increased before it is read, so the first seat targeted is posInfo[1].
    /// </summary>
    int mIndex;
    GIElement element;
    bool isDoorTrans;
    Coroutine coroutineQ;

    Vector3 posQ = Vector3.zero;

    void Awake()
    {
        transForm = GetComponent<Transform>();
        element = base.GetComponent<GIElement>();
    }

    /// <summary>
    /// Moves once right away, so the first step happens in the same frame as the call, in addition
    /// to Update.
    /// </summary>
    public void InitMove(List<Vector2> pInfo, bool dTrans)
    {
        posInfo = pInfo;
        isDoorTrans = dTrans;
        ComputeObjectMove();
        moveProcess();
    }

    /// <summary>
    /// Does nothing while a move is running, and starts no move when posInfo has fewer than two
    /// entries. Only one target is taken per InitMove, because on arrival EndMoveProcess clears
    /// posInfo and zeroes mIndex.
    /// </summary>
    void ComputeObjectMove()
    {
        if (isMove)
            return;
        mIndex++;
        if (mIndex >= posInfo.Count)
            return;
        Vector2 tmp = posInfo[mIndex];
        // Each step stores the row in x and the column in y.
        int row = (int)tmp.x;
        int col = (int)tmp.y;
        Transform seat = CRMgrGame.Instance.seats[row][col];
        if (seat != null)
        {
            isMove = true;
            toPos = seat.position;
            if (isDoorTrans)
            {
                // A door transfer masks the element and starts it one element size above the seat.
                GUtils.SetCandyMask(this.gameObject, "Mask");
                base.transform.position = new Vector3(seat.position.x, seat.position.y + GData.scaledElemSize, seat.position.z);
            }
        }
    }

    private void moveProcess()
    {
        if (isMove)
        {
            bool isInTheEnd = false;
            float time = Time.deltaTime;
            // Example with a 0.02 s frame: speedY goes from -5.5 to -5.545, and dy = -5.545*0.02 +
            // (-1.125)*0.0004 ≈ -0.1114.
            speedY += time * ACC;
            float dy = speedY * time + (ACC / 2) * (time * time);

            Vector3 tPos = transForm.position;

            float toDx = toPos.x - tPos.x;
            float dx = 0;
            // Within 0.2 units of the target's x there is no sideways drift. Otherwise the element
            // moves toward the target by the fall distance times 1.1, since dy is negative.
            if (Mathf.Abs(toDx) < 0.2f)
            {
                dx = 0;
            }
            else if (toDx > 0)
            {
                dx = -dy;
            }
            else
            {
                dx = dy;
            }

            float _x = transForm.position.x + dx * 1.1f;
            float _y = transForm.position.y + dy;

            // Arrival is judged on y alone; x is snapped to the target at that point.
            if (_y <= toPos.y)
            {
                ResetPos = new Vector3(toPos.x, toPos.y, transForm.position.z);
                transForm.position = ResetPos;
                isInTheEnd = true;
            }

            if (isInTheEnd)
            {
                EndMoveProcess();
                return;
            }

            transForm.position = new Vector3(_x, _y, transForm.position.z);
        }
    }

    // Update is called once per frame
    void Update()
    {
        moveProcess();
    }

    void EndMoveProcess()
    {
        isMove = false;
        mIndex = 0;
        toPos = Vector2.zero;
        // posInfo is the caller's list, not a copy, so the caller's list is emptied too.
        posInfo.Clear();
        // speedY is not reset here. It returns to SPEED_Y only on the landing-animation path in
        // DownEndComplete, so other falls keep the speed reached.
        isDoorTrans = false;
        GUtils.SetCandyMask(this.gameObject, "Default");
        GUtils.SetElementRenderStatus(this.gameObject, true);
        DownEndComplete();
    }

    /// <summary>
    /// Skips all work when there is no element or the level has moved. It also skips cells outside
    /// the board.
    /// </summary>
    public void DownEndComplete()
    {
        if (element == null)
            return;
        if (CRMgrGame.Instance.isLevelMoved)
            return;

        int row = element.row;
        int col = element.column;

        if (row >= 0 && row < GData.ROWS && col >= 0 && col < GData.COLS)
        {
            bool flagBubble = GUtils.canAddEnterSpineGravity(element);
            bool flagDoor = true;
            if(CRMgrGame.Instance.doorLayer)
            {
                flagDoor = GUtils.canAddEnterSpineDoor(element);
            }
            if(element.GetComponent<CRGDrinkBottle>() != null)
            {
                Transform outTrans = this.transform;
                GIElement outElement;
                bool isInDrink = GUtils.CanDrinkBottleAtOut(ref outTrans, out outElement);
                if(isInDrink)
                {
                    // A drink bottle at the outlet blocks the landing animation by clearing
                    // flagDoor.
                    flagDoor = false;
                }
            }
            bool isHaveIceSoil = false;
            /*如果是汽泡或者其他东东表示要加特效了。。。*/
            List<GIElement> gList = CRMgrGame.Instance.elements[row][col];
            if (gList != null)
            {
                for (int i = 0; i < gList.Count; i ++) {
                        CRGBubble b = gList[i].GetComponent<CRGBubble>();
                    if (b != null)
                        flagBubble = true;

                    CRGWoodIceSoil woodIceSoil = gList[i].GetComponent<CRGWoodIceSoil>();
                    if(woodIceSoil != null && woodIceSoil.type == 1)
                    {
                        isHaveIceSoil = true;
                        flagBubble = true;
                    }
                }
            }

            if (flagBubble && flagDoor)
            {
                if (element.animatorCtrl)
                {
                    // The element is placed again at the stored arrival point, and ResetPos is
                    // then zeroed.
                    transForm.position = ResetPos;
                    ResetPos = Vector3.zero;
                    speedY = SPEED_Y;
                    // posQ records where the element stood, so the coroutine can confirm it has
                    // not moved again.
                    posQ = transForm.position;
                    if (coroutineQ != null)
                    {
                        // Stopping any pending check keeps one landing check per element; the
                        // newest landing wins.
                        StopCoroutine(coroutineQ);
                        coroutineQ = null;
                    }
                    coroutineQ = StartCoroutine(_DoAnimQ(gList, isHaveIceSoil));
                }
            }

            // Each element moved with this one gets AnimateDone after the element itself.
            List<GIElement> forEles = GUtils.getTransedElements(row, col);
            element.AnimateDone();

            for (int i = 0; i < forEles.Count; i++) {
                GIElement e = forEles[i];
                e.AnimateDone();
            }
        }
    }

    /// <summary>
    /// Waits 0.06 s and then plays only if the element is idle and within 0.01 units of posQ. It
    /// picks bombIdle for active bombs and Idle for zhenzi. A bubble gets Down unless its cell has
    /// an active bomb or zhenzi. A cell with ice gets Idle; every other element gets Down.
    /// </summary>
    IEnumerator _DoAnimQ(List<GIElement> gList, bool haveIce)
    {

        yield return new WaitForSeconds(0.06f);
        coroutineQ = null;
        if (element.animatorCtrl.IsIdle() && Vector3.Distance(posQ, transForm.position) <= 0.01f)
        {
            if (element.IsActiveBomb())
            {
                element.animatorCtrl.PlayAnimation("Idle", "animation/bombIdle");
            }
            else if (element.GetComponent<CRGZhenzi>() != null)
            {
                element.animatorCtrl.PlayAnimation("Idle", "animation/Idle");
            }
            else if (element.GetComponent<CRGBubble>() != null)
            {
                bool canPlay = true;
                for (int i = 0; i < gList.Count; i++) {
                    if (gList[i].IsActiveBomb() || gList[i].GetComponent<CRGZhenzi>() != null)
                    {
                        canPlay = false;
                        break;
                    }
                }
                if (canPlay)
                    element.animatorCtrl.PlayAnimation("down", "animation/Down");
                else
                    element.animatorCtrl.PlayAnimation("Idle", "animation/Idle");
            }
            else if (haveIce)
            {
                element.animatorCtrl.PlayAnimation("Idle", "animation/Idle");
            }
            else
            {
                element.animatorCtrl.PlayAnimation("down", "animation/Down");
            }

            // The flag lives on the game manager, so it is shared by every falling element. Once
            // one landing plays the sound, the others skip it until the flag changes back. For
            // example, a 0.4 s clip blocks it for 0.6 s.
            if (CRMgrGame.Instance.canPlayDownAudio)
            {
                BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[2], 1);
                CRMgrGame.Instance.canPlayDownAudio = false;
                /* 第一次播放音效时间的1.5倍 后 设置播放按钮可播放*/
                float time = CRMgrGame.Instance.gameSound[2].length * 1.5f;
                CRMgrGame.Instance.ChangeDownAudioFlag(time);
            }
        }
    }
}

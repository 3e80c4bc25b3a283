/*
 * Acts as a portal that moves the elements of one grid cell into another. Start registers the door
 * with the game manager and converts the from and to transforms into row and column indices. After
 * elements have vanished, Transfer moves the elements from getTransedElements into the destination
 * cell. It does so only when that cell is empty and the source's first element is marked transed.
 * Each moved element is locked and starts its spine travel animation.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 任意门,传送门
/// </summary>
public class CRGTrDoor : GITransfer
{
    public Transform from;
    public Transform to;
    [HideInInspector]
    public int fRow = 0;
    [HideInInspector]
    public int fColumn = 0;
    /// <summary>
    /// 传送终点
    /// </summary>
    [HideInInspector]
    public int tRow = 0;
    [HideInInspector]
    public int tColumn = 0;

    void Start()
    {
        // Start must run before Transfer, because the cell indices stay 0 until it has.
        CRMgrGame.Instance.doorTransers.Add(this);
        Vector3 pos = from.position;
        GUtils.CalcIndex(ref pos, out fRow, out fColumn);
        pos = to.position;
        GUtils.CalcIndex(ref pos, out tRow, out tColumn);
    }

    public override bool Transfer()
    {
        bool isMove = false;
        if (!(CRMgrGame.Instance.isElementVanished))
        {
            return false;
        }
        if (from != null && to != null)
        {
            // All three lists are looked up from the indices computed in Start, so moving the
            // transforms later has no effect.
            List<GIElement> fromElems = CRMgrGame.Instance.elements[fRow][fColumn];
            List<GIElement> toElems = GUtils.getDoorToElements(tRow, tColumn);
            List<GIElement> transElems = GUtils.getTransedElements(fRow, fColumn);

            /// 终点没有元素，且起点第一个元素有传送展示特效(boolTransed==true),且执行传送的元素集合不为空
            if (transElems.Count > 0 && toElems.Count <= 0 && fromElems.Count > 0 && fromElems[0].transed)
            {
                // Locking each moved element makes later calls skip the same batch. isMove below
                // is still set, though, so the door reports movement while that batch is in
                // flight.
                if (!transElems[0].isLogicLock)
                {
                    for (int i = 0; i < transElems.Count; i++)
                    {
                        GIElement element = transElems[i];
                        // The element is taken out of its old cell before AddGElement registers it
                        // at the destination indices.
                        element.DeleteElement();
                        CRMgrGame.Instance.AddGElement(tRow, tColumn, element);
                        element.isLogicLock = true;
                        List<Vector2> cofires = new List<Vector2>();
                        cofires.Add(new Vector2(fRow, fColumn));//cofires[0]为spine动画载体目标点
                        cofires.Add(new Vector2(tRow, tColumn));//cofires[1]为spine动画载体起点
                        GUtils.SetCandyMask(element.gameObject, "Mask");//Mask是显示优先级较低的特效
                        element.EnterSpineAddToScene(element, 0f, cofires, true);
                    }
                }
                isMove = true;
            }
        }

        return isMove;
    }
}

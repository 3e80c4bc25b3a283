using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drink bottle on the board (dType apple, pear or insect). Apples and pears fall with the pieces
/// and are collected at a drink exit (CRGTrDrinkBottle); matches do not clear them. An insect
/// bottle climbs one cell each settle cycle (MoveUp) and breaks on a match next to it or a bomb.
/// isHitByBomb is set while a bomb blast reaches it.
/// </summary>
public class CRGDrinkBottle : GIElement
{
    public DrinkType dType = DrinkType.Apple;
    public int taskId = 0;
    [HideInInspector]
    public bool isHitByBomb = false;

    void Awake()
    {
        base.Awake();
        transed = true;
        exchanged = true;
        vanished = dType == DrinkType.Insect;
        canDisBySpade = dType == DrinkType.Insect;
        singleScore = 100;
    }

    void Start()
    {
        base.Start();
        CRMgrGame.Instance.eventTransfer += OnListenTransfer;
        if (dType == DrinkType.Insect && !CRMgrGame.Instance.insectList.Contains(this))
        {
            CRMgrGame.Instance.insectList.Add(this);
        }
    }

    public void OnListenTransfer()
    {
        addedByBomb = false;
    }

    public void DelTransferEvent()
    {
        CRMgrGame.Instance.eventTransfer -= OnListenTransfer;
    }

    public override void BrokeEffectProcess(GIElement element, bool isEntire = false, bool isNear = false)
    {
        if (element != this || dType != DrinkType.Insect)
        {
            return;
        }
        DelTransferEvent();
        CRMgrGame.Instance.insectList.Remove(this);
        GUtils.CreateLifeChangeScoreEffect(this);
        DeleteElement();
        GUtils.ElementDestoryByVanish(this, true, true, 0f);
    }

    /// <summary>
    /// An insect swaps with the plain piece above it. True when it moved.
    /// </summary>
    public bool MoveUp()
    {
        if (dType != DrinkType.Insect || isLogicLock)
        {
            return false;
        }
        int upRow = row - 1;
        if (upRow < 0 || CRMgrGame.Instance.seats[upRow][column] == null)
        {
            return false;
        }
        List<GIElement> upList = CRMgrGame.Instance.elements[upRow][column];
        if (upList == null || upList.Count == 0)
        {
            return false;
        }
        GIElement up = upList[0].GetMoveElement();
        GSeatPass passNow = GUtils.GetSeatProperty(row, column).SeatPass;
        GSeatPass passUp = GUtils.GetSeatProperty(upRow, column).SeatPass;
        if (up == null || !up.IsCommon() || !GUtils.canBlankThrough(passNow, passUp, GSeatPass.Up))
        {
            return false;
        }
        int nowRow = row;
        DeleteElement();
        up.DeleteElement();
        CRMgrGame.Instance.AddGElement(upRow, column, this);
        CRMgrGame.Instance.AddGElement(nowRow, column, up);
        MoveToProcess(upRow, column, 0.25f, false);
        up.MoveToProcess(nowRow, column, 0.25f, false);
        return true;
    }

    /// <summary>
    /// Puts the bottle back on its seat after a settle cycle.
    /// </summary>
    public void RefreshPos()
    {
        if (isLogicLock || row < 0 || column < 0)
        {
            return;
        }
        Transform seat = CRMgrGame.Instance.seats[row][column];
        if (seat != null)
        {
            transform.position = seat.position;
        }
        isHitByBomb = false;
    }

    public override int GetTaskId()
    {
        return taskId;
    }
}

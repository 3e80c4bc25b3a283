using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ladybird riding on a coloured piece (its object also holds a GElement). After each move it
/// climbs one cell by swapping with the piece above (CRGTrButterFly); from the top seat of its
/// column it flies off to its goal. isNewFly marks one born this step, isRise one that has climbed
/// since the last move.
/// </summary>
public class CRGButterfly : MonoBehaviour
{
    public int taskId = 0;
    [HideInInspector]
    public bool isNewFly = false;
    [HideInInspector]
    public bool isRise = false;

    public int GetTaskId()
    {
        return taskId;
    }

    public void RiseUp()
    {
        isRise = true;
        CRMgrGame.Instance.isResetButterflyRise = true;
        GIElement self = GetComponent<GIElement>();
        int upRow = self.row - 1;
        int column = self.column;
        bool hasUpSeat = upRow >= 0 && CRMgrGame.Instance.seats[upRow][column] != null;
        if (!hasUpSeat)
        {
            FlyAway(self);
            return;
        }
        List<GIElement> upList = CRMgrGame.Instance.elements[upRow][column];
        if (upList == null || upList.Count == 0)
        {
            return;
        }
        GIElement up = upList[0].GetMoveElement();
        GSeatPass passNow = GUtils.GetSeatProperty(self.row, column).SeatPass;
        GSeatPass passUp = GUtils.GetSeatProperty(upRow, column).SeatPass;
        if (up == null || up.gElement == null || up.IsActiveBomb() || up.GetComponent<CRGButterfly>() != null
            || !GUtils.canBlankThrough(passNow, passUp, GSeatPass.Up))
        {
            return;
        }
        int row = self.row;
        self.DeleteElement();
        up.DeleteElement();
        CRMgrGame.Instance.AddGElement(upRow, column, self);
        CRMgrGame.Instance.AddGElement(row, column, up);
        self.MoveToProcess(upRow, column, 0.25f, true);
        up.MoveToProcess(row, column, 0.25f, true);
    }

    private void FlyAway(GIElement self)
    {
        CRMgrGame.Instance.butterflyList.Remove(this);
        CRMgrGame.Instance.getbFlyNum++;
        self.DeleteElement();
        GUtils.ElementDestoryByVanish(self, false, true, 0f);
        Vector3 endPos = transform.position + new Vector3(0f, 3f, 0f);
        iTween.MoveTo(gameObject, iTween.Hash("position", endPos, "time", 0.6f, "easeType", "easeInCubic", "loopType", "none"));
        Destroy(gameObject, 0.6f);
        CRMgrGame.Instance.isElementVanished = true;
    }
}

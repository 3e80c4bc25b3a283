using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of board elements (GIElement) and board steps (GITransfer, GIVanish): a priority used to
/// order cell stacks and the transfer and vanish queues of CRMgrGame.
/// </summary>
public class GIPriority : MonoBehaviour
{
    public int priority = 0;

    /// <summary>
    /// Looks straight up from the empty seat (row, column) for the nearest piece that can fall
    /// into it. On success vt is that piece's (row, column) and upSuccess is true. Otherwise vt is
    /// the highest empty seat reached below a blocker, or (-1, -1) when the column is open up to
    /// its top (a fill seat or the board edge feeds it).
    /// </summary>
    public static void GetMaxDisPoint(ref int row, ref int column, out Vector2 vt, out bool upSuccess)
    {
        vt = new Vector2(-1, -1);
        upSuccess = false;
        int lastEmpty = row;
        for (int r = row - 1; r >= 0; r--)
        {
            if (CRMgrGame.Instance.seats[r][column] == null)
            {
                vt = new Vector2(lastEmpty, column);
                return;
            }
            GSeatPass passUp = GUtils.GetSeatProperty(r, column).SeatPass;
            GSeatPass passDown = GUtils.GetSeatProperty(r + 1, column).SeatPass;
            if (!GUtils.canBlankThrough(passDown, passUp, GSeatPass.Up))
            {
                vt = new Vector2(lastEmpty, column);
                return;
            }
            List<GIElement> list = GUtils.getTransedElements(r, column);
            if (list.Count > 0)
            {
                if (list[0].transed && !list[0].isLogicLock)
                {
                    vt = new Vector2(r, column);
                    upSuccess = true;
                }
                else
                {
                    vt = new Vector2(lastEmpty, column);
                }
                return;
            }
            if (!GUtils.IsEmptyOrCanTrans(r, column, true))
            {
                vt = new Vector2(lastEmpty, column);
                return;
            }
            // A fill seat or a door exit above keeps feeding this column, so nothing is chosen.
            if (GUtils.IsCanFillInPos(r, column) || GUtils.IsHaveDoorAndFromCanPass(ref r, ref column))
            {
                return;
            }
            lastEmpty = r;
        }
    }
}

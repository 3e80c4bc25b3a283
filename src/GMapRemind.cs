/*
 * Finds move hints on the board held by CRMgrGame. DoAnalysisRemind takes each element of vList,
 * looks at eight offsets through GetRemindData, and keeps the largest predicted group together
 * with its move direction. GetRemindData finds a same-type candidate at an offset, tries moving it
 * one step in two directions, and scores each try with CheckElementCanVanish.
 * GetSameLineThreeElement is a separate scan for one element plus two same-type partners in an
 * adjacent row or column; it writes its hint into CRMgrGame.remindDir and remindList. isInList
 * compares elements by row and column.
 */
using System.Collections.Generic;
using UnityEngine;

public class GMapRemind
{
    #region 单例
    /// <summary>
    /// One shared instance created eagerly; the class holds no other fields, so every result comes
    /// from CRMgrGame's board at call time.
    /// </summary>
    public static GMapRemind Instance = new GMapRemind();
    #endregion

    /// <summary>
    /// 获取可移动的种子列表
    /// </summary>
    /// <param name="vList">A和B交换后改变状态的种子列表</param>
    /// <param name="gElem">A路过的种子</param>
    /// <param name="dir">A接下来要移动的方向</param>
    /// <returns></returns>
    private List<GIElement> GetRemindData(List<GIElement> vList, GIElement gElem, GSeatPass dir, out GSeatPass moveDir)
    {
        // Starting at 2 means a direction is kept only when its group has three or more elements.
        // Because a later direction must be strictly larger, a tie keeps the first of the two
        // directions.
        int maxCount = 2;
        List<GIElement> reList = new List<GIElement>();  //反馈的种子列表
        moveDir = GSeatPass.None;

        int row = gElem.row;
        int column = gElem.column;
        // The candidate cell is offset from gElem: diagonals step one row and one column, straight
        // directions step two cells. For example, gElem at (5,3) with Up gives (3,3), and with
        // DownLeft gives (6,2).
        if (dir == GSeatPass.UpLeft)
        {
            row--;
            column--;
        }
        else if (dir == GSeatPass.DownLeft)
        {
            row++;
            column--;
        }
        else if (dir == GSeatPass.UpRight)
        {
            row--;
            column++;
        }
        else if (dir == GSeatPass.DownRight)
        {
            row++;
            column++;
        }
        else if (dir == GSeatPass.Up)
        {
            row -= 2;
        }
        else if (dir == GSeatPass.Down)
        {
            row += 2;
        }
        else if (dir == GSeatPass.Left)
        {
            column -= 2;
        }
        else if (dir == GSeatPass.Right)
        {
            column += 2;
        }

        // An off-board offset returns null instead of an empty list; DoAnalysisRemind treats both
        // alike.
        if (row < 0 || row > Const.mapRow - 1 || column < 0 || column > Const.mapColumn - 1)
        {
            return null;
        }
        List<GIElement> listEle = CRMgrGame.Instance.elements[row][column];
        if (listEle == null || listEle.Count <= 0)
        {
            return reList;
        }
        if (listEle[0] == null)
        {
            return reList;            
        }
        // The candidate is rejected, with an empty list, when the cell's top element has a
        // CRGWoodIceSoil of type 1 or a CRGBubble. It is also rejected when its move element is
        // missing, is an active bomb, is not marked exchanged, already appears in vList by
        // position, lacks a gElement, or differs from gElem in typeIndex.
        CRGWoodIceSoil cwis = listEle[0].GetComponent<CRGWoodIceSoil>();
        CRGBubble cb = listEle[0].GetComponent<CRGBubble>();
        if (cwis != null && cwis.type == 1)
        {
            return reList;
        }
        if (cb != null)
        {
            return reList;
        }
        GIElement mEle = listEle[0].GetMoveElement();
        if (mEle == null || mEle.IsActiveBomb() || !mEle.exchanged || isInList(mEle, vList))
        {
            return reList;
        }
        if (!mEle.gElement || !gElem.gElement)
        {
            return reList;
        }
        if (gElem.gElement.typeIndex != mEle.gElement.typeIndex)
        {
            return reList;
        }
        // Two move directions are tried, taken from GUtils.GetMoveDir for dir with index 0 and 1.
        // Each try starts again from the candidate cell (row, column).
        for (int i = 0; i < 2; i++)
        {
            GSeatPass goDir = GUtils.GetMoveDir(dir, i);
            int goRow = row;
            int goColumn = column;

            // This seat is the candidate's own cell and is the same on both passes, so if it is
            // missing the whole loop ends.
            Transform goTSeat = CRMgrGame.Instance.seats[goRow][goColumn];
            if (goTSeat == null)
            {
                break;
            }
            GSeatProperty gSeatPro = GUtils.GetSeatProperty(goRow, goColumn);
            GSeatPass gPass = gSeatPro.SeatPass;
            // Only straight directions move the target; any other goDir leaves the target on the
            // candidate cell.
            if (goDir == GSeatPass.Up)
            {
                goRow--;
            }
            else if (goDir == GSeatPass.Down)
            {
                goRow++;
            }
            else if (goDir == GSeatPass.Left)
            {
                goColumn--;
            }
            else if (goDir == GSeatPass.Right)
            {
                goColumn++;
            }
            // A missing seat, an empty cell, type-1 wood/ice/soil or a bubble at the target ends
            // both tries through break. A refused passage or a group of two or fewer only skips
            // this direction through continue.
            Transform goT = CRMgrGame.Instance.seats[goRow][goColumn];
            if (goT == null)
            {
                break;
            }
            List<GIElement> goEle = CRMgrGame.Instance.elements[goRow][goColumn];
            if (goEle == null || goEle.Count <= 0)
            {
                break;
            }
            CRGWoodIceSoil acwis = goEle[0].GetComponent<CRGWoodIceSoil>();
            if (acwis != null && acwis.type == 1)
            {
                break;
            }
            CRGBubble acb = goEle[0].GetComponent<CRGBubble>();
            if (acb != null)
            {
                break;
            }
            GSeatProperty goSeatPro = GUtils.GetSeatProperty(goRow, goColumn);
            GSeatPass goPass = goSeatPro.SeatPass;
            // canBlankThrough receives the pass flags of the source and target seats plus the
            // direction; when it refuses, this direction is skipped.
            if (!GUtils.canBlankThrough(gPass, goPass, goDir))
            {
                continue;
            }
            // The candidate is scored as if standing at the target; CheckElementCanVanish accounts
            // for the element that would swap back into the candidate's old cell.
            List<GIElement> goAddList = CheckElementCanVanish(mEle, goRow, goColumn, goDir);
            if (goAddList.Count <= maxCount)
            {
                continue;
            }
            maxCount = goAddList.Count;
            // A fresh list is built on every improvement, so reList and moveDir are updated
            // together and describe the same direction.
            reList = new List<GIElement>();
            for (int j = 0; j < goAddList.Count; j++)
            {
                reList.Add(goAddList[j]);
            }
            moveDir = goDir;
        }
        return reList;
    }   
    
    /// <summary>
    /// 判定种子移动到指定行列后是否可以消除，返回可消除的种子列表
    /// </summary>
    /// <param name="row">种子的行</param>
    /// <param name="column">种子的列</param>
    /// <param name="mDir">提示的移动方向</param>    
    public List<GIElement> CheckElementCanVanish(GIElement elem, int row, int column, GSeatPass mDir)
    {
        // Simulates elem standing at (row, column) after a one-step move in mDir and collects the
        // lines it would complete. Whether a neighbour joins is decided by
        // GUtils.chenckElemCanAddVanisList with elem's CRGElement.
        CRGElement celem = elem.transform.GetComponent<CRGElement>();
        List<GIElement> reList = new List<GIElement>(); //返回行列消除的数据

        List<GIElement> topList = new List<GIElement>();//竖着消除的列表
        List<GIElement> rightList = new List<GIElement>();//横着消除的列表
        bool isFinished = true;

        int z = 0;
        bool isCheckUp = true;
        bool isCheckDown = true;
        bool isCheckLeft = true;
        bool isCheckRight = true;

        // elem seeds both runs, so a count above two means at least two matching neighbours in
        // that line. topList is the vertical run and rightList the horizontal one.
        topList.Add(elem);
        rightList.Add(elem);
        // Each pass widens by one cell (z) in all four directions at once. A direction stops for
        // good at the board edge or at its first non-matching cell, and the loop ends once all
        // four have stopped.
        while (isFinished)
        {
            z++;
            int targetRow = 0;
            if (isCheckUp)//判定相同的东西在上侧
            {
                targetRow = row - z;
                // At z == 1 the cell the element came from would, after the swap, hold the element
                // now at the target, so the target cell itself is read instead. For example,
                // moving Down onto (4,2), the upward check reads (4,2) at z = 1 rather than (3,2),
                // then continues with (2,2).
                if (mDir == GSeatPass.Down && z == 1)
                {
                    targetRow = row;
                }
                if (targetRow >= 0)
                {
                    GIElement gUp = GUtils.chenckElemCanAddVanisList(celem, targetRow, column);
                    if (gUp == null)
                    {
                        isCheckUp = false;
                    }
                    else
                    {
                        topList.Add(gUp);
                    }
                }
                else
                {
                    isCheckUp = false;
                }
            }
            targetRow = 0;
            if (isCheckDown)//判定相同的东西在下侧
            {
                targetRow = row + z;                
                // Same substitution for an upward move: the downward check at z == 1 reads the
                // target row instead of row + 1.
                if (mDir == GSeatPass.Up && z == 1)
                {
                    targetRow = row;
                }
                if (targetRow < Const.mapRow)
                {
                    GIElement gDown = GUtils.chenckElemCanAddVanisList(celem, targetRow, column);
                    if (gDown == null)
                    {
                        isCheckDown = false;
                    }
                    else
                    {
                        topList.Add(gDown);
                    }
                }
                else
                {
                    isCheckDown = false;
                }
            }
            int checkColumn = 0;
            if (isCheckLeft)//判定相同的东西在左侧
            {
                checkColumn = column - z;               
                // For horizontal moves the same rule applies: moving Right, the left check at z ==
                // 1 reads the target column; moving Left, the right check does.
                if (mDir == GSeatPass.Right && z == 1)
                {
                    checkColumn = column;
                }
                if (checkColumn >= 0)
                {
                    GIElement gLeft = GUtils.chenckElemCanAddVanisList(celem, row, checkColumn);
                    if (gLeft == null)
                    {
                        isCheckLeft = false;
                    }
                    else
                    {
                        rightList.Add(gLeft);
                    }
                }
                else
                {
                    isCheckLeft = false;
                }
            }
            checkColumn = 0;
            if (isCheckRight)//判定相同的东西在右侧
            {
                checkColumn = column + z;               
                if (mDir == GSeatPass.Left && z == 1)
                {
                    checkColumn = column;
                }
                if (checkColumn < Const.mapColumn)
                {
                    GIElement gRight = GUtils.chenckElemCanAddVanisList(celem, row, checkColumn);
                    if (gRight == null)
                    {
                        isCheckRight = false;
                    }
                    else
                    {
                        rightList.Add(gRight);
                    }
                }
                else
                {
                    isCheckRight = false;
                }
            }
            if (!isCheckUp && !isCheckDown && !isCheckLeft && !isCheckRight)
            {
                isFinished = false;
            }
        }
        // Only runs of three or more are kept. The horizontal run is merged first, then the
        // vertical one, and isInList drops duplicates by position, so elem appears once. For
        // example, two matches above, one below and one beside give a vertical run of 4 and a
        // horizontal run of 2, so four elements are returned.
        if (rightList.Count > 2)
        {
            for (int i = 0; i < rightList.Count; i++)
            {
                if (!isInList(rightList[i], reList))
                {
                    reList.Add(rightList[i]);
                }
            }
        }
        if (topList.Count > 2)
        {
            for (int i = 0; i < topList.Count; i++)
            {
                if (!isInList(topList[i], reList))
                {
                    reList.Add(topList[i]);
                }
            }
        }
        return reList;
    }

    /// <summary>
    /// 获取通过移动可以数量最多的种子列表
    /// </summary>
    public List<GIElement> DoAnalysisRemind(List<GIElement> vList, out GSeatPass reDir)
    {
        // reDir stays None and the list stays empty when no element of vList leads to a group of
        // three or more.
        reDir = GSeatPass.None;
        List<GIElement> reList = new List<GIElement>();
        // Shared across all elements and all directions, so the result is the overall largest
        // group; among equal sizes the first found wins.
        int maxCount = 2;
        for (int i = 0; i < vList.Count; i++)
        {
            // The move element's own cell is read, and cells whose top element is type-1
            // wood/ice/soil or a bubble are skipped entirely.
            GIElement elem = vList[i].GetMoveElement();
            List<GIElement> eList = CRMgrGame.Instance.elements[elem.row][elem.column];
            if (eList == null || eList.Count <= 0)
            {
                continue;
            }
            CRGWoodIceSoil cwis = eList[0].GetComponent<CRGWoodIceSoil>();
            CRGBubble cb = eList[0].GetComponent<CRGBubble>();
            if (cwis != null && cwis.type == 1)
            {
                continue;
            }
            if (cb != null)
            {
                continue;
            }          
            // Offsets are tried in a fixed order: UpLeft, DownLeft, UpRight, DownRight, then Up,
            // Down, Left, Right. This order decides which of two equal groups is kept.
            for (int j = 0; j < 8; j++)
            {
                GSeatPass chDir = GSeatPass.UpLeft; ;
                if (j == 1)
                {
                    chDir = GSeatPass.DownLeft;
                }
                else if (j == 2)
                {
                    chDir = GSeatPass.UpRight;
                }
                else if (j == 3)
                {
                    chDir = GSeatPass.DownRight;
                }
                else if (j == 4)
                {
                    chDir = GSeatPass.Up;
                }
                else if (j == 5)
                {
                    chDir = GSeatPass.Down;
                }
                else if (j == 6)
                {
                    chDir = GSeatPass.Left;
                }
                else if (j == 7)
                {
                    chDir = GSeatPass.Right;
                }
                GSeatPass moveDir = GSeatPass.None;
                List<GIElement> checkReList = GetRemindData(vList, elem, chDir, out moveDir);
                // A null result, from an off-board offset, is handled like an empty one.
                if (checkReList == null || checkReList.Count <= maxCount)
                {
                    continue;
                }
                maxCount = checkReList.Count;
                reList = new List<GIElement>();
                // When the group has five or more elements, this counts how many of them share the
                // row of the group's last element.
                int moveFiveCount = 0;
                int lastRow = checkReList[checkReList.Count - 1].row;
                for (int g = 0; g < checkReList.Count; g++)
                {
                    reList.Add(checkReList[g]);
                    if (maxCount > 4 && lastRow == checkReList[g].row)
                    {
                        moveFiveCount++;
                    }
                }
                reDir = moveDir;
                // isFiveInLine is set when a group of five or more has at least four elements on
                // that row; this method sets it but never clears it. For example, a group of 5
                // with 4 on the last element's row sets it, while 3 on that row does not. reDir
                // has already been updated either way.
                if (maxCount <= 4 || moveFiveCount <= 3 || CRMgrGame.Instance.isFiveInLine)
                {
                    continue;
                }
                CRMgrGame.Instance.isFiveInLine = true;
            }
        }
        return reList;
    }
    /// <summary>
    /// 判断种子是否在该列表中
    /// </summary>
    private bool isInList(GIElement elem, List<GIElement> eList)
    {
        // Two entries match when they occupy the same cell, whether or not they are the same
        // object.
        for (int i = 0; i < eList.Count; i++)
        {
            if (eList[i].row == elem.row && eList[i].column == elem.column)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获取同一行内的三颗相同的种子，可以提示
    /// </summary>
    public GIElement GetSameLineThreeElement()
    {
        // Scans in row-major order and returns at the first pattern found, so the top-left-most
        // qualifying element wins; returns null when nothing matches.
        for (int row = 0; row < Const.mapRow; row++)
        {
            for (int column = 0; column < Const.mapColumn; column++)
            {
                List<GIElement> gList = CRMgrGame.Instance.elements[row][column];
                if (gList == null || gList.Count <= 0)
                {
                    continue;
                }
                CRGWoodIceSoil cwis = gList[0].GetComponent<CRGWoodIceSoil>();
                CRGBubble cb = gList[0].GetComponent<CRGBubble>();
                if (cwis != null && cwis.type == 1)
                {
                    continue;
                }
                if (cb != null)
                {
                    continue;
                }
                GIElement gElem = gList[0].GetMoveElement();
                // The element to move must exist, must not be an active bomb and must be marked
                // exchanged.
                if (gElem == null || gElem.IsActiveBomb() || !gElem.exchanged)
                {
                    continue;
                }
                // There are twelve patterns: i 0–2 move Up, 3–5 Down, 6–8 Left, 9–11 Right. In
                // each, partners ch and ano sit in the adjacent row or column, either both to one
                // side of gElem's line or one on each side. For example, gElem at (4,3) with i = 1
                // gives ch (3,2) and ano (3,4); moving gElem up to (3,3) would complete three in
                // row 3.
                for (int i = 0; i < 12; i++)
                {
                    GSeatPass chDir = GSeatPass.None;
                    int chRow = 0;
                    int chColumn = 0;
                    int anoRow = 0;
                    int anoColumn = 0;
                    if (i < 3)
                    {
                        chDir = GSeatPass.Up;
                        chRow = gElem.row - 1;
                        anoRow = gElem.row - 1;
                        if (i == 0)
                        {
                            chColumn = gElem.column - 2;
                            anoColumn = gElem.column - 1;
                        }
                        else if (i == 1)
                        {
                            chColumn = gElem.column - 1;
                            anoColumn = gElem.column + 1;
                        }
                        else if (i == 2)
                        {
                            chColumn = gElem.column + 1;
                            anoColumn = gElem.column + 2;
                        }
                    }
                    else if (i < 6)
                    {
                        chDir = GSeatPass.Down;
                        chRow = gElem.row + 1;
                        anoRow = gElem.row + 1;
                        if (i == 3)
                        {
                            chColumn = gElem.column - 2;
                            anoColumn = gElem.column - 1;
                        }
                        else if (i == 4)
                        {
                            chColumn = gElem.column - 1;
                            anoColumn = gElem.column + 1;
                        }
                        else if (i == 5)
                        {
                            chColumn = gElem.column + 1;
                            anoColumn = gElem.column + 2;
                        }
                    }
                    else if (i < 9)
                    {
                        chDir = GSeatPass.Left;
                        chColumn = gElem.column - 1;
                        anoColumn = gElem.column - 1;
                        if (i == 6)
                        {
                            chRow = gElem.row - 2;
                            anoRow = gElem.row - 1;
                        }
                        else if (i == 7)
                        {
                            chRow = gElem.row - 1;
                            anoRow = gElem.row + 1;
                        }
                        else if (i == 8)
                        {
                            chRow = gElem.row + 1;
                            anoRow = gElem.row + 2;
                        }
                    }
                    else if (i < 12)
                    {
                        chDir = GSeatPass.Right;
                        chColumn = gElem.column + 1;
                        anoColumn = gElem.column + 1;
                        if (i == 9)
                        {
                            chRow = gElem.row - 2;
                            anoRow = gElem.row - 1;
                        }
                        else if (i == 10)
                        {
                            chRow = gElem.row - 1;
                            anoRow = gElem.row + 1;
                        }
                        else if (i == 11)
                        {
                            chRow = gElem.row + 1;
                            anoRow = gElem.row + 2;
                        }
                    }
                    if (chRow < 0 || chRow >= Const.mapRow || chColumn < 0 || chColumn >= Const.mapColumn)
                    {
                        continue;
                    }
                    if (anoRow < 0 || anoRow >= Const.mapRow || anoColumn < 0 || anoColumn >= Const.mapColumn)
                    {
                        continue;
                    }
                    // The destination ex always lies on ch's row for Up/Down and on ch's column
                    // for Left/Right, beside gElem, so the bounds checks above also keep ex on the
                    // board.
                    int moRow = gElem.row;
                    int moColumn = gElem.column;
                    int exRow = moRow;
                    int exColumn = moColumn;
                    GSeatProperty gSeatPro = GUtils.GetSeatProperty(moRow, moColumn);
                    GSeatPass gPass = gSeatPro.SeatPass;
                    if (chDir == GSeatPass.Up)
                    {
                        exRow = moRow - 1;
                    }
                    else if (chDir == GSeatPass.Down)
                    {
                        exRow = moRow + 1;
                    }
                    else if (chDir == GSeatPass.Left)
                    {
                        exColumn = moColumn - 1;
                    }
                    else if (chDir == GSeatPass.Right)
                    {
                        exColumn = moColumn + 1;
                    }
                    List<GIElement> chList = CRMgrGame.Instance.elements[chRow][chColumn];
                    List<GIElement> anoList = CRMgrGame.Instance.elements[anoRow][anoColumn]; 
                    GIElement chEle = null;
                    if (chList != null && chList.Count > 0)
                    {
                        chEle = chList[0].GetMoveElement();
                    }
                    GIElement anoEle = null;
                    if (anoList != null && anoList.Count > 0)
                    {
                        anoEle = anoList[0].GetMoveElement();
                    }
                    if (chEle == null || anoEle == null)
                    {
                        continue;
                    }
                    // The destination must have a seat and a top element marked exchanged, and
                    // canBlankThrough must allow passing from gElem's seat into it in chDir.
                    Transform exTSeat = CRMgrGame.Instance.seats[exRow][exColumn];
                    if (exTSeat == null)
                    {
                        continue;
                    }
                    List<GIElement> exEleList = CRMgrGame.Instance.elements[exRow][exColumn];
                    if (exEleList == null || exEleList.Count <= 0)
                    {
                        continue;
                    }
                    if (!exEleList[0].exchanged)
                    {
                        continue;
                    }
                    GSeatProperty exSeatPro = GUtils.GetSeatProperty(exRow, exColumn);
                    GSeatPass exPass = exSeatPro.SeatPass;
                    if (!GUtils.canBlankThrough(gPass, exPass, chDir))
                    {
                        continue;
                    }
                    CRGElement celem = chEle.GetComponent<CRGElement>();
                    CRGElement canoEle = anoEle.GetComponent<CRGElement>();
                    // Neither partner may be an active bomb, and gElem, ch and ano must each carry
                    // a CRGElement with the same typeIndex.
                    if (chEle.IsActiveBomb() || anoEle.IsActiveBomb())
                    {
                        continue;
                    }
                    if (gElem.GetComponent<CRGElement>() == null)
                    {
                        continue;
                    }
                    int gTypeIndex = gElem.GetComponent<CRGElement>().typeIndex;
                    if (celem == null || gTypeIndex != celem.typeIndex)
                    {
                        continue;
                    }
                    if (canoEle == null || gTypeIndex != canoEle.typeIndex)
                    {
                        continue;
                    }
                    // The hint is published through CRMgrGame: remindDir receives the move
                    // direction, and remindList is replaced by gElem, ch and ano in that order.
                    CRMgrGame.Instance.remindDir = chDir;                    
                    CRMgrGame.Instance.remindList.Clear();
                    CRMgrGame.Instance.remindList.Add(gElem);
                    CRMgrGame.Instance.remindList.Add(chEle);
                    CRMgrGame.Instance.remindList.Add(anoEle);
                    return gElem;
                }
            }
        }
        return null;
    }
}

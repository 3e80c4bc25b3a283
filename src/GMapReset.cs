/*
 * Reshuffles the board held by CRMgrGame. ResetMapAllRandom swaps each eligible element with a
 * random eligible partner, undoes any swap after which GMapAnalysis finds a group of three, and
 * animates kept swaps with BrokenFrozenMove. CountAndSetElementNumBeforeRandom recolours random
 * elements so one type reaches up to eight copies, reverting any change that forms a group.
 * ResetAllElementChangeStatus removes iTween and clears the isBrokenFrozen, isLock and isLogicLock
 * flags on the elements passing its filters. ConfirmPosCanChanged and CheckElementCanVanish are
 * standalone checks.
 */
using System.Collections.Generic;
using UnityEngine;

public class GMapReset
{
    #region 单例
    public static GMapReset Instance = new GMapReset();
    #endregion

    /// <summary>
    /// Matches by row and column only, not by object identity.
    /// </summary>
    private bool isInList(GIElement elem, List<GIElement> eList)
    {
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
    /// Reports whether elem, read at (row, column) with no swap adjustment, sits in a vertical or
    /// horizontal run of three or more. Here rightList gathers the up/down run and topList the
    /// left/right run. For example, one match above and one below gives rightList a count of 3, so
    /// the result is true.
    /// </summary>
    public bool CheckElementCanVanish(GIElement elem, int row, int column)
    {
        CRGElement celem = elem.transform.GetComponent<CRGElement>();
        List<GIElement> topList = new List<GIElement>();//横着消除的列表
        List<GIElement> rightList = new List<GIElement>();//竖着消除的列表
        bool isFinished = true;

        int z = 0;
        bool isCheckUp = true;
        bool isCheckDown = true;
        bool isCheckLeft = true;
        bool isCheckRight = true;

        rightList.Add(elem);
        topList.Add(elem);
        // Widens by one cell per pass in all four directions until each reaches the edge or a
        // non-matching cell.
        while (isFinished)
        {
            z++;
            int targetRow = 0;
            if (isCheckUp)//判定相同的东西在上侧
            {
                targetRow = row - z;
                if (targetRow >= 0)
                {
                    GIElement gUp = GUtils.chenckElemCanAddVanisList(celem, targetRow, column);
                    if (gUp == null)
                    {
                        isCheckUp = false;
                    }
                    else
                    {
                        rightList.Add(gUp);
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
                if (targetRow < Const.mapRow)
                {
                    GIElement gDown = GUtils.chenckElemCanAddVanisList(celem, targetRow, column);
                    if (gDown == null)
                    {
                        isCheckDown = false;
                    }
                    else
                    {
                        rightList.Add(gDown);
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
                if (checkColumn >= 0)
                {
                    GIElement gLeft = GUtils.chenckElemCanAddVanisList(celem, row, checkColumn);
                    if (gLeft == null)
                    {
                        isCheckLeft = false;
                    }
                    else
                    {
                        topList.Add(gLeft);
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
                if (checkColumn < Const.mapColumn)
                {
                    GIElement gRight = GUtils.chenckElemCanAddVanisList(celem, row, checkColumn);
                    if (gRight == null)
                    {
                        isCheckRight = false;
                    }
                    else
                    {
                        topList.Add(gRight);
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
        if (topList.Count > 2 || rightList.Count > 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 判定该位置是否可以交换
    /// </summary>
    public GIElement ConfirmPosCanChanged(int row, int column)
    {
        // Returns the position's move element, or null when the position is off the board, empty
        // or topped by type-1 wood/ice/soil. It also returns null when the move element is
        // missing, a bomb, locked or not marked exchanged.
        if (row < 0 || row > Const.mapRow - 1 || column < 0 || column > Const.mapColumn - 1)
        {
            return null;
        }
        List<GIElement> listEle = CRMgrGame.Instance.elements[row][column];
        if (listEle == null || listEle.Count <= 0)
        {
            return null;
        }
        CRGWoodIceSoil cwis = listEle[0].GetComponent<CRGWoodIceSoil>();
        if (cwis != null && cwis.type == 1)
        {
            return null;
        }
        GIElement mEle = listEle[0].GetMoveElement();
        if (mEle == null || mEle.IsBomb() || mEle.isLock || !mEle.exchanged)
        {
            return null;
        }
        return mEle;
    }

    /// <summary>
    /// 获取该位置可交换的种子
    /// </summary>
    private GIElement GetChangeElement(int row, int column)
    {
        // Unlike ConfirmPosCanChanged, this returns the cell's top element itself. It requires a
        // gElement and rejects active bombs, count bombs, elements already isBrokenFrozen and
        // those not marked exchanged; locked elements still pass.
        if (row < 0 || row > Const.mapRow - 1 || column < 0 || column > Const.mapColumn - 1)
        {
            return null;
        }
        List<GIElement> listEle = CRMgrGame.Instance.elements[row][column];
        if (listEle == null || listEle.Count <= 0)
        {
            return null;
        }
        if (listEle[0].gElement == null)
        {
            return null;
        }
        GIElement elem = listEle[0];
        // Unity's bool conversion on a component also reports a destroyed object as false.
        if (!elem)
        {
            return null ;
        }
        if (elem.IsActiveBomb() || elem.IsCountBomb() || elem.isBrokenFrozen || !elem.exchanged)
        {
            return null;
        }
        return elem;
    }

    /// <summary>
    /// 整个棋盘重新交换位置
    /// </summary>
    public bool ResetMapAllRandom(float animTime)
    {
        // Becomes true once at least one swap is kept and animated.
        bool reBool = false;
        for (int i = 0; i < Const.mapRow; i++)
        {
            for (int j = 0; j < Const.mapColumn; j++)
            {
                // Each eligible cell, in row-major order, becomes eleA and is paired with one
                // random partner.
                GIElement eleA = GetChangeElement(i, j);
                if (eleA == null || eleA.isBrokenFrozen)
                {
                    continue;
                }               
                GIElement eleB = null;                
                int r = 0;//将要交换的种子的行
                int c = 0;//将要交换的种子的列
                int countFor = 0;
                while (eleB == null)
                {
                    r = UnityEngine.Random.Range(0, Const.mapRow);
                    c = UnityEngine.Random.Range(0, Const.mapColumn);
                    // The partner must differ in both row and column, so it never shares eleA's
                    // row or column. A draw that fails this still counts toward the 100-try limit.
                    if (r != i && c != j)
                    {
                        eleB = GetChangeElement(r, c);
                    }
                    countFor++;
                    // After 100 draws without a partner, the whole method returns false at once,
                    // even if earlier swaps were already kept and set moving.
                    if (countFor >= 100)
                    {
                        //拿不到交换的种子，直接返回
                        return false;
                    }
                }
                if (!eleB || eleB.isBrokenFrozen)
                {
                    continue;
                }
                //找到了交换的种子（eleB）
                //进行交换，判断是否可以消除
                eleB.DeleteElement();
                eleA.DeleteElement();
                CRMgrGame.Instance.AddGElement(i, j, eleB);
                CRMgrGame.Instance.AddGElement(r, c, eleA);
                // The swap is made in the board data first so GMapAnalysis can test it. If any
                // group of three appears, the data swap is undone; otherwise both elements fly to
                // their new cells over animTime.
                GMapAnalysis.Instance.DoAnalysis(3);
                List<List<GIElement>> reListB = GMapAnalysis.Instance.GetVanishElementByNum(3);
                if (reListB.Count > 0)
                {
                    //可以消除则交换回来
                    eleB.DeleteElement();
                    eleA.DeleteElement();
                    CRMgrGame.Instance.AddGElement(i, j, eleA);
                    CRMgrGame.Instance.AddGElement(r, c, eleB);
                }
                else
                {
                    //不可以消除则飞行交换
                    eleB.BrokenFrozenMove(i, j, animTime, false);
                    eleA.BrokenFrozenMove(r, c, animTime, false);
                    reBool = true;
                }
            }
        }
        
        return reBool;
    }


    /// <summary>
    /// Before a shuffle, takes the most common type among eligible, unlocked elements and raises it
    /// toward eight copies, or toward the total count if fewer, by recolouring random elements of
    /// other types.
    /// </summary>
    public void CountAndSetElementNumBeforeRandom()
    {
        // One counter per typeIndex, so every counted typeIndex must lie in 0 to 7.
        int[] typeArr = new int[8];
        for (int i = 0; i < Const.mapRow; i++)
        {
            for (int j = 0; j < Const.mapColumn; j++)
            {
                GIElement eleA = GetChangeElement(i, j);
                if (eleA == null)
                {
                    continue;
                }
                if (eleA.isLock)
                {
                    continue;
                }
                if (!eleA.gElement)
                {
                    continue;
                }
                typeArr[eleA.gElement.typeIndex]++;
            }
        }
        int maxCount = 0;
        int maxIndex = -1;
        int total = 0;
        for (int i = 0; i < typeArr.Length; i++)
        {
            total += typeArr[i];
            // Only a strictly larger count replaces the maximum, so on a tie the lowest typeIndex
            // wins.
            if (typeArr[i] <= maxCount)
            {
                continue;
            }
            maxCount = typeArr[i];
            maxIndex = i;
        }
        // For example, a largest count of 5 among 40 eligible elements gives needMin 8 and needAdd
        // 3. With only 6 eligible elements, needMin becomes 6 and needAdd 1.
        int needMin = 8;
        if (needMin > total)
        {
            needMin = total;
        }
        if (maxCount >= needMin)
        {
            return;
        }
        if (maxCount == 0)
        {
            return;
        }
        int needAdd = needMin - maxCount;
        int countRandom = 0;
        while (needAdd > 0)
        {
            int r = UnityEngine.Random.Range(0, Const.mapRow);
            int c = UnityEngine.Random.Range(0, Const.mapColumn);
            GIElement eleA = GetChangeElement(r, c);
            if (eleA != null && !eleA.isLock && eleA.gElement)
            {
                int index = eleA.gElement.typeIndex;
                if (index != maxIndex)
                {
                    // Each recolour is tested with GMapAnalysis. If it creates any group of three,
                    // it is reverted to the old typeIndex and does not reduce needAdd.
                    eleA.gElement.InitElement(maxIndex);
                    GMapAnalysis.Instance.DoAnalysis(3);
                    List<List<GIElement>> reList = GMapAnalysis.Instance.GetVanishElementByNum(3);
                    if (reList.Count > 0)
                    {
                        eleA.gElement.InitElement(index);
                    }
                    else
                    { 
                        needAdd--;
                        if (needAdd <= 0)
                        {
                           break; 
                        }
                    }
                }
            }
            countRandom++;
            // At most 100 random picks are made in total, successful or not, so the target count
            // may be left unmet.
            if (countRandom >= 100)
            {
                break;
            }
        }        
    }

    /// <summary>
    /// 还原所有种子的状态
    /// </summary>
    public void ResetAllElementChangeStatus()
    {
        for (int i = 0; i < Const.mapRow; i++)
        {
            for (int j = 0; j < Const.mapColumn; j++)
            {
                GIElement eleA = GetChangeElement(i, j);
                if (eleA == null || eleA.gElement == null || !eleA.isBrokenFrozen)
                {
                    continue;
                }
                // Destroying the iTween component stops any tween still running on the element
                // before its flags are cleared and ResetObjPos is called.
                iTween item = eleA.gameObject.GetComponent<iTween>();
                if (item != null)
                {
                    Object.Destroy(item);
                }
                eleA.isBrokenFrozen = false;
                eleA.isLock = false;
                eleA.isLogicLock = false;
                eleA.ResetObjPos();
            }
        }
    }
}

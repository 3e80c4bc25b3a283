using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Board helpers shared by the board scripts: cell index maths, seat passes, cell contents, the
/// breaking and collecting of pieces, bombs, hints, scores and effects. All state lives in
/// CRMgrGame.Instance and CRMrgGameTask.Instance. Cell (row, column) of a 10 x 9 grid sits at
/// x = (column - 4) * size, y = (5 - row) * size from the level position (CRMgrGame.InitBasePos).
/// </summary>
public static class GUtils
{
    #region grid

    /// <summary>
    /// Row and column of the cell under a world position, or -1 and -1 outside the grid.
    /// </summary>
    public static void CalcIndex(ref Vector3 pos, out int row, out int column)
    {
        float size = GData.scaledElemSize;
        Vector3 levelPos = CRMgrGame.Instance.levelPos;
        row = Mathf.RoundToInt((levelPos.y + 5f * size - pos.y) / size);
        column = Mathf.RoundToInt((pos.x - levelPos.x) / size + 4f);
        if (row < 0 || row >= GData.ROWS || column < 0 || column >= GData.COLS)
        {
            row = -1;
            column = -1;
        }
    }

    // Row and column offsets of a cell itself (index 0) and of its four neighbours.
    private static readonly int[] crossRow = { 0, -1, 1, 0, 0 };
    private static readonly int[] crossColumn = { 0, 0, 0, -1, 1 };
    // The wall edges that face the centre cell in each of those cells (all the centre's own edges).
    private static readonly GSeatPass[] crossWallSide = { GSeatPass.All, GSeatPass.Down, GSeatPass.Up, GSeatPass.Right, GSeatPass.Left };

    private static bool InBoard(int row, int column)
    {
        return row >= 0 && row < GData.ROWS && column >= 0 && column < GData.COLS
            && CRMgrGame.Instance.seats[row] != null && CRMgrGame.Instance.seats[row][column] != null;
    }

    /// <summary>
    /// The seat's own passes and deposit, with the edges closed by walls standing in the cell. A
    /// cell without a seat lets nothing through.
    /// </summary>
    public static GSeatProperty GetSeatProperty(int row, int column)
    {
        if (!InBoard(row, column))
        {
            GSeatProperty none = new GSeatProperty();
            none.top = none.bottom = none.left = none.right = none.deposit = false;
            return none;
        }
        GISeat seat = CRMgrGame.Instance.seats[row][column].GetComponent<GISeat>();
        GSeatProperty prop = seat != null ? seat.propSeat.Clone() : new GSeatProperty();
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null && list[i].GetComponent<CRGWall>() != null && list[i].seat != null)
                {
                    GSeatProperty wall = list[i].seat.propSeat;
                    prop.top &= wall.top;
                    prop.bottom &= wall.bottom;
                    prop.left &= wall.left;
                    prop.right &= wall.right;
                }
            }
        }
        return prop;
    }

    private static GSeatPass Opposite(GSeatPass dir)
    {
        int d = (int)dir;
        int o = 0;
        if ((d & (int)GSeatPass.Up) != 0) o |= (int)GSeatPass.Down;
        if ((d & (int)GSeatPass.Down) != 0) o |= (int)GSeatPass.Up;
        if ((d & (int)GSeatPass.Left) != 0) o |= (int)GSeatPass.Right;
        if ((d & (int)GSeatPass.Right) != 0) o |= (int)GSeatPass.Left;
        return (GSeatPass)o;
    }

    /// <summary>
    /// A piece may go from a seat with passes from to the next seat (with passes to) in direction
    /// dir: the edge it leaves through and the edge it enters through are both open.
    /// </summary>
    public static bool canBlankThrough(GSeatPass from, GSeatPass to, GSeatPass dir)
    {
        if (dir == GSeatPass.None)
        {
            return false;
        }
        return (from & dir) == dir && (to & Opposite(dir)) == Opposite(dir);
    }

    /// <summary>
    /// Diagonal step (dir UpLeft, UpRight, DownLeft or DownRight): the piece leaves through one of
    /// the two edges of dir and enters through one of the two opposite edges.
    /// </summary>
    public static bool canBlankThroughXieXiang(GSeatPass from, GSeatPass to, GSeatPass dir)
    {
        return (from & dir) != 0 && (to & Opposite(dir)) != 0;
    }

    /// <summary>
    /// For a hint piece reached in direction dir, the i-th way (0 or 1) it can be swapped into the
    /// line; None when there is no second way.
    /// </summary>
    public static GSeatPass GetMoveDir(GSeatPass dir, int i)
    {
        switch (dir)
        {
            case GSeatPass.UpLeft: return i == 0 ? GSeatPass.Down : GSeatPass.Right;
            case GSeatPass.UpRight: return i == 0 ? GSeatPass.Down : GSeatPass.Left;
            case GSeatPass.DownLeft: return i == 0 ? GSeatPass.Up : GSeatPass.Right;
            case GSeatPass.DownRight: return i == 0 ? GSeatPass.Up : GSeatPass.Left;
            case GSeatPass.Up: return i == 0 ? GSeatPass.Down : GSeatPass.None;
            case GSeatPass.Down: return i == 0 ? GSeatPass.Up : GSeatPass.None;
            case GSeatPass.Left: return i == 0 ? GSeatPass.Right : GSeatPass.None;
            case GSeatPass.Right: return i == 0 ? GSeatPass.Left : GSeatPass.None;
        }
        return GSeatPass.None;
    }

    /// <summary>
    /// The wall between two neighbouring cells, with the side of the first cell it closes; null
    /// when the way is open.
    /// </summary>
    public static CRGWall GetWallInPath(int row1, int column1, int row2, int column2, out GSeatPass dir)
    {
        dir = GSeatPass.None;
        if (row2 < row1) dir = GSeatPass.Up;
        else if (row2 > row1) dir = GSeatPass.Down;
        else if (column2 < column1) dir = GSeatPass.Left;
        else if (column2 > column1) dir = GSeatPass.Right;
        if (dir == GSeatPass.None || !InBoard(row1, column1) || !InBoard(row2, column2))
        {
            return null;
        }
        CRGWall wall = GetWallOnSide(row1, column1, dir);
        if (wall != null)
        {
            return wall;
        }
        GSeatPass back = Opposite(dir);
        wall = GetWallOnSide(row2, column2, back);
        if (wall != null)
        {
            dir = back;
        }
        return wall;
    }

    private static CRGWall GetWallOnSide(int row, int column, GSeatPass side)
    {
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        for (int i = 0; list != null && i < list.Count; i++)
        {
            CRGWall wall = list[i] != null ? list[i].GetComponent<CRGWall>() : null;
            if (wall != null && wall.seat != null && (wall.seat.propSeat.SeatPass & side) == 0)
            {
                return wall;
            }
        }
        return null;
    }

    public static float GetmoveTime(Vector3 from, Vector3 to)
    {
        // Pieces move 8 cells per second.
        return Vector3.Distance(from, to) / (GData.scaledElemSize * 8f);
    }

    /// <summary>
    /// True when (row, column) is within dist cells of the centre cell.
    /// </summary>
    public static bool IsInBombArea(int row, int column, int i, int j, float dist)
    {
        float dr = i - row;
        float dc = j - column;
        return dr * dr + dc * dc <= dist * dist + 0.01f;
    }

    #endregion

    #region cell contents

    /// <summary>
    /// Wall, water and meadow lie under or beside the piece of a cell and never hold it.
    /// </summary>
    private static bool IsFloorElement(GIElement elem)
    {
        return elem.GetComponent<CRGWall>() != null || elem.GetComponent<CRGWater>() != null || elem.GetComponent<CRGMeadow>() != null;
    }

    /// <summary>
    /// The pieces of a cell that move together (fall, ride a river, pass a door). A cell blocked by
    /// something fixed such as a chain, a leaf or a biscuit gives that piece first, so callers see
    /// the cell is taken (not empty) and that its first piece cannot move (transed false).
    /// </summary>
    public static List<GIElement> getTransedElements(int row, int column)
    {
        List<GIElement> reList = new List<GIElement>();
        if (!InBoard(row, column))
        {
            return reList;
        }
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        if (list == null)
        {
            return reList;
        }
        for (int i = 0; i < list.Count; i++)
        {
            GIElement elem = list[i];
            if (elem == null)
            {
                continue;
            }
            if (!elem.transed && !IsFloorElement(elem))
            {
                reList.Insert(0, elem);
                return reList;
            }
            if (elem.transed)
            {
                reList.Add(elem);
            }
        }
        return reList;
    }

    /// <summary>
    /// A seat that exists and holds nothing that stays put (it is empty or its pieces can move).
    /// With needDeposit the seat must also accept pieces.
    /// </summary>
    public static bool IsEmptyOrCanTrans(int row, int column, bool needDeposit)
    {
        if (!InBoard(row, column))
        {
            return false;
        }
        if (needDeposit && !GetSeatProperty(row, column).deposit)
        {
            return false;
        }
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        for (int i = 0; list != null && i < list.Count; i++)
        {
            if (list[i] != null && !list[i].transed && !IsFloorElement(list[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True for a spawn seat of the fill rule.
    /// </summary>
    public static bool IsCanFillInPos(int row, int column)
    {
        GIFill fill = CRMgrGame.Instance.fillRule;
        return fill != null && InBoard(row, column) && fill.IsFillPos(row, column);
    }

    private static CRGTrDoor GetDoorTo(int row, int column)
    {
        List<GITransfer> doors = CRMgrGame.Instance.doorTransers;
        for (int i = 0; i < doors.Count; i++)
        {
            CRGTrDoor door = doors[i] != null ? doors[i].GetComponent<CRGTrDoor>() : null;
            if (door != null && door.tRow == row && door.tColumn == column)
            {
                return door;
            }
        }
        return null;
    }

    /// <summary>
    /// True when (row, column) is the exit of a door whose entrance can hand pieces on, so the
    /// door (not gravity) fills it.
    /// </summary>
    public static bool IsHaveDoorAndFromCanPass(ref int row, ref int column)
    {
        CRGTrDoor door = GetDoorTo(row, column);
        return door != null && IsEmptyOrCanTrans(door.fRow, door.fColumn, true);
    }

    /// <summary>
    /// What stands on a door exit and would block a piece coming through.
    /// </summary>
    public static List<GIElement> getDoorToElements(int row, int column)
    {
        List<GIElement> reList = new List<GIElement>();
        if (!InBoard(row, column))
        {
            return reList;
        }
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        for (int i = 0; list != null && i < list.Count; i++)
        {
            if (list[i] != null && !IsFloorElement(list[i]))
            {
                reList.Add(list[i]);
            }
        }
        return reList;
    }

    public static GIElement GetWaterInPos(int row, int column)
    {
        if (!InBoard(row, column))
        {
            return null;
        }
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        for (int i = 0; list != null && i < list.Count; i++)
        {
            if (list[i] != null && list[i].GetComponent<CRGWater>() != null)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The piece at (row, column) that continues a run of celem's colour, or null.
    /// </summary>
    public static GIElement chenckElemCanAddVanisList(CRGElement celem, int row, int column)
    {
        if (celem == null)
        {
            return null;
        }
        GIElement elem = GMapAnalysis.GetMatchElement(row, column);
        if (elem != null && elem != celem && elem.gElement.typeIndex == celem.typeIndex)
        {
            return elem;
        }
        return null;
    }

    /// <summary>
    /// Plain pieces on top of their cells. onlyFree leaves out pieces already claimed by a bomb or
    /// moving.
    /// </summary>
    public static List<GIElement> GetBasicElementList(bool onlyFree)
    {
        List<GIElement> reList = new List<GIElement>();
        ForEachTop(delegate (GIElement e)
        {
            if (e.IsCommon() && e.GetComponent<CRGButterfly>() == null && !(onlyFree && (e.addedByBomb || e.isLogicLock)))
            {
                reList.Add(e);
            }
        });
        return reList;
    }

    public static List<GIElement> GetAdjacent4Elems(GIElement elem, bool onlyTop)
    {
        List<GIElement> reList = new List<GIElement>();
        for (int k = 1; k < 5; k++)
        {
            int r = elem.row + crossRow[k];
            int c = elem.column + crossColumn[k];
            if (!InBoard(r, c))
            {
                continue;
            }
            List<GIElement> list = CRMgrGame.Instance.elements[r][c];
            for (int i = 0; list != null && i < list.Count; i++)
            {
                reList.Add(list[i]);
                if (onlyTop)
                {
                    break;
                }
            }
        }
        return reList;
    }

    public static void GetRandomEmptyPos(ref int row, ref int column)
    {
        List<int> rows = new List<int>();
        List<int> columns = new List<int>();
        for (int i = 0; i < GData.ROWS; i++)
        {
            for (int j = 0; j < GData.COLS; j++)
            {
                if (InBoard(i, j) && CRMgrGame.Instance.elements[i][j].Count == 0 && GetSeatProperty(i, j).deposit)
                {
                    rows.Add(i);
                    columns.Add(j);
                }
            }
        }
        if (rows.Count > 0)
        {
            int k = Random.Range(0, rows.Count);
            row = rows[k];
            column = columns[k];
        }
    }

    public static GIElement GetRandomElement()
    {
        List<GIElement> list = GetBasicElementList(true);
        return list.Count > 0 ? list[Random.Range(0, list.Count)] : null;
    }

    /// <summary>
    /// A random plain piece of colour typeIndex other than except; any plain piece when none has
    /// that colour.
    /// </summary>
    public static GIElement GetRandomElementByID(int typeIndex, GIElement except)
    {
        List<GIElement> list = GetBasicElementList(true);
        List<GIElement> same = list.FindAll(e => e != except && e.gElement.typeIndex == typeIndex);
        if (same.Count > 0)
        {
            return same[Random.Range(0, same.Count)];
        }
        list.Remove(except);
        return list.Count > 0 ? list[Random.Range(0, list.Count)] : null;
    }

    /// <summary>
    /// A random bomb on the board other than self that is not going off yet.
    /// </summary>
    public static GIElement GetRandomBomb(CRGBombs self)
    {
        List<GIElement> bombs = new List<GIElement>();
        ForEachTop(delegate (GIElement e)
        {
            CRGBombs b = e.GetComponent<CRGBombs>();
            if (b != null && b != self && e.IsBomb() && !b.isbombing && !e.addedByBomb)
            {
                bombs.Add(e);
            }
        });
        return bombs.Count > 0 ? bombs[Random.Range(0, bombs.Count)] : null;
    }

    /// <summary>
    /// A random blocker (wood, ice, chain, bubble, box...) not yet hit this step.
    /// </summary>
    public static GIElement GetRandomBlock()
    {
        List<GIElement> blocks = new List<GIElement>();
        ForEachTop(delegate (GIElement e)
        {
            if (e.IsBlock() && !e.addedByBomb)
            {
                blocks.Add(e);
            }
        });
        return blocks.Count > 0 ? blocks[Random.Range(0, blocks.Count)] : null;
    }

    /// <summary>
    /// A plain piece of the colour with most pieces on the board.
    /// </summary>
    public static GIElement GetMaxNumElement()
    {
        List<GIElement> list = GetBasicElementList(true);
        int[] counts = new int[7];
        for (int i = 0; i < list.Count; i++)
        {
            counts[Mathf.Clamp(list[i].gElement.typeIndex, 0, 6)]++;
        }
        int best = 0;
        for (int i = 1; i < counts.Length; i++)
        {
            if (counts[i] > counts[best])
            {
                best = i;
            }
        }
        return GetRandomElementByID(best, null);
    }

    private static void ForEachTop(System.Action<GIElement> action)
    {
        for (int i = 0; i < GData.ROWS; i++)
        {
            for (int j = 0; j < GData.COLS; j++)
            {
                if (InBoard(i, j))
                {
                    List<GIElement> list = CRMgrGame.Instance.elements[i][j];
                    if (list != null && list.Count > 0 && list[0] != null)
                    {
                        action(list[0]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Orders pieces top row first, then left to right, and numbers them (collectIndex) in that
    /// order for the staggered score and goal flights.
    /// </summary>
    public static void SortCollectElement(List<GIElement> list)
    {
        list.RemoveAll(e => e == null);
        list.Sort((a, b) => a.row != b.row ? a.row.CompareTo(b.row) : a.column.CompareTo(b.column));
        for (int i = 0; i < list.Count; i++)
        {
            list[i].collectIndex = i + 1;
        }
    }

    #endregion

    #region breaking and collecting

    /// <summary>
    /// Breaks the pieces of eList: every piece in the list and every piece next to one of them
    /// handles the break itself (GIElement.DoChainProcessByVanish): listed pieces break or arm,
    /// neighbouring blockers take a hit. withScore adds each plain piece's score; isEntire breaks
    /// only the listed pieces, whole.
    /// </summary>
    public static void VanishChainProcess(List<GIElement> eList, bool withScore = false, bool isEntire = false)
    {
        List<GIElement> list = eList.FindAll(e => e != null);
        if (list.Count == 0)
        {
            return;
        }
        if (withScore)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].gElement != null)
                {
                    CreateNormalScoreEffect(list[i], list[i].gElement.normalScore, list.Count);
                }
            }
        }
        List<GIElement> touched = new List<GIElement>();
        for (int i = 0; i < list.Count; i++)
        {
            if (!touched.Contains(list[i]))
            {
                touched.Add(list[i]);
            }
            if (isEntire)
            {
                continue;
            }
            for (int k = 0; k < 5; k++)
            {
                int r = list[i].row + crossRow[k];
                int c = list[i].column + crossColumn[k];
                if (!InBoard(r, c))
                {
                    continue;
                }
                List<GIElement> cell = CRMgrGame.Instance.elements[r][c];
                for (int n = 0; n < cell.Count; n++)
                {
                    if (cell[n] != null && !touched.Contains(cell[n]))
                    {
                        touched.Add(cell[n]);
                    }
                }
            }
        }
        for (int i = 0; i < touched.Count; i++)
        {
            if (touched[i] != null)
            {
                touched[i].DoChainProcessByVanish(list, isEntire);
            }
        }
        CRMgrGame.Instance.isElementVanished = true;
        CRMgrGame.Instance.needToAnalysis = true;
    }

    /// <summary>
    /// Takes a broken piece off the board. isCollect counts it toward its goal (a flying goal icon
    /// and, in drop-collect, the progress bar); isDestroy plays its vanish animation (whose end
    /// event returns it to its pool) or, without one, destroys it after delayTime.
    /// </summary>
    public static void ElementDestoryByVanish(GIElement elem, bool isDestroy = true, bool isCollect = true, float delayTime = 0f)
    {
        if (elem == null)
        {
            return;
        }
        if (isCollect)
        {
            CollectElement(elem);
            // A fist glove of the piece's colour charges (CRMgrGame.WaitUser launches it when full).
            foreach (CRGFistGlove glove in CRMgrGame.Instance.fistGloveList)
            {
                if (elem.gElement != null && glove.colorIndex == elem.gElement.typeIndex)
                {
                    glove.CollectElement(0.3f);
                }
            }
        }
        if (!isDestroy)
        {
            return;
        }
        bool played = false;
        if (elem.animatorCtrl != null && elem.animatorCtrl.animator != null)
        {
            played = elem.animatorCtrl.PlayAnimation("vanish", "animation/candy");
        }
        if (!played)
        {
            Object.Destroy(elem.gameObject, delayTime);
        }
    }

    private static int GetTaskIndex(int taskId)
    {
        if (taskId <= 0)
        {
            return -1;
        }
        BrLevelData data = CRMgrGame.Instance.brLevelData;
        int[] taskIds = { data.taskId1, data.taskId2, data.taskId3, data.taskId4 };
        for (int i = 0; i < taskIds.Length; i++)
        {
            if (taskIds[i] == taskId)
            {
                return i;
            }
        }
        return -1;
    }

    public static bool IsInTask(int taskId)
    {
        return GetTaskIndex(taskId) >= 0;
    }

    private static void CollectElement(GIElement elem)
    {
        // A ladybird's piece counts for the ladybird's goal, not its colour's.
        CRGButterfly bird = elem.GetComponent<CRGButterfly>();
        int taskId = bird != null ? bird.GetTaskId() : elem.GetTaskId();
        int taskIndex = GetTaskIndex(taskId);
        if (taskIndex < 0)
        {
            return;
        }
        CRMrgGameTask task = CRMrgGameTask.Instance;
        BrPlayModel model = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        if (model == BrPlayModel.DropCollect)
        {
            CRLevelData lData = CRMgrGame.Instance.lData;
            task.curGotNum++;
            task.progressGotNum++;
            if (lData.progressNeedNum.Length > 0)
            {
                int need = lData.progressNeedNum[task.progressIndex];
                task.topFillAmount = Mathf.Clamp01((float)task.progressGotNum / need);
                task.topProgressText.text = task.progressGotNum + "/" + need;
            }
            task.gotNumText.text = "+" + task.curGotNum;
        }
        else if (taskIndex >= task.needNum.Count || task.getTaskElementNumFlag[taskIndex] >= task.needNum[taskIndex])
        {
            return;
        }
        if (CRMgrGame.Instance.lData.fairyPropType != FairyPropType.None)
        {
            CRMgrGame.Instance.fairyCollectNum++;
            FairyBallProcess();
        }
        CRElememtUi ui = FlyToTask(elem.transform.position, bird != null ? taskId : elem.GetTaskUiIconId(), elem.collectIndex, taskIndex);
        ui.elem = elem;
    }

    /// <summary>
    /// A goal icon (collectPool slot 0) flies from the world position pos to task icon taskIndex.
    /// </summary>
    private static CRElememtUi FlyToTask(Vector3 pos, int iconId, int collectIndex, int taskIndex)
    {
        GameObject go = CRMgrGame.Instance.collectPool.GetObject(0);
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.SetParent(CRMrgGameTask.Instance.flyTrans, false);
        rect.anchoredPosition = GetUiPos(pos);
        rect.localScale = Vector3.one * CRMgrGame.Instance.mapScale;
        CRElememtUi ui = go.GetComponent<CRElememtUi>();
        ui.InitUiElementPic(iconId, collectIndex);
        ui.UiElementDoAnimate(taskIndex, 1);
        return ui;
    }

    /// <summary>
    /// Anchored position in CRMrgGameTask.flyTrans of a world position on the board.
    /// </summary>
    public static Vector2 GetUiPos(Vector3 pos)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(pos);
        RectTransform canvas = CRMgrGame.Instance.CanvasRect;
        Vector2 size = canvas.rect.size;
        Vector2 local = new Vector2(screen.x / Screen.width * size.x - size.x * 0.5f, screen.y / Screen.height * size.y - size.y * 0.5f);
        Vector3 fly = canvas.InverseTransformPoint(CRMrgGameTask.Instance.flyTrans.position);
        return local - new Vector2(fly.x, fly.y);
    }

    /// <summary>
    /// Clears what stands in a cell a grass cutter passes after time seconds: the cell's breakable
    /// pieces break whole.
    /// </summary>
    public static void RemovePosElement(int row, int column, float time)
    {
        if (!InBoard(row, column))
        {
            return;
        }
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        if (list.Count > 0 && list[0] != null && list[0].vanished && list[0].GetComponent<CRGTrGrassCutter>() == null)
        {
            List<GIElement> vList = new List<GIElement>();
            vList.Add(list[0]);
            CRMgrGame.Instance.VanishWithDelay(time, vList, true);
        }
    }

    /// <summary>
    /// Walls next to broken pieces take a hit on the edges facing them (their own transfer logic handles the life).
    /// </summary>
    public static void CheckBreakWall(List<GIElement> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            GIElement e = list[i];
            if (e == null)
            {
                continue;
            }
            for (int k = 0; k < 5; k++)
            {
                int r = e.row + crossRow[k];
                int c = e.column + crossColumn[k];
                if (!InBoard(r, c))
                {
                    continue;
                }
                List<GIElement> cell = CRMgrGame.Instance.elements[r][c];
                for (int n = 0; n < cell.Count; n++)
                {
                    if (cell[n] != null && cell[n].GetComponent<CRGWall>() != null)
                    {
                        cell[n].GetComponent<CRGWall>().BreakWall(crossWallSide[k]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dwarfs whose cells have no meadow left are found and collected.
    /// </summary>
    public static void CheckDwarf()
    {
        List<CRGDwarf> dwarfs = CRMgrGame.Instance.dwarfList;
        for (int i = dwarfs.Count - 1; i >= 0; i--)
        {
            CRGDwarf dwarf = dwarfs[i];
            if (dwarf == null || dwarf.isFound)
            {
                continue;
            }
            Vector3 pos = dwarf.transform.position;
            int row, column;
            CalcIndex(ref pos, out row, out column);
            bool covered = false;
            for (int r = row; r < row + dwarf.rows && !covered; r++)
            {
                for (int c = column; c < column + dwarf.columns && !covered; c++)
                {
                    if (!InBoard(r, c))
                    {
                        continue;
                    }
                    List<GIElement> cell = CRMgrGame.Instance.elements[r][c];
                    for (int n = 0; n < cell.Count; n++)
                    {
                        if (cell[n] != null && cell[n].GetComponent<CRGMeadow>() != null)
                        {
                            covered = true;
                        }
                    }
                }
            }
            if (!covered)
            {
                dwarf.isFound = true;
                dwarfs.RemoveAt(i);
                int taskIndex = GetTaskIndex(dwarf.GetTaskId());
                if (taskIndex >= 0)
                {
                    FlyToTask(dwarf.transform.position, dwarf.GetTaskId(), 0, taskIndex);
                }
                Object.Destroy(dwarf.gameObject, 0.5f);
            }
        }
    }

    /// <summary>
    /// Bombs collected for a bomb-collecting play model are collected like goal pieces when they
    /// go off.
    /// </summary>
    public static bool IsCommonCollectBomb()
    {
        return BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel() == BrPlayModel.CollectsBomb;
    }

    public static bool IsCommonCollectBombSelf(CRGBombs bomb)
    {
        return IsCommonCollectBomb() && IsInTask(bomb.GetTaskId());
    }

    /// <summary>
    /// In an activity, a bomb of a goal type is counted (not flown) when it goes off.
    /// </summary>
    public static bool IsActivityCollectBombSelf(CRGBombs bomb)
    {
        return GData.activityNO != 0 && bomb.IsPassiveBomb() && IsInTask(bomb.GetTaskId());
    }

    #endregion

    #region bombs

    /// <summary>
    /// Puts a bomb of type bt in elem's cell and place (elem must already be off the board); it
    /// takes typeIndex as colour, else elem's colour or a random goal colour.
    /// </summary>
    public static GIElement AddBombAnimation(GIElement elem, BombType bt)
    {
        int typeIndex = elem.gElement != null ? elem.gElement.typeIndex : GetTargetRandomIndex();
        return AddBombAnimation(elem, bt, typeIndex);
    }

    public static GIElement AddBombAnimation(GIElement elem, BombType bt, int typeIndex)
    {
        CRMgrGame game = CRMgrGame.Instance;
        int row = elem.row;
        int column = elem.column;
        GameObject go = game.bombPools.GetObject((int)bt - 1);
        go.transform.SetParent(game.elementLayer.transform, true);
        go.transform.position = elem.transform.position;
        CRGBombs bomb = go.GetComponent<CRGBombs>();
        bomb.ReSetVarible();
        bomb.InitElement(typeIndex);
        bomb.setPoInfo(row, column);
        if (row >= 0 && column >= 0)
        {
            game.AddGElement(row, column, bomb);
        }
        bomb.ResetSortingOrder();
        bomb.animatorCtrl.PlayAnimation("Idle", "animation/Idle");
        return bomb;
    }

    /// <summary>
    /// A mystery blocker leaves a bomb of type in its cell; a double one a second bomb (for planes
    /// a double plane).
    /// </summary>
    public static void AddQuestionBomb(GIElement elem, BombType type, bool isDouble)
    {
        if (type == BombType.Not)
        {
            return;
        }
        GIElement bomb = AddBombAnimation(elem, type, GetTargetRandomIndex());
        if (isDouble)
        {
            if (type == BombType.Plane)
            {
                bomb.gElement.planeNum = 2;
                bomb.gElement.SetTypeIndex(bomb.gElement.typeIndex);
            }
            else
            {
                CRMgrGame.Instance.ChangeRandomElemToBomb(type);
            }
        }
    }

    /// <summary>
    /// A random colour among those the level drops (its target ratios, else its start colours).
    /// </summary>
    public static int GetTargetRandomIndex()
    {
        int total = 0;
        List<int> list = GetTargetIndexes(ref total);
        if (list.Count > 0)
        {
            return list[Random.Range(0, list.Count)];
        }
        return Random.Range(0, 6);
    }

    /// <summary>
    /// Colours with a refill weight above 0, and the weight total.
    /// </summary>
    public static List<int> GetTargetIndexes(ref int totalScale)
    {
        List<int> list = new List<int>();
        totalScale = 0;
        int[] ratio = CRMgrGame.Instance.targetRatio;
        if (ratio != null)
        {
            for (int i = 0; i < ratio.Length && i < 6; i++)
            {
                if (ratio[i] > 0)
                {
                    list.Add(i);
                    totalScale += ratio[i];
                }
            }
        }
        if (list.Count == 0)
        {
            int[] ids = CRMgrGame.Instance.lData.createElementId;
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] >= 1 && ids[i] <= 6 && !list.Contains(ids[i] - 1))
                {
                    list.Add(ids[i] - 1);
                    totalScale += 1;
                }
            }
        }
        return list;
    }

    public static bool CanUseSpadeInPos(int row, int column)
    {
        if (!InBoard(row, column))
        {
            return false;
        }
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        return list.Count > 0 && list[0] != null && list[0].canDisBySpade;
    }

    /// <summary>
    /// Line and area boosters go on any cell holding a piece they can replace; the rainbow booster
    /// needs a plain piece.
    /// </summary>
    public static bool CanUsePropInPos(int row, int column, BombType bt)
    {
        if (!InBoard(row, column))
        {
            return false;
        }
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        if (list.Count == 0 || list[0] == null)
        {
            return false;
        }
        if (bt == BombType.Rainbow)
        {
            return list[0].IsCommon();
        }
        return list[0].canDisBySpade && !list[0].IsBomb();
    }

    public static bool CanBubbleOnPos(int row, int column)
    {
        if (!InBoard(row, column))
        {
            return false;
        }
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        if (list.Count == 0 || list[0] == null || !list[0].IsCommon() || list[0].isLogicLock)
        {
            return false;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GetComponent<CRGBubble>() != null || list[i].GetComponent<CRGChain>() != null)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Sends a bubble (Prefabs/bubble) from pos over the piece at (row, column), landing after
    /// delayTime.
    /// </summary>
    public static void SpawnBubble(Vector3 pos, int row, int column, float delayTime)
    {
        Object res = DG.ABMgr.Load("Prefabs/bubble", typeof(GameObject));
        GameObject go = (GameObject)Object.Instantiate(res, CRMgrGame.Instance.elementLayer.transform);
        go.transform.position = pos;
        GIElement bubble = go.GetComponent<GIElement>();
        bubble.setPoInfo(row, column);
        CRMgrGame.Instance.AddGElement(row, column, bubble);
        iTween.MoveTo(go, iTween.Hash("position", CRMgrGame.Instance.seats[row][column].position, "time", delayTime,
            "easeType", "easeOutCubic", "loopType", "none"));
    }

    #endregion

    #region creation

    /// <summary>
    /// Creates the element with zero-based id index in (row, column): 6 the flower piece, 8 an
    /// apple and 26 a pear bottle (Prefabs/drink/apple, pear), others through the fill rule's id
    /// table. A fill piece starts one cell above its seat behind the mask.
    /// </summary>
    public static void CreateElement(GameObject parent, int index, int row, int column, bool isFill, bool canCreateButterFly)
    {
        CRMgrGame game = CRMgrGame.Instance;
        Vector3 posV = game.seats[row][column].position;
        GameObject go = null;
        if (index < 7)
        {
            go = game.GetCandy(index);
            go.transform.SetParent(parent.transform, true);
            go.transform.localScale = Vector3.one;
            go.transform.position = posV;
            go.GetComponent<CRGElement>().InitElement(index);
            game.AddGElement(row, column, go.GetComponent<GIElement>());
        }
        else if (index == 8 || index == 26)
        {
            Object res = DG.ABMgr.Load(index == 8 ? "Prefabs/drink/apple" : "Prefabs/drink/pear", typeof(GameObject));
            go = (GameObject)Object.Instantiate(res, parent.transform);
            go.transform.position = posV;
            game.AddGElement(row, column, go.GetComponent<GIElement>());
        }
        else
        {
            // The new piece is the one the cell did not hold before (AddGElement keeps the cell in layer order).
            List<GIElement> before = new List<GIElement>(game.elements[row][column]);
            CRGFillRand.CreateTestElem(parent, index, row, column);
            GIElement added = game.elements[row][column].Find(e => !before.Contains(e));
            go = added != null ? added.gameObject : null;
        }
        if (go == null)
        {
            return;
        }
        if (isFill)
        {
            go.transform.position = posV + new Vector3(0f, GData.scaledElemSize, 0f);
            SetCandyMask(go, "Mask");
        }
        else
        {
            go.transform.position = posV;
            SetCandyMask(go, "Default");
        }
    }

    /// <summary>
    /// Instantiates prefab (a ladybird) as a piece of colour index in (row, column).
    /// </summary>
    public static GameObject CreateElememtBasePerFabs(GameObject parent, GameObject prefab, int index, int row, int column)
    {
        GameObject go = Object.Instantiate(prefab, parent.transform);
        go.transform.position = CRMgrGame.Instance.seats[row][column].position;
        GIElement elem = go.GetComponent<GIElement>();
        if (elem.gElement != null)
        {
            elem.gElement.typeIndex = index;
        }
        elem.setPoInfo(row, column);
        CRMgrGame.Instance.AddGElement(row, column, elem);
        return go;
    }

    /// <summary>
    /// The ladybird spawn point at (row, column) while the level still needs more ladybirds on
    /// the board, else null.
    /// </summary>
    public static Transform CanBornButterFly(Transform[] from, int row, int column)
    {
        if (from == null || CRMgrGame.Instance.butterflyList.Count >= GetLevelLadyBirdNum() - CRMgrGame.Instance.getbFlyNum)
        {
            return null;
        }
        for (int i = 0; i < from.Length; i++)
        {
            Vector3 pos = from[i].position;
            int r, c;
            CalcIndex(ref pos, out r, out c);
            if (r == row && c == column)
            {
                return from[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Ladybirds the level's goals ask for (goals with the ladybird prefab's task id).
    /// </summary>
    public static int GetLevelLadyBirdNum()
    {
        CRGFillRand fill = CRMgrGame.Instance.fillRule as CRGFillRand;
        if (fill == null || fill.butterflyP == null || fill.butterflyP.Length == 0)
        {
            return 0;
        }
        CRGButterfly bird = fill.butterflyP[0].GetComponent<CRGButterfly>();
        if (bird == null)
        {
            return 0;
        }
        BrLevelData data = CRMgrGame.Instance.brLevelData;
        int[] ids = { data.taskId1, data.taskId2, data.taskId3, data.taskId4 };
        int[] nums = { data.taskNeedNum1, data.taskNeedNum2, data.taskNeedNum3, data.taskNeedNum4 };
        int total = 0;
        for (int i = 0; i < 4; i++)
        {
            if (ids[i] == bird.GetTaskId())
            {
                total += nums[i];
            }
        }
        return total;
    }

    #endregion

    #region rendering

    /// <summary>
    /// Puts the piece's renderers on sorting layer layerName ("Mask" while it comes out of a
    /// spawn seat or door, behind the mask blocks; "Default" on the board).
    /// </summary>
    public static void SetCandyMask(GameObject go, string layerName)
    {
        Renderer[] renders = go.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renders.Length; i++)
        {
            renders[i].sortingLayerName = layerName;
        }
    }

    public static void SetElementRenderStatus(GameObject go, bool enabled)
    {
        Renderer[] renders = go.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renders.Length; i++)
        {
            renders[i].enabled = enabled;
        }
    }

    /// <summary>
    /// Raises all renderers of go by order.
    /// </summary>
    public static void ChangeSortingLayer(GameObject go, int order)
    {
        Renderer[] renders = go.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renders.Length; i++)
        {
            renders[i].sortingOrder += order;
        }
    }

    /// <summary>
    /// A falling piece plays its landing bounce unless a bubble or ice holds its cell.
    /// </summary>
    public static bool canAddEnterSpineGravity(GIElement elem)
    {
        if (!InBoard(elem.row, elem.column))
        {
            return false;
        }
        List<GIElement> list = CRMgrGame.Instance.elements[elem.row][elem.column];
        for (int i = 0; i < list.Count; i++)
        {
            CRGWoodIceSoil wis = list[i] != null ? list[i].GetComponent<CRGWoodIceSoil>() : null;
            if (list[i] != null && (list[i].GetComponent<CRGBubble>() != null || (wis != null && wis.type == 1)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// No landing bounce for a piece that lands on a door entrance; it goes on through the door.
    /// </summary>
    public static bool canAddEnterSpineDoor(GIElement elem)
    {
        List<GITransfer> doors = CRMgrGame.Instance.doorTransers;
        for (int i = 0; i < doors.Count; i++)
        {
            CRGTrDoor door = doors[i] != null ? doors[i].GetComponent<CRGTrDoor>() : null;
            if (door != null && door.fRow == elem.row && door.fColumn == elem.column)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// trans marks a cell (an exit or a piece). True when that cell is a drink exit and its top
    /// piece may leave there: an apple or pear bottle, or in a drop level a goal piece of the exit's
    /// colour; element is that piece.
    /// </summary>
    public static bool CanDrinkBottleAtOut(ref Transform trans, out GIElement element)
    {
        element = null;
        Transform outLayer = CRMgrGame.Instance.drinkOutLayer;
        if (outLayer == null)
        {
            return false;
        }
        Vector3 pos = trans.position;
        int row, column;
        CalcIndex(ref pos, out row, out column);
        if (!InBoard(row, column))
        {
            return false;
        }
        CRGTrDrinkBottle exit = null;
        for (int i = 0; i < outLayer.childCount; i++)
        {
            Vector3 p = outLayer.GetChild(i).position;
            int r, c;
            CalcIndex(ref p, out r, out c);
            if (r == row && c == column)
            {
                exit = outLayer.GetChild(i).GetComponent<CRGTrDrinkBottle>();
                break;
            }
        }
        if (exit == null)
        {
            return false;
        }
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        if (list.Count == 0 || list[0] == null || list[0].isLogicLock)
        {
            return false;
        }
        GIElement top = list[0];
        CRGDrinkBottle drink = top.GetComponent<CRGDrinkBottle>();
        if (drink != null && drink.dType != DrinkType.Insect)
        {
            element = top;
            return true;
        }
        if (CRMgrGame.Instance.lData.levelType == LevelType.DropElem && top.gElement != null && !top.IsActiveBomb()
            && top.gElement.typeIndex == exit.exitIndex && IsInTask(top.GetTaskId() + 16))
        {
            element = top;
            return true;
        }
        return false;
    }

    #endregion

    #region flights

    public static Vector3 CalculateBezierPoint(float t, List<Vector3> points)
    {
        t = Mathf.Clamp01(t);
        List<Vector3> tmp = new List<Vector3>(points);
        for (int n = tmp.Count - 1; n > 0; n--)
        {
            for (int i = 0; i < n; i++)
            {
                tmp[i] = Vector3.Lerp(tmp[i], tmp[i + 1], t);
            }
        }
        return tmp.Count > 0 ? tmp[0] : Vector3.zero;
    }

    /// <summary>
    /// Flies go along the Bezier curve of points in time seconds (CRBezierCtrl), turned along its
    /// way when isTanDir.
    /// </summary>
    public static void RunBezier(GameObject go, List<Vector3> points, float time, bool isTanDir = true)
    {
        CRBezierCtrl ctrl = go.GetComponent<CRBezierCtrl>();
        if (ctrl == null)
        {
            ctrl = go.AddComponent<CRBezierCtrl>();
        }
        ctrl.DoBezier(points, time, isTanDir);
    }

    /// <summary>
    /// Flies go along an arc to pos in time seconds (CRSlerpCtrl).
    /// </summary>
    public static void RunSlerp(GameObject go, Vector3 pos, float time, bool highArc)
    {
        CRSlerpCtrl ctrl = go.GetComponent<CRSlerpCtrl>();
        if (ctrl == null)
        {
            ctrl = go.AddComponent<CRSlerpCtrl>();
        }
        ctrl.InitSlerp(pos, time, highArc);
    }

    /// <summary>
    /// A classic-mode halo (ActionPrefab/halo_index) flying from startPos to endPos.
    /// </summary>
    public static void FlyHalo(float flyTime, int haloIndex, Vector3 startPos, Vector3 endPos)
    {
        Object res = DG.ABMgr.Load("ActionPrefab/halo_" + haloIndex, typeof(GameObject));
        if (res == null)
        {
            return;
        }
        GameObject go = (GameObject)Object.Instantiate(res);
        go.transform.position = startPos;
        Vector3 mid = (startPos + endPos) * 0.5f + new Vector3(0f, 1f, 0f);
        RunBezier(go, new List<Vector3> { startPos, mid, endPos }, flyTime, false);
        Object.Destroy(go, flyTime);
    }

    #endregion

    #region hints

    /// <summary>
    /// From the two-in-line pairs, finds the swap that clears most (GMapRemind) and stores it in
    /// CRMgrGame.remindList and remindDir; remindList stays empty when no pair leads to a match.
    /// </summary>
    public static void GetRemindList(List<List<GIElement>> pairs)
    {
        CRMgrGame game = CRMgrGame.Instance;
        List<GIElement> best = new List<GIElement>();
        GSeatPass bestDir = GSeatPass.None;
        for (int i = 0; i < pairs.Count; i++)
        {
            GSeatPass dir;
            List<GIElement> list = GMapRemind.Instance.DoAnalysisRemind(pairs[i], out dir);
            if (list.Count > best.Count)
            {
                best = list;
                bestDir = dir;
            }
        }
        game.remindList = best;
        game.remindDir = bestDir;
    }

    /// <summary>
    /// Hint on one piece: the piece to move (index 0) nudges toward dir, the others pulse.
    /// </summary>
    public static void AddRemindSpine(GIElement elem, int index, GSeatPass dir, bool isTutorial)
    {
        if (elem == null)
        {
            return;
        }
        if (index == 0 && elem.gElement != null && dir != GSeatPass.None)
        {
            elem.gElement.DoRemindAnim(dir);
        }
        else
        {
            elem.RemindBreathProcess(elem.gameObject);
        }
    }

    /// <summary>
    /// Stops the hint animations and puts the hinted pieces back in place.
    /// </summary>
    public static void MoveBreakOffRemindAnimate()
    {
        CRMgrGame game = CRMgrGame.Instance;
        for (int i = 0; i < game.remindList.Count; i++)
        {
            GIElement elem = game.remindList[i];
            if (elem == null)
            {
                continue;
            }
            iTween.Stop(elem.gameObject);
            elem.transform.localScale = Vector3.one;
            if (!elem.isLogicLock && InBoard(elem.row, elem.column))
            {
                elem.transform.position = game.seats[elem.row][elem.column].position;
            }
        }
        game.remindTime = Time.time;
    }

    /// <summary>
    /// A blocked swap: the piece nudges toward dir and back.
    /// </summary>
    public static void AddBalkSpine(GIElement elem, GSeatPass dir)
    {
        if (elem != null && elem.gElement != null)
        {
            elem.gElement.DoRemindAnim(dir);
        }
    }

    public static void AddClearSpine(GIElement elem)
    {
        if (elem != null)
        {
            elem.AddLifeChangeAnimation("ActionPrefab/E_clear", elem);
            ElementDestoryByVanish(elem, true, false, 0f);
        }
    }

    #endregion

    #region level and props

    public static BrLevelData GetLevelData(int levelId)
    {
        return BridgeMgr.Instance.UIBridgeImp.GetLevelData(levelId);
    }

    public static bool IsClassicMode()
    {
        BrPlayModel model = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        return model == BrPlayModel.TimeScore || model == BrPlayModel.DropCollect;
    }

    public static bool IsExpired(double expireTime)
    {
        return expireTime <= SaLocalTime.Current.GetNowTime;
    }

    public static bool IsPropInfi(BrPropId propId)
    {
        return !IsExpired(BridgeMgr.Instance.UIBridgeImp.GetExpiredDate(propId));
    }

    /// <summary>
    /// Shows the count of each booster on its button (CRMrgGameTask.PropObj, in the order hammer,
    /// train, rocket, colour bomb, area bomb).
    /// </summary>
    public static void RefreshProps()
    {
        // A dialog closing while the game scene unloads finds the goal bar already gone.
        if (CRMrgGameTask.Instance == null)
        {
            return;
        }
        BrPropId[] ids = { BrPropId.GHammer, BrPropId.GTrain, BrPropId.GRocket, BrPropId.GBombColors, BrPropId.GBombArea };
        GameObject[] objs = CRMrgGameTask.Instance.PropObj;
        for (int i = 0; i < ids.Length && i < objs.Length; i++)
        {
            RefreshProp(objs[i], ids[i]);
        }
    }

    /// <summary>
    /// Shows the count of booster propId on its button obj (empty while unlimited).
    /// </summary>
    public static void RefreshProp(GameObject obj, BrPropId propId)
    {
        Text text = obj != null ? obj.GetComponentInChildren<Text>() : null;
        if (text != null)
        {
            text.text = IsPropInfi(propId) ? "" : BridgeMgr.Instance.UIBridgeImp.GetGameProps(propId).propNum.ToString();
        }
    }

    /// <summary>
    /// A move was made: counts it and advances the fill gaps.
    /// </summary>
    public static void LevelCountUpdate()
    {
        CRMrgGameTask.Instance.CountUpdate();
        CRMgrGame.Instance.fillRule.IncreaseGaps();
        CRMgrGame.Instance.ResetButtlyRise();
    }

    /// <summary>
    /// "m:ss" for the TimeScore clock.
    /// </summary>
    public static string GetTimeString(float seconds)
    {
        int total = Mathf.CeilToInt(Mathf.Max(seconds, 0f));
        return (total / 60) + ":" + (total % 60).ToString("00");
    }

    /// <summary>
    /// The level's tutorial is played until it has been won once.
    /// </summary>
    public static bool IsLevelNeedTutorial()
    {
        CRMgrGame game = CRMgrGame.Instance;
        if (game.lData == null || game.lData.guideTypes.Length == 0)
        {
            return false;
        }
        int levelId = BridgeMgr.Instance.UIBridgeImp.GetCurrentLevelId();
        return PlayerPrefs.GetInt(GData.tutorialKey + levelId, 0) == 0;
    }

    public static bool TutorialLevelNeedRemind()
    {
        return CRMgrGame.Instance.tutorialStatus == TutorialStatus.T100 && CRMgrGame.Instance.remindList.Count > 0;
    }

    /// <summary>
    /// A step runs on the board when a tutorial seat lists tutorialTimes + 1 in its tutorialId;
    /// the others show their tip panel first.
    /// </summary>
    public static TutorialStyle GetTutorialStyle()
    {
        CRMgrGame game = CRMgrGame.Instance;
        for (int i = 0; i < GData.ROWS; i++)
        {
            for (int j = 0; j < GData.COLS; j++)
            {
                if (InBoard(i, j))
                {
                    CRGSeatInfo info = game.seats[i][j].GetComponent<CRGSeatInfo>();
                    if (info != null && info.isTutorial && info.tutorialId != null
                        && System.Array.IndexOf(info.tutorialId, game.tutorialTimes) >= 0)
                    {
                        return TutorialStyle.TutorialStyleGame;
                    }
                }
            }
        }
        return TutorialStyle.TutorialStyleClone;
    }

    /// <summary>
    /// The tutorial overlay (JIaoCheng/tutorial) under the game canvas.
    /// </summary>
    public static GameObject CreateTutorialObj()
    {
        Object res = DG.ABMgr.Load("JIaoCheng/tutorial", typeof(GameObject));
        return (GameObject)Object.Instantiate(res, CRMgrGame.Instance.CanvasRect.transform);
    }

    /// <summary>
    /// The board settles only when nothing moves any more.
    /// </summary>
    public static bool canEndTrans()
    {
        CRMgrGame game = CRMgrGame.Instance;
        if (game.breakTransNum > 0 || game.elemBreakTrans || game.bombBreakTrans || game.magicBreakTrans || game.flowerBreakTrans)
        {
            return false;
        }
        for (int i = 0; i < GData.ROWS; i++)
        {
            for (int j = 0; j < GData.COLS; j++)
            {
                if (!InBoard(i, j))
                {
                    continue;
                }
                List<GIElement> list = game.elements[i][j];
                for (int k = 0; k < list.Count; k++)
                {
                    if (list[k] != null && (list[k].isLogicLock || list[k].isBrokenFrozen))
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Forgets the cached gravity feed results (CRGTrGravity.judgeArray) after a settle.
    /// </summary>
    public static void ResetJudgeTrans()
    {
        System.Array.Clear(CRGTrGravity.judgeArray, 0, CRGTrGravity.judgeArray.Length);
    }

    #endregion

    #region spines

    /// <summary>
    /// Records the effect spines the level's elements need (CRMgrGame.levelElementSpines).
    /// </summary>
    public static void AllUsedSpineIntoList()
    {
        CRMgrGame game = CRMgrGame.Instance;
        List<string> paths = game.levelElementSpines;
        if (!paths.Contains("ActionPrefab/E_glow"))
        {
            paths.Add("ActionPrefab/E_glow");
        }
        if (game.lData.fairyPropType != FairyPropType.None && !paths.Contains("Prefabs/gui/fairy"))
        {
            paths.Add("Prefabs/gui/fairy");
        }
    }

    /// <summary>
    /// Loads the recorded spines once so the first use does not stall.
    /// </summary>
    public static void PreLoadSpineResource()
    {
        List<string> paths = CRMgrGame.Instance.levelElementSpines;
        for (int i = 0; i < paths.Count; i++)
        {
            DG.ABMgr.Load(paths[i], typeof(GameObject));
        }
    }

    /// <summary>
    /// The fairy of a fairy level plays the animation of type, then idles.
    /// </summary>
    public static void DoFairyAnim(FairyAnimType type)
    {
        Component fairy = CRMgrGame.Instance.fairyComp;
        if (fairy == null)
        {
            return;
        }
        string[] anims = { "daiji", "teshu", "lianji", "shouji", "shengli", "shibai", "shifang" };
        // The release plays to its event (FairyReleaseEvent): a combo or idle turn in the meantime does not cut it.
        if (type != FairyAnimType.Release && BridgeMgr.Instance.SpineBridgeImp.SG_GetAnimName(fairy, 0) == anims[(int)FairyAnimType.Release])
        {
            return;
        }
        BridgeMgr.Instance.SpineBridgeImp.SG_SetAnimation(fairy, 0, anims[(int)type], false);
        BridgeMgr.Instance.SpineBridgeImp.SG_AddAnimation(fairy, 0, anims[0], true, 0f);
    }

    /// <summary>
    /// Spine event of the fairy's release animation: it turns random pieces into its bombs.
    /// </summary>
    public static void FairyReleaseEvent(Component comp, string eventName)
    {
        CRMgrGame game = CRMgrGame.Instance;
        BombType bt;
        switch (game.lData.fairyPropType)
        {
            case FairyPropType.Plane: bt = BombType.Plane; break;
            case FairyPropType.Area: bt = BombType.Area; break;
            case FairyPropType.Hor: bt = BombType.Hor; break;
            case FairyPropType.Ver: bt = BombType.Ver; break;
            case FairyPropType.HorVer: bt = Random.value < 0.5f ? BombType.Hor : BombType.Ver; break;
            case FairyPropType.None: return;
            default:
                BombType[] all = { BombType.Hor, BombType.Ver, BombType.Area, BombType.Plane };
                bt = all[Random.Range(0, all.Length)];
                break;
        }
        game.ChangeRandomElemToBomb(bt);
        // Touches wait for the release; the hint is looked for again on the changed board.
        game.isFairyReleasing = false;
        game.CheckFrozen(true);
        game.fairyCollectTimes++;
        FairyBallProcess();
    }

    /// <summary>
    /// The fairy's energy ball grows with the pieces collected toward the next release; when full
    /// the fairy releases at the end of the settle.
    /// </summary>
    public static void FairyBallProcess()
    {
        CRMgrGame game = CRMgrGame.Instance;
        if (game.fairyBallGO == null)
        {
            return;
        }
        int[] needs = game.lData.progressNeedNum;
        int need = needs.Length > 0 ? needs[Mathf.Min(game.fairyCollectTimes, needs.Length - 1)] : 0;
        float rate = need > 0 ? Mathf.Clamp01((float)game.fairyCollectNum / need) : 0f;
        game.fairyBallGO.transform.localScale = Vector3.one * game.mapScale * 100f * (0.3f + 0.7f * rate);
        if (need > 0 && game.fairyCollectNum >= need)
        {
            game.fairyCollectNum = 0;
            game.fairyRelease = true;
        }
    }

    /// <summary>
    /// Drop-collect progress full: planes fly out of the progress bar onto random pieces in
    /// moveTime and open after unfoldTime.
    /// </summary>
    public static void ReleasePlanes(float moveTime, float unfoldTime)
    {
        CRMgrGame game = CRMgrGame.Instance;
        Vector3 start = CRMrgGameTask.Instance.topProgress.transform.position;
        List<GIElement> changed = new List<GIElement>();
        for (int i = 0; i < 2; i++)
        {
            GameObject go = game.ChangeRandomElemToBomb(BombType.Plane, changed);
            if (go == null)
            {
                break;
            }
            Vector3 end = go.transform.position;
            go.transform.position = start;
            Vector3 mid = (start + end) * 0.5f + new Vector3(0f, 1f, 0f);
            RunBezier(go, new List<Vector3> { start, mid, end }, moveTime, false);
        }
    }

    #endregion

    #region scores

    private static void AddScore(int score)
    {
        CRMgrGame.Instance.gameScore += score;
        if (CRMrgGameTask.Instance.scoreProcess != null)
        {
            CRMrgGameTask.Instance.scoreProcess.GameScoreProcess();
        }
    }

    /// <summary>
    /// Adds score to the game score and shows it over elem (ActionPrefab/score); count is the size
    /// of the clear it belongs to.
    /// </summary>
    public static void CreateNormalScoreEffect(GIElement elem, int score, int count)
    {
        if (elem == null || score <= 0)
        {
            return;
        }
        CRMgrGame.Instance.startChangeScore = true;
        AddScore(score);
        if (CRMgrGame.Instance.canSkip)
        {
            return;
        }
        GameObject effect = CreateSocreOrComboEffect(0, elem);
        CRScoreEffectCtrl ctrl = effect != null ? effect.GetComponentInChildren<CRScoreEffectCtrl>() : null;
        if (ctrl != null)
        {
            ctrl.InitEffect(ScoreEffectType.normal, score, 0);
        }
    }

    public static void CreateLifeChangeScoreEffect(GIElement elem)
    {
        CreateNormalScoreEffect(elem, elem.singleScore, 1);
    }

    /// <summary>
    /// Score or combo effect of kind index (ActionPrefab/score0..7) over elem, or over the board
    /// centre when elem is null.
    /// </summary>
    public static GameObject CreateSocreOrComboEffect(int index, GIElement elem)
    {
        Object res = DG.ABMgr.Load("ActionPrefab/score" + index, typeof(GameObject));
        if (res == null)
        {
            return null;
        }
        GameObject go = (GameObject)Object.Instantiate(res, CRMgrGame.Instance.elementLayer.transform);
        go.transform.position = elem != null ? elem.transform.position : CRMgrGame.Instance.levelPos;
        return go;
    }

    /// <summary>
    /// Adds score at once and sends a score sparkle (ActionPrefab/scoreParticle) from elem to the
    /// score bar.
    /// </summary>
    public static void CreateScoreParticle(GIElement elem, int index, int score)
    {
        AddScore(score);
        Object res = DG.ABMgr.Load("ActionPrefab/scoreParticle", typeof(GameObject));
        if (res == null || elem == null)
        {
            return;
        }
        GameObject go = (GameObject)Object.Instantiate(res);
        Vector3 start = elem.transform.position;
        Vector3 end = CRMrgGameTask.Instance.starBg.transform.position;
        go.transform.position = start;
        RunBezier(go, new List<Vector3> { start, (start + end) * 0.5f + new Vector3(1f, 0f, 0f), end }, 0.6f, false);
        Object.Destroy(go, 0.6f);
    }

    /// <summary>
    /// Combo banner for several chains in one settle: 100 points per chain.
    /// </summary>
    public static void CreateComboScoreEffect()
    {
        CRMgrGame game = CRMgrGame.Instance;
        int score = game.comboTimes * 100;
        AddScore(score);
        GameObject effect = CreateSocreOrComboEffect(Mathf.Clamp(game.comboTimes, 2, 6) - 1, null);
        CRScoreEffectCtrl ctrl = effect != null ? effect.GetComponentInChildren<CRScoreEffectCtrl>() : null;
        if (ctrl != null)
        {
            ctrl.InitEffect(ScoreEffectType.cambo, score, 0);
        }
    }

    #endregion
}

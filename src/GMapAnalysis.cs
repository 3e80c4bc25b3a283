using System.Collections.Generic;

/// <summary>
/// Finds same-colour runs on the board. DoAnalysis(3 or more) collects every horizontal and
/// vertical run of three or more and merges runs that share a piece into one group;
/// DoAnalysis(2) collects runs of exactly two or more for the hint search. Results are read with
/// GetVanishElementByNum. Reads the board held by CRMgrGame.Instance.
/// </summary>
public class GMapAnalysis
{
    public static GMapAnalysis Instance = new GMapAnalysis();

    private List<List<GIElement>> groups = new List<List<GIElement>>();
    private List<List<GIElement>> pairs = new List<List<GIElement>>();
    // Per group: its longest straight run, whether that run is a row, and the directions of its
    // runs (1 a row, 2 a column; 3 when rows and columns cross).
    private Dictionary<List<GIElement>, int> groupLongest = new Dictionary<List<GIElement>, int>();
    private Dictionary<List<GIElement>, bool> groupRowLongest = new Dictionary<List<GIElement>, bool>();
    private Dictionary<List<GIElement>, int> groupDirs = new Dictionary<List<GIElement>, int>();
    // Per run of the last FindRuns: true for a row.
    private List<bool> lastRunIsRow = new List<bool>();

    /// <summary>
    /// The piece at the top of a cell, or under its chain or ice, that can take part in a line, or
    /// null. Only plain pieces and coloured passive bombs match, and never while they move; pieces
    /// flying to their cells in a shuffle (isBrokenFrozen) already count there, so the shuffle can
    /// test its swaps.
    /// </summary>
    public static GIElement GetMatchElement(int row, int column)
    {
        if (row < 0 || row >= GData.ROWS || column < 0 || column >= GData.COLS)
        {
            return null;
        }
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        if (list == null || list.Count == 0 || list[0] == null)
        {
            return null;
        }
        // Under a chain or ice the piece lines up; the line's clear hits its cover (GetCover).
        GIElement elem = IsCover(list[0]) ? list[0].GetMoveElement() : list[0].GetVanishElement();
        if (elem == null || elem.gElement == null || elem.isLogicLock)
        {
            return null;
        }
        if (elem.IsActiveBomb() || elem.IsCountBomb() || elem.gElement.typeIndex < 0 || elem.gElement.typeIndex > 6)
        {
            return null;
        }
        return elem;
    }

    /// <summary>A chain or ice (CRGWoodIceSoil type 1): a cover whose piece lines up.</summary>
    public static bool IsCover(GIElement top)
    {
        CRGWoodIceSoil ice = top.GetComponent<CRGWoodIceSoil>();
        return top.GetComponent<CRGChain>() != null || (ice != null && ice.type == 1);
    }

    /// <summary>
    /// The chain or ice over a lined-up piece, which the line's clear hits in the piece's place as the
    /// rainbow does (CRGBombs); else the piece.
    /// </summary>
    public static GIElement GetCover(GIElement elem)
    {
        GIElement top = CRMgrGame.Instance.elements[elem.row][elem.column][0];
        return top != elem && IsCover(top) ? top : elem;
    }

    public void DoAnalysis(int num)
    {
        if (num < 3)
        {
            pairs = FindRuns(num);
            return;
        }
        groups.Clear();
        groupLongest.Clear();
        groupRowLongest.Clear();
        groupDirs.Clear();
        List<List<GIElement>> runs = FindRuns(3);
        for (int i = 0; i < runs.Count; i++)
        {
            List<GIElement> run = runs[i];
            bool isRow = lastRunIsRow[i];
            List<GIElement> target = null;
            for (int g = 0; g < groups.Count; g++)
            {
                if (!groups[g].Exists(e => run.Contains(e)))
                {
                    continue;
                }
                if (target == null)
                {
                    target = groups[g];
                    continue;
                }
                // A run that joins two groups makes them one.
                List<GIElement> other = groups[g];
                target.AddRange(other.FindAll(e => !target.Contains(e)));
                if (groupLongest[other] > groupLongest[target])
                {
                    groupLongest[target] = groupLongest[other];
                    groupRowLongest[target] = groupRowLongest[other];
                }
                groupDirs[target] |= groupDirs[other];
                groups.RemoveAt(g--);
            }
            if (target == null)
            {
                target = new List<GIElement>();
                groups.Add(target);
                groupLongest[target] = 0;
                groupDirs[target] = 0;
            }
            groupDirs[target] |= isRow ? 1 : 2;
            for (int k = 0; k < run.Count; k++)
            {
                if (!target.Contains(run[k]))
                {
                    target.Add(run[k]);
                }
            }
            if (run.Count > groupLongest[target])
            {
                groupLongest[target] = run.Count;
                groupRowLongest[target] = isRow;
            }
        }
        CRMgrGame.Instance.needToAnalysis = false;
    }

    /// <summary>
    /// Every maximal row or column run of one colour that is at least min long.
    /// </summary>
    private List<List<GIElement>> FindRuns(int min)
    {
        List<List<GIElement>> runs = new List<List<GIElement>>();
        lastRunIsRow.Clear();
        for (int dir = 0; dir < 2; dir++)
        {
            int outer = dir == 0 ? GData.ROWS : GData.COLS;
            int inner = dir == 0 ? GData.COLS : GData.ROWS;
            for (int a = 0; a < outer; a++)
            {
                List<GIElement> run = new List<GIElement>();
                int runType = -1;
                for (int b = 0; b <= inner; b++)
                {
                    GIElement elem = null;
                    if (b < inner)
                    {
                        elem = dir == 0 ? GetMatchElement(a, b) : GetMatchElement(b, a);
                    }
                    int type = elem != null ? elem.gElement.typeIndex : -1;
                    if (elem != null && type == runType && run.Count > 0 && IsLinked(run[run.Count - 1], elem))
                    {
                        run.Add(elem);
                        continue;
                    }
                    if (run.Count >= min)
                    {
                        runs.Add(run);
                        lastRunIsRow.Add(dir == 0);
                    }
                    run = new List<GIElement>();
                    runType = type;
                    if (elem != null)
                    {
                        run.Add(elem);
                    }
                }
            }
        }
        return runs;
    }

    /// <summary>
    /// Two neighbouring pieces only join a run when no wall stands between their cells.
    /// </summary>
    private bool IsLinked(GIElement a, GIElement b)
    {
        GSeatPass dir;
        return GUtils.GetWallInPath(a.row, a.column, b.row, b.column, out dir) == null;
    }

    /// <summary>
    /// For num of 3 or more: the groups holding at least num pieces. For num below 3: the runs of
    /// two or more found by DoAnalysis(2).
    /// </summary>
    public List<List<GIElement>> GetVanishElementByNum(int num)
    {
        List<List<GIElement>> reList = new List<List<GIElement>>();
        if (num < 3)
        {
            for (int i = 0; i < pairs.Count; i++)
            {
                reList.Add(new List<GIElement>(pairs[i]));
            }
            return reList;
        }
        for (int i = 0; i < groups.Count; i++)
        {
            List<GIElement> group = groups[i];
            bool alive = true;
            for (int k = 0; k < group.Count; k++)
            {
                if (group[k] == null)
                {
                    alive = false;
                    break;
                }
            }
            if (alive && group.Count >= num)
            {
                reList.Add(group);
            }
        }
        return reList;
    }

    /// <summary>
    /// The bomb a matched group leaves: five in a line a rainbow, a row and a column crossing an
    /// area bomb, four in a row a row bomb and four in a column a column bomb.
    /// </summary>
    public BombType GetGroupBombType(List<GIElement> group)
    {
        int longest = groupLongest.ContainsKey(group) ? groupLongest[group] : group.Count;
        bool cross = groupDirs.ContainsKey(group) && groupDirs[group] == 3;
        if (longest >= 5)
        {
            return BombType.Rainbow;
        }
        if (cross)
        {
            return BombType.Area;
        }
        if (longest == 4)
        {
            bool isRow = groupRowLongest.ContainsKey(group) && groupRowLongest[group];
            return isRow ? BombType.Hor : BombType.Ver;
        }
        return BombType.Not;
    }
}

/*
 * Materialises only the rows that overlap the view window. ReloadData turns the delegate's heights
 * into running row tops and a content height, then LayoutCells compares each row's span with the
 * current offset and view height to drop or request cells. The data source is expected to take
 * pooled cells back through DequeueReusableCellWithIdentifier inside CellForIndex. A scroll event
 * runs the optional range clamp first, then the layout, then the delegate's scroll callback, so
 * layout works from the clamped offset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Recycling vertical list over the ScrollRect on the same object. Cells are stacked from the top
/// of the ScrollRect content by HeightForIndex; only cells inside the view exist, cells leaving it
/// go to a reuse pool that DequeueReusableCell(WithIdentifier) hands back to the data source.
/// Offsets are the content's anchored position: y grows as the list scrolls down.
/// </summary>
public class UITableView : MonoBehaviour
{
    public delegate void OnCellWillAppear(UITableViewCell cell);

    public bool reloadOnStart = true;
    public event OnCellWillAppear eventCellWillAppear;

    public UITableViewDataSource Datasource { get; set; }
    public UITableViewDelegate Delegate { get; set; }

    /// <summary>
    /// cellTops[i] is the sum of the heights of rows before i; with heights 100, 150 and 80 it
    /// holds 0, 100 and 250, and contentHeight is 330.
    /// </summary>
    List<float> cellTops = new List<float>();
    float contentHeight = 0f;
    List<UITableViewCell> visibleCells = new List<UITableViewCell>();
    List<UITableViewCell> reusableCells = new List<UITableViewCell>();
    /// <summary>
    /// These bounds only apply once SetLImitedRange has set limited; until then ClampToLimit
    /// returns at once.
    /// </summary>
    float limitMin = -1f;
    float limitMax = -1f;
    bool limited = false;
    ScrollRect scrollRect;
    RectTransform rectTransform;

    public ScrollRect ScrollRect
    {
        get
        {
            // Looked up on first use, so callers reach the ScrollRect even before this component's
            // Start has run.
            if (scrollRect == null)
            {
                scrollRect = GetComponent<ScrollRect>();
            }
            return scrollRect;
        }
    }

    public RectTransform RectTransform
    {
        get
        {
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }
            return rectTransform;
        }
    }

    void Start()
    {
        ScrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        if (reloadOnStart)
        {
            ReloadData();
        }
    }

    void OnDestroy()
    {
        if (ScrollRect != null)
        {
            ScrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
        }
    }

    public void ReloadData()
    {
        // Visible cells return to the pool before the tops are rebuilt, so CellForIndex during the
        // following layout can reuse them under new indexes.
        for (int i = visibleCells.Count - 1; i >= 0; i--)
        {
            Recycle(visibleCells[i]);
        }
        visibleCells.Clear();

        cellTops.Clear();
        contentHeight = 0f;
        // With no data source the count is 0. With no delegate every row is 0 high, so all tops
        // are 0 and no row passes InView at offset 0.
        int count = Datasource != null ? (int)Datasource.NumberOfCells(this) : 0;
        for (int i = 0; i < count; i++)
        {
            cellTops.Add(contentHeight);
            contentHeight += Delegate != null ? Delegate.HeightForIndex(this, i) : 0f;
        }

        RectTransform content = ScrollRect.content;
        // Only the height is replaced; the content keeps its current width.
        content.sizeDelta = new Vector2(content.sizeDelta.x, contentHeight);
        LayoutCells();
    }

    public UITableViewCell DequeueReusableCell()
    {
        // Cells are matched by the empty identifier, so only pooled cells whose identifier is
        // empty are reused here.
        return DequeueReusableCellWithIdentifier(string.Empty);
    }

    public UITableViewCell DequeueReusableCellWithIdentifier(string identifier)
    {
        for (int i = 0; i < reusableCells.Count; i++)
        {
            UITableViewCell cell = reusableCells[i];
            // The first match in pool order wins. It is reactivated because Recycle deactivated
            // it, and null means the caller must instantiate a new cell.
            if (cell.identifier == identifier)
            {
                reusableCells.RemoveAt(i);
                cell.gameObject.SetActive(true);
                return cell;
            }
        }
        return null;
    }

    public UITableViewCell CellAtIndex(int index)
    {
        foreach (UITableViewCell cell in visibleCells)
        {
            if (cell.index == index)
            {
                return cell;
            }
        }
        return null;
    }

    public List<UITableViewCell> GetVisibleCells()
    {
        // This is a copy, so callers can hold it while the table later recycles or adds cells.
        return new List<UITableViewCell>(visibleCells);
    }

    public UITableViewCell HeadCellInSight()
    {
        return visibleCells.Count > 0 ? visibleCells[0] : null;
    }

    public UITableViewCell TailCellInSight()
    {
        return visibleCells.Count > 0 ? visibleCells[visibleCells.Count - 1] : null;
    }

    public Vector2 GetOffset()
    {
        return ScrollRect.content.anchoredPosition;
    }

    /// <summary>
    /// From the data source's heights, so it holds before the first reload too: the map asks for
    /// it when it sets itself as the data source, before the table's Start has reloaded.
    /// </summary>
    public Vector2 MaxOffset()
    {
        float height = 0f;
        int count = Datasource != null ? (int)Datasource.NumberOfCells(this) : 0;
        for (int i = 0; i < count; i++)
        {
            height += Delegate != null ? Delegate.HeightForIndex(this, i) : 0f;
        }
        // Rows totalling 900 in a 600-high view give a maximum y of 300, and a list shorter than
        // the view gives 0.
        return new Vector2(0f, Mathf.Max(0f, height - RectTransform.rect.height));
    }

    public Vector2 OffsetAtIndex(int index)
    {
        // Any index out of range, including every index before the first reload, maps to offset 0.
        return new Vector2(0f, index >= 0 && index < cellTops.Count ? cellTops[index] : 0f);
    }

    public void ScrollToOffset(Vector2 offset)
    {
        // Stopping the movement cancels any inertia, so the ScrollRect does not keep moving from
        // the old position after the jump.
        ScrollRect.StopMovement();
        ScrollRect.content.anchoredPosition = offset;
        LayoutCells();
    }

    public void ScrollToIndex(int index)
    {
        Vector2 offset = OffsetAtIndex(index);
        // The clamp stops a jump to one of the last rows from pushing the content past its end.
        offset.y = Mathf.Min(offset.y, MaxOffset().y);
        ScrollToOffset(offset);
    }

    /// <summary>
    /// Keeps the offset at or above min; a negative max means no upper bound.
    /// </summary>
    public void SetLImitedRange(float min, float max)
    {
        limitMin = min;
        limitMax = max;
        limited = true;
        ClampToLimit();
    }

    void OnScrollValueChanged(Vector2 value)
    {
        ClampToLimit();
        LayoutCells();
        if (Delegate != null)
        {
            Delegate.OnScrollChanged(GetOffset());
        }
    }

    void ClampToLimit()
    {
        if (!limited)
        {
            return;
        }
        RectTransform content = ScrollRect.content;
        Vector2 pos = content.anchoredPosition;
        // With min 0 and max 500, y -20 becomes 0 and y 620 becomes 500. The content is written
        // only when y changed.
        float y = Mathf.Max(pos.y, limitMin);
        if (limitMax >= 0f)
        {
            y = Mathf.Min(y, limitMax);
        }
        if (y != pos.y)
        {
            content.anchoredPosition = new Vector2(pos.x, y);
        }
    }

    /// <summary>
    /// Recycles the cells that left the view and asks the data source for the ones that entered.
    /// </summary>
    void LayoutCells()
    {
        float top = GetOffset().y;
        float bottom = top + RectTransform.rect.height;

        // The loop runs backwards so RemoveAt does not skip a cell. It also drops cells whose
        // index is past a list that a reload shortened.
        for (int i = visibleCells.Count - 1; i >= 0; i--)
        {
            UITableViewCell cell = visibleCells[i];
            if (cell.index >= cellTops.Count || !InView(cell.index, top, bottom))
            {
                visibleCells.RemoveAt(i);
                Recycle(cell);
            }
        }

        for (int i = 0; i < cellTops.Count; i++)
        {
            if (InView(i, top, bottom) && CellAtIndex(i) == null)
            {
                ShowCell(i);
            }
        }
        // The sort keeps visibleCells in index order, so HeadCellInSight and TailCellInSight
        // return the top and bottom rows.
        visibleCells.Sort((a, b) => a.index.CompareTo(b.index));
    }

    bool InView(int index, float top, float bottom)
    {
        float cellTop = cellTops[index];
        float cellBottom = index + 1 < cellTops.Count ? cellTops[index + 1] : contentHeight;
        // The comparisons are strict. With a view of 250 to 850, a row spanning 100 to 250 is out
        // and a row spanning 250 to 330 is in.
        return cellBottom > top && cellTop < bottom;
    }

    void ShowCell(int index)
    {
        UITableViewCell cell = Datasource.CellForIndex(this, index);
        if (cell == null)
        {
            // A null cell leaves the row empty; the next layout asks for it again because
            // CellAtIndex still finds nothing.
            return;
        }
        cell.index = index;
        RectTransform rc = cell.rcTransform;
        rc.SetParent(ScrollRect.content, false);
        // A top-centre anchor with a top pivot means a y of -cellTops[index] places the row's top
        // edge that far below the content's top.
        rc.anchorMin = new Vector2(0.5f, 1f);
        rc.anchorMax = new Vector2(0.5f, 1f);
        rc.pivot = new Vector2(0.5f, 1f);
        rc.anchoredPosition = new Vector2(0f, -cellTops[index]);
        if (eventCellWillAppear != null)
        {
            // The event fires after positioning, before the cell is counted as visible.
            eventCellWillAppear(cell);
        }
        visibleCells.Add(cell);
    }

    void Recycle(UITableViewCell cell)
    {
        // Pooled cells stay parented to the content and are only hidden.
        cell.gameObject.SetActive(false);
        reusableCells.Add(cell);
    }
}

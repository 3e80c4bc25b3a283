/*
 * Shows a scrollable score ranking and animates the player's own entry from an old rank to the new
 * one. Setting RanksData finds the player's row, computes scroll thresholds and places a floating
 * copy of that row (topCell); Rank supplies the old rank. Both must be set before Start, which
 * scrolls the table and then prepares the animation in OnEnterAnimationFinish. Update accelerates
 * the table scroll and the floating row toward their targets each frame. Afterwards,
 * OnScrollChanged pins the floating row to the top or bottom edge while the real row is out of
 * view.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LevelScoreRanking : MonoBehaviour, UITableViewDelegate, UITableViewDataSource
{
    public UITableView tableview;
    public GameObject prefabCell;

    SaRank[] ranksData;
    /// <summary>
    /// The player's previous rank; OnEnterAnimationFinish treats 0 as last place.
    /// </summary>
    int rank;
    /// <summary>
    /// The player's row in ranksData, or -1 when the player is not listed.
    /// </summary>
    int selfIndex = -1;

    /// <summary>
    /// Set in OnEnterAnimationFinish: +1 when the new rank number is smaller than the old one (the
    /// player climbed), -1 when it is larger. It gives the sign of both the scroll and the
    /// floating-row motion.
    /// </summary>
    int dir = 1;
    /// <summary>
    /// dt accumulates time since the animation began and drives acceleration; inter limits scroll
    /// steps to about one per 0.033 s.
    /// </summary>
    float dt, inter;
    float speed;
    public float minSpeed = 10f;
    public float maxSpeed = 20f;
    public float accSpeed = 4f;

    /// <summary>
    /// Distance from the target below which accSpeed flips sign to brake.
    /// </summary>
    public float daccDistance = 374.5f;
    /// <summary>
    /// The floating row moves this many times faster than the scroll.
    /// </summary>
    public float multipleSpeed = 1.5f;

    Vector2 targetPos = Vector2.zero;
    bool scrolling,moving;

    Vector2 offset = Vector2.zero;
    bool animateDone;
    public bool bDoScorll = true;
    /// <summary>
    /// Scroll offsets past which the player's real row leaves the top or bottom of the view; set by
    /// UpdateSelfPos.
    /// </summary>
    float topY, bottomY;

    /// <summary>
    /// Resting y of the floating row at the bottom edge: minus the view height plus one row height.
    /// </summary>
    float by;
    bool up;
    RankingCell topCell;
    RectTransform rcTopCell;

    /// <summary>
    /// The player's rank in the new data, or the list length (1 with no data) when the player is
    /// absent.
    /// </summary>
    int newRank;

    #region Mono
    void Awake()
    {
        speed = minSpeed;

        // The floating row is parented to the table but not dequeued, so it sits apart from the
        // reused cells.
        var cell = Instantiate(prefabCell, tableview.transform) as GameObject;
        topCell = cell.GetComponent<RankingCell>();
        rcTopCell = topCell.GetComponent<RectTransform>();

        tableview.Delegate = this;
        tableview.Datasource = this;
        // Reload is left to Start, so the table can scroll to its start row before the first
        // reload.
        tableview.reloadOnStart = false;
    }

    void Start()
    {
        // No floating row when the player is absent or scrolling is disabled.
        if (selfIndex == -1 || !bDoScorll)
            topCell.gameObject.SetActive(false);

        // When the rank changed, start at the old rank's row so the animation can travel to the
        // new one; otherwise go straight to the player's row.
        if (rank > 0 && bDoScorll && newRank != rank)
        {
            tableview.ScrollToIndex(rank - 1);
        }
        else if (selfIndex >= 0 && selfIndex < ranksData.Length)
        {
            tableview.ScrollToIndex(selfIndex);                 
        }
        tableview.ReloadData();
        // Called directly, so the animation setup runs right after the first reload.
        OnEnterAnimationFinish();
    }

    public void ReloadData()
    {
        tableview.ReloadData();
    }

    void OnEnterAnimationFinish()
    {
        if (selfIndex != -1 && bDoScorll)
        {
            // An unknown old rank counts as last place; with 50 entries it becomes 50.
            if (rank == 0)
                rank = ranksData.Length;

            int start = ranksData[selfIndex].rank;
            if (rank != start)
            {
                moving = true;
                dir = start > rank ? -1 : 1;

                var cell = tableview.CellAtIndex(selfIndex) as UITableViewCell;
                if (null != cell)
                {
                    // The cell's position in view space. Scrolling is needed only when the
                    // player's cell is within one row height of the view's top, or when the cell
                    // is not built at all.
                    float pos = cell.rcTransform.anchoredPosition.y + tableview.ScrollRect.content.anchoredPosition.y;
                    if (Mathf.Abs(pos) < cell.rcTransform.sizeDelta.y)
                    {
                        scrolling = true;
                    }
                }
                else
                {
                    scrolling = true;
                }

                if (scrolling)
                {
                    targetPos = tableview.OffsetAtIndex(selfIndex);
                    // The target offset centres the player's row: the row offset minus half the
                    // view height. It is clamped to 0 when climbing and to MaxOffset when
                    // dropping. A row offset of 2080 in an 800-high view gives 1680.
                    float y = targetPos.y - tableview.RectTransform.sizeDelta.y / 2f;
                    if (dir > 0)
                    {
                        if (y < 0)
                            y = 0;
                    }
                    else if (dir < 0)
                    {
                        if (y > tableview.MaxOffset().y)
                            y = tableview.MaxOffset().y;
                    }

                    targetPos = new Vector2(targetPos.x, y);
                }
            }
            else
            {
                topCell.gameObject.SetActive(false);
            }
        }

        // When nothing animates, OnScrollChanged takes over at once.
        animateDone = !moving && !scrolling;
    }

    void UpdateSelfIndex()
    {
        if (null != ranksData)
        {
            // A logged-in player is matched by uid, otherwise by the local UserId.
            string userId = SaFBData.Current.Account.UserId;
            if (SaFBData.Current.IsLogin())
            {
                userId = SaFBData.Current.Account.uid;
            }

            for (int i = 0; i < ranksData.Length; i++)
            {
                if (!userId.Equals(ranksData[i].uid))
                    continue;

                // The first match wins; newRank comes from that entry.
                selfIndex = i;
                newRank = ranksData[i].rank;
                return;
            }
        }

        // Not found: newRank becomes the list length (1 with no data) and selfIndex becomes -1.
        newRank = ranksData != null ? ranksData.Length : 1;
        selfIndex = -1;
    }

    void UpdateSelfPos()
    {
        if (selfIndex == -1)
            return;

        // topY is the row's top offset; bottomY is the offset where the row leaves the bottom
        // edge. With 104 px rows, an 800 px view (floor 7, ceil 8) and selfIndex 10, bottomY is
        // (10 - 7) * 104 + (832 - 800) = 344.
        float height = HeightForIndex(tableview, selfIndex);
        float h = tableview.RectTransform.sizeDelta.y;
        int floor = Mathf.FloorToInt(h / height);
        int ceil = Mathf.CeilToInt(h / height);
        if (ceil == floor)
        {
            bottomY = h + (selfIndex - ceil) * height;
        }
        else
        {
            bottomY = ((selfIndex - floor) * height + (ceil * height - h));
        }
        topY = selfIndex * height;
    }

    public int Rank
    {
        set { rank = value; } 
    }

    public SaRank[] RanksData
    {
        set
        {
            // Only a different array triggers the recalculation.
            if (ranksData != value)
            {
                ranksData = value;
                UpdateSelfIndex();
                UpdateSelfPos();

                if (selfIndex != -1)
                {
                    // The floating row starts at the bottom edge (by) and shows the player's
                    // entry.
                    var height = HeightForIndex(tableview, selfIndex);
                    by = -tableview.RectTransform.sizeDelta.y + height;
                    topCell.rcTransform.anchoredPosition = new Vector2(0, by);
                    topCell.SetData(ref ranksData[selfIndex]);
                }
            }
        }
    }

    void Update()
    {
        if (scrolling || moving)
        {
            // dt keeps growing over the animation, so speed rises with the square of elapsed time.
            // It is clamped to minSpeed–maxSpeed, and the same term slows it once accSpeed turns
            // negative.
            dt += Time.deltaTime;
            speed += accSpeed * dt * dt;
            if (speed > maxSpeed)
            {
                speed = maxSpeed;
            }
            else if (speed < minSpeed)
            {
                speed = minSpeed;
            }

            if (scrolling)
            {
                inter += Time.deltaTime;
                // A scroll step happens at most about every 0.033 s; each step is sized by the
                // accumulated dt.
                if (inter > 0.033f)
                {
                    inter = 0;
                    var off = tableview.GetOffset();

                    float y = off.y - speed * dt * dir;
                    // Overshoot test by direction; once the target is passed, snap to it and stop
                    // scrolling.
                    if((dir > 0 && y <= targetPos.y )|| (dir < 0 && y >= targetPos.y))
                    {
                        scrolling = false;
                        tableview.ScrollToOffset(targetPos);
                    }
                    else
                    {
                        tableview.ScrollToOffset(new Vector2(off.x, y));
                        // Within daccDistance of the target, accSpeed flips once to negative so
                        // later frames decelerate, still floored at minSpeed.
                        if (accSpeed > 0 && Mathf.Abs(y - targetPos.y) < daccDistance)
                        {
                            accSpeed = -accSpeed;
                        }
                    }
                }
            }

            if (moving)
            {
                var cell = tableview.CellAtIndex(selfIndex);
                float y = rcTopCell.anchoredPosition.y + speed * multipleSpeed * dir * dt;
                if(null != cell)
                {
                    float cy = cell.rcTransform.anchoredPosition.y + tableview.ScrollRect.content.anchoredPosition.y;
                    // Once the floating row reaches the real cell's on-screen y it stays there; it
                    // hides only after scrolling has finished.
                    if ((dir > 0 && y > cy) || (dir < 0 && y < cy))
                    {
                        y = cy;
                        if (!scrolling)
                        {
                            moving = false;
                            animateDone = true;
                            topCell.gameObject.SetActive(false);
                        }
                    }
                }

                // Clamped to the view: moving up it cannot pass the top (y = 0), and moving down
                // it cannot go below by.
                if (dir > 0)
                {
                    if (y < 0)
                        rcTopCell.anchoredPosition = new Vector2(rcTopCell.anchoredPosition.x, y);
                    else if(rcTopCell.anchoredPosition.y != 0)
                        rcTopCell.anchoredPosition = new Vector2(rcTopCell.anchoredPosition.x, 0);
                }
                else
                {
                    if (y > by)
                        rcTopCell.anchoredPosition = new Vector2(rcTopCell.anchoredPosition.x, y);
                    else if(by != rcTopCell.anchoredPosition.y)
                        rcTopCell.anchoredPosition = new Vector2(rcTopCell.anchoredPosition.x, by);
                }
            }
        }
    }

    public void OnScrollChanged(Vector2 pos)
    {
        if (animateDone && selfIndex != -1)
        {
            // Direction comes from comparing with the previous offset.
            up = pos.y > offset.y;
            offset = pos;

            // Show the floating row once the real one has scrolled out. It is pinned at the top
            // when scrolling up past topY, or at the bottom when scrolling down below bottomY. The
            // bottom spot is the parent's height less one row, with a 30 px margin.
            if ((up && pos.y > topY) ||(!up && pos.y < bottomY))
            {                
                if (!topCell.gameObject.activeSelf)
                {
                    topCell.gameObject.SetActive(true);
                    var x = topCell.rcTransform.anchoredPosition.x;
                    if (up)
                    {
                        topCell.rcTransform.anchoredPosition = new Vector2(x, 0f);
                    }
                    else
                    {
                        var rc = tableview.transform.parent as RectTransform;
                        topCell.rcTransform.anchoredPosition = new Vector2(x, -rc.sizeDelta.y + topCell.rcTransform.sizeDelta.y - 30f);
                    }
                }
            }
            else if((!up && (pos.y < topY || Mathf.Abs(pos.y-topY) < 1f)) ||(up && pos.y > bottomY))
            {
                // Hide it again once the real row is back in view.
                topCell.gameObject.SetActive(false);
            }

        }
    }
    #endregion

    #region UITableView DataSource

    public float HeightForIndex(UITableView tableview, int index)
    {
        return 104f;
    }

    public UInt32 NumberOfCells(UITableView tableview)
    {
        if(null == ranksData)
        {
            return 0;
        }

        return (UInt32)ranksData.Length;
    }

    public UITableViewCell CellForIndex(UITableView tableview, int index)
    {
        // Reuses a dequeued RankingCell when one is available, else instantiates the prefab.
        var cell = tableview.DequeueReusableCell() as RankingCell;
        if(null == cell)
        {
            var go = Instantiate(prefabCell) as GameObject;
            cell = go.GetComponent<RankingCell>();
        }

        cell.SetData(ref ranksData[index]);
        return cell;
    }
    #endregion
}

/*
 * Shows a tabbed leaderboard dialog that is its UITableView's delegate and data source. Each tab
 * object carries an ILeaderboard that supplies cell heights, cell instances and retries, and the
 * current tab's board serves every table call. Setting RanksData from outside finds the player's
 * row again and reloads the table. While scrolling, a pinned copy of the player's row appears at
 * the top or bottom edge once that row leaves the view, and hides when it returns. Status drives a
 * loading, empty or error overlay, and the side menu is hidden from Start until OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Ixberex;

public class Leaderboard : SaDialog, UITableViewDelegate, UITableViewDataSource
{
    public UITabs uitabs;

    public UITableView tableview;

    /// <summary>
    /// Passed as the max to crown cells, so an unranked crown entry can be labelled "&gt;300".
    /// </summary>
    public const int maxCrownRanks = 300;

    public GameObject[] leaderboardGo;

    private ILeaderboard[] leaderboards;
    /// <summary>
    /// One pinned self cell per tab, created lazily by GetSelfCell, indexed like leaderboardGo.
    /// </summary>
    private LeaderboardCell[] cellSelf;

    /// <summary>
    /// Used directly as an index into leaderboards and cellSelf, so tab order must match
    /// leaderboardGo.
    /// </summary>
    private int tabIndex = 0;

    /// <summary>
    /// Scroll direction from the last scroll event: true when y grew.
    /// </summary>
    private bool up = false;
    /// <summary>
    /// Scroll offsets where the player's row top leaves the view (topY) and where its bottom
    /// reaches the view's lower edge (bottomY).
    /// </summary>
    private float topY;
    private float bottomY;

    private LeaderboardStatus status = LeaderboardStatus.Loading;

    private SaRank[] ranksData = null;

    /// <summary>
    /// Zero-based row of the player in ranksData, or -1 when absent.
    /// </summary>
    private int selfIndex = -1;

    private Vector2 offset = Vector2.zero;

    public BgAnimation bgAnimation;

    public GameObject statusGo;
    public Text statusText;
    public int TabIndex
    {
        get
        {
            return this.tabIndex;
        }
        set
        {
            this.tabIndex = value;
        }
    }

    public SaRank[] RanksData
    {
        set
        {
            // This is a reference comparison: assigning the same array again doesn't reload, so
            // changes made inside the array need a new array to show.
            if (this.ranksData != value)
            {
                this.ranksData = value;
                this.OnReloadData();
            }
        }

        get
        {
            return ranksData;
        }
    }

    public LeaderboardStatus Status
    {
        get
        {
            return status;
        }

        set
        {
            // Only real changes refresh the overlay, so Start calls StatusChanged directly to show
            // the initial Loading text.
            if (this.status != value)
            {
                this.status = value;
                this.StatusChanged();
            }
        }
    }

    public LeaderboardCrown CrownLeaderboard
    {
        get
        {
            // Linear search by identifier that returns null when no board matches; the cast fails
            // if a "crown" board has another type.
            for (int i = 0; i < this.leaderboards.Length; ++i)
            {
                if (this.leaderboards[i].CellIdentifier() == "crown")
                {
                    return (LeaderboardCrown)this.leaderboards[i];
                }
            }
            return null;
        }
    }

    public LeaderboardFriends FriendsLeaderboard
    {
        get
        {
            for (int i = 0; i < this.leaderboards.Length; ++i)
            {
                if (this.leaderboards[i].CellIdentifier() == "friends")
                {
                    return (LeaderboardFriends)this.leaderboards[i];
                }
            }
            return null;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        this.cellSelf = new LeaderboardCell[this.leaderboardGo.Length];
        this.leaderboards = new ILeaderboard[this.leaderboardGo.Length];

        for (int i = 0; i < this.leaderboardGo.Length; ++i)
        {
            this.cellSelf[i] = null;
            var itf = this.leaderboardGo[i].GetComponent<ILeaderboard>();
            this.leaderboards[i] = itf;
        }

        tableview.Delegate = this;
        tableview.Datasource = this;

        // When the Facebook config flag is 0, the second tab is hidden.
        if(SaGameConfig.GetISFBOpen()==0){
            this.uitabs.tabs[1].gameObject.SetActive(false);
        }
    }

    protected override void Start()
    {
        TSingleton<Ixberex.EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_SIDE_MENU);
        base.Start();
        
        SaUIMgr.Current.PlayPoPSound();
        this.StatusChanged();
        // The starting tab comes from TabIndex, which can be set before Start runs.
        this.uitabs.InitTabIndex = this.tabIndex;
        this.uitabs.eventTab += this.OnTabChanged;
    }

    protected  override void OnDestroy()
    {
        base.OnDestroy() ;
        TSingleton<Ixberex.EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_SIDE_MENU);
    }

    public void OnTabChanged(int index)
    {
        SaSFX.Current.PlayButtonSound();
        // No reload happens here; the table shows data for the new tab only when RanksData is next
        // assigned.
        if (this.tabIndex != index)
        {
            this.tabIndex = index;
        }
    }

    public void OnClose()
    {
        SaUIMgr.Current.PlayCloseSound();

        bgAnimation.finishCall = this.OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation();
    }

    public void OnRetry()
    {
        if (this.status == LeaderboardStatus.Error)
        {
            // Retries only from the error state, using the current tab's board.
            ILeaderboard board = this.leaderboards[this.tabIndex];
            board.Retry();
        }
    }

    private void OnReloadData()
    {
        // Order matters: the old pinned cell is hidden, the player's row is found, thresholds are
        // computed from it, and then the table reloads.
        this.HideSelf();
        this.UpdateSelfIndex();
        this.UpdateSelfPos();
        this.tableview.ReloadData();
    }

    private string GetSelfUid()
    {
        ILeaderboard board = this.leaderboards[this.tabIndex];
        string identifier = board.CellIdentifier();
        // The friends tab matches on the Facebook uid; every other tab matches on UserId.
        if ("friends".Equals(identifier))
        {
            return SaFBData.Current.Account.uid;
        }
        else
        {
            return SaFBData.Current.Account.UserId;
        }
    }

    private void UpdateSelfIndex()
    {
        if (this.ranksData != null)
        {
            string selfUid = this.GetSelfUid();
            for (int i = 0; i < this.ranksData.Length; ++i)
            {
                if (selfUid.Equals(this.ranksData[i].uid))
                {
                    // The first match wins.
                    this.selfIndex = i;
                    return;
                }
            }
        }

        this.selfIndex = -1;

    }

    private void UpdateSelfPos()
    {
        // When the player is absent, the old thresholds are left as they were but are unused.
        if (this.selfIndex == -1) return;
        {
            //计算单个cell高度
            ILeaderboard board = this.leaderboards[this.tabIndex];
            float height = board.CellHeightForIndex(this.tableview, this.selfIndex);

            //计算tableview的高度
            float hTv = this.tableview.RectTransform.sizeDelta.y;
            // Every row is treated as having the player's row height. Both branches give
            // (selfIndex+1)*height - hTv, because numCell equals numFloor+1 in the second.
            // Example: with hTv 500, height 120 and selfIndex 10, bottomY is 6*120+100 = 820 and
            // topY is 1200.
            int numFloor = Mathf.FloorToInt(hTv / height);
            int numCell = Mathf.CeilToInt(hTv / height);
            if (numCell == numFloor)
            {
                this.bottomY = (this.selfIndex + 1) * height - hTv;
            }
            else
            {
                this.bottomY = (this.selfIndex - numFloor) * height + (numCell * height - hTv);
            }
            this.topY = this.selfIndex * height;
        }
    }

    private LeaderboardCell GetSelfCell(bool up)
    {
        LeaderboardCell cell = this.cellSelf[this.tabIndex];
        // The pinned cell is parented to the table view's parent, so it stays fixed instead of
        // scrolling with content.
        RectTransform rcTV = this.tableview.transform.parent as RectTransform;
        if (null == cell)
        {
            
            ILeaderboard board = this.leaderboards[this.tabIndex];

            cell = board.InstantiateLeaderboardCell();

            cell.identifier = board.CellIdentifier();

            cell.rcTransform.SetParent(rcTV, false);

            this.cellSelf[this.tabIndex] = cell;

        }

        float x = cell.rcTransform.anchoredPosition.x;
        // Up pins the cell at y 0; otherwise at minus the parent height plus the cell height, e.g.
        // a 600 parent and a 100 cell give -500.
        if(up)
        { 
            cell.rcTransform.anchoredPosition = new Vector2(x, 0);
        }
        else
        { 
            cell.rcTransform.anchoredPosition = new Vector2(x, -rcTV.sizeDelta.y + cell.rcTransform.sizeDelta.y);
        }
        return cell;
    }

    private void ShowSelf(bool up)
    {
        if (this.selfIndex != -1)
        {
            // Only the current tab's pinned cell is shown and moved into place; the others are
            // hidden.
            for (int i = 0; i < this.cellSelf.Length; ++i)
            {
                if (i != this.tabIndex)
                {
                    if (null != this.cellSelf[i])
                    {
                        this.cellSelf[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    this.GetSelfCell(up).gameObject.SetActive(true);
                }
            }
            // By this point GetSelfCell has created the current tab's cell, so the entry is
            // non-null.
            SetCellData(cellSelf[this.tabIndex], ref this.ranksData[this.selfIndex]);
        }
        else
        {
            this.HideSelf();
        }
    }

    private void HideSelf()
    {
        for (int i = 0; i < this.cellSelf.Length; ++i)
        {
            if (null != this.cellSelf[i])
            {
                this.cellSelf[i].gameObject.SetActive(false);
            }
        }
    }

    void OnExitAnimationFinish()
    {
        this.Dismiss("cancel");
    }

    private void StatusChanged()
    {
        if (this.status == LeaderboardStatus.Loading)
        {
            this.statusGo.SetActive(true);
            this.statusText.text = I2.Loc.ScriptLocalization.Get("Loading");
        }
        else if (this.status == LeaderboardStatus.Empty)
        {
            this.statusGo.SetActive(true);
            this.statusText.text = I2.Loc.ScriptLocalization.Get("No data");
        }
        else if (this.status == LeaderboardStatus.Error)
        {
            this.statusGo.SetActive(true);
            this.statusText.text = I2.Loc.ScriptLocalization.Get("Click me to retry") ;
        }
        else
        {
            this.statusGo.SetActive(false);
        }
    }

    void UITableViewDelegate.OnScrollChanged(Vector2 pos)
    {
        this.up = pos.y > offset.y;
        this.offset = pos;

        if (this.selfIndex != -1)
        {
            // Moving up past topY, or down below bottomY, means the player's row has left the view
            // on that side, so the pinned copy is shown.
            if (up && pos.y > topY || !up && pos.y < bottomY)
            {
                if (null == this.cellSelf[this.tabIndex])
                {
                    ShowSelf(this.up);
                }
                else
                {
                    // GetSelfCell also moves an already-created cell to the edge for the current
                    // direction before the active check.
                    if(!this.GetSelfCell(up).gameObject.activeSelf)
                    {
                        this.cellSelf[this.tabIndex].gameObject.SetActive(true);
                        SetCellData(cellSelf[this.tabIndex], ref this.ranksData[this.selfIndex]);
                    }
                }
            }
            else if ((!up && (pos.y < topY || Mathf.Abs(pos.y - topY) < 1.0f)) || (up && pos.y > bottomY))
            {
                this.HideSelf();
            }
        }
    }

    float UITableViewDelegate.HeightForIndex(UITableView tableview, int index)
    {
        ILeaderboard board = this.leaderboards[this.tabIndex];
        return board.CellHeightForIndex(tableview, index);
    }

    uint UITableViewDataSource.NumberOfCells(UITableView tableview)
    {
        // Until RanksData is set, the table has no rows.
        if (this.ranksData == null) return 0;
        return (uint)this.ranksData.Length;
    }

    UITableViewCell UITableViewDataSource.CellForIndex(UITableView tableview, int index)
    {

        ILeaderboard board = this.leaderboards[this.tabIndex];

        string identifier = board.CellIdentifier();

        // A reusable cell with the same identifier is taken from the table first; a new one is
        // created only when none is queued.
        LeaderboardCell cell = (LeaderboardCell)tableview.DequeueReusableCellWithIdentifier(identifier);

        if (null == cell)
        {
            cell = board.InstantiateLeaderboardCell();
            cell.identifier = identifier;
        }

        SetCellData(cell, ref this.ranksData[index]);

        return cell;

    }

    private void SetCellData(LeaderboardCell cell, ref SaRank data)
    {

        // Crown cells always get 300 as the max; friends and other cells get the list length, e.g.
        // ">25" for an unranked entry in 25 rows.
        if ("crown".Equals(cell.identifier))
        {
            LeaderboardCrownCell ccell = (LeaderboardCrownCell)cell;
            ccell.SetData(ref data, Leaderboard.maxCrownRanks);
        }
        else if ("friends".Equals(cell.identifier))
        {
            LeaderboardFriendsCell fcell = (LeaderboardFriendsCell)cell;
            fcell.SetData(ref data, this.ranksData.Length);
        }
        else
        {
            cell.SetData(ref data, this.ranksData.Length);
        }

    }
}

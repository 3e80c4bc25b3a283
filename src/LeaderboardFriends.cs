/*
 * Drives the friends tab of the shared Leaderboard, which needs a login; when logged out it clears
 * the board and shows the connect prompt instead. Start, tab changes, Retry and successful logins
 * all lead to UpdateData. UpdateData either reuses cached friend ranks or marks the board Loading
 * and requests them from SaFBData. OnFriendLeaderBoard caches the reply and applies it only while
 * this tab is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardFriends : MonoBehaviour, ILeaderboard {

    public Leaderboard leaderboard;
    public GameObject prefabCell;
    public GameObject darkGo;
    public GameObject connectFB;
    SaRank[] ranksData;
    /// <summary>
    /// Defaults to the second tab; it is compared with the selected tab before any leaderboard
    /// update.
    /// </summary>
    public int tabIndex = 1;
    

    #region UITableView DataSource
    public string CellIdentifier()
    {
        return "friends";
    }

    public LeaderboardCell InstantiateLeaderboardCell()
    {
        var go = Instantiate(prefabCell) as GameObject;
        var cell = go.GetComponent<LeaderboardFriendsCell>();
        return cell;
    }

    public float CellHeightForIndex(UITableView tableview, int index)
    {
        return 107f;
    }


    public void Retry()
    {
        UpdateData(leaderboard.uitabs.TabIndex);
    }
    #endregion

    #region ILeaderboard
    public SaRank[] RanksData
    {
        get { return ranksData; }
        set
        {
            if (ranksData != value)
            {
                ranksData = value;
            }
        }
    }
    #endregion

    #region Mono
    void Start()
    {
        leaderboard.uitabs.eventTab += OnTabChanged;
        SaFBData.Current.eventLoginAccount += OnLoginFacebook;
        UpdateData(leaderboard.uitabs.TabIndex);
    }

    void OnDestroy()
    {
        if (null != SaFBData.Current)
        {
            SaFBData.Current.eventLoginAccount -= OnLoginFacebook;
            SaFBData.Current.eventFriendLeaderBoard -= OnFriendLeaderBoard;
        }
    }
    #endregion

    void OnLoginFacebook(bool success)
    {
        // Failed logins are ignored, so the connect prompt stays up.
        if(success)
            UpdateData(leaderboard.uitabs.TabIndex);
    }

    void OnFriendLeaderBoard(SaRank[] ranks)
    {
        // Cached before the tab check, so returning to this tab reuses the reply without a new
        // request.
        ranksData = ranks;
        if (tabIndex != leaderboard.uitabs.TabIndex)
            return;

        leaderboard.RanksData = ranks;
        // null marks a failed request; an empty array means no friend scores.
        if (ranks == null)
            leaderboard.Status = LeaderboardStatus.Error;
        else if (ranks.Length == 0)
            leaderboard.Status = LeaderboardStatus.Empty;
        else
            leaderboard.Status = LeaderboardStatus.None;
    }

    void OnTabChanged(int index)
    {
        UpdateData(index);
    }

    void UpdateData(int index)
    {
        UpdateUI(index);
        if (tabIndex != index)
            return;

        if (!SaFBData.Current.IsLogin())
        {
            // Status None with no ranks leaves the board empty while UpdateUI shows the connect
            // prompt.
            leaderboard.Status = LeaderboardStatus.None;
            leaderboard.RanksData = null;
            return;
        }

        if (ranksData != null)
        {
            leaderboard.RanksData = ranksData;
            if (ranksData.Length > 0)
                leaderboard.Status = LeaderboardStatus.None;
            else
                leaderboard.Status = LeaderboardStatus.Empty;
        }
        else
        {
            leaderboard.RanksData = null;
            leaderboard.Status = LeaderboardStatus.Loading;
            // Unsubscribing before subscribing keeps a single handler across repeated requests.
            SaFBData.Current.eventFriendLeaderBoard -= OnFriendLeaderBoard;
            SaFBData.Current.eventFriendLeaderBoard += OnFriendLeaderBoard;
            SaFBData.Current.FridendLeaderBoard();
        }
    }

    void UpdateUI(int index)
    {
        darkGo.SetActive(tabIndex != index);
        if (tabIndex != index)
        {
            // The prompt belongs to this tab and is hidden whenever another tab is selected.
            connectFB.SetActive(false);
            return;
        }
        connectFB.SetActive(!SaFBData.Current.IsLogin());
    }
}

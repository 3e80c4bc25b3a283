/*
 * Shows one leaderboard tab that ranks players per chapter, paging from chapter 1 up to the
 * player's highest stage. Start subscribes to tab changes and loads data. UpdateData dims this
 * view when another tab is selected; otherwise it shows the cached ranks or sets Loading and asks
 * SaFBData for them. The reply arrives through an event at OnChapterLeaderBoard, which fills the
 * cache. Paging clears the cache so the next UpdateData fetches the new chapter.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardCrown : MonoBehaviour, ILeaderboard {

    public int tabIndex;
    public Leaderboard leaderboard;
    public GameObject prefabCell;
    public GameObject darkGo;

    public Text title;
    public Button backward;
    public Button forward;

    /// <summary>
    /// Ranks for chapterId: null means not fetched yet, while an empty array means fetched with no
    /// entries.
    /// </summary>
    SaRank[] ranksData;

    private int chapterId = 1;

    #region ILeaderboard
    public int ChapterId
    {
        get { return chapterId;}
        set { chapterId = value; }
    }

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

    #region UITableView DataSource
    public string CellIdentifier()
    {
        return "crown";
    }

    public LeaderboardCell InstantiateLeaderboardCell()
    {
        var go = Instantiate(prefabCell) as GameObject;
        var cell = go.GetComponent<LeaderboardCrownCell>();
        return cell;
    }

    public float CellHeightForIndex(UITableView tableview, int index)
    {
        // Every row has the same fixed height.
        return 107f;
    }

    public void Retry()
    {
        UpdateData(leaderboard.uitabs.TabIndex);
    }
    #endregion

    #region Mono
    void Start()
    {
        // Viewing starts at the highest stage the player has reached.
        chapterId = UIUserDatasMgr.GetMaxStage();
        leaderboard.uitabs.eventTab += OnTabChanged;
        UpdateData(leaderboard.uitabs.TabIndex);
    }

    void OnDestroy()
    {
        if (null != SaFBData.Current)
            SaFBData.Current.eventChapterLeaderBoard -= OnChapterLeaderBoard;
    }
    #endregion

    void OnTabChanged(int index)
    {
        UpdateData(index);
    }

    public void OnBackward()
    {
        SaSFX.Current.PlayButtonSound();
        if (chapterId > 1)
        {
            chapterId--;
            OnChapterChanged();
        }
    }

    public void OnForward()
    {
        SaSFX.Current.PlayButtonSound();
        if (chapterId < UIUserDatasMgr.GetMaxStage())
        {
            chapterId++;
            OnChapterChanged();
        }
    }

    void OnChapterChanged()
    {
        // Both copies are cleared so UpdateData requests the new chapter instead of showing the
        // previous one's ranks.
        ranksData = null;
        leaderboard.RanksData = null;
        UpdateData(leaderboard.uitabs.TabIndex);
    }

    void UpdateData(int index)
    {
        UpdateUI(index);
        if (tabIndex != index)
            return;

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
            // Removing before adding keeps a single subscription however many loads are requested.
            SaFBData.Current.eventChapterLeaderBoard -= OnChapterLeaderBoard;
            SaFBData.Current.eventChapterLeaderBoard += OnChapterLeaderBoard;
            SaFBData.Current.ChapterLeaderBoard(chapterId);
        }
    }

    void OnChapterLeaderBoard(SaRank[] ranks, int chapterId)
    {
        // A reply for a chapter the player has already paged away from is dropped, so it cannot
        // overwrite the current view or the cache.
        if (chapterId != this.chapterId)
            return;

        ranksData = ranks;
        // The cache is filled even when this tab is hidden, so switching back shows the ranks
        // without a new request.
        if (tabIndex != leaderboard.uitabs.TabIndex)
            return;

        leaderboard.RanksData = ranks;
        if (ranks == null)
            leaderboard.Status = LeaderboardStatus.Error;
        else if (ranks.Length == 0)
            leaderboard.Status = LeaderboardStatus.Empty;
        else
            leaderboard.Status = LeaderboardStatus.None;
    }

    void UpdateUI(int index)
    {
        // darkGo covers this view while another tab is selected, and the rest of the UI is then
        // left untouched.
        darkGo.SetActive(tabIndex != index);
        if (tabIndex != index)
            return;

        title.text = string.Format(I2.Loc.ScriptLocalization.Get("Chapter"), chapterId);
        bool bActive,isActive;
        // Backward hides on chapter 1 and forward at the max stage, matching the limits in
        // OnBackward and OnForward; each is toggled only when its state differs.
        bActive = ( chapterId > 1 );
        isActive = backward.gameObject.activeSelf;
        if ( bActive != isActive )
        {
            backward.gameObject.SetActive(bActive);
        }

        bActive = chapterId < UIUserDatasMgr.GetMaxStage();
        isActive = forward.gameObject.activeSelf;
        if (bActive != isActive)
        {
            forward.gameObject.SetActive(bActive);
        }

    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaderboard of the current classic mode and period. Rows come from the activity server's
/// classic leaderboard cache; without a cache they are requested and the loading sign shows until
/// they arrive. Each row shows the coins its rank earns in that period. While the mode is locked
/// (step 1) the lock cover shows the time until it opens.
/// </summary>
public class ClassicRankPanel : MonoBehaviour, UITableViewDataSource, UITableViewDelegate
{
    public UITableView tableView;
    public GameObject rankCellPrefab;
    public GameObject introCellPrefab;
    public GameObject loadingObj;
    public GameObject lockObj;
    public Text lockTimeText;

    [HideInInspector]
    public SaClassicModel classicModel;
    [HideInInspector]
    public int classicStep;
    [HideInInspector]
    public SaRankPeriod rankPeriod;
    [HideInInspector]
    public ClassicModelRes ModelRes;

    private SaRank[] ranks;

    void Awake()
    {
        tableView.Datasource = this;
        tableView.Delegate = this;
    }

    void Start()
    {
        SaActivityMgr.Instance.eventClassicLeaderboard += OnClassicLeaderboard;
    }

    void OnDestroy()
    {
        if (SaActivityMgr.Instance != null)
        {
            SaActivityMgr.Instance.eventClassicLeaderboard -= OnClassicLeaderboard;
        }
    }

    public void ShowLoading(bool show)
    {
        loadingObj.SetActive(show);
    }

    /// <summary>
    /// With request set, a missing leaderboard is asked for from the server.
    /// </summary>
    public void RefreshUI(bool request)
    {
        lockObj.SetActive(classicStep == 1);
        ranks = SaActivityMgr.Instance.GetClassicLeaderboardCache(classicModel, rankPeriod);
        tableView.ReloadData();
        if (request && ranks == null && classicStep != 1)
        {
            ShowLoading(true);
            SaActivityMgr.Instance.ClassicLeaderboard(classicModel, rankPeriod);
        }
    }

    void OnClassicLeaderboard(SaRank[] result, SaClassicModel model, SaRankPeriod period)
    {
        SaActivityMgr.Instance.SetClassicLeaderboardCache(model, period, result);
        if (model == classicModel && period == rankPeriod)
        {
            ShowLoading(false);
            ranks = result;
            tableView.ReloadData();
        }
    }

    public string GetLockTime()
    {
        if (classicModel == SaClassicModel.Time)
        {
            return FormatTime(UITaskClassicTime.Current.GetOpeningRemainTimes());
        }
        return FormatTime(UITaskClassicCollectDrops.Current.GetOpeningRemainTimes());
    }

    public void RefreshTime()
    {
        if (classicStep == 1)
        {
            lockTimeText.text = GetLockTime();
        }
    }

    /// <summary>
    /// HH:MM:SS of whole seconds; a negative time shows as zero.
    /// </summary>
    public static string FormatTime(float seconds)
    {
        int s = Mathf.Max(0, Mathf.FloorToInt(seconds));
        return string.Format("{0:D2}:{1:D2}:{2:D2}", s / 3600, (s % 3600) / 60, s % 60);
    }

    #region UITableViewDataSource UITableViewDelegate

    /// <summary>
    /// An empty leaderboard shows the single intro row.
    /// </summary>
    public uint NumberOfCells(UITableView tableview)
    {
        return ranks == null || ranks.Length == 0 ? 1u : (uint)ranks.Length;
    }

    public UITableViewCell CellForIndex(UITableView tableview, int index)
    {
        if (ranks == null || ranks.Length == 0)
        {
            UITableViewCell intro = tableview.DequeueReusableCellWithIdentifier("Intro");
            if (null == intro)
            {
                intro = Instantiate(introCellPrefab).GetComponent<ClassicRankIntroCell>();
                intro.identifier = "Intro";
            }
            return intro;
        }

        ClassicRankCell cell = tableview.DequeueReusableCellWithIdentifier("Rank") as ClassicRankCell;
        if (null == cell)
        {
            cell = Instantiate(rankCellPrefab).GetComponent<ClassicRankCell>();
            cell.identifier = "Rank";
        }
        SaRank rank = ranks[index];
        cell.SetData(ref rank, ModelRes, ClassicRewardPanel.GetBonus(rankPeriod, rank.rank));
        return cell;
    }

    public float HeightForIndex(UITableView tableview, int index)
    {
        GameObject prefab = ranks == null || ranks.Length == 0 ? introCellPrefab : rankCellPrefab;
        return prefab.GetComponent<RectTransform>().sizeDelta.y;
    }

    public void OnScrollChanged(Vector2 pos)
    {
    }

    #endregion
}

/*
 * Shows the player's friend leaderboard in a dialog. Start hides the pinned self row and asks
 * SaFBData for the friend leaderboard. The response handler unsubscribes on its first call, so
 * only one response is used. It builds one row per rank up to a cap and, if the account's uid
 * appears, fills the pinned self row from that entry. OnDisable also unsubscribes, so a response
 * arriving after the panel is disabled is not handled.
 */
using UnityEngine ;
using UnityEngine.UI ;

public class FB_LevelRankingPanel : SaDialog
{
    public  GameObject mapContentObj ;	
    public GameObject rankCellPrefab ;
    public GameObject selfRankCell ;

    private SaRank[] levelRanks ;
    public  UITableView tableview ;

    /// <summary>
    /// Cap on rows created: with 80 ranks, only indexes 0 to 49 get cells, while the pinned self
    /// row is still filled even if the player sits further down.
    /// </summary>
    private int maxDisplyRankingNum = 50 ;


    protected  void Awake()
    {
        base.Awake();
    }


    protected  void Start()
    {
        base.Start();

        selfRankCell.SetActive(false) ;

        requestLevelRank() ;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        SaFBData.Current.eventFriendLeaderBoard -= OnLeaderBoard;
    }

    public void ClosePanel()
    {
        SaUIMgr.Current.PlayCloseSound();
        GameObject.Destroy(this.gameObject);
    }

    private void requestLevelRank()
    {
        // Subscribing before the request means a response raised during FridendLeaderBoard itself
        // still reaches the handler.
        SaFBData.Current.eventFriendLeaderBoard += OnLeaderBoard;
        SaFBData.Current.FridendLeaderBoard();
    }


    private void OnLeaderBoard(SaRank[] ranks)
    {
        // Stored before the null check, so a null or empty response also replaces any earlier
        // data.
        levelRanks = ranks ;

        SaFBData.Current.eventFriendLeaderBoard -= OnLeaderBoard;

        if (ranks == null)
            return ;

        if (ranks.Length < 1)
            return ;


        // One-based position of the player, kept as -1 when absent; the loop keeps the last match,
        // and a uid at index 3 gives 4, read back later as ranks[3].
        int selfIndex = -1 ;

        for (int i = 0; i < ranks.Length; ++i) {
            SaRank rank = ranks[i];

            if (rank.uid == SaFBData.Current.Account.uid) {
                selfIndex = i+1;
            }
        }

        for (int i = 0; i < ranks.Length; ++i) {
            SaRank rank = ranks[i];

            if (i <maxDisplyRankingNum)
            {
                createCell(rank) ;
            }
        }
        // Both -1 (not found) and any non-positive value leave the self row hidden.
        if(selfIndex <= 0)
        {
            selfRankCell.SetActive(false) ;
            return;
        }

        selfRankCell.SetActive(true) ;
        LevelRankingCell  cell = selfRankCell.GetComponent("LevelRankingCell") as LevelRankingCell;
        cell.SetData(ranks[selfIndex-1]) ;
        
    }


    private void createCell(SaRank rankInfo)
    {
        if (mapContentObj == null)
            return ;

        // Only used to name the object, e.g. rank 7 becomes "rankCell7".
        int curLevelNum = rankInfo.rank;


        GameObject mapCellObj = GameObject.Instantiate(rankCellPrefab);

        if (mapCellObj == null)
            return ;

        mapCellObj.name = "rankCell" + curLevelNum;

        LevelRankingCell  cell = mapCellObj.GetComponent("LevelRankingCell") as LevelRankingCell;
        cell.SetData(rankInfo) ;

        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position under the content container.
        mapCellObj.transform.SetParent(mapContentObj.transform, false);
    }
}

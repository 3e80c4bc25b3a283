using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Claim popup for finished classic leaderboard periods, one mode at a time. For each period in
/// allRewardKinds it finds the player's row in that period's cached leaderboard and adds the coins
/// of that rank. Claim hands the mode, the rows and the coins to claimCallBack and moves on; after
/// the last mode the panel closes.
/// </summary>
public class ClassicRewardPanel : MonoBehaviour
{
    public delegate void ClaimCallBack(SaClassicModel model, List<SaClassicHistroyData> datas, int coins);

    public Text titleText;
    public Text rankText;
    public Text coinText;

    [HideInInspector]
    public Dictionary<SaClassicModel, List<SaRankPeriod>> allRewardKinds;
    [HideInInspector]
    public ClaimCallBack claimCallBack;

    private SaClassicModel currentModel;
    private List<SaClassicHistroyData> currentDatas;
    private int currentCoins;

    void Start()
    {
        ShowNext();
    }

    /// <summary>
    /// The coins rank earns in period, or 0 past the rewarded ranks.
    /// </summary>
    public static int GetBonus(SaRankPeriod period, int rank)
    {
        List<int> bonus = SaGameConfig.GetClassicDailyBonus();
        if (period == SaRankPeriod.Week)
        {
            bonus = SaGameConfig.GetClassicWeeklyBonus();
        }
        else if (period == SaRankPeriod.Month)
        {
            bonus = SaGameConfig.GetClassicMonthlyBonus();
        }
        return rank >= 1 && rank <= bonus.Count ? bonus[rank - 1] : 0;
    }

    void ShowNext()
    {
        if (allRewardKinds.Count == 0)
        {
            Destroy(gameObject);
            return;
        }

        foreach (SaClassicModel model in allRewardKinds.Keys)
        {
            currentModel = model;
            break;
        }
        currentDatas = new List<SaClassicHistroyData>();
        currentCoins = 0;
        string uid = SaFBData.Current.Account.UserId;
        string rankLines = string.Empty;
        foreach (SaRankPeriod period in allRewardKinds[currentModel])
        {
            SaRank[] ranks = SaActivityMgr.Instance.GetClassicLeaderboardCache(currentModel, period);
            if (ranks == null)
            {
                continue;
            }
            for (int i = 0; i != ranks.Length; i++)
            {
                if (uid.Equals(ranks[i].uid))
                {
                    SaClassicHistroyData data = new SaClassicHistroyData();
                    data.model = currentModel;
                    data.period = (int)period;
                    data.rank = ranks[i].rank;
                    data.score = (int)ranks[i].score;
                    currentDatas.Add(data);
                    currentCoins += GetBonus(period, data.rank);
                    rankLines += period + ": " + data.rank + "\n";
                    break;
                }
            }
        }

        titleText.text = currentModel.ToString();
        rankText.text = rankLines;
        coinText.text = currentCoins.ToString();
    }

    public void Claim()
    {
        SaSFX.Current.PlayGetRewardSound();
        allRewardKinds.Remove(currentModel);
        if (claimCallBack != null)
        {
            claimCallBack(currentModel, currentDatas, currentCoins);
        }
        ShowNext();
    }
}

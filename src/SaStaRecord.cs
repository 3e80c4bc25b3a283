/*
 * Turns game events into DGSta analytics calls. Purchases go through DGSta.OnPay with a pay id and
 * an extra text. Rewards and charge requests go through the event-model calls. Activities, level
 * and first-open events, Messenger invites and banner visibility each use their own DGSta call.
 * The class also keeps in PlayerPrefs the level reached at the first purchase, and it sorts payers
 * into tiers from DGSta.GetTotalPays.
 */
using UnityEngine;

/// <summary>
/// The game's analytics records, written through DGSta.
/// </summary>
public static class SaStaRecord
{
    public static class ELeaderBoardActivityType
    {
        public const int e201_StarTournament202509 = 201;
    }

    private const int kEventLevelPassed = 1;
    private const int kEventOpenDailyActivity1st = 2;
    private const int kEventOpenStarRank1st = 3;
    /// <summary>
    /// Fixed pay ids for extra-move and gift purchases; a prop purchase sends the prop's own id in
    /// that slot instead.
    /// </summary>
    private const int kPayExtraSteps = 10;
    private const int kPayGift = 22;

    private const string kFirstPayMaxLevel = "SaSta_FirstPayMaxLevel";

    /// <summary>
    /// Highest level passed before the first purchase; 1 until a purchase sets it.
    /// </summary>
    public static int FirstPayMaxLevel
    {
        get { return PlayerPrefs.GetInt(kFirstPayMaxLevel, 1); }
        set
        {
            PlayerPrefs.SetInt(kFirstPayMaxLevel, value);
            SaAppMgr.SavePrefs();
        }
    }

    /// <summary>
    /// Payer tier by the dollars paid over the recorded days: R0 none, R1 below 5, R2 below 20,
    /// R3 from 20 on.
    /// </summary>
    public static SaStaPayType GetPayType()
    {
        float pays = DGSta.GetTotalPays();
        // For example, a total of 4.99 gives R1, 5 or 19.99 gives R2, 20 gives R3, and zero or
        // less gives R0.
        if (pays <= 0)
            return SaStaPayType.R0;
        if (pays < 5)
            return SaStaPayType.R1;
        if (pays < 20)
            return SaStaPayType.R2;
        return SaStaPayType.R3;
    }

    public static void OnPay(float value, int payId, DGSta.IapType type, SaStaIapPageId pageId, int levelId)
    {
        DGSta.OnPay(value, payId, levelId, type, pageId.ToString());
    }

    public static void OnBuyProp(int price, BrPropId propId, DGSta.IapType type, SaStaIapPageId pageId, int levelId)
    {
        // The prop's numeric id is sent in the pay-id slot, and the price is converted to a float.
        DGSta.OnPay(price, (int)propId, levelId, type, pageId.ToString());
    }

    public static void OnBuyExtraSteps(int price, int levelId, DGSta.IapType type, int playTimes, SaStaIapPageId pageId)
    {
        // The extra text is the page name, a colon and the play count, as in <page>:2 for two
        // plays.
        DGSta.OnPay(price, kPayExtraSteps, levelId, type, pageId + ":" + playTimes);
    }

    public static void OnBuyGift(float price, int off, BrProp[] props, SaStaIapPageId pageId, int levelId)
    {
        // The extra text lists the page, the discount and each prop as id x count. For example,
        // off 30 with props (3,2) and (5,1) gives <page>:30,3x2,5x1. A gift is always booked as a
        // dollar purchase.
        string extra = pageId + ":" + off;
        for (int i = 0; i < props.Length; i++)
        {
            extra += "," + (int)props[i].propId + "x" + props[i].propNum;
        }
        DGSta.OnPay(price, kPayGift, levelId, DGSta.IapType.Dollars, extra);
    }

    public static void OnConsumeProp(BrPropId propId, int num, int levelId)
    {
        DGSta.OnConsumeProp((int)propId, num, levelId);
    }

    public static void TDOnReward(double value, string reason)
    {
        DGSta.OnEventModelAward(reason, value.ToString());
    }

    public static void TDOnChargeRequest(string iapId, float price, string extra)
    {
        // A null extra sends the price alone; otherwise the price and the extra are joined by a
        // colon.
        DGSta.OnEventModelEnter("charge:" + iapId, price + (extra == null ? string.Empty : ":" + extra));
    }

    public static void OnEnterActivity(int activityId, int times, int minutes, int levelId)
    {
        DGSta.OnActivity(activityId, DGSta.ActivityOp.Enter, times, minutes, levelId, string.Empty);
    }

    public static void OnActivityAward(int activityId, int times, int rank, int levelId)
    {
        DGSta.OnActivity(activityId, DGSta.ActivityOp.Award, times, 0, levelId, rank.ToString());
    }

    public static void OnEventAwardClassic(int model, int rank, int score)
    {
        DGSta.OnEventModelAward("classic" + model, rank + ":" + score);
    }

    public static void OnEventLevelPassed(int levelId)
    {
        DGSta.OnEvent(kEventLevelPassed, levelId, string.Empty);
    }

    public static void OnEventOpenDailyActiviy1st()
    {
        // The first-open events carry the highest stage level from UIUserDatasMgr in the level
        // slot.
        DGSta.OnEvent(kEventOpenDailyActivity1st, UIUserDatasMgr.getMaxStageLevel(), string.Empty);
    }

    public static void OnEventOpenStarRank1st()
    {
        DGSta.OnEvent(kEventOpenStarRank1st, UIUserDatasMgr.getMaxStageLevel(), string.Empty);
    }

    public static void OnFBMessengerInvites(SaStaMessengerSource source, bool completed, int levelId)
    {
        DGSta.OnFBMessengerInvites((int)source, completed, levelId);
    }

    /// <summary>
    /// Records a banner being shown or hidden; it does not show one.
    /// </summary>
    public static void ShowAD(bool show, bool top, string token, SaStaBannerTracker tracker)
    {
        // Only the HBanner tracker is reported as a horizontal banner; a hide sends no token.
        bool hBanner = tracker == SaStaBannerTracker.HBanner;
        if (show)
            DGSta.OnShowBanner(token, hBanner);
        else
            DGSta.OnHideBanner(hBanner);
    }
}

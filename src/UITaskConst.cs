/*
 * Numeric priority and group codes for task notifications, sorted by UI phase.
 */
using UnityEngine;

public class UITaskConst
{
    /// <summary>
    /// Each priority sits one to three above a value in AppLaunchGroup, e.g. DailyTaskOpen 401 over
    /// group 400.
    /// </summary>
    public enum AppLaunchPriority
    {
        UpdateBonus = 1001,
        Retain = 901,
        DailyBonnus = 801,
        VipBonus = 802,
        SafeBox = 703,
        IAP = 701,
        FacebookLogin = 602,
        FacebookInvite = 603,
        Mail = 601,
        DailyTaskOpen = 401,
        CoinsTaskOpen = 302,
        TermlyTaskOpen = 301,
        RankingTask = 201,
        PetChestGuide = 101,
    }

    public enum AppLaunchGroup
    {
        UnSet = 0,
        UpdateBonus = 1000,
        Retain = 900,
        Bonus = 800,
        IAP = 700,
        Message = 600,
        /// <summary>
        /// Shares 600 with Message, so the two members are the same value and compare equal.
        /// </summary>
        FacebookRequest = 600,
        IapBubble = 710,
        DailyTaskOpen = 400,
        CoinsTaskOpen = 301,
        TermlyTaskOpen = 300,
        RankingTask = 200,
        GameGuide = 100,
    }
    
    // Back To Map Progress 优先级
    public enum BackToMapProgressPriority
    {
        CollectCrowns = 1001,
        OverFriends = 901,
        Ranking = 801,
    }

    public enum StartNotificationPriority
    {
        DailyBonnus = 801,
        PetChestGuide = 701,
        OpenNotification = 601,
    }
}

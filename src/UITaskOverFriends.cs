using System;

/// <summary>
/// Passing friends on the map. The friend leaderboard behind the map avatars is fetched again
/// whenever the player's name, picture or login changes. After a won level that takes a
/// logged-in player past a friend on the friend board, the way back to the map shows the two
/// (overRankingPanel).
/// </summary>
public class UITaskOverFriends : UIEventTask
{
    private SaRank passedFriend;

    public UITaskOverFriends()
    {
        taskId = 2006;
        taskName = "OverFriends";
        taskMinLevel = 1;
        taskBackToMapProgressPriority = (int)UITaskConst.BackToMapProgressPriority.OverFriends;
        isRepeat = true;
    }

    public static void RequestLevelRank()
    {
        SaFBData.Current.FridendLeaderBoard();
    }

    /// <summary>
    /// A won level moves the player up one level (the map's level-up): a friend on the level left
    /// behind is passed.
    /// </summary>
    public override bool hasBackToMapProgressUI
    {
        get
        {
            SaRank[] ranks = SaFBData.Current.GetFriendLeaderboardCache();
            passedFriend = null;
            if (SaFBData.Current.IsLogin() && UIUserDatasMgr.GetShowLevelUpProcess() && ranks != null)
            {
                passedFriend = Array.Find(ranks, r => !SaFBData.Current.Account.uid.Equals(r.uid) && r.score == UIUserDatasMgr.getMaxStageLevel() - 1);
            }
            return passedFriend != null;
        }
    }

    public override void ShowBackToMapProgressUI(TaskProcessFinishedCallback finishedCallback)
    {
        base.ShowBackToMapProgressUI(finishedCallback);
        // The board is fetched again for the ranks after the win.
        SaFBData.Current.eventFriendLeaderBoard += OnFriendLeaderBoard;
        SaFBData.Current.FridendLeaderBoard();
    }

    private void OnFriendLeaderBoard(SaRank[] ranks)
    {
        SaFBData.Current.eventFriendLeaderBoard -= OnFriendLeaderBoard;
        SaRank self = ranks == null ? null : Array.Find(ranks, r => SaFBData.Current.Account.uid.Equals(r.uid));
        SaRank friend = ranks == null ? null : Array.Find(ranks, r => passedFriend.uid.Equals(r.uid));
        if (self == null || friend == null)
        {
            showBackToMapProgressUICallback();
            return;
        }
        SaUIMgr.Current.showOverRankingPanel(self, friend, delegate () { showBackToMapProgressUICallback(); });
    }
}

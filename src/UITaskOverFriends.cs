/// <summary>
/// Passing friends on the map. The friend leaderboard behind the map avatars is fetched again
/// whenever the player's name, picture or login changes.
/// </summary>
public class UITaskOverFriends : UIEventTask
{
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
}

using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Server rewards, rankings, Facebook, invites, lives, sharing, name and icon, test tools.</summary>
public class SocialTests
{
    const string Dialogs = "Canvas/Dialogs/";

    static T Dialog<T>() where T : Component
    {
        return Engine.FindByPath("Canvas/Dialogs").GetComponentsInChildren<T>().FirstOrDefault();
    }

    static string Text(string path)
    {
        GameObject go = Engine.FindByPath(path);
        Text text = go.GetComponent<Text>();
        return text != null ? text.text : go.GetComponent<ArtText>().text;
    }

    /// <summary>A player who has won levels 1 to last before this start.</summary>
    static void BootAfterLevels(int last)
    {
        GameRun.Boot();
        for (int level = 1; level <= last; level++)
        {
            UIUserDatasMgr.SaveGameLevelData(level, 3, 1000 + level, true);
        }
        GameRun.Restart();
    }

    /// <summary>Closes the launch pop-ups in front of the one awaited, each by its Close button.</summary>
    static void CloseUntil<T>() where T : Component
    {
        GameRun.CloseDialogsUntil(() => Dialog<T>() != null);
    }

    /// <summary>Plays the level and wins it (its goal met but for the next match, on its last move), back to the map.</summary>
    static void WinLevel(int level)
    {
        // The pet scene's guide seen, so the map goes on to the next level's panel.
        UITaskPetChest.Current.SetGuideIsFinished(true);
        Level.Enter(level);
        Level.WinWithTheLastMove();
        Engine.Run(8f);
        GameRun.Tap("Canvas/UIContent/ShowWinGetCrown(Clone)/Continue", 8f);
        Level.CloseCrownBoard();
        GameRun.Tap("Canvas/UIContent/GameAccountAdPanel(Clone)/Bg/Close", 6f);
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AServerRewardIsOfferedOnLaunchAndClaimedOnce()
    {
        GameRun.Boot();
        // The server's operator grants 300 coins.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "game_server.json"), "{\"rewards\":[[7,[{\"id\":15,\"num\":300}]]]}");
        GameRun.Restart();
        int coins = UIUserDatasMgr.GetInstance().Coins;
        Assert.NotNull(Dialog<WelcomeBackPanel>());
        Engine.Run(3f);
        GameRun.Tap(Dialogs + "WelcomeBackPanel(Clone)/Bg/Claim", 2f);

        Assert.Null(Dialog<WelcomeBackPanel>());
        Assert.Equal(coins + 300, UIUserDatasMgr.GetInstance().Coins);
        GameRun.Restart();
        Assert.Null(Dialog<WelcomeBackPanel>());
        Assert.Equal(coins + 300, UIUserDatasMgr.GetInstance().Coins);
    }

    [Fact]
    public void FacebookLoginFromTheMapConnectsRewardsOnceAndLogoutDisconnects()
    {
        GameRun.Boot();
        int coins = UIUserDatasMgr.GetInstance().Coins;
        GameRun.Tap("Canvas/TopBar/FacebookLogin", 2f);
        Assert.True(SaFBData.Current.IsLogin());
        Assert.Equal(System.Environment.UserName, Text("Canvas/ScrollPanel/PlayerLayer/Player/Name"));
        Assert.Null(Engine.FindByPath("Canvas/TopBar/FacebookLogin"));
        GameRun.Tap(Dialogs + "ConnectFbSuccessPanel(Clone)/Bg/Continue", 3f);
        Assert.Equal(coins + 500, UIUserDatasMgr.GetInstance().Coins);

        // Logged out from the settings, then in again there: no second reward.
        GameRun.Tap("Canvas/TopBar/Settings");
        GameRun.Tap(Dialogs + "SettingPanel(Clone)/Bg/ButtonLayout/Connect", 2f);
        Assert.False(SaFBData.Current.IsLogin());
        GameRun.Tap("Canvas/TopBar/Settings");
        GameRun.Tap(Dialogs + "SettingPanel(Clone)/Bg/ButtonLayout/Connect", 2f);
        Assert.True(SaFBData.Current.IsLogin());
        Assert.Null(Dialog<ConnectFbSuccessPanel>());
        Assert.Equal(coins + 500, UIUserDatasMgr.GetInstance().Coins);
    }

    [Fact]
    public void TheDeveloperToolsRunAgainstTheLocalServers()
    {
        GameRun.Boot();
        GameRun.Tap("Canvas/TopBar/ActivityTest");
        const string tools = Dialogs + "ActivityTestPanel(Clone)/";
        Assert.Equal(5, Engine.FindByPath(tools + "Buttons").transform.childCount);

        GameRun.Tap(tools + "FBStatus", 2f);
        Assert.True(SaFBData.Current.IsLogin());
        GameRun.Tap(tools + "StarEnter");
        GameRun.Tap(tools + "StarLeaderboard");
        string log = Engine.FindByPath(tools + "Log").GetComponent<InputField>().text;
        Assert.Contains(SaFBData.Current.Account.UserId + ",0," + SaFBData.Current.Account.name, log);

        // A daily event button starts its event and reloads the map, which shows the event's button.
        GameRun.Tap(tools + "Buttons/101", 4f);
        Assert.Null(Engine.FindByPath(tools + "Buttons"));
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
        Assert.Equal(UITaskWinningStreakRace.Current, UITasksMgr.GetInstance().GetUserDailyTask());
        Assert.NotNull(Engine.FindByPath("Canvas/LeftBar/WinningStreakRace(Clone)"));
        // The flight, which has no panel, takes its place.
        GameRun.Tap("Canvas/TopBar/ActivityTest");
        GameRun.Tap(tools + "Buttons/102", 4f);
        Assert.NotNull(Engine.FindByPath("Canvas/LeftBar/WinningStreakFlight(Clone)"));
        // An id no daily task has forces nothing.
        GameRun.Tap("Canvas/TopBar/ActivityTest");
        GameRun.Tap(tools + "Buttons/103", 4f);
        Assert.Equal(UITaskWinningStreakFlight.Current, UITasksMgr.GetInstance().GetUserDailyTask());
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void AMessengerInviteFromTheMapIsAnsweredSentAndClosesThePanel()
    {
        GameRun.Boot();
        GameRun.Tap("Canvas/LeftBar/FacebookInvite(Clone)");
        GameRun.Tap(Dialogs + "FacebookInvitePanel(Clone)/Bg/Continue", 3f);

        Assert.Null(Dialog<FacebookInvitePanel>());
        // The first share is rewarded by the server once.
        Assert.Equal(1, PlayerPrefs.GetInt("SaFBData_referral"));
    }

    [Fact]
    public void ALevelsScoreIsSharedToFacebookFromItsBoard()
    {
        GameRun.Boot();
        // Sharing opens from the install day on; the analytics stand-in stays started between tests in
        // one process, so SaInit does not record this save's first launch.
        SaGameConfig.OnAppLaunch();
        WinLevel(1);
        GameRun.Tap("Canvas/TopBar/FacebookLogin", 2f);
        GameRun.Tap(Dialogs + "ConnectFbSuccessPanel(Clone)/Bg/Close", 2f);
        GameRun.Tap(Dialogs + "FB_GameTaskPanel(Clone)/Middle/Close", 2f);
        Object.FindObjectsOfType<TaskButtonSet>().First(b => b.buttonId == 1).GetComponent<Button>().onClick.Invoke();
        Engine.Run(2f);
        bool? shared = null;
        SaFBData.Current.eventShare += ok => shared = ok;
        GameRun.Tap(Dialogs + "FB_GameTaskPanel(Clone)/FbRank/Share", 2f);
        Assert.True(shared);
    }

    [Fact]
    public void ALifeFromAFriendsMailIsAcceptedAndAskingAndSendingLivesGoToTheFriends()
    {
        GameRun.Boot();
        string server = Path.Combine(Application.persistentDataPath, "game_server.json");
        File.WriteAllText(server, "{\"mails\":[{\"id\":\"m1\",\"type\":2,\"from\":\"friend-1\",\"attachment_type\":2,\"attachment_num\":1}],"
            + "\"friends\":[{\"fb_id\":\"ann\",\"name\":\"Ann\",\"level\":1},{\"fb_id\":\"bo\",\"name\":\"Bo\",\"level\":2}]}");
        GameRun.Restart();
        int hearts = SaGameData.ShareInstance.Hearts;
        GameRun.Tap("Canvas/TopBar/Mail", 2f);
        Assert.Equal("friend-1", Text(Dialogs + "MailBoxPanel(Clone)/Bg/List/MailCell(Clone)/From"));
        GameRun.Tap(Dialogs + "MailBoxPanel(Clone)/Bg/List/MailCell(Clone)/Take", 2f);

        Assert.Equal(hearts + 1, SaGameData.ShareInstance.Hearts);
        Assert.Equal(1, SaFBData.Current.Account.Accepts);
        Assert.DoesNotContain("m1", File.ReadAllText(server));

        // Asking needs Facebook: the first tap logs in, the next sends the request to the friends (all picked).
        string[] asked = null, given = null;
        GameRun.Tap(Dialogs + "MailBoxPanel(Clone)/Bg/AskLives", 2f);
        SaFBData.Current.eventGameRequest += users => asked = asked ?? users;
        GameRun.Tap(Dialogs + "MailBoxPanel(Clone)/Bg/AskLives", 2f);
        SaFBData.Current.eventGameRequest += users => given = users;
        GameRun.Tap(Dialogs + "MailBoxPanel(Clone)/Bg/SendLives", 2f);
        Assert.Equal(new[] { "ann", "bo" }, asked);
        Assert.Equal(new[] { "ann", "bo" }, given);
        // The friends asked and given today are left out of the next ask and gift.
        Assert.Empty(SaFBData.Current.FriendsReq);
        Assert.Empty(SaFBData.Current.FriendsGive);
    }

    [Fact]
    public void ANewNameAndHeadIconShowOnTheMapAndSurviveARestart()
    {
        GameRun.Boot();
        // A player without a name is asked to play with friends, then to choose a name and icon.
        GameRun.Tap("Canvas/TopBar/LevelRanking");
        GameRun.Tap(Dialogs + "playWithPals(Clone)/Bg/No");
        const string panel = Dialogs + "ChooseHeadIconPanel(Clone)/Bg/";
        Engine.FindByPath(panel + "NameBox/Input").GetComponent<InputField>().text = "player";
        GameRun.Tap(panel + "Save");
        Assert.NotNull(Dialog<ChooseHeadIconPanel>());
        Engine.FindByPath(panel + "Table/Content").GetComponentsInChildren<HeadIconCell>().First(c => c.index == 2).GetComponent<Button>().onClick.Invoke();
        Engine.FindByPath(panel + "NameBox/Input").GetComponent<InputField>().text = "Mia";
        GameRun.Tap(panel + "Save", 2f);

        Assert.Equal("Mia", Text("Canvas/ScrollPanel/PlayerLayer/Player/Name"));
        Assert.Equal("3", SaFBData.Current.Account.picture);
        GameRun.Restart();
        Assert.Equal("Mia", Text("Canvas/ScrollPanel/PlayerLayer/Player/Name"));
        Assert.Equal(AvatarRes.Current.GetAvatar(3), Engine.FindByPath("Canvas/ScrollPanel/PlayerLayer/Player").GetComponent<PlayerMoveAni>().avatar.image.texture);
    }

    [Fact]
    public void AfterAWinTheLevelsScoreBoardRanksThePlayersBestAmongTheRobots()
    {
        GameRun.Boot();
        GameRun.ClearLevelsBelow(4);
        WinLevel(4);
        // The board is read from the server's file after a restart.
        GameRun.Restart();
        Object.FindObjectsOfType<TaskButtonSet>().First(b => b.buttonId == 4).GetComponent<Button>().onClick.Invoke();
        Engine.Run(2f);

        RankingCell self = Engine.FindByPath(Dialogs + "FB_GameTaskPanel(Clone)/FbRank/List/Table").GetComponentsInChildren<RankingCell>(true)
            .First(c => c.names.text == "Me");
        Assert.Equal(UIUserDatasMgr.getLevelMaxScore(4).ToString(), self.scoreNum.text);
        Assert.True(UIUserDatasMgr.getLevelMaxScore(4) > 0);
    }

    [Fact]
    public void TheFriendsBoardListsTheLoggedInPlayerByLevelReached()
    {
        BootAfterLevels(3);
        GameRun.Tap("Canvas/TopBar/FacebookLogin", 2f);
        GameRun.Tap(Dialogs + "ConnectFbSuccessPanel(Clone)/Bg/Close", 2f);
        GameRun.Restart();
        GameRun.Tap("Canvas/TopBar/LevelRanking", 2f);

        const string board = Dialogs + "FB_LevelRankingPanel(Clone)/Bg/";
        Assert.Equal(System.Environment.UserName, Text(board + "Self/Name"));
        Assert.Equal("4", Text(board + "Self/Level"));
        Assert.Equal("4", Text(board + "List/Content/rankCell1/Level"));
    }

    [Fact]
    public void PassingAFriendShowsThePanelOnTheWayBackToTheMapOnlyWhenLoggedIn()
    {
        GameRun.Boot();
        // Sharing opens from the install day on (see the level share test).
        SaGameConfig.OnAppLaunch();
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "game_server.json"),
            "{\"friends\":[{\"fb_id\":\"ann\",\"name\":\"Ann\",\"picture\":\"https://example.com/ann.png\",\"level\":3},"
            + "{\"fb_id\":\"bo\",\"name\":\"Bo\",\"picture\":\"https://example.com/bo.png\",\"level\":5}]}");
        GameRun.Restart();
        GameRun.ClearLevelsBelow(3);
        GameRun.Tap("Canvas/TopBar/FacebookLogin", 2f);
        GameRun.Tap(Dialogs + "ConnectFbSuccessPanel(Clone)/Bg/Close", 2f);
        GameRun.Restart();
        foreach (int level in new[] { 3, 5 })
        {
            GameObject head = Object.FindObjectsOfType<TaskButtonSet>().First(b => b.buttonId == level).friendHeadIcon;
            Assert.Equal(level == 3 ? "https://example.com/ann.png" : "https://example.com/bo.png", head.GetComponent<FriendIconSet>().avatar.URL);
        }
        GameRun.Tap("Canvas/TopBar/LevelRanking", 2f);
        Assert.Equal("Bo", Text(Dialogs + "FB_LevelRankingPanel(Clone)/Bg/List/Content/rankCell1/Name"));
        Assert.Equal("3", Text(Dialogs + "FB_LevelRankingPanel(Clone)/Bg/List/Content/rankCell3/Level"));
        GameRun.Tap(Dialogs + "FB_LevelRankingPanel(Clone)/Bg/Close", 2f);

        bool? pushed = null, shared = null;
        SaFBData.Current.eventRemotePush += ok => pushed = ok;
        SaFBData.Current.eventShare += ok => shared = ok;
        WinLevel(3);
        CloseUntil<overRankingPanel>();
        const string panel = Dialogs + "overRankingPanel(Clone)/Bg/";
        Assert.Equal("2", Text(panel + "Self/Rank"));
        Assert.Equal("4", Text(panel + "Self/Level"));
        Assert.Equal("Ann", Text(panel + "Friend/Name"));
        Assert.Equal("3", Text(panel + "Friend/Rank"));
        Assert.True(pushed);
        GameRun.Tap(panel + "Share", 2f);
        Assert.True(shared);
        GameRun.Tap(panel + "Close", 3f);
        Assert.Null(Dialog<overRankingPanel>());
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
        // The board fetched on the way holds the player's own row at level 4: no friend's avatar is made of it.
        Assert.Null(Object.FindObjectsOfType<TaskButtonSet>().First(b => b.buttonId == 4).friendHeadIcon.GetComponent<FriendIconSet>().avatar.URL);

        // Level 4 reaches Bo's level 5 without passing him; logged out (the board dropped), passing him shows nothing.
        WinLevel(4);
        Engine.Run(10f);
        Assert.Null(Dialog<overRankingPanel>());
        SaFBData.Current.Logout();
        WinLevel(5);
        Engine.Run(10f);
        Assert.Null(Dialog<overRankingPanel>());
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void TheStarTournamentIsEnteredCountsStarsWonAfterEntryAndRanksThePlayer()
    {
        // At level 10 the launch opens the tournament (after the other pop-ups): its introduction, then the board.
        BootAfterLevels(9);
        CloseUntil<ShowNewElementPanel>();
        GameRun.Tap(Dialogs + "ShowNewElementPanel(Clone)/Button", 2f);
        Assert.Equal(1, UITaskStarsRanking.GetTaskStep());
        GameRun.Tap(Dialogs + "StarsRankingPanel(Clone)/Bg/Close", 2f);

        // Level 10 won after entry: its stars fly to the tournament's button, count, and open its board.
        WinLevel(10);
        Engine.Run(5f);
        StarsRankingCell self = Engine.FindByPath(Dialogs + "StarsRankingPanel(Clone)/Bg/Board/Table/Content").GetComponentsInChildren<StarsRankingCell>(true).Single();
        Assert.Equal(UIUserDatasMgr.GetStarByStageLevel(10).ToString(), self.valueText.text);
        Assert.True(UIUserDatasMgr.GetStarByStageLevel(10) > 0);
        Assert.Equal("1", Text(Dialogs + "StarsRankingPanel(Clone)/Bg/Ani/rank"));
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void TheBombsTournamentIsEnteredAndItsButtonExplainsItUntilBombsAreCollected()
    {
        // The termly tournaments follow the star tournament; the first is the bombs one.
        GameRun.Boot();
        PlayerPrefs.SetInt("TaskTermlyTaskIsActive", 1);
        GameRun.Restart();
        // It opens after the next level won (with the server time known).
        WinLevel(1);
        CloseUntil<ShowNewElementPanel>();
        GameRun.Tap(Dialogs + "ShowNewElementPanel(Clone)/Button", 2f);
        GameRun.Tap(Dialogs + "RankingExplainPanel(Clone)/Bg/Close", 2f);
        Assert.Equal(1, UITaskBombsRanking.Current.GetTaskStep());

        // Nothing collected yet (no level counts bombs for it here): its map button explains it.
        WinLevel(2);
        GameRun.Tap(Dialogs + "FB_GameTaskPanel(Clone)/Middle/Close", 2f);
        GameRun.Tap("Canvas/LeftBar/BombsRanking(Clone)", 2f);
        Assert.Equal(0, UITaskBombsRanking.Current.GetCollections());
        Assert.NotNull(Dialog<RankingExplainPanel>());
    }
}

using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Daily bonus, crowns and lucky wheel, star tournament, card and box activities, daily list, winning streaks, feature unlock pop-ups.</summary>
public class EventTests
{
    const string Dialogs = "Canvas/Dialogs/";

    /// <summary>The levels below the given one cleared, back on the map after the level-up.</summary>
    static void ReachLevel(int level, bool noticesSeen = false)
    {
        GameRun.ClearLevelsBelow(level);
        UITasksMgr tasks = UITasksMgr.GetInstance();
        tasks.OnLevelUp();
        // The pet items of the first levels seen in the pet scene, which ends its guide.
        UITaskPetChest.Current.SetGuideIsFinished(true);
        if (noticesSeen)
        {
            // The new tasks' notices seen, as MapTests does.
            foreach (UITask task in tasks.GetAllUserTasks())
            {
                tasks.SetStartNotificationShowed(task.taskId, true);
            }
        }
        SaLoadingTransition.GetInstance().TransitionSceneAsync("TaskMap");
        Engine.Run(5f);
        CloseLevelStartPanel();
    }

    /// <summary>The start panel the map may open on the player's new level, closed.</summary>
    static void CloseLevelStartPanel()
    {
        if (Engine.FindByPath(Dialogs + "FB_GameTaskPanel(Clone)") != null)
        {
            GameRun.Tap(Dialogs + "FB_GameTaskPanel(Clone)/Middle/Close", 2f);
        }
    }

    /// <summary>Plays a level from the map to a win or a loss and back to the map.</summary>
    static void Play(int level, bool win)
    {
        Level.Enter(level);
        const string Ui = "Canvas/UIContent/";
        if (win)
        {
            Level.WinWithTheLastMove();
            Engine.Run(8f);
            GameRun.Tap(Ui + "ShowWinGetCrown(Clone)/Continue", 8f);
            Level.CloseCrownBoard();
            GameRun.Tap(Ui + "GameAccountAdPanel(Clone)/Bg/Close", 6f);
            CloseLevelStartPanel();
        }
        else
        {
            // Out of moves, no continue (End, or Close where a video is offered), the exit confirmed.
            Level.SpendLastMove();
            string panel = Ui + "ContinueGamePanel(Clone)/Bg/";
            GameRun.Tap(panel + (Engine.FindByPath(panel + "End").activeInHierarchy ? "End" : "Close"), 2f);
            if (Engine.FindByPath(Ui + "ExitConfirmPanel(Clone)") != null)
            {
                GameRun.Tap(Ui + "ExitConfirmPanel(Clone)/Bg/Close", 2f);
            }
            GameRun.Tap(Ui + "FB_GameRetryPanel(Clone)/Bg/Close", 6f);
        }
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheDailyBonusPopsUpOnceADayAndItsClaimAddsTheDaysReward()
    {
        GameRun.Boot();
        GameRun.ClearLevelsBelow(7);
        DDJni_Android.DoNotificationAuthorization();
        GameRun.Restart();
        const string Panel = Dialogs + "ClaimDailyBonusPanel(Clone)";
        // Day 1 of the config's DailyBonus list ([15:50,3:1,...]): 50 coins.
        int coins = UIUserDatasMgr.GetInstance().Coins;
        GameRun.Tap(Panel + "/Bg/Claim", 3f);
        Assert.Equal(coins + 50, UIUserDatasMgr.GetInstance().Coins);
        Assert.Null(Engine.FindByPath(Panel));
        // Notifications allowed: tomorrow's bonus is announced.
        Assert.Equal(86400, (int)DDJni_Android.Device()["notifications"][SaPush.kDailyBonusId.ToString()]["delay"]);

        // Not again the same day.
        GameRun.Restart();
        Assert.Null(Engine.FindByPath(Panel));

        // The next day (the last claim's time moved back a day) the bonus comes again with day 2's
        // reward, one line bomb, which the video doubles.
        double last = double.Parse(UIUserDatasMgr.getLatestLoadTime());
        UIUserDatasMgr.setLatestLoadTime((last - 86400).ToString());
        GameRun.Restart();
        int before = SaUiRewardMgr.Current.getCountByPropId(BrPropId.BombHV2);
        GameRun.Tap(Panel + "/Bg/Video", 5f);
        GameRun.Tap(Panel + "/Bg/Claim", 3f);
        Assert.Equal(before + 2, SaUiRewardMgr.Current.getCountByPropId(BrPropId.BombHV2));

        // Days 3 to 7 claimed, the next week takes the second list (DailyBonus2nd): day 1 is 100 coins.
        for (int day = 3; day <= 8; day++)
        {
            UIUserDatasMgr.setLatestLoadTime((double.Parse(UIUserDatasMgr.getLatestLoadTime()) - 86400).ToString());
            GameRun.Restart();
            coins = UIUserDatasMgr.GetInstance().Coins;
            GameRun.Tap(Panel + "/Bg/Claim", 3f);
        }
        Assert.Equal(coins + 100, UIUserDatasMgr.GetInstance().Coins);
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void TheLuckyWheelSpinsForItsCrownsAndPaysThePrizeItStopsOn()
    {
        GameRun.Boot();
        Play(1, true);
        const string Button = "Canvas/LeftBar/CollectCrowns(Clone)", Panel = Dialogs + "LuckyWheelPanel(Clone)/Bg/";
        Assert.Equal("1/10", Engine.FindByPath(Button + "/Fill/Text").GetComponent<UnityEngine.UI.Text>().text);
        // Too few crowns: the wheel does not spin, it tells how many it takes.
        GameRun.Tap(Button, 2f);
        LuckyWheelPanel wheel = Object.FindObjectOfType<LuckyWheelPanel>();
        Assert.True(wheel.sureButton.activeInHierarchy);
        Assert.False(wheel.stopBtn.transform.localScale.x > 0);
        GameRun.Tap(Panel + "Sure", 2f);
        Assert.Null(Object.FindObjectOfType<LuckyWheelPanel>());
        Assert.Equal(1, UITaskCollectCrowns.GetRemainderCrowns());

        // The crowns of eleven more levels.
        UITasksMgr.GetInstance().AddTaskItems(UITaskItem.Crown, 11);
        Random.InitState(4);
        GameRun.Tap(Button, 4f);
        GameRun.Tap(Panel + "Stop", 10f);
        // The wheel's seven slots lie 360/7 degrees apart; the prize is the slot it stopped on.
        wheel = Object.FindObjectOfType<LuckyWheelPanel>();
        int slot = Mathf.RoundToInt(wheel.wheel.transform.rotation.eulerAngles.z * 7 / 360f) % 7;
        Assert.NotEqual(0, slot);
        BrPropId prize = UITaskCollectCrowns.GetCrownBonus()[slot];
        int num = UITaskCollectCrowns.GetCrownBonusNums()[slot];
        Assert.Equal("x" + num, wheel.awardText.GetComponent<UnityEngine.UI.Text>().text);
        int before = SaUiRewardMgr.Current.getCountByPropId(prize);
        GameRun.Tap(Panel + "Get", 3f);
        Assert.Equal(before + num, SaUiRewardMgr.Current.getCountByPropId(prize));
        Assert.Equal(2, UITaskCollectCrowns.GetRemainderCrowns());
        Assert.Null(Object.FindObjectOfType<LuckyWheelPanel>());
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void AWonLevelShowsTheChaptersCrownBoardBeforeTheEndPanel()
    {
        GameRun.Boot();
        ReachLevel(6, true);
        Level.Enter(5);
        const string Ui = "Canvas/UIContent/";
        Level.WinWithTheLastMove();
        Engine.Run(8f);
        GameRun.Tap(Ui + "ShowWinGetCrown(Clone)/Continue", 8f);

        Assert.Equal("player", Engine.FindByPath(Ui + "CrownRanking(Clone)/Bg/List/Viewport/Table/LeaderboardCrownCell(Clone)/Name").GetComponent<UnityEngine.UI.Text>().text);
        GameRun.Tap(Ui + "CrownRanking(Clone)/Bg/OK", 3f);
        GameRun.Tap(Ui + "GameAccountAdPanel(Clone)/Bg/Close", 6f);
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
        GameRun.NoScriptExceptions();
    }

    [Theory]
    [InlineData(8, "Piggy Bank", "GoldPrefabs(Clone)", "IAPPanel(Clone)")]
    [InlineData(11, "VIP Card", "MonthCardIcon(Clone)", "MonthCardPanel(Clone)")]
    public void AWonLevelUnlockingAFeatureShowsItsPopUpWithItsIconThenItsPanel(int level, string title, string icon, string panel)
    {
        GameRun.Boot();
        ReachLevel(level, true);
        Play(level, true);
        const string Feature = Dialogs + "ShowNewElementPanel(Clone)/";
        Assert.Equal(title, Engine.FindByPath(Feature + "Title/Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.NotNull(Engine.FindByPath(Feature + icon));
        GameRun.Tap(Feature + "Button", 3f);
        Assert.NotNull(Engine.FindByPath(Dialogs + panel));
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void TheStarTournamentEnteredFromItsButtonRunsThreeDays()
    {
        GameRun.Boot();
        ReachLevel(12, true);
        GameRun.Tap("Canvas/LeftBar/StarsRanking(Clone)", 3f);
        Assert.Equal(1, UITaskStarsRanking.GetTaskStep());
        // Counted down by the real clock, which may have moved a second on.
        Assert.Matches("^(72:00:00|71:59:5[0-9])$", Engine.FindByPath(Dialogs + "StarsRankingPanel(Clone)/Bg/Info/timeBgGreen/Time").GetComponent<UnityEngine.UI.Text>().text);
        // Entered at level 12, past the tournament's opening level 10: no star is won in it yet.
        Assert.Equal("0", Assert.Single(Engine.FindByPath(Dialogs + "StarsRankingPanel(Clone)").GetComponentsInChildren<StarsRankingCell>()).valueText.text);
        GameRun.NoScriptExceptions();
    }

    /// <summary>
    /// The day's chests used up: the panel shows both skips. A video counts 1 of the 3 it takes; skipping
    /// for 150 coins is refused with 100 (the coin shop opens) and starts the next day with 200.
    /// </summary>
    static void Skip(string button, string panel, System.Func<int> step, int usedUp, System.Func<int> videos)
    {
        Assert.Equal(usedUp, step());
        GameRun.Tap(button, 2f);
        GameRun.Tap(panel + "Video", 5f);
        Assert.Equal(1, videos());
        Assert.StartsWith("1/3 ", Engine.FindByPath(panel + "Video/Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(usedUp, step());
        UIUserDatasMgr.SetCoin(100, true, true);
        GameRun.Tap(panel + "Coins", 2f);
        Assert.Equal(usedUp, step());
        Assert.Equal(100, UIUserDatasMgr.GetInstance().Coins);
        Assert.NotNull(Engine.FindByPath(Dialogs + "IAPPanel(Clone)"));
        UIUserDatasMgr.SetCoin(200, true, true);
        GameRun.Tap(panel + "Coins", 2f);
        Assert.Equal(1, step());
        Assert.Equal(50, UIUserDatasMgr.GetInstance().Coins);
    }

    [Fact]
    public void TheCardActivityOpensAChestAfterItsLevelsAndOffersItsSkips()
    {
        GameRun.Boot();
        ReachLevel(12, true);
        const string Button = "Canvas/LeftBar/UITaskCardDays(Clone)", Panel = Dialogs + "CardActivityPanel(Clone)/Bg/";
        // The panel seen and closed enters the activity: seven cards at levels 14 to 27.
        GameRun.Tap(Button, 2f);
        GameRun.Tap(Panel + "Close", 2f);
        UITaskCardDaysChest card = UITaskCardDaysChest.Current;
        Assert.Equal(1, card.GetTaskStep());
        Assert.All(card.GetCardInfo(), c => Assert.Equal(UITaskCardDaysChest.CardState.CanNotOpen, c.state));

        // Levels up to 27 cleared, then a level won: every card whose level is reached can be opened.
        GameRun.ClearLevelsBelow(28);
        Play(3, true);
        Assert.All(card.GetCardInfo(), c => Assert.Equal(UITaskCardDaysChest.CardState.CanOpen, c.state));
        for (int i = 0; i < 7; i++)
        {
            // Claim opens the chest; a card picked shows the reward, which its Claim adds.
            GameRun.Tap(Button, 2f);
            GameRun.Tap(Panel + "Claim", 3f);
            GameRun.Tap(Dialogs + "UITaskCardDayGetChestPanel(Clone)/Bg/Cards/CardChestCell(Clone)", 3f);
            var before = System.Enum.GetValues<BrPropId>().ToDictionary(p => p, p => SaUiRewardMgr.Current.getCountByPropId(p));
            GameRun.Tap(Dialogs + "UITaskCardDayGetChestPanel(Clone)/Bg/Claim", 2f);
            BrProp reward = card.GetCardAwadByCardId(i);
            Assert.Equal(before[reward.propId] + reward.propNum, SaUiRewardMgr.Current.getCountByPropId(reward.propId));
            if (Engine.FindByPath(Panel + "Close") != null)
            {
                GameRun.Tap(Panel + "Close", 2f);
            }
        }
        Skip(Button, Panel, card.GetTaskStep, 6, card.GetWatchVideoTimes);
        Assert.Equal(2, card.TaskProgressDay());
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void TheSevenDayBoxOpensAChestAfterItsLevelsAndOffersItsSkips()
    {
        GameRun.Boot();
        // The coins tasks take turns: the card activity was the last one, so the 7-day box comes.
        PlayerPrefs.SetInt("LastCoinsTaskIndex", 0);
        ReachLevel(12, true);
        const string Button = "Canvas/LeftBar/UITask7Days(Clone)", Panel = Dialogs + "BoxActivityPanel(Clone)/Bg/";
        GameRun.Tap(Button, 2f);
        GameRun.Tap(Panel + "Close", 2f);
        UITask7DaysChest box = UITask7DaysChest.Current;
        Assert.Equal(1, box.GetTaskStep());
        Assert.All(box.GetBoxInfo(), b => Assert.Equal(UITask7DaysChest.BoxState.CanNotOpen, b.state));

        GameRun.ClearLevelsBelow(28);
        Play(3, true);
        Assert.All(box.GetBoxInfo(), b => Assert.Equal(UITask7DaysChest.BoxState.CanOpen, b.state));
        for (int i = 0; i < 7; i++)
        {
            // Claim opens the chest, whose Claim adds its coins.
            GameRun.Tap(Button, 2f);
            GameRun.Tap(Panel + "Claim", 3f);
            int coins = UIUserDatasMgr.GetInstance().Coins;
            GameRun.Tap(Dialogs + "UITask7DayGetChestPanel(Clone)/Bg/Claim", 2f);
            Assert.Equal(coins + 50 + box.GetHoeBonus(box.GetHoelevel() - 1), UIUserDatasMgr.GetInstance().Coins);
            if (Engine.FindByPath(Panel + "Close") != null)
            {
                GameRun.Tap(Panel + "Close", 2f);
            }
        }
        Skip(Button, Panel, box.GetTaskStep, TaskProcessType.CANOPEN.ToInt(), box.GetWatchVideoTimes);
        GameRun.NoScriptExceptions();
    }

    /// <summary>
    /// Levels 1 to 15 cleared, back on the map. The map's daily list button: the first open event (the race)
    /// is picked; Coins (under its first-time guide) starts it and shows its panel, whose Start enters it.
    /// </summary>
    static void StartRaceFromTheDailyList()
    {
        GameRun.Boot();
        ReachLevel(16);
        GameRun.Tap("Canvas/LeftBar/DailyList(Clone)", 2f);
        GameRun.Tap(Dialogs + "GuidanceTutorial(Clone)/Coins", 2f);
        Assert.Equal(0, UITaskWinningStreakRace.Current.GetTaskStep());
        GameRun.Tap(Dialogs + "WinningStreakRacePanel(Clone)/Bg/Start", 2f);
    }

    [Fact]
    public void TheDailyListStartsTheDaysEvent()
    {
        StartRaceFromTheDailyList();
        Assert.Equal(UITaskWinningStreakRace.Current, UITasksMgr.GetInstance().GetUserDailyTask());
        Assert.Equal(1, UITaskWinningStreakRace.Current.GetTaskStep());
        Assert.Null(Engine.FindByPath(Dialogs + "WinningStreakRacePanel(Clone)"));
        Assert.Null(Engine.FindByPath("Canvas/LeftBar/DailyList(Clone)"));
        Assert.NotNull(Engine.FindByPath("Canvas/LeftBar/WinningStreakRace(Clone)"));
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void TheWinningStreakRaceCountsConsecutiveWinsAndResetsOnALoss()
    {
        StartRaceFromTheDailyList();
        int packs = SaUiRewardMgr.Current.getCountByPropId(BrPropId.WinningCarPack1);
        Play(16, true);
        Assert.Equal(1, UITaskWinningStreakRace.Current.GetCurrentRecord());
        Assert.Equal(packs + 1, SaUiRewardMgr.Current.getCountByPropId(BrPropId.WinningCarPack1));
        Play(17, true);
        Assert.Equal(2, UITaskWinningStreakRace.Current.GetCurrentRecord());
        Play(18, false);
        Assert.Equal(0, UITaskWinningStreakRace.Current.GetCurrentRecord());
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void TheFlightPickedFromTheDailyListIsEnteredAndCountsWins()
    {
        GameRun.Boot();
        ReachLevel(25);
        GameRun.Tap("Canvas/LeftBar/DailyList(Clone)", 2f);
        Object.FindObjectsOfType<DailyTasksListCell>().First(c => c.taskId == UITaskWinningStreakFlight.Current.taskId).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Engine.Run(2f);
        GameRun.Tap(Dialogs + "GuidanceTutorial(Clone)/Coins", 2f);
        // The flight has no panel to press Start on: it is entered at once, at the player's level.
        Assert.Equal(1, UITaskWinningStreakFlight.Current.GetTaskStep());
        Play(25, true);
        Assert.Equal(1, UITaskWinningStreakFlight.Current.GetCurrentRecord());
        GameRun.NoScriptExceptions();
    }
}

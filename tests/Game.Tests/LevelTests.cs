using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Playing a level: start, swaps, bombs, boosters, pause, win and lose.</summary>
public class LevelTests
{
    const string Ui = "Canvas/UIContent/";

    [Fact]
    public void PlayOnTheStartPanelEntersTheLevel()
    {
        GameRun.Boot();
        // Its tutorial seen (played in LevelTests' tutorial test).
        PlayerPrefs.SetInt(GData.tutorialKey + 1, 1);
        // Level 1 on the map opens its start panel.
        Object.FindObjectsOfType<TaskButtonSet>().First(b => b.buttonId == 1).GetComponent<Button>().onClick.Invoke();
        Engine.Run(2f);
        GameRun.Tap(PathOf(Object.FindObjectOfType<FB_GameTaskPanel>().transform) + "/Middle/StartParent/Play", 4f);

        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.Equal("LV.1", Text("Top/LevelBg/Level"));
        GameRun.Tap(Ui + "GameStartTargetPanel(Clone)/BgImage");
        Assert.Equal(1, CRMgrGame.Instance.GameState);
        Assert.Equal(20, CRMrgGameTask.Instance.totleCount);
        Assert.All(Level.Cells(), e => Assert.NotNull(e));
    }

    [Fact]
    public void ARacePackInHandShowsOnTheStartPanelAndPlayStartsTheLevel()
    {
        GameRun.Boot();
        PlayerPrefs.SetInt("KeyReWardProp25Count", 1);
        PlayerPrefs.SetInt(GData.tutorialKey + 1, 1);
        GameRun.Restart();
        Object.FindObjectsOfType<TaskButtonSet>().First(b => b.buttonId == 1).GetComponent<Button>().onClick.Invoke();
        Engine.Run(2f);
        string panel = PathOf(Object.FindObjectOfType<FB_GameTaskPanel>().transform);
        Assert.True(Engine.FindByPath(panel + "/Middle/Items/GameTaskItemCell(Clone)/ItemPackage(Clone)").activeInHierarchy);

        GameRun.Tap(panel + "/Middle/StartParent/Play", 4f);
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.Equal(0, SaUiRewardMgr.Current.getCountByPropId(BrPropId.WinningCarPack1));
        // The pack's small bomb lands on the board.
        GameRun.Tap(Ui + "GameStartTargetPanel(Clone)/BgImage", 3f);
        Assert.Contains(Level.Cells(), e => e?.gElement != null && e.gElement.bombType == BombType.Squib);
    }

    [Fact]
    public void TheStartPanelsFreeBoosterAfterAnAdIsPutOnTheBoard()
    {
        GameRun.Boot();
        GameRun.ClearLevelsBelow(10);
        // The start boosters' guides and the first (ad-free) booster offer are behind.
        for (int i = 0; i < 3; i++) UIUserDatasMgr.GetInstance().SetGuidancedTool(i, true);
        UIUserDatasMgr.GetInstance().SetIsFirstGuid("startFullAD");
        GameRun.Restart();
        Object.FindObjectsOfType<TaskButtonSet>().First(b => b.buttonId == 10).GetComponent<Button>().onClick.Invoke();
        Engine.Run(3f);
        int ads = DDJni_Android.InterstitialsShown;
        GameRun.Tap(PathOf(Object.FindObjectOfType<FB_GameTaskPanel>().transform) + "/Middle/AdButton", 4f);

        Assert.Equal(ads + 1, DDJni_Android.InterstitialsShown);
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        GameRun.Tap(Ui + "GameStartTargetPanel(Clone)/BgImage", 3f);
        Assert.Contains(Level.Cells(), e => e?.gElement != null && e.gElement.bombType != BombType.Not);
    }

    [Fact]
    public void AMatchVanishesRefillsAndSpendsAMoveAndAMissSwapsBack()
    {
        Level.Start(1);
        int[] miss = Level.FindSwap(0, 2);
        int before = Level.Colour(miss[0], miss[1]);
        Level.Swipe(miss[0], miss[1], miss[2], miss[3]);
        Assert.Equal(before, Level.Colour(miss[0], miss[1]));
        Assert.Equal("20", Text("Top/Moves"));

        Level.Move();
        Assert.Equal("19", Text("Top/Moves"));
        Assert.True(CRMgrGame.Instance.gameScore > 0);
        Assert.All(Level.Cells(), e => Assert.NotNull(e));
        Assert.True(CRMgrGame.Instance.bPaused);
    }

    [Fact]
    public void FourInARowMakesALineBombThatClearsItsLine()
    {
        Level.Start(1);
        int[] four = Level.FindSwap(4, 4);
        Level.Swipe(four[0], four[1], four[2], four[3]);
        CRGElement bomb = Level.Cells().Select(e => e?.gElement).First(g => g != null && (g.bombType == BombType.Hor || g.bombType == BombType.Ver));
        int score = CRMgrGame.Instance.gameScore;

        // Set off with the hammer.
        SaUiRewardMgr.Current.SetCountByPropId(BrPropId.GHammer, 1);
        GameRun.Tap(Ui + "Props/Hammer");
        Input.SimulateTap(Level.Point(bomb.row, bomb.column));
        Engine.Run(5f);
        Assert.False(((CRGBombs)bomb).isbombing);
        Assert.True(CRMgrGame.Instance.gameScore >= score + 200);
        Assert.All(Level.Cells(), e => Assert.NotNull(e));
    }

    [Fact]
    public void TheHammerIsBoughtWithCoinsAndBreaksThePieceItHits()
    {
        Level.Start(1);
        UIUserDatasMgr.SetCoin(1000, true, true);
        GameRun.Tap(Ui + "Props/Hammer");
        GameRun.Tap(Ui + "BuyToolPanel(Clone)/Bg/Buy");
        GameRun.Tap(Ui + "BuyToolPanel(Clone)/Bg/Close");
        Assert.Equal(810, UIUserDatasMgr.GetInstance().Coins);
        GIElement hit = CRMgrGame.Instance.elements[5][4][0];

        Input.SimulateTap(Level.Point(5, 4));
        Engine.Run(3f);
        Assert.NotSame(hit, CRMgrGame.Instance.elements[5][4][0]);
        Assert.Equal(0, SaUiRewardMgr.Current.getCountByPropId(BrPropId.GHammer));
        Assert.Equal("20", Text("Top/Moves"));
    }

    [Fact]
    public void TheTrainRocketAndColourBombBoostersBreakThePieceTheyHit()
    {
        Level.Start(1);
        foreach (var (button, prop) in new[] { ("Train", BrPropId.GTrain), ("Rocket", BrPropId.GRocket), ("ColorBomb", BrPropId.GBombColors) })
        {
            SaUiRewardMgr.Current.SetCountByPropId(prop, 1);
            GIElement hit = CRMgrGame.Instance.elements[5][4][0];
            GameRun.Tap(Ui + "Props/" + button);
            Input.SimulateTap(Level.Point(5, 4));
            Engine.Run(6f);
            Assert.Equal(0, SaUiRewardMgr.Current.getCountByPropId(prop));
            Assert.NotSame(hit, CRMgrGame.Instance.elements[5][4][0]);
        }
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void ThePausePanelResumesAndQuits()
    {
        Level.Start(1);
        string music = Music();
        GameRun.Tap(Ui + "Top/Setting");
        Assert.True(CRMgrGame.Instance.isGamePause);
        Assert.Equal(music, Music());
        // Music off and on again: the level's own music.
        foreach (bool on in new[] { false, true })
        {
            Engine.FindByPath("Canvas/StopAndSettingsPanel(Clone)/Music").GetComponent<Toggle>().isOn = on;
        }
        Assert.Equal(music, Music());
        GameRun.Tap("Canvas/StopAndSettingsPanel(Clone)/Resume");
        Assert.False(CRMgrGame.Instance.isGamePause);

        // Quit with music off; switched on again on the map, the map's music plays.
        GameRun.Tap(Ui + "Top/Setting");
        Engine.FindByPath("Canvas/StopAndSettingsPanel(Clone)/Music").GetComponent<Toggle>().isOn = false;
        GameRun.Tap("Canvas/StopAndSettingsPanel(Clone)/Quit");
        GameRun.Tap(Ui + "LoadOutPanel(Clone)/Bg/EndGame");
        GameRun.Tap(Ui + "FB_GameRetryPanel(Clone)/Bg/Close", 4f);
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
        GameRun.Tap("Canvas/TopBar/Settings");
        Engine.FindByPath("Canvas/Dialogs/SettingPanel(Clone)/Bg/MiddleButtons/Music").GetComponent<Toggle>().isOn = true;
        Engine.Run(1f);
        Assert.Equal("bgm", Music());
    }

    [Fact]
    public void MeetingTheGoalWinsAndOpensTheNextLevel()
    {
        Level.Start(1);
        // The goal (ten pieces of colour 0) is met but for what the next match brings.
        CRMrgGameTask.Instance.getTaskElementNumFlag[0] = 10;
        CRMrgGameTask.Instance.getTaskElementNum[0] = 10;
        Level.Move();
        Engine.Run(10f);
        // The end panel's stars fall in (their animation's last event shows its Close).
        GameRun.Tap(Ui + "ShowWinGetCrown(Clone)/Continue", 8f);

        Assert.Equal(Object.FindObjectOfType<GameAccountAdPanel>().myScoreCount.ToString(), Text("GameAccountAdPanel(Clone)/Bg/Score"));
        Assert.True(UIUserDatasMgr.GetStarByStageLevel(1) >= 1);
        Assert.Equal(2, UIUserDatasMgr.getMaxStageLevel());
        GameRun.Tap(Ui + "GameAccountAdPanel(Clone)/Bg/Close", 6f);
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
        Assert.True(Object.FindObjectsOfType<TaskButtonSet>().First(b => b.buttonId == 2).GetComponent<Button>().interactable);
    }

    [Fact]
    public void LevelFiveIsWonAndTheReturnToTheMapBringsUpTheNewPlayerPack()
    {
        GameRun.Boot();
        GameRun.ClearLevelsBelow(5);
        // The pet scene's guide seen (after the first pet items), so the map goes on to the next pop-ups.
        UITaskPetChest.Current.SetGuideIsFinished(true);
        GameRun.Restart();
        Object.FindObjectsOfType<TaskButtonSet>().First(b => b.buttonId == 5).GetComponent<Button>().onClick.Invoke();
        Engine.Run(2f);
        GameRun.Tap(PathOf(Object.FindObjectOfType<FB_GameTaskPanel>().transform) + "/Middle/StartParent/Play", 4f);
        // Its own board and goals (the crown notice before a first play closes by itself).
        GameRun.Tap(Ui + "GameStartTargetPanel(Clone)/BgImage", 3f);
        Assert.Equal("22", Text("Top/Moves"));
        Assert.Equal("12", Text("Top/TaskBg/Task2/Num"));
        Assert.All(Level.Cells(), e => Assert.NotNull(e));

        Level.WinWithTheLastMove();
        Engine.Run(8f);
        GameRun.Tap(Ui + "ShowWinGetCrown(Clone)/Continue", 8f);
        Level.CloseCrownBoard();
        GameRun.Tap(Ui + "GameAccountAdPanel(Clone)/Bg/Close", 6f);
        Assert.Equal(6, UIUserDatasMgr.getMaxStageLevel());

        // Back on the map, the new-player pack follows the pop-ups before it.
        GameRun.CloseDialogsUntil(() => Engine.FindByPath("Canvas/Dialogs/BuyIAPNewPlayerPanelContent(Clone)") != null);
        Assert.NotNull(Engine.FindByPath("Canvas/Dialogs/BuyIAPNewPlayerPanelContent(Clone)"));
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void LevelsPastTwentyToTheLastHaveABoardAndAreWon()
    {
        GameRun.Boot();
        GameRun.ClearLevelsBelow(21);
        for (int i = 0; i < 3; i++) UIUserDatasMgr.GetInstance().SetGuidancedTool(i, true);
        PlayFromTheMapAndWin(21);
        Assert.Equal(22, UIUserDatasMgr.getMaxStageLevel());

        // The first level of chapter 2 and one inside chapter 11 (pack 25).
        foreach (int level in new[] { 49, 500 })
        {
            Level.Enter(level);
            Assert.Equal(1, CRMgrGame.Instance.GameState);
            Assert.True(CRMrgGameTask.Instance.totleCount > 0);
            Assert.All(Level.Cells(), e => Assert.NotNull(e));
        }

        // The last button (996) stands for levels to come: winning 995 brings up its pop-up on the map.
        GameRun.ClearLevelsBelow(995);
        // The pet scene's guide seen, so the map goes on to the next level's pop-up.
        UITaskPetChest.Current.SetGuideIsFinished(true);
        PlayFromTheMapAndWin(995);
        GameRun.Tap(Ui + "GameAccountAdPanel(Clone)/Bg/Close", 8f);
        // After the pop-ups before it (the star tournament opened on the way).
        GameRun.CloseDialogsUntil(() => Object.FindObjectOfType<ShowNewElementPanel>()?.titleTextObj.GetComponent<Text>().text == "More Levels Soon");
        Assert.Equal("More Levels Soon", Object.FindObjectOfType<ShowNewElementPanel>().titleTextObj.GetComponent<Text>().text);
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void LevelOnesTutorialTakesOnlyTheFingersSwipesStepByStepAndIsNotTaughtOnceWon()
    {
        GameRun.Boot();
        Level.Enter(1, true);
        Assert.Equal("Swipe the piece the finger shows to line up three of a colour.", Engine.FindByPath("Canvas/tutorial(Clone)/Tip").GetComponent<Text>().text);
        Assert.NotNull(Object.FindObjectOfType<CRGameTutorial>().fingerObj);
        // A swipe elsewhere or the other way spends no move; the finger's makes its line, then the next step comes.
        int[] hit = Level.FindSwap(3, 3);
        Assert.NotEqual(7, hit[0]);
        Level.Swipe(hit[0], hit[1], hit[2], hit[3]);
        Level.Swipe(8, 3, 7, 3);
        Assert.Equal("20", Text("Top/Moves"));
        Level.Swipe(7, 3, 8, 3);
        Assert.Equal("19", Text("Top/Moves"));
        Assert.Single(Object.FindObjectsOfType<CRGameTutorial>());
        Level.Swipe(8, 6, 8, 7);
        Assert.Equal("18", Text("Top/Moves"));
        Assert.Null(Object.FindObjectOfType<CRGameTutorial>());
        Assert.Equal(1, CRMgrGame.Instance.GameState);

        Level.WinWithTheLastMove();
        Engine.Run(8f);
        Level.Enter(1, true);
        Assert.Null(Object.FindObjectOfType<CRGameTutorial>());
        Assert.Equal(1, CRMgrGame.Instance.GameState);
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void LevelTwosFreeHammerStepTakesOnlyItsCellAndLevelThreesGuidePageComesBeforePlay()
    {
        GameRun.Boot();
        Level.Enter(2, true);
        Assert.NotNull(GameObject.Find("fingerBg(Clone)"));
        GameRun.Tap(Ui + "GuideProps/Hammer/Icon");
        GIElement other = CRMgrGame.Instance.elements[4][4][0], marked = CRMgrGame.Instance.elements[5][4][0];
        Input.SimulateTap(Level.Point(4, 4));
        Engine.Run(3f);
        Assert.Same(other, CRMgrGame.Instance.elements[4][4][0]);
        Input.SimulateTap(Level.Point(5, 4));
        Engine.Run(4f);
        Assert.NotSame(marked, CRMgrGame.Instance.elements[5][4][0]);
        Assert.Equal(1, CRMgrGame.Instance.GameState);

        Level.Enter(3, true);
        Assert.NotEqual(1, CRMgrGame.Instance.GameState);
        GameRun.Tap("Canvas/GuideSpinePanel(Clone)/Close");
        Assert.Equal(1, CRMgrGame.Instance.GameState);
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void OutOfMovesOffersAContinueForCoinsOrEndsWithALifeLess()
    {
        int hearts = Level.Start(1);
        Level.SpendLastMove();
        // Too few coins: PlayOn opens the coin shop; after it, coins in hand buy the continue and the board plays on.
        GameRun.Tap(Ui + "ContinueGamePanel(Clone)/Bg/PlayOn");
        GameRun.Tap(Ui + "IAPPanel(Clone)/Bg/TopBg/Close", 2f);
        UIUserDatasMgr.SetCoin(1000, true, true);
        GameRun.Tap(Ui + "ContinueGamePanel(Clone)/Bg/PlayOn");
        Assert.Equal(5, CRMrgGameTask.Instance.totleCount);
        Assert.Equal(100, UIUserDatasMgr.GetInstance().Coins);
        Assert.False(CRMgrGame.Instance.isGamePause);

        Level.SpendLastMove();
        // With a video ready, the panel offers Free and Close (End stands in its place otherwise).
        GameRun.Tap(Ui + "ContinueGamePanel(Clone)/Bg/Close", 2f);
        if (Engine.FindByPath("Canvas/UIContent/ExitConfirmPanel(Clone)") != null)
        {
            GameRun.Tap(Ui + "ExitConfirmPanel(Clone)/Bg/Close", 2f);
        }
        Assert.NotNull(Engine.FindByPath(Ui + "FB_GameRetryPanel(Clone)"));
        Assert.Equal(hearts - 1, SaGameData.ShareInstance.Hearts);
        // The board stays paused under it (the panel before it closed after it opened).
        Assert.True(CRMgrGame.Instance.isGamePause);

        // With no life left its Retry asks for lives, until a life comes back.
        UIUserDatasMgr.SetHeart(0);
        double later = 0;
        SaRecovery.Current.nowTimeStampDelegate = () => DG.Utils.ConvertToUnixTimestamp(System.DateTime.Now) + later;
        Engine.Run(1.5f);
        Assert.True(Engine.FindByPath(Ui + "FB_GameRetryPanel(Clone)/Bg/RetryNoLife").activeSelf);
        later = 1810;
        Engine.Run(1.5f);
        Assert.True(Engine.FindByPath(Ui + "FB_GameRetryPanel(Clone)/Bg/Retry").activeSelf);
    }

    static string Text(string path)
    {
        return Engine.FindByPath(Ui + path).GetComponent<Text>().text;
    }

    static string Music()
    {
        return Engine.RootObjects().SelectMany(g => g.GetComponentsInChildren<AudioSource>()).Single(a => a.loop && a.isPlaying).clip.name;
    }

    [Fact]
    public void LevelFoursBiscuitsTakeALifeAHitAndTheQuestionBiscuitsRowBombBreaksTheWhiteOnes()
    {
        Level.Start(4);
        CRGWoodIceSoil[] row6 = Enumerable.Range(2, 5).Select(c => (CRGWoodIceSoil)Top(6, c)).ToArray();
        Assert.True(row6[0].life == 2 && row6[1].isWhite && row6[2].isQuestion && row6[3].isWhite);
        // A biscuit is not swapped.
        Level.Swipe(6, 2, 5, 2);
        Assert.Equal("20", Text("Top/Moves"));
        Level.Hammer(6, 2);
        Assert.Equal(1, row6[0].life);
        // The question biscuit leaves a row bomb: its blast breaks the hit biscuit (goal 16) and the white ones (34).
        Level.Hammer(6, 4);
        Assert.Equal(new[] { 1, 2 }, CRMrgGameTask.Instance.getTaskElementNumFlag.Take(2));
        Level.Won();
    }

    [Fact]
    public void LevelSevensIceLocksItsPieceTillHitAndItsCheeseCountsEachHit()
    {
        Level.Start(7);
        CRGWoodIceSoil cheese = (CRGWoodIceSoil)Top(7, 2);
        Assert.Equal(new[] { 1, 5 }, new[] { ((CRGWoodIceSoil)Top(4, 3)).type, cheese.type });
        // Its piece is not swapped (here it would line up with the two to its right).
        Level.Swipe(4, 5, 3, 5);
        Assert.Equal("22", Text("Top/Moves"));
        Level.Hammer(4, 3);
        Level.Hammer(7, 2);
        // The ice broken (goal 23) and the cheese's first of two lives (9).
        Assert.Equal(new[] { 1, 1 }, CRMrgGameTask.Instance.getTaskElementNumFlag.Take(2));
        Assert.True(Level.Colour(4, 3) >= 0 && cheese.life == 1);
        Level.Won();
    }

    [Fact]
    public void LevelEightsPaperBoxHidesItsPieceTillBrokenAndItsColourBoxCounts()
    {
        Level.Start(8);
        Assert.Equal(new[] { 6, 7 }, new[] { ((CRGWoodIceSoil)Top(6, 1)).type, ((CRGWoodIceSoil)Top(6, 3)).type });
        GIElement hidden = CRMgrGame.Instance.elements[6][1][1];
        Assert.Equal(Vector3.zero, hidden.transform.localScale);
        Level.Swipe(6, 1, 5, 1);
        Assert.Equal("25", Text("Top/Moves"));
        // Two lives: the second hit shows the piece.
        Level.Hammer(6, 1);
        Assert.IsType<CRGWoodIceSoil>(Top(6, 1));
        Level.Hammer(6, 1);
        Assert.Equal(Vector3.one, hidden.transform.localScale);
        Level.Hammer(6, 3);
        Assert.Equal(1, CRMrgGameTask.Instance.getTaskElementNumFlag[0]);
        Level.Won();
    }

    [Fact]
    public void LevelNinesChainAndWallsRefuseSwipesABombWearsAWallEdgeAndALeafTakesNoPiece()
    {
        Level.Start(9);
        Assert.True(Top(3, 3) is CRGChain && Top(8, 7) is CRGLeaf);
        // The first two would match, but from a chained piece and across a wall's edge they are refused; a leaf takes no piece.
        Level.Swipe(3, 5, 4, 5);
        Level.Swipe(6, 3, 6, 4);
        Level.Swipe(8, 6, 8, 7);
        Assert.Equal("25", Text("Top/Moves"));
        Assert.IsType<CRGLeaf>(Top(8, 7));
        Level.Hammer(3, 3);
        Assert.Equal(1, CRMrgGameTask.Instance.getTaskElementNumFlag[0]);
        // A four in row 4 makes a row bomb; its blast leaves a column bomb beside the wall of 4 3, which set off wears the wall's right edge.
        Level.Swipe(5, 5, 4, 5);
        Level.Hammer(4, 5);
        Level.Hammer(4, 4);
        Assert.Equal(1, CRMgrGame.Instance.elements[4][3].Select(e => e.GetComponent<CRGWall>()).Single(w => w != null).lifes[3]);
        Level.Won();
    }

    [Fact]
    public void APieceUnderAChainOrIceLinesUpAndTheLineBreaksItsCoverInItsPlace()
    {
        // Level 9's chain at 3 3 (goal 25) and level 7's ice at 4 4 (goal 23), with the moves each level starts with.
        foreach (int[] t in new[] { new[] { 9, 3, 3, 25 }, new[] { 7, 4, 4, 22 } })
        {
            Level.Start(t[0]);
            GIElement cover = Top(t[1], t[2]), piece = cover.GetMoveElement();
            int[] swap = Level.FindSwap((b, r, c, r2, c2) =>
            {
                b[t[1], t[2]] = piece.gElement.typeIndex;
                return Level.Run(b, t[1], t[2]) == 3;
            });
            Level.Swipe(swap[0], swap[1], swap[2], swap[3]);
            Assert.Equal((t[3] - 1).ToString(), Text("Top/Moves"));
            // The cover broken and counted (a cascade may line up the others); its piece still on the board.
            Assert.DoesNotContain(cover, CRMgrGame.Instance.elements[t[1]][t[2]]);
            Assert.True(CRMrgGameTask.Instance.getTaskElementNumFlag[0] >= 1);
            Assert.Contains(piece, Level.Cells());
        }
    }

    [Fact]
    public void LevelNinePlayedOutByLinesLeavesNoCellEmpty()
    {
        Level.Start(9);
        for (int move = 0; move < 25 && CRMgrGame.Instance.GameState == 1; move++)
        {
            int[] swap = Level.FindSwap((b, r, c, r2, c2) =>
                GUtils.GetWallInPath(r, c, r2, c2, out GSeatPass side) == null && System.Math.Max(Level.Run(b, r, c), Level.Run(b, r2, c2)) >= 3);
            Level.Swipe(swap[0], swap[1], swap[2], swap[3]);
            Engine.Run(6f);
            // Every cell but a leaf's holds a piece.
            Assert.All(Level.Cells(), e => Assert.True(e is CRGLeaf || (e != null && CRMgrGame.Instance.elements[e.row][e.column].Exists(x => x.gElement != null))));
        }
        // Played out: won or lost.
        Assert.NotEqual(1, CRMgrGame.Instance.GameState);
    }

    static GIElement Top(int row, int col)
    {
        return CRMgrGame.Instance.elements[row][col].FirstOrDefault();
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>After a restart, the level's start panel from its map button (with its robot board), Play, the level won.</summary>
    static void PlayFromTheMapAndWin(int level)
    {
        GameRun.Restart();
        Object.FindObjectsOfType<TaskButtonSet>().First(b => b.buttonId == level).GetComponent<Button>().onClick.Invoke();
        Engine.Run(2f);
        Assert.True(Object.FindObjectOfType<FB_LevelScoreRankPannel>().scorllViewPanel.activeSelf);
        GameRun.Tap(PathOf(Object.FindObjectOfType<FB_GameTaskPanel>().transform) + "/Middle/StartParent/Play", 4f);
        GameRun.Tap(Ui + "GameStartTargetPanel(Clone)/BgImage", 3f);
        Assert.Equal("LV." + level, Text("Top/LevelBg/Level"));
        Level.WinWithTheLastMove();
        Engine.Run(8f);
        GameRun.Tap(Ui + "ShowWinGetCrown(Clone)/Continue", 8f);
        Level.CloseCrownBoard();
    }
}

/// <summary>Enters a level straight from the boot and plays it through the screen, as a finger does.</summary>
public static class Level
{
    /// <summary>Boots, opens the level's game scene, closes the goal panel; the lives before it began.</summary>
    public static int Start(int level)
    {
        GameRun.Boot();
        int hearts = SaGameData.ShareInstance.Hearts;
        Enter(level);
        Assert.Equal(1, CRMgrGame.Instance.GameState);
        return hearts;
    }

    /// <summary>Opens the level's game scene and closes its goal panel (and the crown tip before it, from level 5); its tutorial seen, as a win marks it, unless played.</summary>
    public static void Enter(int level, bool tutorial = false)
    {
        UIUserDatasMgr.SetCurrentStageLevel(level);
        if (!tutorial) PlayerPrefs.SetInt(GData.tutorialKey + level, 1);
        // The same board every run.
        Random.InitState(1);
        BridgeMgr.Instance.GameBridgeImp.LoadGameScene();
        Engine.Run(3f);
        GameRun.Tap("Canvas/UIContent/GameStartTargetPanel(Clone)/BgImage", 3f);
        if (Engine.FindByPath("Canvas/UIContent/GetCrownTipPanel(Clone)") != null)
        {
            GameRun.Tap("Canvas/UIContent/GetCrownTipPanel(Clone)", 2f);
        }
    }

    /// <summary>Closes the chapter's crown board that a win from level 5 on shows after the win panel.</summary>
    public static void CloseCrownBoard()
    {
        if (Engine.FindByPath("Canvas/UIContent/CrownRanking(Clone)") != null) GameRun.Tap("Canvas/UIContent/CrownRanking(Clone)/Bg/OK", 3f);
    }

    /// <summary>The top of each cell with a seat (null where it is empty).</summary>
    public static System.Collections.Generic.IEnumerable<GIElement> Cells()
    {
        for (int r = 0; r < GData.ROWS; r++)
        {
            for (int c = 0; c < GData.COLS; c++)
            {
                if (CRMgrGame.Instance.seats[r][c] != null) yield return CRMgrGame.Instance.elements[r][c].FirstOrDefault();
            }
        }
    }

    public static Vector2 Point(int row, int col)
    {
        return Camera.main.WorldToScreenPoint(CRMgrGame.Instance.basePostion[row, col]);
    }

    public static void Swipe(int row, int col, int row2, int col2)
    {
        Vector2 a = Point(row, col), b = Point(row2, col2);
        Input.SimulateTouch(a, TouchPhase.Began);
        Engine.Step(1f / 30f);
        for (int i = 1; i <= 5; i++)
        {
            Input.SimulateTouch(Vector2.Lerp(a, b, i / 5f), TouchPhase.Moved);
            Engine.Step(1f / 30f);
        }
        Input.SimulateTouch(b, TouchPhase.Ended);
        Engine.Run(3f);
    }

    /// <summary>Meets the goals but for what the next match brings and plays it as the last move: the level is won.</summary>
    public static void WinWithTheLastMove()
    {
        CRMrgGameTask goal = CRMrgGameTask.Instance;
        for (int i = 0; i < goal.needNum.Count; i++)
        {
            goal.getTaskElementNumFlag[i] = goal.getTaskElementNum[i] = goal.needNum[i];
        }
        SpendLastMove();
    }

    /// <summary>The goals met but for the last move's match: the level is won, with no script exception on the way.</summary>
    public static void Won()
    {
        WinWithTheLastMove();
        Engine.Run(20f);
        Assert.NotNull(Engine.FindByPath("Canvas/UIContent/ShowWinGetCrown(Clone)"));
        GameRun.NoScriptExceptions();
    }

    /// <summary>Plays the last move (a plain match) with the goal unmet, so the moves run out.</summary>
    public static void SpendLastMove()
    {
        CRMrgGameTask.Instance.totleCount = 1;
        Move();
        Engine.Run(2f);
    }

    /// <summary>A plain match of three.</summary>
    public static void Move()
    {
        int[] hit = FindSwap(3, 3);
        Swipe(hit[0], hit[1], hit[2], hit[3]);
    }

    /// <summary>The in-level hammer, given free, on (row, col).</summary>
    public static void Hammer(int row, int col)
    {
        SaUiRewardMgr.Current.SetCountByPropId(BrPropId.GHammer, 1);
        GameRun.Tap("Canvas/UIContent/Props/Hammer");
        Input.SimulateTap(Point(row, col));
        Engine.Run(4f);
    }

    public static int Colour(int row, int col)
    {
        var cell = CRMgrGame.Instance.elements[row][col];
        CRGElement e = cell != null && cell.Count > 0 ? cell[0].gElement : null;
        return e != null && e.bombType == BombType.Not && cell[0].vanished ? e.typeIndex : -1;
    }

    /// <summary>A swap of two plain neighbours whose longest run afterwards is within [min, max] (max 2: no match).</summary>
    public static int[] FindSwap(int min, int max)
    {
        int[] swap = FindSwap((b, r, c, r2, c2) =>
        {
            int run = System.Math.Max(Run(b, r, c), Run(b, r2, c2));
            return run >= min && run <= max;
        });
        if (swap == null) Assert.Fail("no swap making a run of " + min + " to " + max);
        return swap;
    }

    /// <summary>The first swap of two plain neighbours (r, c) and (r2, c2) for which ok holds on the colours after it, or null.</summary>
    public static int[] FindSwap(System.Func<int[,], int, int, int, int, bool> ok)
    {
        for (int r = 0; r < GData.ROWS; r++)
        {
            for (int c = 0; c < GData.COLS; c++)
            {
                foreach (int[] d in new[] { new[] { 0, 1 }, new[] { 1, 0 } })
                {
                    int r2 = r + d[0], c2 = c + d[1];
                    if (r2 >= GData.ROWS || c2 >= GData.COLS || Colour(r, c) < 0 || Colour(r2, c2) < 0) continue;
                    int[,] b = Board();
                    int t = b[r, c]; b[r, c] = b[r2, c2]; b[r2, c2] = t;
                    if (ok(b, r, c, r2, c2)) return new[] { r, c, r2, c2 };
                }
            }
        }
        return null;
    }

    static int[,] Board()
    {
        int[,] b = new int[GData.ROWS, GData.COLS];
        for (int r = 0; r < GData.ROWS; r++)
        {
            for (int c = 0; c < GData.COLS; c++) b[r, c] = Colour(r, c);
        }
        return b;
    }

    public static int Run(int[,] b, int r, int c)
    {
        int best = 0;
        foreach (int[] d in new[] { new[] { 0, 1 }, new[] { 1, 0 } })
        {
            int n = 1;
            for (int k = 1; r + d[0] * k < GData.ROWS && c + d[1] * k < GData.COLS && b[r + d[0] * k, c + d[1] * k] == b[r, c]; k++) n++;
            for (int k = 1; r - d[0] * k >= 0 && c - d[1] * k >= 0 && b[r - d[0] * k, c - d[1] * k] == b[r, c]; k++) n++;
            best = System.Math.Max(best, n);
        }
        return b[r, c] < 0 ? 0 : best;
    }
}

/*
 * Drives the map scene through the engine harness. Each test boots with BootToMap, then reaches
 * level buttons under the scroll panel's button layer, taps them or sends keys and events, and
 * runs the engine for a set time so tweens and scene loads finish. It then checks the panels under
 * Canvas/Dialogs and the saved player state. Tap and the Dialog lookup are shared by the tests:
 * Tap asserts its target can really be tapped before clicking it. Most tests end with
 * GameRun.NoScriptExceptions, so any script error logged during the run fails them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The map scene: choosing a level, pop-ups and the back key.</summary>
public class MapTests
{
    /// <summary>
    /// Looked up again on each access, so it sees dialogs opened or destroyed since the previous
    /// call.
    /// </summary>
    static GameObject Dialogs => Engine.FindByPath("Canvas/Dialogs");

    static void BootToMap()
    {
        GameRun.Boot();
        // Stops a test early when launch ends anywhere but the map.
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
    }

    /// <summary>The level buttons on the map, by level.</summary>
    static TaskButtonSet[] LevelButtons()
    {
        Transform layer = Engine.FindByPath("Canvas/ScrollPanel/ButtonLayer").transform;
        // Inactive buttons are dropped and the rest are sorted by buttonId, so index 0 is level 1
        // and index 1 is level 2, as the tests assume.
        return Enumerable.Range(0, layer.childCount).Select(i => layer.GetChild(i).GetComponent<TaskButtonSet>())
            .Where(b => b.gameObject.activeInHierarchy).OrderBy(b => b.buttonId).ToArray();
    }

    static T Dialog<T>() where T : Component
    {
        // Yields null when no active T is open, which the tests use to assert that a panel has
        // closed.
        return Dialogs.GetComponentsInChildren<T>().FirstOrDefault();
    }

    static void Tap(GameObject go, float seconds = 1f)
    {
        // Invoking onClick directly skips Unity's input raycast, so this check fails a test on a
        // hidden or locked button instead of clicking it anyway.
        Assert.True(go.activeInHierarchy && go.GetComponent<UnityEngine.UI.Button>().interactable, "not tappable: " + go.name);
        go.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        // Seconds defaults to 1, enough for a click's dialog to appear before the caller asserts.
        Engine.Run(seconds);
    }

    [Fact]
    public void TheCurrentLevelOpensItsStartPanelAndClosingReturnsToTheMap()
    {
        BootToMap();

        // A new player: level 1 is open and the player stands on it; the levels above are shown locked.
        TaskButtonSet[] buttons = LevelButtons();
        // More than three buttons, so the locked check below covers several levels.
        Assert.True(buttons.Length > 3);
        // Ids must run from 1 with no gap; five buttons must be exactly 1, 2, 3, 4, 5.
        Assert.Equal(Enumerable.Range(1, buttons.Length), buttons.Select(b => b.buttonId));
        Assert.Equal(new Vector3(0, -131010, 0), buttons[0].transform.localPosition);
        Assert.True(buttons[0].GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.All(buttons.Skip(1), b => Assert.False(b.GetComponent<UnityEngine.UI.Button>().interactable));
        // The player marker stands on level 1.
        Assert.Equal(1, Engine.FindByPath("Canvas/ScrollPanel/PlayerLayer/Player").GetComponent<PlayerMoveAni>().myLocationId);

        Tap(buttons[0].gameObject);
        FB_GameTaskPanel panel = Dialog<FB_GameTaskPanel>();
        Assert.NotNull(panel);
        Assert.Equal("1", panel.levelNumText.text);
        Assert.Equal("NORMAL", panel.hardInfoText.text);
        Assert.True(panel.startButton.activeInHierarchy);

        Tap(panel.closeButton);
        // The panel has left the dialogs and no scene change followed the close.
        Assert.Null(Dialog<FB_GameTaskPanel>());
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void ThePetToolBalloonNamesItsToolAndLevel()
    {
        BootToMap();
        TaskButtonSet level2 = LevelButtons()[1];
        // A short run suffices for the balloon's text to be set.
        Tap(level2.toolButton, 0.3f);
        Assert.Equal("Ball unlocks at level 2", level2.tipText.GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void TheLastLevelOfAChapterOpensTheNextChapter()
    {
        BootToMap();
        // Level 48, the last of chapter 1, won: the map is entered again from the level.
        GameRun.ClearLevelsBelow(49);
        UIUserDatasMgr.SetLastMaxStageLevel(48);
        UIUserDatasMgr.GetInstance().SetMapIsEnterFromStart(false);
        UITaskPetChest.Current.SetGuideIsFinished(true);
        SaLoadingTransition.GetInstance().TransitionSceneAsync("TaskMap", SaLoadingTransition.TransitionType.LoadingAnimation);
        // Ten seconds covers the loading animation and the pop-up that follows it.
        Engine.Run(10f);

        ShowNewElementPanel popUp = Dialog<ShowNewElementPanel>();
        Assert.NotNull(popUp);
        Assert.Equal("New Chapter", popUp.titleTextObj.GetComponent<UnityEngine.UI.Text>().text);
        // The player marker ends 120 units above level 49's button, i.e. at the first level of the
        // next chapter.
        Assert.Equal(LevelButtons().Single(b => b.buttonId == 49).transform.localPosition + new Vector3(0, 120, 0),
            Engine.FindByPath("Canvas/ScrollPanel/PlayerLayer/Player").transform.localPosition);
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void TheLastLevelShowsTheNoUpdatePopUpThatClosesOnItsButton()
    {
        BootToMap();

        // What the level button of the last level (996) sends when tapped.
        Ixberex.EventSystem.S.Send(eUILevelMapMessage.CLICK_LEVEL, 996);
        Engine.Run(1f);
        ShowNewElementPanel popUp = Dialog<ShowNewElementPanel>();
        Assert.NotNull(popUp);
        Assert.Equal("More Levels Soon", popUp.titleTextObj.GetComponent<UnityEngine.UI.Text>().text);
        Assert.NotNull(popUp.GetComponentInChildren<FeatureShowAni>());
        // No level start panel opens alongside the pop-up.
        Assert.Null(Dialog<FB_GameTaskPanel>());

        Tap(popUp.button);
        Assert.Null(Dialog<ShowNewElementPanel>());
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void TheBackKeyAsksBeforeExitingOnce()
    {
        BootToMap();

        Input.SimulateKeyPress(KeyCode.Escape);
        Engine.Run(1f);
        Input.SimulateKeyPress(KeyCode.Escape);
        Engine.Run(1f);
        // The second Escape, sent while the panel is open, must not stack another panel, so
        // exactly one is expected.
        Assert.Single(Dialogs.GetComponentsInChildren<AndroidExitPanel>());

        Tap(AndroidExitPanel.Current.transform.Find("Continue").gameObject);
        Assert.Null(AndroidExitPanel.Current);
        // Continue dismisses the question without asking the engine to quit.
        Assert.False(Engine.QuitRequested);

        // A later Escape asks again; Exit then requests the quit.
        Input.SimulateKeyPress(KeyCode.Escape);
        Engine.Run(1f);
        Tap(AndroidExitPanel.Current.transform.Find("Exit").gameObject);
        Assert.True(Engine.QuitRequested);
    }

    /// <summary>The task buttons of a side bar (Canvas/LeftBar or Canvas/RightBar), by name.</summary>
    static string[] SideButtons(string bar)
    {
        Transform t = Engine.FindByPath(bar).transform;
        // Only active children with a Button count; clone suffixes are stripped and names sorted,
        // so spawn order does not matter.
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject)
            .Where(g => g.activeInHierarchy && g.GetComponent<UnityEngine.UI.Button>() != null)
            .Select(g => g.name.Replace("(Clone)", "")).OrderBy(n => n).ToArray();
    }

    [Fact]
    public void ThePlayersRunningTasksShowTheirButtonsBesideTheLevels()
    {
        BootToMap();
        // The left bar of a new player.
        Assert.Equal(new[] { "CollectCrowns", "FacebookInvite" }, SideButtons("Canvas/LeftBar"));

        // Levels 1 to 11 cleared (as the settings cheat saves them), the termly rotation on (as once the
        // star tournament is over), and the notices of the free coins, the star tournament, the termly and
        // the coins task seen. The level-up accepts the tasks of level 12; the shop's top offer starts
        // on its tick.
        GameRun.ClearLevelsBelow(12);
        UITasksMgr tasks = UITasksMgr.GetInstance();
        tasks.SetTermlyTaskIsActive();
        tasks.OnLevelUp();
        foreach (UITask task in new UITask[] { UITaskWatchVideo.Current, UITaskStarsRanking.Current, tasks.GetUserTermlyTask(), tasks.GetUserCoinsTask() })
        {
            // Each listed task's start notice is marked shown before the map loads.
            tasks.SetStartNotificationShowed(task.taskId, true);
        }
        SaLoadingTransition.GetInstance().TransitionSceneAsync("TaskMap");
        Engine.Run(5f);

        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
        TaskButtonSet[] buttons = LevelButtons();
        Assert.NotEmpty(buttons);
        // Exactly levels 1 to 12 are tappable: the eleven cleared ones plus the current one.
        Assert.All(buttons, b => Assert.Equal(b.buttonId <= 12, b.GetComponent<UnityEngine.UI.Button>().interactable));
        // The level-up added these buttons beside the two a new player had.
        Assert.Equal(new[] { "BombsRanking", "CollectCrowns", "FacebookInvite", "StarsRanking", "UITaskCardDays" }, SideButtons("Canvas/LeftBar"));
        Assert.Equal(new[] { "IAPShop", "SafeBox", "WatchVideo" }, SideButtons("Canvas/RightBar"));
        GameRun.NoScriptExceptions();
    }
}

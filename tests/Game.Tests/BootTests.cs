/*
 * Boots the game and checks where it lands, then moves the lives-recovery clock forward by
 * swapping in a timestamp source. Both tests start from GameRun.Boot, and the second reads hearts
 * through SaGameData after each clock jump.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootsFromSaInitIntoTheMapWithLives()
    {
        // 40 s: the offline hot-update query and its three retries (10 s apart) all fail quietly.
        GameRun.Boot(40f);

        GameObject global = GameObject.Find("Global");
        Assert.NotNull(global);
        SaRecovery lives = global.GetComponent<SaRecovery>();
        Assert.Equal(5, lives.maxTimes);
        Assert.Equal(1800, lives.recorveySecs);
        Assert.Equal(5, lives.Times);
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("GameLogic").GetComponent<TaskMapLogic>());
        Assert.False(Engine.FindByPath("LoadingTransition/Background").activeSelf);
        // The failure message joins every logged error, so a failing boot shows them all.
        Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
    }

    [Fact]
    public void ALostLifeComesBackEvery1800SecondsUpToFive()
    {
        GameRun.Boot();
        UIUserDatasMgr.SetHeart(3);
        double later = 0;
        // Each later assignment to later jumps this clock forward at once, with no real waiting.
        SaRecovery.Current.nowTimeStampDelegate = () => DG.Utils.ConvertToUnixTimestamp(System.DateTime.Now) + later;

        later = 1790;
        // Gives the game 1.5 s of play to read the shifted clock.
        Engine.Run(1.5f);
        // 1790 s is short of the 1800 s interval, so the three hearts stay three.
        Assert.Equal(3, SaGameData.ShareInstance.Hearts);

        later = 1810;
        Engine.Run(1.5f);
        Assert.Equal(4, SaGameData.ShareInstance.Hearts);

        // 7200 s is four intervals, which would make seven hearts, but the count stops at five.
        later = 1800 * 4;
        Engine.Run(1.5f);
        Assert.Equal(5, SaGameData.ShareInstance.Hearts);
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootsFromSaInitIntoTheMapWithLives()
    {
        GameRun.Boot();

        GameObject global = GameObject.Find("Global");
        Assert.NotNull(global);
        SaRecovery lives = global.GetComponent<SaRecovery>();
        Assert.Equal(5, lives.maxTimes);
        Assert.Equal(1800, lives.recorveySecs);
        Assert.Equal("TaskMap", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("GameLogic").GetComponent<TaskMapLogic>());
    }
}

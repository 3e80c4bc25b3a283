using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Levels: ladybirds, drink bottles and the fairy.</summary>
public class LevelCollectorTests
{
    const string Ui = "Canvas/UIContent/";

    [Fact]
    public void LevelSeventeensLadybirdsClimbFlyOffFromTheTopAndComeAgainUntilTheLevelIsWon()
    {
        Level.Start(17);
        CRMgrGame game = CRMgrGame.Instance;
        // Two from the start fill, on the spawn seats of row 6; they climb a cell a move.
        Assert.Equal(new[] { 6, 6 }, Rows());
        Level.Move();
        Assert.Equal(new[] { 5, 5 }, Rows());
        // The first to fly off from row 1 counts for the goal, and a new one comes up on its spawn seat.
        for (int i = 0; i < 10 && game.getbFlyNum == 0; i++) Level.Move();
        Assert.Equal(1, CRMrgGameTask.Instance.getTaskElementNumFlag[0]);
        Assert.Contains(6, Rows());
        // Four flown: the level is won.
        for (int i = 0; i < 15 && game.GameState == 1; i++) Level.Move();
        // The moves left go off as bombs first.
        Engine.Run(16f);
        GameRun.Tap(Ui + "ShowWinGetCrown(Clone)/Continue", 8f);
        Assert.True(UIUserDatasMgr.GetStarByStageLevel(17) >= 1);
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void LevelEighteensFruitFallOutAtTheExitsAndItsInsectClimbs()
    {
        Level.Start(18);
        CRGDrinkBottle insect = Object.FindObjectsOfType<CRGDrinkBottle>().Single(d => d.dType == DrinkType.Insect);
        Assert.Equal(DrinkType.Apple, CRMgrGame.Instance.elements[5][4][0].GetComponent<CRGDrinkBottle>().dType);
        Level.Move();
        Assert.Equal(4, insect.row);

        // The piece under the apple hammered: it falls onto the exit and is taken there; the refill drops the next fruit.
        Level.Hammer(6, 4);
        Assert.Equal(1, CRMrgGameTask.Instance.getTaskElementNumFlag[0]);
        Level.Move();
        Assert.Equal(1, CRMgrGame.Instance.curPearNum);
        CRGDrinkBottle pear = Object.FindObjectsOfType<CRGDrinkBottle>().FirstOrDefault(d => d.dType == DrinkType.Pear && d.row > 0);
        Assert.NotNull(pear);
        // The fruit, which has no landing animation, rests on its seat.
        Assert.True(Vector3.Distance(CRMgrGame.Instance.seats[pear.row][pear.column].position, pear.transform.position) < 0.01f);
        // The match beside it broke the insect.
        Assert.Equal(1, CRMrgGameTask.Instance.getTaskElementNumFlag[2]);
        GameRun.NoScriptExceptions();
    }

    [Fact]
    public void LevelTwentysFairyFillsWithGoalPiecesAndLeavesAnAreaBomb()
    {
        Level.Start(20);
        CRMgrGame game = CRMgrGame.Instance;
        float empty = game.fairyBallGO.transform.localScale.x;
        // The first move's six goal pieces fill her ball, and her release (on its Spine event) leaves the bomb.
        Level.Move();
        Assert.Equal(1, game.fairyCollectTimes);
        Assert.Contains(Level.Cells(), e => e?.gElement != null && e.gElement.bombType == BombType.Area);
        // The next move's goal pieces fill it again.
        Level.Move();
        Assert.True(game.fairyBallGO.transform.localScale.x > empty);
        GameRun.NoScriptExceptions();
    }

    static int[] Rows()
    {
        return CRMgrGame.Instance.butterflyList.Select(b => b.GetComponent<GIElement>().row).ToArray();
    }
}

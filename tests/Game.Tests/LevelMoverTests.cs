using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Levels: the movers, spawners and collectors.</summary>
public class LevelMoverTests
{
    [Fact]
    public void LevelFourteensFlowersLetOutLeafPiecesBeansAndALineBomb()
    {
        Level.Start(14);
        int[] got = CRMrgGameTask.Instance.getTaskElementNumFlag;
        // Three matches beside the leaf flower: three leaf pieces; the hammer on one counts it.
        PlayBeside(4, 2, () => Pieces().Count(g => g.typeIndex == 6) == 3);
        CRGElement leaf = Pieces().First(g => g.typeIndex == 6);
        Level.Hammer(leaf.row, leaf.column);
        Assert.Equal(1, got[0]);
        // The bean flower's beans come out and a match beside one collects it; the line-bomb flower turns into an
        // active row bomb.
        PlayBeside(4, 6, () => got[1] > 0);
        PlayBeside(6, 4, () => Object.FindObjectsOfType<CRGBombs>().Any(b => b.bombType == BombType.ActHor && b.row == 6 && b.column == 4));
        Level.Won();
    }

    [Fact]
    public void LevelFifteensFlowersLetOutCandiesBubblesAndStrawberries()
    {
        Level.Start(15);
        int[] got = CRMrgGameTask.Instance.getTaskElementNumFlag;
        // A match beside the candy flower lets a candy of its colour go; the bubble flower sends bubbles over pieces
        // until a match pops one; the strawberry flower gives a strawberry.
        PlayBeside(4, 3, () => got[0] > 0);
        PlayBeside(7, 2, () => got[1] > 0);
        PlayBeside(7, 6, () => got[2] > 0);
        Level.Won();
    }

    [Fact]
    public void LevelSixteensRiverCarriesItsLeavesAndTheDoorTakesPiecesAcross()
    {
        Level.Start(16);
        // A move: the river (row 8, cells 1-6) shifts its leaves one cell on.
        GIElement leaf = CRMgrGame.Instance.elements[8][2][0];
        Level.Move();
        Assert.Equal(new[] { 8, 3 }, new[] { leaf.row, leaf.column });
        Assert.Same(leaf, CRMgrGame.Instance.elements[8][3][0]);
        // The hammer under the door (column 7): the piece on its entry (3,7) comes out at its exit (5,7).
        GIElement entry = CRMgrGame.Instance.elements[3][7][0];
        Level.Hammer(8, 7);
        Assert.Equal(new[] { 5, 7 }, new[] { entry.row, entry.column });
        Level.Won();
    }

    [Fact]
    public void LevelNineteensGrassCutterAndFistGloveChargeFromBrokenPiecesAndSweepTheirLines()
    {
        Level.Start(19);
        CRGTrGrassCutter cutter = Object.FindObjectOfType<CRGTrGrassCutter>();
        CRGFistGlove glove = Object.FindObjectOfType<CRGFistGlove>();
        Assert.Equal(new[] { 0, 3 }, new[] { cutter.row, cutter.column });
        // Matches: broken pieces of colour 0 fly into the cutter, those of colour 1 charge the glove; with five each
        // sweeps its column and is gone.
        for (int i = 0; i < 20 && (cutter != null || glove != null); i++)
        {
            Level.Move();
        }
        Assert.True(cutter == null && glove == null);
        Assert.Empty(CRMgrGame.Instance.cutters);
        Assert.Empty(CRMgrGame.Instance.fistGloveList);
        Level.Won();
    }

    static System.Collections.Generic.IEnumerable<CRGElement> Pieces()
    {
        return Object.FindObjectsOfType<CRGElement>().Where(g => g.row >= 0);
    }

    /// <summary>Plays matches beside (row, col), or elsewhere when there is none, until done() holds.</summary>
    static void PlayBeside(int row, int col, System.Func<bool> done)
    {
        for (int i = 0; i < 12 && !done(); i++)
        {
            if (!MatchBeside(row, col))
            {
                Level.Move();
            }
        }
        Assert.True(done());
    }

    /// <summary>Swipes two pieces when that lines up three or more with one of them beside (row, col).</summary>
    static bool MatchBeside(int row, int col)
    {
        int[] swap = Level.FindSwap((b, r, c, r2, c2) => Beside(b, r, c, row, col) || Beside(b, r2, c2, row, col));
        if (swap == null) return false;
        Level.Swipe(swap[0], swap[1], swap[2], swap[3]);
        return true;
    }

    /// <summary>Whether the run of three or more through (r, c) in a row or a column has a cell beside (row, col).</summary>
    static bool Beside(int[,] b, int r, int c, int row, int col)
    {
        foreach (int[] d in new[] { new[] { 0, 1 }, new[] { 1, 0 } })
        {
            int lo = 0, hi = 0;
            while (Same(b, r, c, r - d[0] * (lo + 1), c - d[1] * (lo + 1))) lo++;
            while (Same(b, r, c, r + d[0] * (hi + 1), c + d[1] * (hi + 1))) hi++;
            for (int k = -lo; lo + hi >= 2 && k <= hi; k++)
            {
                if (System.Math.Abs(r + d[0] * k - row) + System.Math.Abs(c + d[1] * k - col) == 1) return true;
            }
        }
        return false;
    }

    static bool Same(int[,] b, int r, int c, int r2, int c2)
    {
        return r2 >= 0 && c2 >= 0 && r2 < GData.ROWS && c2 < GData.COLS && b[r2, c2] == b[r, c];
    }
}

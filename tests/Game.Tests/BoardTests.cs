using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The board rules under a level: matching, bombs from shapes, gravity and refill, combos, goals.</summary>
public class BoardTests
{
    /// <summary>
    /// Level 1 (goal: ten of colour 0) in play, painted as a checkerboard of colours 1 and 2 (no runs);
    /// refills bring colours 1 to 3 only, so only painted pieces count toward the goal.
    /// </summary>
    static void Checkerboard()
    {
        Level.Start(1);
        CRMgrGame.Instance.targetRatio = new[] { 0, 1, 1, 1, 0, 0, 0 };
        for (int r = 0; r < GData.ROWS; r++)
        {
            for (int c = 0; c < GData.COLS; c++)
            {
                if (Level.Colour(r, c) >= 0) Paint(r, c, 1 + (r + c) % 2);
            }
        }
    }

    static void Paint(int row, int col, int colour)
    {
        CRMgrGame.Instance.elements[row][col][0].gElement.SetTypeIndex(colour);
    }

    static BombType ShapeBomb(params int[] cells)
    {
        Checkerboard();
        for (int i = 0; i < cells.Length; i += 2) Paint(cells[i], cells[i + 1], 3);
        GMapAnalysis.Instance.DoAnalysis(3);
        List<List<GIElement>> groups = GMapAnalysis.Instance.GetVanishElementByNum(3);
        Assert.Single(groups);
        Assert.Equal(cells.Length / 2, groups[0].Count);
        return GMapAnalysis.Instance.GetGroupBombType(groups[0]);
    }

    [Fact]
    public void ShapesGiveTheirBombs()
    {
        Assert.Equal(BombType.Not, ShapeBomb(4, 2, 4, 3, 4, 4));
        Assert.Equal(BombType.Hor, ShapeBomb(4, 2, 4, 3, 4, 4, 4, 5));
        Assert.Equal(BombType.Ver, ShapeBomb(2, 3, 3, 3, 4, 3, 5, 3));
        Assert.Equal(BombType.Rainbow, ShapeBomb(4, 1, 4, 2, 4, 3, 4, 4, 4, 5));
        Assert.Equal(BombType.Area, ShapeBomb(4, 2, 4, 3, 4, 4, 5, 4, 6, 4));
        // A column run joining two row runs makes them one group with one bomb.
        Assert.Equal(BombType.Area, ShapeBomb(4, 2, 4, 3, 4, 4, 5, 2, 6, 2, 6, 3, 6, 4));
    }

    [Fact]
    public void AClearedRowFallsAndRefillsAndOnlyTheGoalColourCounts()
    {
        Checkerboard();
        Paint(7, 2, 3); Paint(7, 3, 3); Paint(7, 4, 3);
        Settle();
        Assert.Equal(0, CRMrgGameTask.Instance.getTaskElementNum[0]);

        Paint(5, 2, 0); Paint(5, 3, 0); Paint(5, 4, 0);
        Paint(4, 3, 3);
        int[] above = { Level.Colour(4, 2), Level.Colour(4, 3), Level.Colour(4, 4) };
        Settle();
        Assert.Equal(3, CRMrgGameTask.Instance.getTaskElementNum[0]);
        Assert.Equal(above, new[] { Level.Colour(5, 2), Level.Colour(5, 3), Level.Colour(5, 4) });
        Assert.All(Enumerable.Range(1, 8).SelectMany(r => Enumerable.Range(1, 7).Select(c => Level.Colour(r, c))), t => Assert.InRange(t, 0, 3));
        Assert.True(CRMgrGame.Instance.bPaused);
    }

    static void Settle()
    {
        CRMgrGame.Instance.needToAnalysis = true;
        CRMgrGame.Instance.BeginVanish();
        Engine.Run(6f);
    }

    [Fact]
    public void AMatchBesideBiscuitsBreaksThemForTheGoalAndNothingFallsOntoTheOthers()
    {
        // Level 3: biscuits on row 6, columns 2 to 6; the second goal is five biscuits.
        Level.Start(3);
        Paint(5, 3, 1); Paint(5, 4, 1); Paint(5, 5, 1);
        Settle();
        // Each biscuit cell holds the biscuit alone or, once it broke, a piece; the broken ones count.
        int broken = 0;
        for (int c = 2; c <= 6; c++)
        {
            GIElement e = Assert.Single(CRMgrGame.Instance.elements[6][c]);
            if (e.GetComponent<CRGWoodIceSoil>() == null) broken++;
        }
        Assert.InRange(broken, 3, 5);
        Assert.Equal(broken, CRMrgGameTask.Instance.getTaskElementNum[1]);
    }

    [Fact]
    public void ABoardWithNoMoveIsShuffledIntoOneWithAMoveAndNoLine()
    {
        Level.Start(1);
        // Four colours in two-by-two tiles: no swap makes a line.
        for (int r = 0; r < GData.ROWS; r++)
        {
            for (int c = 0; c < GData.COLS; c++)
            {
                if (Level.Colour(r, c) >= 0) Paint(r, c, r % 2 * 2 + c % 2);
            }
        }
        Assert.True(CRMgrGame.Instance.CheckFrozen(true));
        int[] before = ColourCounts();
        Settle();
        Assert.Equal(before, ColourCounts());
        GMapAnalysis.Instance.DoAnalysis(3);
        Assert.Empty(GMapAnalysis.Instance.GetVanishElementByNum(3));
        Assert.False(CRMgrGame.Instance.CheckFrozen(true));
    }

    static int[] ColourCounts()
    {
        int[] n = new int[4];
        for (int r = 0; r < GData.ROWS; r++)
        {
            for (int c = 0; c < GData.COLS; c++)
            {
                if (Level.Colour(r, c) >= 0) n[Level.Colour(r, c)]++;
            }
        }
        return n;
    }

    [Fact]
    public void TwoLineBombsSwappedClearARowAndAColumn()
    {
        Checkerboard();
        Bomb(6, 4, BombType.Hor);
        Bomb(5, 4, BombType.Ver);
        Paint(5, 1, 0); Paint(5, 7, 0); Paint(1, 4, 0); Paint(8, 4, 0); Paint(3, 1, 0);
        Level.Swipe(6, 4, 5, 4);
        Engine.Run(5f);

        Assert.Equal(4, CRMrgGameTask.Instance.getTaskElementNum[0]);
        Assert.Equal("19", CRMrgGameTask.Instance.countText.GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void ARainbowSwappedWithALineBombFiresItsColourAsLineBombsAndHandsTheBoardBack()
    {
        Checkerboard();
        Bomb(5, 4, BombType.Rainbow);
        Bomb(4, 4, BombType.Hor);
        Paint(1, 1, 3); Paint(8, 7, 3);
        Level.Swipe(5, 4, 4, 4);
        Engine.Run(12f);

        Assert.True(CRMgrGame.Instance.bPaused);
        Assert.Equal(0, CRMgrGame.Instance.breakTransNum);
        Assert.All(Enumerable.Range(1, 8).SelectMany(r => Enumerable.Range(1, 7).Select(c => CRMgrGame.Instance.elements[r][c])), cell => Assert.Single(cell));
    }

    /// <summary>Puts a bomb of colour 3 in place of the piece at (row, col).</summary>
    static void Bomb(int row, int col, BombType type)
    {
        GIElement piece = CRMgrGame.Instance.elements[row][col][0];
        GUtils.AddBombAnimation(piece, type, 3);
        piece.DeleteElement();
        CRMgrGame.Instance.PutCandy(piece.gameObject);
    }
}

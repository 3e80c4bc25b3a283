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

    // The obstacles' boards (levels 10 to 13): each kind on the board, its rule by play, its goal, the level won.

    static IEnumerable<GIElement> All()
    {
        return CRMgrGame.Instance.elements.SelectMany(row => row).Where(cell => cell != null).SelectMany(cell => cell);
    }

    /// <summary>Three pieces from (row, col) rightwards painted one colour and the board settled: a match beside what lies around them.</summary>
    static void Match(int row, int col)
    {
        Paint(row, col, 3); Paint(row, col + 1, 3); Paint(row, col + 2, 3);
        Settle();
    }

    [Fact]
    public void BubblesLockTheirPiecesAndPopBesideAMatchAndABoxBlowsOneAfterAMove()
    {
        // Level 10: bubbles over the pieces at (3,2), (3,4), (3,6), (5,3), (5,5); goal 1 is eight bubbles.
        Level.Start(10);
        GIElement piece = CRMgrGame.Instance.elements[3][2][1];
        Level.Swipe(3, 2, 4, 2);
        Assert.Same(piece, CRMgrGame.Instance.elements[3][2][1]);
        Assert.Equal(25, CRMrgGameTask.Instance.totleCount);

        Match(2, 2);
        Assert.Equal(3, All().OfType<CRGBubble>().Count());
        Assert.Equal(2, CRMrgGameTask.Instance.getTaskElementNumFlag[0]);
        // A move that pops none: a box blows a bubble over a plain piece.
        Paint(7, 1, 0); Paint(7, 2, 0); Paint(6, 3, 0);
        Level.Swipe(6, 3, 7, 3);
        Assert.Equal(4, All().OfType<CRGBubble>().Count());
        Level.Won();
    }

    [Fact]
    public void ABagEmptiedBesideAMatchOpensIntoItsBomb()
    {
        // Level 11: a bag of one life at (2,2) holds a row bomb; goal 1 is three bags.
        Level.Start(11);
        Match(3, 1);
        Assert.Equal(2, All().OfType<CRGBag>().Count());
        Assert.Equal(1, CRMrgGameTask.Instance.getTaskElementNumFlag[0]);
        Assert.Contains(All(), e => e.gElement?.bombType == BombType.Hor);
        Level.Won();
    }

    [Fact]
    public void BeansNutsAndWoodBoxesTakeLivesBesideAMatchTheBoxLeavesAPlaneAndTheTopRowRefillsThem()
    {
        // Level 12: a bean at (2,2), a nut of two lives at (3,4), a wood box with a plane at (4,2).
        Level.Start(12);
        Match(3, 1);
        Assert.Equal(new[] { 1, 0, 0, 1 }, CRMrgGameTask.Instance.getTaskElementNumFlag);
        Assert.Equal(1, ((CRGZhenzi)CRMgrGame.Instance.elements[3][4][0]).life);
        GIElement plane = All().Single(e => e.gElement?.bombType == BombType.Plane);
        // Swiped, the plane flies off.
        Level.Swipe(plane.row, plane.column, plane.row + 1, plane.column);
        Engine.Run(3f);
        Assert.DoesNotContain(All(), e => e.gElement?.bombType == BombType.Plane);
        // After a move the top row drops one of its column's kind.
        Level.Move();
        Assert.Contains(All(), e => e is CRGZhenzi && e.name.EndsWith("(Clone)"));
        Level.Won();
    }

    [Fact]
    public void MeadowsBreakUnderMatchesTheDwarfUnderThemIsFoundAndTheBoxSpillsCheese()
    {
        // Level 13: meadows under rows 5 (two lives) and 6, columns 2 to 4; a dwarf under columns 2 and 3; a box above column 6.
        Level.Start(13);
        Match(6, 2);
        // The box's column held no meadow: cheese is spilled down it.
        Assert.All(Enumerable.Range(1, 8), r => Assert.Contains(CRMgrGame.Instance.elements[r][6], e => e is CRGMeadow));
        Match(5, 2);
        Assert.Single(CRMgrGame.Instance.dwarfList);
        Match(5, 2);
        Assert.Empty(CRMgrGame.Instance.dwarfList);
        Assert.Equal(1, CRMrgGameTask.Instance.getTaskElementNumFlag[1]);
        Assert.InRange(CRMrgGameTask.Instance.getTaskElementNumFlag[0], 6, 12);
        Level.Won();
    }
}

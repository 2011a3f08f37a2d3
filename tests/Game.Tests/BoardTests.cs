/*
 * Each test puts a chip grid, and walls if given, into MapData.main and loads the Game scene. It
 * then reads slots through At and match results through SlotForChip.MatchAnaliz.
 */
using Xunit;

/// <summary>
/// The rules the board pieces rest on (SlotForChip's match analysis, Wall's blocking), on boards laid out here and
/// played in the Game scene (grids are [x, y], y upward). The 5x3 board:
///   y=2: 3 4 2 5 .
///   y=1: 1 1 3 5 4
///   y=0: 1 1 2 5 3
/// </summary>
public class BoardTests : GameTest
{
    static void Board(int[,] chips, Side[,] walls = null)
    {
        // Width and height come from the array's first and second dimensions, and MapData.main is
        // filled before the scene loads.
        MapData.main = new MapData { CurrentMapBoardData = new MapBoardData { width = chips.GetLength(0), height = chips.GetLength(1), chips = chips, walls = walls } };
        LoadScene("Game");
    }

    /// <summary>
    /// The literal is written column by column, so { 1, 1, 3 } is x=0 with 1, 1, 3 from y=0 upward,
    /// and -1 at (4, 2) is the empty cell drawn as '.'.
    /// </summary>
    static void Board5x3(Side[,] walls = null) => Board(new int[,] { { 1, 1, 3 }, { 1, 1, 4 }, { 2, 3, 2 }, { 5, 5, 5 }, { 3, 4, -1 } }, walls);

    static GameMain.Solution Match(int x, int y) => At(x, y).GetComponent<SlotForChip>().MatchAnaliz();

    [Fact]
    public void A2x2SquareIsFoundFromEachOfItsCornersWithItsColorAndFourChips()
    {
        Board5x3();

        GameMain.Solution fromBottomLeft = Match(0, 0);
        Assert.Equal(1, fromBottomLeft.boxCombinationCount);
        Assert.Equal(new[] { true, false, false, false }, fromBottomLeft.boxCombinationPos);
        Assert.False(fromBottomLeft.h || fromBottomLeft.v);
        Assert.Equal((1, 4, 3), (fromBottomLeft.color, fromBottomLeft.count, fromBottomLeft.potential));

        Assert.Equal(new[] { false, false, true, false }, Match(1, 1).boxCombinationPos);
    }

    [Fact]
    public void EachOfTwoSquaresAddsOnlyItsOwnChips()
    {
        // Three columns of two 1s make two squares, x=0..1 and x=1..2, and the slot at (1, 0)
        // belongs to both.
        Board(new int[,] { { 1, 1 }, { 1, 1 }, { 1, 1 } });
        GameMain.Solution solution = Match(1, 0);
        Assert.Equal(2, solution.boxCombinationCount);
        Assert.Equal(3 + 3 + 2 + 1, solution.potential);
    }

    [Fact]
    public void ALineOfThreeIsFoundOnItsAxisOnly()
    {
        Board5x3();

        // Column x=3 holds 5, 5, 5, while row y=1 has only one 5, so only the vertical line
        // counts.
        GameMain.Solution line = Match(3, 1);
        Assert.True(line.v);
        Assert.False(line.h);
        Assert.Equal(3, line.count);
        Assert.Equal(5, line.color);
        Assert.Equal(0, line.boxCombinationCount);

        // The chip 2 at (2, 0) sits between a 1, a 5 and a 3 above it, so it matches nothing; (4,
        // 2) is the empty cell.
        Assert.Null(Match(2, 0));
        Assert.Null(Match(4, 2));
    }

    [Fact]
    public void AWallBlocksOnlyTheSideItStandsOnFromBothSlots()
    {
        Side[,] walls = new Side[5, 3];
        // A wall on the top of (1, 1) cuts that edge from both slots and also the diagonal links
        // from (0, 2) and (2, 2) down into (1, 1). The other sides of (1, 1) keep their links.
        walls[1, 1] = Side.Top;
        Board5x3(walls);

        Assert.True(At(1, 1).existWall);
        Assert.Null(At(1, 1).nearSlot[Side.Top]);
        Assert.Null(At(1, 2).nearSlot[Side.Bottom]);
        Assert.Null(At(0, 2).nearSlot[Side.BottomRight]);
        Assert.Null(At(2, 2).nearSlot[Side.BottomLeft]);
        Assert.Same(At(0, 1), At(1, 1).nearSlot[Side.Left]);
        Assert.Same(At(1, 0), At(1, 1).nearSlot[Side.Bottom]);
        Assert.Same(At(1, 1), At(1, 0).nearSlot[Side.Top]);
    }
}

using UnityEngine;
using Xunit;

/// <summary>
/// The rules the board pieces (SlotForChip, SlotTeleport, Wall) rest on, on a 5x3 board laid out here
/// (grids are [x, y], y upward):
///   y=2: 3 4 2 5 .
///   y=1: 1 1 3 5 4
///   y=0: 1 1 2 5 3
/// </summary>
public class BoardTests : GameTest
{
    static int[,] Chips()
    {
        return new int[,] { { 1, 1, 3 }, { 1, 1, 4 }, { 2, 3, 2 }, { 5, 5, 5 }, { 3, 4, -1 } };
    }

    static void Board(Side[,] walls = null, int[,] teleports = null)
    {
        MapData.main = new MapData { CurrentMapBoardData = new MapBoardData { width = 5, height = 3, chips = Chips(), walls = walls, teleports = teleports } };
        new GameObject("AnimationAssistant").AddComponent<AnimationAssistant>();
        new GameObject("Board").AddComponent<BoardManager>();
        new GameObject("GameMain").AddComponent<GameMain>();
        EngineLoop.Step();
    }

    static Slot At(int x, int y)
    {
        return BoardManager.main.GetSlot(x, y);
    }

    static GameMain.Solution Match(int x, int y)
    {
        return At(x, y).GetComponent<SlotForChip>().MatchAnaliz();
    }

    [Fact]
    public void A2x2SquareIsFoundFromEachOfItsCorners()
    {
        Board();

        GameMain.Solution fromBottomLeft = Match(0, 0);
        Assert.Equal(1, fromBottomLeft.boxCombinationCount);
        Assert.Equal(new[] { true, false, false, false }, fromBottomLeft.boxCombinationPos);
        Assert.False(fromBottomLeft.h || fromBottomLeft.v);

        Assert.Equal(new[] { false, false, true, false }, Match(1, 1).boxCombinationPos);
    }

    [Fact]
    public void ALineOfThreeIsFoundOnItsAxisOnly()
    {
        Board();

        GameMain.Solution line = Match(3, 1);
        Assert.True(line.v);
        Assert.False(line.h);
        Assert.Equal(3, line.count);
        Assert.Equal(5, line.color);
        Assert.Equal(0, line.boxCombinationCount);

        Assert.Null(Match(2, 0));
        Assert.Null(Match(4, 2));
    }

    [Fact]
    public void SetChipMovesTheChipAndItsBoardEntry()
    {
        Board();
        Chip chip = At(2, 0).GetChip();

        At(4, 2).GetComponent<SlotForChip>().SetChip(chip);

        Assert.Null(At(2, 0).GetChip());
        Assert.Same(chip, At(4, 2).GetChip());
        Assert.Same(At(4, 2).transform, chip.transform.parent);
        Assert.Equal(-1, BoardManager.main.boardData.chips[2, 0]);
        Assert.Equal(2, BoardManager.main.boardData.chips[4, 2]);
    }

    [Fact]
    public void AWallBlocksOnlyTheSideItStandsOnFromBothSlots()
    {
        Side[,] walls = new Side[5, 3];
        walls[1, 1] = Side.Top;
        Board(walls);

        Assert.True(At(1, 1).existWall);
        Assert.Null(At(1, 1).nearSlot[Side.Top]);
        Assert.Null(At(1, 2).nearSlot[Side.Bottom]);
        Assert.Null(At(0, 2).nearSlot[Side.BottomRight]);
        Assert.Null(At(2, 2).nearSlot[Side.BottomLeft]);
        Assert.Same(At(0, 1), At(1, 1).nearSlot[Side.Left]);
        Assert.Same(At(1, 0), At(1, 1).nearSlot[Side.Bottom]);
        Assert.Same(At(1, 1), At(1, 0).nearSlot[Side.Top]);
    }

    [Fact]
    public void ATeleportSendsItsChipToTheSlotItsIdNames()
    {
        int2 target = SlotTeleport.ConvertIDtoPosition(29);
        Assert.Equal((4, 2), (target.x, target.y));

        int[,] teleports = new int[5, 3];
        teleports[0, 2] = 29;
        Board(teleports: teleports);
        Chip chip = At(0, 2).GetChip();
        EngineLoop.RunFrames(3);

        Assert.True(At(4, 2).teleportTarget);
        Assert.Same(chip, At(4, 2).GetChip());
        Assert.Null(At(0, 2).GetChip());
        Assert.Equal(3, BoardManager.main.boardData.chips[4, 2]);
    }
}

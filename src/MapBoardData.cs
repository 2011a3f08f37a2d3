using System.Collections.Generic;

/// <summary>
/// A level's board. Grids are indexed [x, y] with y upward (in the level file: one inner list per column,
/// bottom cell first). chips: chip id, -1 for an empty slot. walls: the side a wall stands on in that slot.
/// teleports: the target id a slot sends its chip to (SlotTeleport.ConvertIDtoPosition), 0 for none.
/// </summary>
public class MapBoardData
{
    public int width;
    public int height;
    public int[,] chips;
    public Side[,] walls;
    public int[,] teleports;
    public int[,] rescueGinerManSize;
    public bool[,] rockCandy;
    public List<MapDataTutorialGuide> listTutorialGuide = new List<MapDataTutorialGuide>();
    public Dictionary<string, int> specialDropItemsProb = new Dictionary<string, int>();
}

using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// A level read from Resources/LevelData: an entry per gid, "N+" entries for every gid from N up, and
/// "Default" for the rest. An entry without a board plays the Default board.
/// </summary>
public class MapData
{
    public static readonly int LEVEL_NORMAL_COUNT_PER_EPISODE = 45;

    public static MapData main;

    static Dictionary<string, MapData> levels;

    public int gid;
    public GoalTarget target;
    public bool hard;
    public bool collectMakeSpecial;
    public MapGameType gameType;
    // The ServerDataTable tutorial card shown when the level starts (-1: none).
    public int tutorial = -1;
    public MapBoardData CurrentMapBoardData;

    public MapData()
    {
    }

    public MapData(int gid)
    {
        // Read afresh so that edits to this level's board (map tool, play) stay with this instance.
        Dictionary<string, MapData> table = Load();
        MapData level = Find(table, gid);
        this.gid = gid;
        target = level.target;
        hard = level.hard;
        collectMakeSpecial = level.collectMakeSpecial;
        gameType = level.gameType;
        tutorial = level.tutorial;
        CurrentMapBoardData = level.CurrentMapBoardData ?? table["Default"].CurrentMapBoardData;
    }

    public static GoalTarget GetGoalTarget(int gid)
    {
        return Find(gid).target;
    }

    public static bool IsHardLevel(int gid)
    {
        return Find(gid).hard;
    }

    public static bool IsCollectMakeSpecial(int gid)
    {
        return Find(gid).collectMakeSpecial;
    }

    public static MapGameType GetMapGameTypeByGid(int gid)
    {
        return Find(gid).gameType;
    }

    static Dictionary<string, MapData> Load()
    {
        return JsonReader.Deserialize<Dictionary<string, MapData>>(Resources.Load<TextAsset>("LevelData").text);
    }

    static MapData Find(int gid)
    {
        if (levels == null)
            levels = Load();
        return Find(levels, gid);
    }

    static MapData Find(Dictionary<string, MapData> table, int gid)
    {
        MapData level;
        if (table.TryGetValue(gid.ToString(), out level))
            return level;

        int from = 0;
        level = table["Default"];
        foreach (KeyValuePair<string, MapData> pair in table)
        {
            int n;
            if (pair.Key.EndsWith("+") && int.TryParse(pair.Key.TrimEnd('+'), out n) && n <= gid && n > from)
            {
                from = n;
                level = pair.Value;
            }
        }
        return level;
    }
}

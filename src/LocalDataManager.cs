using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The offline sync data: whether the server must be synced (a level cleared offline, a grant it did not make)
/// and the grants it has not had yet.
/// </summary>
public static class LocalDataManager
{
    const string OfflineSyncKey = "OfflineSyncData";
    const string OfflineSyncItemsKey = "OfflineSyncItems";

    public static bool IsProcessOffileSync;

    public static bool IsExistOfflineSyncFile
    {
        get { return PlayerPrefs.GetInt(OfflineSyncKey, 0) == 1; }
        set { PlayerPrefs.SetInt(OfflineSyncKey, value ? 1 : 0); }
    }

    public static List<PacketDataItemList> OfflineSyncItems
    {
        get { return JsonReader.Deserialize<List<PacketDataItemList>>(PlayerPrefs.GetString(OfflineSyncItemsKey, "[]")); }
    }

    public static void AddOfflineSyncItem(ServerItemIndex index, int count)
    {
        List<PacketDataItemList> items = OfflineSyncItems;
        items.Add(new PacketDataItemList { item_idx = (int)index, item_count = count });
        PlayerPrefs.SetString(OfflineSyncItemsKey, JsonWriter.Serialize(items));
        IsExistOfflineSyncFile = true;
    }

    /// <summary>The server has had the first sentCount grants; the sync is still due for those kept since.</summary>
    public static void ClearOfflineSync(int sentCount)
    {
        List<PacketDataItemList> items = OfflineSyncItems;
        items.RemoveRange(0, sentCount);
        PlayerPrefs.SetString(OfflineSyncItemsKey, JsonWriter.Serialize(items));
        IsExistOfflineSyncFile = items.Count > 0;
    }
}

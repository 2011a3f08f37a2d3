using UnityEngine;

public static class LocalDataManager
{
    const string OfflineSyncKey = "OfflineSyncData";

    public static bool IsProcessOffileSync;

    public static bool IsExistOfflineSyncFile
    {
        get { return PlayerPrefs.GetInt(OfflineSyncKey, 0) == 1; }
        set { PlayerPrefs.SetInt(OfflineSyncKey, value ? 1 : 0); }
    }
}

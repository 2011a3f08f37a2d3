using System;

public class GameDataLoadManager : MonoSingleton<GameDataLoadManager>
{
    /// <summary>Online with a signed key and no sync on its way.</summary>
    public static bool CanSyncLocalGameData
    {
        get
        {
            return (MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.NetVerified) && !string.IsNullOrEmpty(MonoSingleton<PlayerDataManager>.Instance.UserSignedKey) && !string.IsNullOrEmpty(MonoSingleton<PlayerDataManager>.Instance.UserSignedKeyEncrypt) && !LocalDataManager.IsProcessOffileSync;
        }
    }

    /// <summary>
    /// Sends the offline sync data with a login; its answer clears the grants it carried and goes to onSynced.
    /// Grants kept while it was on its way are sent next.
    /// </summary>
    public void ProcessNetworkSyncLocalGameData(Action<ResPacketLogin> onSynced)
    {
        LocalDataManager.IsProcessOffileSync = true;
        ReqPacketLogin packet = new ReqPacketLogin { uid = MonoSingleton<PlayerDataManager>.Instance.UserSignedKey, fb_id = MonoSingleton<PlayerDataManager>.Instance.FbID, items = LocalDataManager.OfflineSyncItems.ToArray() };
        NetRequestLogin.Request(packet, res =>
        {
            LocalDataManager.IsProcessOffileSync = false;
            MonoSingleton<UIManager>.Instance.HideLoading();
            if (res.IsError())
                return;
            LocalDataManager.ClearOfflineSync(packet.items.Length);
            SceneTitle.IsGameServerLogined = true;
            onSynced(res);
            if (LocalDataManager.IsExistOfflineSyncFile)
                ProcessNetworkSyncLocalGameData(onSynced);
        });
    }

    public void RefreshSpecTable()
    {
        MonoSingleton<ServerDataTable>.Instance.Load();
    }
}

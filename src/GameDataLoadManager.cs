using System;

public class GameDataLoadManager : MonoSingleton<GameDataLoadManager>
{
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
            LocalDataManager.ClearOfflineSync();
            SceneTitle.IsGameServerLogined = true;
            onSynced(res);
        });
    }

    public void RefreshSpecTable()
    {
        MonoSingleton<ServerDataTable>.Instance.Load();
    }
}

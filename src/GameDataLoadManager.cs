using System;

public class GameDataLoadManager : MonoSingleton<GameDataLoadManager>
{
    public void ProcessNetworkSyncLocalGameData(Action<ResPacketLogin> onSynced)
    {
        LocalDataManager.IsProcessOffileSync = true;
        ReqPacketLogin packet = new ReqPacketLogin { uid = MonoSingleton<PlayerDataManager>.Instance.UserSignedKey, fb_id = MonoSingleton<PlayerDataManager>.Instance.FbID };
        NetRequestLogin.Request(packet, res =>
        {
            LocalDataManager.IsProcessOffileSync = false;
            MonoSingleton<UIManager>.Instance.HideLoading();
            if (res.IsError())
                return;
            LocalDataManager.IsExistOfflineSyncFile = false;
            SceneTitle.IsGameServerLogined = true;
            onSynced(res);
        });
    }

    public void RefreshSpecTable()
    {
        MonoSingleton<ServerDataTable>.Instance.Load();
    }
}

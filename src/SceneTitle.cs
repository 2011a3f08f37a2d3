/*
 * Title step: refreshes the spec tables and quest data, then goes to the lobby. When the network
 * status is not verified it goes there at once, with no login. Otherwise it logs in with the
 * player's keys and moves on in the reply callback. On a successful reply it first hands the
 * player, ad, cohort sale, one-coin challenge and coin sale data to their managers; on an error
 * the lobby still loads.
 */
using UnityEngine;

public class SceneTitle : MonoBehaviour
{
    public static bool IsGameServerLogined;

    void Start()
    {
        MonoSingleton<GameDataLoadManager>.Instance.RefreshSpecTable();
        MonoSingleton<QuestManager>.Instance.LoadData();
        IsGameServerLogined = false;
        LobbyManager.onAskLoginPopup = true;
        if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus != InternetReachabilityVerifier.Status.NetVerified)
        {
            MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.Lobby);
            return;
        }
        PlayerDataManager player = MonoSingleton<PlayerDataManager>.Instance;
        NetRequestLogin.Request(new ReqPacketLogin { uid = player.UserSignedKey, fb_id = player.FbID }, OnLogin);
    }

    void OnLogin(ResPacketLogin res)
    {
        // Stays false after an error, and it is static, so later scenes can still read whether
        // this login succeeded.
        IsGameServerLogined = !res.IsError();
        if (IsGameServerLogined)
        {
            MonoSingleton<PlayerDataManager>.Instance.RefreshServerPlayerInfoData(res);
            MonoSingleton<AdNetworkManager>.Instance.SetServerOptionData(res.ad_option, res.ad_reward);
            MonoSingleton<ContentsEventManager>.Instance.SetCohortSaleInfo(res.cohort);
            MonoSingleton<ContentsEventManager>.Instance.NetworkOCCInfo();
            MonoSingleton<ContentsEventManager>.Instance.NetworkCoinSaleInfo();
        }
        MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.Lobby);
    }
}

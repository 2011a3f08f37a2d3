/*
 * Lobby life icon: its effect shows only outside the UX test, and a press opens the life shop and
 * reports the click.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyIconLife : LobbyIcon {
	public GameObject UIEffect;

	private void Start()
	{
		UIEffect.SetActive(!MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest());
	}

	public void OnPopupShopLife() {
		MonoSingleton<UIManager>.Instance.OnPopupShopLife();

        // Location and order are fixed at Top and 1 here rather than looked up from LobbyManager.
        MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonClicked(AppEventManager.LobbyButtonType.Heart, AppEventManager.ButtonLocation.Top, 1);
        if (MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest())
            MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonAnimationTest(AppEventManager.LobbyButtonType.Heart, AppEventManager.ButtonLocation.Top, 1, false);
        MonoSingleton<LobbyManager>.Instance.LobbyIconUXTest();
    }
}

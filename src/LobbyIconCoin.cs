/*
 * Shows the coin icon's UI effect only when the lobby icon UX test is off.
 */
using UnityEngine;

public class LobbyIconCoin : LobbyIcon {
	public GameObject UIEffect;

	private void Start()
	{
		UIEffect.SetActive(!MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest());
	}
}

/*
 * Shows the icon and remaining time of the player's active game buff in the lobby. While a buff is
 * active, Update creates the icon prefab once, chosen by the buff ID, and refreshes the countdown
 * text every frame. OnEnable destroys any existing icon so it is rebuilt for the current buff. The
 * press handler only reports the click as analytics events.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyIconBuffItem : LobbyIcon {
	public Transform ObjItemBuffIconParent;
	public Text TextItemBuffRemainTimeSec;

	private GameObject ObjItemBuffIcon;

	public GameObject[] PrefabBuffItemIconLists;

    LobbyIconType type = LobbyIconType.BuffItem;

    private void OnEnable() {
		if (ObjItemBuffIcon != null) {
			Destroy(ObjItemBuffIcon);
			ObjItemBuffIcon = null;
		}
	}

	private void Update() {    
        if(MonoSingleton<PlayerDataManager>.Instance.IsActiveGameBuff()) {
            if (ObjItemBuffIcon == null) {
                // Buff IDs 2 to 6 map to prefab indexes 0 to 4 and ID 12 maps to index 5; any
                // other ID uses index 0.
                int buff_index = 0;
                if (MonoSingleton<PlayerDataManager>.Instance.GameBuffID == 2) {
                    buff_index = 0;
                } else if (MonoSingleton<PlayerDataManager>.Instance.GameBuffID == 3) {
                    buff_index = 1;
                } else if (MonoSingleton<PlayerDataManager>.Instance.GameBuffID == 4) {
                    buff_index = 2;
                } else if (MonoSingleton<PlayerDataManager>.Instance.GameBuffID == 5) {
                    buff_index = 3;
                } else if (MonoSingleton<PlayerDataManager>.Instance.GameBuffID == 6) {
                    buff_index = 4;
                } else if(MonoSingleton<PlayerDataManager>.Instance.GameBuffID == 12) {
                    buff_index = 5;
                }
                ObjItemBuffIcon = Instantiate(PrefabBuffItemIconLists[buff_index]);
                // SetParent with false keeps the local values, and the position is then zeroed so
                // the icon sits at the parent's origin.
                ObjItemBuffIcon.transform.SetParent(ObjItemBuffIconParent, false);
                ObjItemBuffIcon.transform.localPosition = Vector3.zero;

                // Buff 12 also gets a +1 label on the first Text in the new icon, if there is one.
                if(MonoSingleton<PlayerDataManager>.Instance.GameBuffID == 12) {
                    Text buffText = ObjItemBuffIcon.GetComponentInChildren<Text>();
                    if(buffText) {
                        buffText.text = "+1";
                    }
                }
            }
            int buff_time_sec = MonoSingleton<PlayerDataManager>.Instance.RemainGameBuffTimeSec();
            TextItemBuffRemainTimeSec.text = Utils.GetTimeFormat(buff_time_sec);
        }
	}

    public void OnPressButtonDown() {
        int location = MonoSingleton<LobbyManager>.Instance.GetLobbyIconLocation(type);
        // Location 0 is reported as enum value 0 and any other location as value 3; the other
        // lobby icons use the same mapping.
        AppEventManager.ButtonLocation buttonLocation = (AppEventManager.ButtonLocation)(location == 0 ? 0 : 3);
        int order = MonoSingleton<LobbyManager>.Instance.GetIconLocationOrder(type);
        MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonClicked(AppEventManager.LobbyButtonType.Buff, buttonLocation, order);

        if (MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest()) {
            MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonAnimationTest(AppEventManager.LobbyButtonType.Buff, buttonLocation, order, false);
        }
    }
}

/*
 * Lobby icon for the cross promotion. When refreshed, its image takes the small icon texture from
 * CM_main. A press opens the cross-promotion popup and reports the click.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyIconCrossPromotion : LobbyIcon {	
	public RawImage ImageDorteriaCrossPromotionButtonIcon;

    LobbyIconType type = LobbyIconType.CrossPromotion;

	public void RefreshCrossPromotionIcon()
	{
        // Has to be called again whenever CM_SmallIcon changes, since nothing here updates the
        // texture on its own.
        ImageDorteriaCrossPromotionButtonIcon.texture = CM_main.instance.CM_SmallIcon;
    }

	public void OnPressButtonCrossPromotion()
	{
		MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupDorteriaCrossPromotion);

        int location = MonoSingleton<LobbyManager>.Instance.GetLobbyIconLocation(type);
        AppEventManager.ButtonLocation buttonLocation = (AppEventManager.ButtonLocation)(location == 0 ? 0 : 3);
        int order = MonoSingleton<LobbyManager>.Instance.GetIconLocationOrder(type);
        MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonClicked(AppEventManager.LobbyButtonType.Cross_Promotion, buttonLocation, order);

        if (MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest()) {
            MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonAnimationTest(AppEventManager.LobbyButtonType.Cross_Promotion, buttonLocation, order, false);
        }

        // This icon is not removed from the UX test set before LobbyIconUXTest runs.
        MonoSingleton<LobbyManager>.Instance.LobbyIconUXTest();
    }
}

/*
 * Lobby icon for the cohort sale. While the sale is on, it shows the remaining time. A press
 * reports analytics and opens the sale popup when cohort data exists. It then removes the icon
 * from the UX test set before calling LobbyIconUXTest.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyIconCohortSale : LobbyIcon {
	public Text TextCohortSaleRemainTimeSec;

    LobbyIconType type = LobbyIconType.CohortSale;

	private void Update()
	{
		if (MonoSingleton<ContentsEventManager>.Instance.isOnCohortSale)
		{
			int remainTimeSec = MonoSingleton<ContentsEventManager>.Instance.GetCohortSaleRemainTimeSec();
			TextCohortSaleRemainTimeSec.text = Utils.GetTimeFormat(remainTimeSec);
		}
	}

	public void OnPressButtonCohortSale()
	{
		SoundSFX.Play(SFXIndex.ButtonClick);

        int location = MonoSingleton<LobbyManager>.Instance.GetLobbyIconLocation(type);
        AppEventManager.ButtonLocation buttonLocation = (AppEventManager.ButtonLocation)(location == 0 ? 0 : 3);
        int order = MonoSingleton<LobbyManager>.Instance.GetIconLocationOrder(type);

		MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonClicked(AppEventManager.LobbyButtonType.Cohort_Pack, buttonLocation, order);
		if (MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest())
			MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonAnimationTest(AppEventManager.LobbyButtonType.Cohort_Pack, buttonLocation, order, true);

        if (MonoSingleton<ContentsEventManager>.Instance.IsThereCohortData())
		{
			// Without cohort data no popup opens, but the icon is still removed from the UX test
			// below.
			PopupCohortSale popupCohortSale = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupCohortSale) as PopupCohortSale;
			popupCohortSale.SetPopup(MonoSingleton<ContentsEventManager>.Instance.CohortData);
		}
        MonoSingleton<LobbyManager>.Instance.RemoveUXTestIcon(LobbyIconType.CohortSale);
        MonoSingleton<LobbyManager>.Instance.LobbyIconUXTest();
    }
}

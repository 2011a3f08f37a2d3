/*
 * Lobby icon for the daily bonus level, with a notice badge. Outside the UX test, Start turns the
 * badge on when enough calendar days have passed since the last bonus level play. During the test,
 * only the override hooks drive the badge. A press reports the click together with the badge
 * state, opens the start popup and removes the icon from the UX test.
 */
using System;
using UnityEngine;

public class LobbyIconDailyBonusLevel : LobbyIcon {
	public GameObject ObjNotice;

	private bool isActiveNoti;

    LobbyIconType type = LobbyIconType.DailyBonusLevel;

	private void Start()
	{
        if (!MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest()) {
            // Both dates drop the time of day, so whole calendar days are compared; with
            // DailyBonusLevelNotiMinDay at 2, a last play three days ago turns the badge on and
            // one day ago does not.
            isActiveNoti = (DateTime.Now.Date - MonoSingleton<PlayerDataManager>.Instance.GetLastPlayedDailyBonusLevelDate().Date).TotalDays >= MonoSingleton<ServerDataTable>.Instance.DailyBonusLevelNotiMinDay;
            ObjNotice.SetActive(isActiveNoti);
        }
    }

	public void OnPressButtonDailyBonusLevel()
	{
		SoundSFX.Play(SFXIndex.ButtonClick);

        int location = MonoSingleton<LobbyManager>.Instance.GetLobbyIconLocation(type);
        AppEventManager.ButtonLocation buttonLocation = (AppEventManager.ButtonLocation)(location == 0 ? 0 : 3);
        int order = MonoSingleton<LobbyManager>.Instance.GetIconLocationOrder(type);
        // The badge state is sent as 1 when shown and 0 otherwise.
        MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonClicked(AppEventManager.LobbyButtonType.Daily_Bonus_Level, buttonLocation, order, isActiveNoti ? 1 : 0);

        if (MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest()) {
            MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonAnimationTest(AppEventManager.LobbyButtonType.Daily_Bonus_Level, buttonLocation, order, isActiveNoti);
        }

        MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupDailyBonusLevelStart);

        MonoSingleton<LobbyManager>.Instance.RemoveUXTestIcon(LobbyIconType.DailyBonusLevel);
        MonoSingleton<LobbyManager>.Instance.LobbyIconUXTest();
    }

    public override void SetOffNoticeAndAnimation() {
        isActiveNoti = false;
        ObjNotice.SetActive(isActiveNoti);        
    }

    public override void SetOnNoticeAndAnimation () {
        isActiveNoti = true;
        ObjNotice.SetActive(isActiveNoti);
    }
}

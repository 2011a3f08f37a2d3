/*
 * Lobby icon for the league, showing the remaining league time and the player's rank. While the
 * league is enabled, Update refreshes both every frame. During the UX test, Update also forces the
 * animator and notice badge to match isActiveNoti, which the override hooks set. A press reports
 * analytics and, if the league is enabled and the device is online, opens the ranking popup. Once
 * time has run out, it instead requests the league result behind a loading indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyIconLeague : LobbyIcon {
	public Text leagueTimeText;
	public Text leagueRankText;
	public Animator ani;
	public GameObject ObjNotice;

	private bool isActiveNoti;

    LobbyIconType type = LobbyIconType.League;

	private void OnEnable()
	{
		// Re-enabling the icon restores the animation and clears the badge; the UX test hooks may
		// turn them on again.
		ani.enabled = true;
		ObjNotice.SetActive(false);
		isActiveNoti = false;
	}

	private void Update()
	{
		if (MonoSingleton<PlayerDataManager>.Instance.IsEnableLeague())
		{
			int leagueRemainTime = MonoSingleton<PlayerDataManager>.Instance.GetLeagueRemainTime();
			if (leagueRemainTime > 0)
			{
				leagueTimeText.text = Utils.GetTimeFormat(leagueRemainTime);
			}
			else
			{
				// With no time left, the label shows the localized league name and switches to the
				// Korean or Simplified Chinese font for those system languages.
				leagueTimeText.text = MonoSingleton<ServerDataTable>.Instance.GetLangValue("Lobby_Icon_Name_League");
				if (GlobalSetting.GetSystemLanguage() == SystemLanguage.Korean)
				{
					leagueTimeText.font = MonoSingleton<UIManager>.Instance.FontKorean;
				}
				else if (GlobalSetting.GetSystemLanguage() == SystemLanguage.ChineseSimplified)
				{
					leagueTimeText.font = MonoSingleton<UIManager>.Instance.FontSimpledChinese;
				}
			}

			// A rank of -1 is shown as a question mark.
			if (MonoSingleton<PlayerDataManager>.Instance.leagueRank == -1)
				leagueRankText.text = "?";
			else
				leagueRankText.text = MonoSingleton<PlayerDataManager>.Instance.leagueRank.ToString();
		}

		if (MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest()) {
			// Applied every frame, so during the test the state set by the hooks overrides what
			// OnEnable set.
			ani.enabled = isActiveNoti;
			ObjNotice.SetActive(isActiveNoti);
		}
	}

	public void OnPressButtonLeague()
	{
        int location = MonoSingleton<LobbyManager>.Instance.GetLobbyIconLocation(type);
        AppEventManager.ButtonLocation buttonLocation = (AppEventManager.ButtonLocation)(location == 0 ? 0 : 3);
        int order = MonoSingleton<LobbyManager>.Instance.GetIconLocationOrder(type);
        MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonClicked(AppEventManager.LobbyButtonType.League, buttonLocation, order);

        if (MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest()) {
            MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonAnimationTest(AppEventManager.LobbyButtonType.League, buttonLocation, order, isActiveNoti);
        }

        if (MonoSingleton<PlayerDataManager>.Instance.IsEnableLeague()) {
			if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.Offline) {
				MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
			} else {
				NetRequestLeagueSetCookie.Request(0);
				if (MonoSingleton<PlayerDataManager>.Instance.GetLeagueRemainTime() > 0)
				{
					MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupLeagueRanking);
				}
				else
				{
					// This static flag records that the result request came from this button,
					// before the result is fetched.
					PlayerDataManager.isPressedByLeaguRankButton = true;
					MonoSingleton<UIManager>.Instance.ShowLoading();
					MonoSingleton<PlayerDataManager>.Instance.NetworkLeagueResult();
				}
			}
		}

        MonoSingleton<LobbyManager>.Instance.RemoveUXTestIcon(LobbyIconType.League);
        MonoSingleton<LobbyManager>.Instance.LobbyIconUXTest();
    }

    public override void SetOnNoticeAndAnimation() {
        isActiveNoti = true;
        ani.enabled = isActiveNoti;
        ObjNotice.SetActive(isActiveNoti);
    }

    public override void SetOffNoticeAndAnimation() {
        isActiveNoti = false;
        ani.enabled = isActiveNoti;
        ObjNotice.SetActive(isActiveNoti);
    }
}

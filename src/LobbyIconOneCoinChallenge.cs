/*
 * Lobby icon for the one-coin challenge event. While the event has started and is not cleared,
 * Update shows the open view when the player can enter. Otherwise it shows the closed view with
 * tokens against the entrance fee, the remaining time and a token gauge. A press reports analytics
 * and opens the entrance popup, or loads the challenge scene directly when EnterDungeon is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyIconOneCoinChallenge : LobbyIcon
{
	public GameObject ObjOCCOpen;
	public GameObject ObjOCCClose;
	public Text TextOCCToken;
	public Text TextOCCRemainTime;
	public Slider OCCTokenGage;
	public Animator ani;

	private int OCCRemainTime;

    LobbyIconType type = LobbyIconType.OnecoinChallenge;

	private void Start()
	{
		// The animator runs by default only outside the UX test; the hooks toggle it during the
		// test.
		ani.enabled = !MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest();
	}

	private void Update()
	{
		if (MonoSingleton<ContentsEventManager>.Instance.IsStartedOneCoinChallengeEvent() && !MonoSingleton<ContentsEventManager>.Instance.DoesClearOneCoinChallenge())
		{
			if (MonoSingleton<ContentsEventManager>.Instance.CanIEnterDungoen())
			{
				ObjOCCOpen.SetActive(true);
				ObjOCCClose.SetActive(false);
			}
			else
			{
				int tokenCount = MonoSingleton<ContentsEventManager>.Instance.GetOCCTokenCount();
				int entranceFee = MonoSingleton<ContentsEventManager>.Instance.EntranceFee;
				TextOCCToken.text = tokenCount + "/" + entranceFee;
				OCCRemainTime = MonoSingleton<ContentsEventManager>.Instance.GetOCCRemainTime();
				TextOCCRemainTime.text = Utils.GetTimeFormat(OCCRemainTime);
				// The gauge runs from 0.12 with no tokens to 0.88 at the full fee; with a fee of
				// 5, two tokens give 2 × 0.152 + 0.12 = 0.424.
				OCCTokenGage.value = tokenCount * (0.76f / entranceFee) + 0.12f;
				ObjOCCOpen.SetActive(false);
				ObjOCCClose.SetActive(true);
			}
		}
	}

	public void OnPressButtonOneCoinChallenge()
	{
		SoundSFX.Play(SFXIndex.ButtonClick);

        int location = MonoSingleton<LobbyManager>.Instance.GetLobbyIconLocation(type);
        AppEventManager.ButtonLocation buttonLocation = (AppEventManager.ButtonLocation)(location == 0 ? 0 : 3);
        int order = MonoSingleton<LobbyManager>.Instance.GetIconLocationOrder(type);
        MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonClicked(AppEventManager.LobbyButtonType.One_Coin_Clear, buttonLocation, order);

        if (MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest()) {
            // Whether the animation is currently playing is reported as the animation-test flag.
            MonoSingleton<AppEventManager>.Instance.SendAppEventUXLobbyButtonAnimationTest(AppEventManager.LobbyButtonType.One_Coin_Clear, buttonLocation, order, ani.enabled);
        }

        if (!MonoSingleton<ContentsEventManager>.Instance.EnterDungeon)
        {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupOneCoinChallengeEntrance);
        }
		else
        {
			MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.OneCoinChallenge, SceneChangeEffect.LoadingTip);
        }

        MonoSingleton<LobbyManager>.Instance.RemoveUXTestIcon(LobbyIconType.OnecoinChallenge);
        MonoSingleton<LobbyManager>.Instance.LobbyIconUXTest();
    }

    public override void SetOnNoticeAndAnimation() {
        ani.enabled = true;
    }

    public override void SetOffNoticeAndAnimation() {
        ani.enabled = false;
    }
}

/*
 * Fills one episode entry in the lobby navigation list and handles taps on it. SetData must run
 * before OnPressButton, because it stores the episode number that the press handler reads. SetData
 * picks the map icon and switches between the cleared and non-cleared layout object sets. It also
 * sets the localized episode name and totals the player's stars across the episode's normal
 * levels. OnPressButton then opens the episode, shows an update prompt or shows a coming-soon
 * message.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemsLobbyNavigationEpisodeButton : MonoBehaviour {
	public Button ButtonEpisode;
	private int episodeNum;
	public Image ImageEpisode;

	public GameObject[] ObjsClearedLayout;

	public GameObject[] ObjsNonClearedLayout;

	public Text TextEpisodeName;

	public Text TextClearStarCount;

	public void SetData(int episodeNo) {
		episodeNum = episodeNo;

		// Episodes without their own icon sprite fall back to the generic new icon, which gets a
		// fixed offset and size.
		var mapIcon = Resources.Load<Sprite>("UI/EpisodeMapIcons/MapIcon_" + episodeNo);
		if (mapIcon == null) {
			mapIcon = Resources.Load<Sprite>("UI/EpisodeMapIcons/MapIcon_New");

			ImageEpisode.transform.localPosition = new Vector2(11, 1);
			ImageEpisode.GetComponent<RectTransform>().sizeDelta = new Vector2(138, 125);
		} else {
			ImageEpisode.transform.localPosition = Vector2.zero;
		}

		// An episode counts as cleared when its number is below the player's current episode; null
		// entries in either layout array are skipped.
		if (episodeNo < MonoSingleton<PlayerDataManager>.Instance.CurrentEpisode) {
			for (int i = 0; i < ObjsClearedLayout.Length; i++)
				if (ObjsClearedLayout[i])
					ObjsClearedLayout[i].SetActive(true);

			for (int i = 0; i < ObjsNonClearedLayout.Length; i++)
				if (ObjsNonClearedLayout[i])
					ObjsNonClearedLayout[i].SetActive(false);
		} else {
			for (int i = 0; i < ObjsClearedLayout.Length; i++)
				if (ObjsClearedLayout[i])
					ObjsClearedLayout[i].SetActive(false);

			for (int i = 0; i < ObjsNonClearedLayout.Length; i++)
				if (ObjsNonClearedLayout[i])
					ObjsNonClearedLayout[i].SetActive(true);
		}

		ImageEpisode.sprite = mapIcon;
		MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextEpisodeName, "EPISODE_NAME_" + episodeNo);

		var starPointTotal = 0;
		for (int i = 1; i <= MapData.LEVEL_NORMAL_COUNT_PER_EPISODE; i++) {
			// Normal levels are numbered consecutively across episodes, so with 20 levels per
			// episode, episode 3 sums levels 41 through 60.
			var levelNo = MapData.LEVEL_NORMAL_COUNT_PER_EPISODE * (episodeNo - 1) + i;
			starPointTotal += MonoSingleton<PlayerDataManager>.Instance.GetLevelStarPoint(levelNo);
		}

		// The maximum allows three stars per level, so that example would read like 45/60.
		TextClearStarCount.text = starPointTotal + "/" + MapData.LEVEL_NORMAL_COUNT_PER_EPISODE * 3;
	}

	public void OnPressButton() {
		SoundSFX.Play(SFXIndex.ButtonClick);

		// Episodes up to LockedEpisodeNum open only when they are within PlayableEpisodeMax and
		// prompt an update otherwise; anything beyond LockedEpisodeNum shows coming soon.
		if (ServerDataTable.LockedEpisodeNum >= episodeNum) {
			if (episodeNum <= ServerDataTable.PlayableEpisodeMax) {
				MonoSingleton<LobbyManager>.Instance.OnNavigationEpisodeButton(episodeNum);
			} else {
				MonoSingleton<ServerDataTable>.Instance.RecommendUpdatePopupForPlayEpisode();
			}
		} else {
			MonoSingleton<LobbyManager>.Instance.OnPressButtonComingSoon();
		}
	}
}

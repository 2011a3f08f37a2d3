/*
 * Arrow buttons that move the lobby to the previous or next episode map; they stop at episode 1,
 * and a locked next episode opens a coming-soon popup instead.
 */
using UnityEngine;

public class UIEpisodeControlArrow : MonoBehaviour
{
    private void OnEnable()
    {
        // Plays the opening tweens each time the arrows are shown, if a tween list is attached.
        UITweenList tweens = GetComponent<UITweenList>();
        if (tweens)
            tweens.PlayTweenListOpen();
    }

    public void OnPressPreEpisodeArrow()
    {
		int currentMap = LobbyManager.Instance.CurrentEpisodeMapNo;

		if (currentMap <= 1)
            return;

        LobbyManager.Instance.OnNavigationEpisodeButton(currentMap - 1, 1);
    }

    public void OnPressNextEpisodeArrow()
    {
        int currentMap = LobbyManager.Instance.CurrentEpisodeMapNo;
        if (ServerDataTable.IsLockedEpisode(currentMap + 1))
            PopupManager.Instance.Open(PopupType.PopupComingSoon);
        else
            LobbyManager.Instance.OnNavigationEpisodeButton(currentMap + 1, 0);
    }
}

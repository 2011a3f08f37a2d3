/*
 * Registers the friends-ranking row and sets up the lobby's message and ranking panels and the
 * game-start league list. All rows share RowSize and RowSpacing. List sizes a scroll view to
 * VisibleRows rows and gives it a fresh Content child. WireRanking adds a Button to a row's send
 * button and hides its check image, and it is used both for the registered row and for the ranking
 * panel's bottom row.
 */
using UnityEngine;
using UnityEngine.UI;
using Dorteria.UnityEngine.UI.Ext;

/// <summary>
/// The social area's parts: the friends-ranking row ("Items/ItemsLobbyRanking"), the insides of the lobby's
/// message and ranking panels and of the game-start popup's league list (scroll lists of 6 visible rows,
/// row prefabs, login, permission and invite buttons, the level-rating question).
/// </summary>
public static class SocialPrefabs
{
    /// <summary>
    /// Each row takes 100 + 10 = 110 units, so six visible rows make the lists 660 units tall.
    /// </summary>
    const float RowSize = 100f, RowSpacing = 10f;
    const int VisibleRows = 6;

    public static void Register()
    {
        Resources.RegisterPrefab("Items/ItemsLobbyRanking", () => WireRanking(Placeholder.Make<ItemsLobbyRanking>("ItemsLobbyRanking")).gameObject);
    }

    public static void SetUpLobby(LobbyManager lobby)
    {
        UILobbyPanelMessage message = lobby.lobbyRightSubMenu.uiLobbyPanelMessage;
        UILobbyPanelRanking ranking = lobby.lobbyRightSubMenu.uiLobbyPanelRanking;
        // ItemSize and ItemSpacing are set through out parameters, and the panel's content field
        // gets the new Content's GameObject.
        message.content = List(message.dynamicScrollRect, out message.ItemSize, out message.ItemSpacing).gameObject;
        // The message panel's row prefab is ItemsLobbyMessage, not the ranking row.
        message.PrefabItemsFriendRanking = Resources.Load<GameObject>("Items/ItemsLobbyMessage");
        Placeholder.AddButton(message.guestLoginUI.transform, "ButtonLogin", message.OnPressButtonLogin);

        // The returned Content is not needed here because List already assigns it to
        // scroll.content.
        List(ranking.dynamicScrollRect, out ranking.ItemSize, out ranking.ItemSpacing);
        ranking.PrefabItemsFriendRanking = Resources.Load<GameObject>("Items/ItemsLobbyRanking");
        Placeholder.AddButton(ranking.guestLoginUI.transform, "ButtonLogin", ranking.OnPressButtonLogin);
        // The bottom row goes at y = -6 * (100 + 10) = -660, the lower edge of the six-row list.
        WireRanking(ranking.MyBottomRankingInfo).transform.localPosition = new Vector3(0f, -VisibleRows * (RowSize + RowSpacing), 0f);
    }

    public static void SetUpLeagueList(ViewLeagueList league)
    {
        // Only the row metrics are set here; ItemPrefabs gives this list's scroll view its
        // Content.
        league.ItemSize = RowSize;
        league.ItemSpacing = RowSpacing;
        Placeholder.AddButton(league.guestLoginUI.transform, "ButtonLogin", league.OnPressButtonLogin);
        Placeholder.AddButton(league.friendPermissionUI.transform, "ButtonPermission", league.OnPressButtonGetFriendPermission);
        Placeholder.AddButton(league.transform, "ButtonInvite", league.OnPressButtonInvite);
        // The rating parts are nested as levelRatingUI, which holds SubMain and SubResult, with
        // the result text inside SubResult.
        league.levelRatingSubMainUI.transform.SetParent(league.levelRatingUI.transform, false);
        league.levelRatingSubResultUI.transform.SetParent(league.levelRatingUI.transform, false);
        league.textLevelRatingResult.transform.SetParent(league.levelRatingSubResultUI.transform, false);
        // Two buttons are built, ButtonYes and ButtonNo, and each passes its own flag through a
        // LevelRatingAnswer.
        foreach (bool yes in new[] { true, false })
        {
            Button button = Placeholder.Make<Button>(yes ? "ButtonYes" : "ButtonNo", league.levelRatingSubMainUI.transform);
            LevelRatingAnswer answer = button.gameObject.AddComponent<LevelRatingAnswer>();
            answer.league = league;
            answer.yes = yes;
            button.onClick.AddListener(answer.Answer);
        }
        // The guest-ads image and texts move under guestAdsUI.
        foreach (Component part in new Component[] { league.guestAdsImage, league.guestAdsCountText, league.guestAdsDescText })
            part.transform.SetParent(league.guestAdsUI.transform, false);
    }

    /// <summary>
    /// The scroll view is 600 wide and 660 tall, and the new Content is assigned to scroll.content
    /// and returned.
    /// </summary>
    static RectTransform List(DynamicScrollRect scroll, out float size, out float spacing)
    {
        size = RowSize;
        spacing = RowSpacing;
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(600f, VisibleRows * (RowSize + RowSpacing));
        return scroll.content = Placeholder.Make<RectTransform>("Content", scroll.transform);
    }

    static ItemsLobbyRanking WireRanking(ItemsLobbyRanking row)
    {
        // buttonSend gets the Button, and Img_Check starts hidden.
        row.buttonSend.AddComponent<Button>().onClick.AddListener(row.OnPressSendLifeButton);
        row.Img_Check.SetActive(false);
        return row;
    }
}

/// <summary>A level-rating button: answers the league list with its own answer.</summary>
public class LevelRatingAnswer : MonoBehaviour
{
    /// <summary>
    /// SetUpLeagueList sets both fields: league is the list that receives the answer, and yes is
    /// true only on ButtonYes.
    /// </summary>
    public ViewLeagueList league;
    public bool yes;

    public void Answer() => league.OnPressLevelRatingYesOrNo(yes);
}

/*
 * Builds the "Lobby" scene by creating placeholder objects, adding components and connecting
 * button and toggle listeners to LobbyManager and its parts. Build is the factory handed to
 * SceneManager. It sets the fields of the lobby it creates: root, canvas, map scroll content,
 * icons, currency labels and the right sub-menu. Placeholder.Fill then runs, the episode-map
 * object is destroyed, and prefab references are loaded. Last, the lobby goes to the setup methods
 * of other areas. Wire, Button and Toggle are small helpers that add a control and attach one
 * listener.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The "Lobby" scene: SceneLobby and LobbyManager on the root, the map scroll view with its content, the
/// lobby icons (side/bottom), coin/life/cookie labels, episode arrows, the coming-soon button and clouds,
/// and the right sub-menu with its message/map/ranking panels. The episode maps, level balls and profile
/// frames are prefabs (player/Prefabs/LobbyPrefabs.cs). Blank art.
/// </summary>
public static class LobbyScene
{
    public static void Register()
    {
        // Build is passed here, not called; it runs whenever SceneManager builds the scene.
        SceneManager.RegisterScene("Lobby", Build);
    }

    static void Build()
    {
        SceneLobby scene = Placeholder.Make<SceneLobby>("Lobby");
        Transform canvas = Placeholder.Make<Canvas>("Canvas", scene.transform).transform;
        // LobbyManager sits on the same root object as SceneLobby. It copies the camera from
        // SceneLobby on the next line because the two are separate components.
        LobbyManager lobby = scene.gameObject.AddComponent<LobbyManager>();
        lobby.LobbyCamera = scene.LobbyCamera;

        LimitScrollRect scroll = Placeholder.Make<LimitScrollRect>("MapScroll", canvas);
        // The same RectTransform becomes the scroll's content and lobby.mapScrollContent, and
        // PositionMap then points to it too. As a result, the profiles, the coming-soon button and
        // the clouds placed under PositionMap all scroll with the map.
        scroll.content = lobby.mapScrollContent = Placeholder.Make<RectTransform>("Map", scroll.transform);
        lobby.PositionMap = lobby.mapScrollContent;
        lobby.PositionProfileParent = Placeholder.Make<RectTransform>("Profiles", lobby.PositionMap);
        lobby.ButtonComingSoon = Button(lobby.PositionMap, "ButtonComingSoon", lobby.OnPressButtonComingSoon).gameObject;
        // Fills each slot of the ComingSoonCloud array, which already exists, with one Image. The
        // names follow the index: ComingSoonCloud0, ComingSoonCloud1, and so on.
        for (int i = 0; i < lobby.ComingSoonCloud.Length; i++)
            lobby.ComingSoonCloud[i] = Placeholder.Make<Image>("ComingSoonCloud" + i, lobby.PositionMap).gameObject;

        UIEpisodeControlArrow arrows = Placeholder.Make<UIEpisodeControlArrow>("EpisodeArrows", canvas);
        // The returned Buttons are discarded; only their listeners on the arrow component matter.
        Button(arrows.transform, "ButtonPrev", arrows.OnPressPreEpisodeArrow);
        Button(arrows.transform, "ButtonNext", arrows.OnPressNextEpisodeArrow);

        lobby.SideIconLocation = Placeholder.Make<RectTransform>("SideIcons", canvas);
        lobby.BottomIconLocation = Placeholder.Make<RectTransform>("BottomIcons", canvas);
        // Every icon below is parented to the side icons, so BottomIconLocation is left empty
        // here.
        Transform icons = lobby.SideIconLocation;
        LobbyIconBuffItem buff = Placeholder.Make<LobbyIconBuffItem>("IconBuffItem", icons);
        LobbyIconCohortSale cohort = Placeholder.Make<LobbyIconCohortSale>("IconCohortSale", icons);
        LobbyIconCrossPromotion cross = Placeholder.Make<LobbyIconCrossPromotion>("IconCrossPromotion", icons);
        LobbyIconDailyBonusLevel daily = Placeholder.Make<LobbyIconDailyBonusLevel>("IconDailyBonusLevel", icons);
        LobbyIconLeague league = Placeholder.Make<LobbyIconLeague>("IconLeague", icons);
        LobbyIconOneCoinChallenge occ = Placeholder.Make<LobbyIconOneCoinChallenge>("IconOneCoinChallenge", icons);
        LobbyIcon quest = Placeholder.Make<LobbyIcon>("IconQuest", icons);
        // The order of this array matters, because the lines after it index it by LobbyIconType.
        // The StepSpin and SweetGarden entries must sit at those enum positions. The quest icon
        // gets a Button with no listener. The last two entries come from Items/ prefabs, not
        // placeholders.
        lobby.listLobbyIcons = new[]
        {
            Wire(buff, buff.OnPressButtonDown), Wire(cohort, cohort.OnPressButtonCohortSale),
            Wire(cross, cross.OnPressButtonCrossPromotion), Wire(daily, daily.OnPressButtonDailyBonusLevel),
            Wire(league, league.OnPressButtonLeague), Wire(occ, occ.OnPressButtonOneCoinChallenge),
            Wire(quest, null),
            Object.Instantiate(Resources.Load<GameObject>("Items/LobbyIconStepSpin"), icons),
            Object.Instantiate(Resources.Load<GameObject>("Items/LobbyIconSweetGarden"), icons),
        };
        // Instantiate names its copies with a "(Clone)" suffix; these renames give the two prefab
        // icons plain names like the other icons.
        lobby.listLobbyIcons[(int)LobbyIconType.StepSpin].name = "IconStepSpin";
        lobby.listLobbyIcons[(int)LobbyIconType.SweetGarden].name = "IconSweetGarden";

        Placeholder.Make<LobbyIconCoin>("IconCoin", canvas);
        Placeholder.Make<Text>("TextCoin", canvas).gameObject.AddComponent<UpdateCoin>();
        LobbyIconLife life = Placeholder.Make<LobbyIconLife>("IconLife", canvas);
        // Wire's return value is dropped; this call only gives the life icon a button that opens
        // the life shop.
        Wire(life, life.OnPopupShopLife);
        UpdateCookieCurrency cookie = Placeholder.Make<UpdateCookieCurrency>("Cookie", canvas);
        cookie.cookieCurrencyButton.AddComponent<Button>();
        lobby.ObjOptionButton = Placeholder.Make<UIOptionButton>("ButtonOption", canvas);
        // Nothing in the game's code starts the story-telling witch run: the host's button stands in for its caller.
        Button(canvas, "HostStoryTelling", lobby.StartLobbyMapStoryTellingWitch);

        // The sub-menu is built and stored before Placeholder.Fill runs on the lobby.
        lobby.lobbyRightSubMenu = RightSubMenu(canvas, lobby);
        Placeholder.Fill(lobby);
        // DestroyImmediate removes ObjEpisodeMap at once, not at the end of the frame. It is
        // therefore gone before the prefab loads and the other areas' setup calls below.
        Object.DestroyImmediate(lobby.ObjEpisodeMap);
        lobby.PrefabLevelBallButtonNormal = Resources.Load<GameObject>("Lobby/LevelBallNormal");
        lobby.PrefabLevelBallButtonBonus = Resources.Load<GameObject>("Lobby/LevelBallBonus");
        lobby.PrefabProfileFrameUser = Resources.Load<GameObject>("Lobby/ProfileFrameUser");
        lobby.PrefabProfileFrameFriend = Resources.Load<GameObject>("Lobby/ProfileFrameFriend");
        lobby.PrefabUIDownloadEpisode = Resources.Load<GameObject>("UI/UIDownloadEpisode");
        // Other areas' parts: one line each below, a call to a static method in their prefab file.
        SocialPrefabs.SetUpLobby(lobby);
        QuestShopPrefabs.AddToLobby(lobby);
        EventPrefabs.SetUpLobby(lobby);
    }

    /// <summary>
    /// Builds the right sub-menu and returns it so Build can store it on the lobby. Its Message,
    /// Map and Ranking toggles share one group, and each toggle has a matching panel; every panel
    /// and check mark starts hidden.
    /// </summary>
    static UILobbyRightSubMenu RightSubMenu(Transform canvas, LobbyManager lobby)
    {
        UILobbyRightSubMenu menu = Placeholder.Make<UILobbyRightSubMenu>("RightSubMenu", canvas);
        // With allowSwitchOff set, every toggle in the group may be off at once. This lets the
        // menu start with no panel chosen.
        menu.toggleGroup.allowSwitchOff = true;
        menu.PositionMenuOpen.localPosition = new Vector3(-400, 0, 0);
        Button(menu.ObjBackBlocking.transform, "ButtonClose", menu.OnPressClose);
        // The toggle order Message, Map, Ranking matches the ObjPanelList order below. Index 0 is
        // the message toggle, which gets the alarm badge.
        menu.ToggleSubMenu = new[]
        {
            Toggle(menu, "ToggleMessage", menu.OnToggleMenuMessage),
            Toggle(menu, "ToggleMap", menu.OnToggleMenuEpisodeMap),
            Toggle(menu, "ToggleRanking", menu.OnToggleMenuRanking),
        };
        Transform badge = Placeholder.Make<Image>("MessageBadge", menu.ToggleSubMenu[0].transform).transform;
        lobby.TextMessageAlarmCount = Placeholder.Make<Text>("TextMessageAlarmCount", badge);

        menu.uiLobbyPanelMessage = Placeholder.Make<UILobbyPanelMessage>("PanelMessage", menu.transform);
        UILobbyPanelMap map = Placeholder.Make<UILobbyPanelMap>("PanelMap", menu.transform);
        // uiLobbyPanelRanking already exists on the menu and is only renamed, unlike the message
        // and map panels created here.
        menu.uiLobbyPanelRanking.name = "PanelRanking";
        menu.ObjPanelList = new[] { menu.uiLobbyPanelMessage.gameObject, map.gameObject, menu.uiLobbyPanelRanking.gameObject };
        map.scrollRect.content = map.AutoResizeContentView;
        map.scrollRect.gameObject.AddComponent<PlayScrollSound>();
        map.PrefabItemsEpisodeButton = Resources.Load<GameObject>("Lobby/EpisodeButton");
        map.PrefabItemsUserIconL = Resources.Load<GameObject>("Lobby/UserIconL");
        map.PrefabItemsUserIconR = Resources.Load<GameObject>("Lobby/UserIconR");
        // Every panel starts inactive, and further down every check mark is turned off.
        foreach (GameObject panel in menu.ObjPanelList)
            panel.SetActive(false);
        foreach (GameObject check in menu.ObjSubMenuToggleCheckButton)
            check.SetActive(false);
        return menu;
    }

    /// <summary>
    /// Adds a Button to the icon's own object and returns that GameObject so it can go straight
    /// into listLobbyIcons. A null onClick leaves the button with no listener.
    /// </summary>
    static GameObject Wire(LobbyIcon icon, UnityAction onClick)
    {
        Button button = icon.gameObject.AddComponent<Button>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return icon.gameObject;
    }

    static Button Button(Transform parent, string name, UnityAction onClick)
    {
        Button button = Placeholder.Make<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Putting the toggle in menu.toggleGroup means turning one on turns the others in the group
    /// off.
    /// </summary>
    static Toggle Toggle(UILobbyRightSubMenu menu, string name, UnityAction<bool> onChange)
    {
        Toggle toggle = Placeholder.Make<Toggle>(name, menu.transform);
        toggle.group = menu.toggleGroup;
        toggle.onValueChanged.AddListener(onChange);
        return toggle;
    }
}

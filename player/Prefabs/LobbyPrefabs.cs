/*
 * Registers builders for the lobby's episode maps, the witch animation, level balls, profile
 * frames, the episode button and user icons. EpisodeMap makes a filled UIEpisodeMap, puts a bonus
 * LevelBall under its bonus group and adds a tree-shake and a bird decoration. LevelBall and
 * EpisodeButton set up array sizes before calling Fill, so Fill creates one child per array
 * element.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prefabs of the lobby: the episode maps "PrefabEpisodeMap/Episode_1..3" and "Episode_10010" (UIEpisodeMap;
/// the normal ball group is filled from LevelBallPoint by LobbyManager, the bonus group holds a bonus ball;
/// a tap-to-animate and a tap-to-spawn decoration), and the level-ball, profile-frame, episode-button and
/// user-icon prefabs the Lobby scene gives LobbyManager and UILobbyPanelMap.
/// </summary>
public static class LobbyPrefabs
{
    public static void Register()
    {
        // The lambda captures the foreach variable, which is fresh on each iteration, so each
        // builder keeps its own number. For example, 2 registers "PrefabEpisodeMap/Episode_2",
        // which builds a map named "Episode_2".
        foreach (int episode in new[] { 1, 2, 3, LobbyManager.EXTRA_STAGE_EPISODE })
            Resources.RegisterPrefab("PrefabEpisodeMap/Episode_" + episode, () => EpisodeMap("Episode_" + episode));
        // The maps inside the server's episode bundles ep_4..6 (a bundle names a registered prefab).
        foreach (int episode in new[] { 4, 5, 6 })
            Resources.RegisterPrefab("Bundles/Episode_" + episode, () => EpisodeMap("Episode_" + episode));
        Resources.RegisterPrefab("LobbyMapWitchAnimation", () => Placeholder.Make<CharacterAnimationWitch>("LobbyMapWitchAnimation").gameObject);
        Resources.RegisterPrefab("Lobby/LevelBallNormal", () => LevelBall(UILevelBallButton.LevelBallType.Normal, null));
        Resources.RegisterPrefab("Lobby/LevelBallBonus", () => LevelBall(UILevelBallButton.LevelBallType.Bonus, null));
        Resources.RegisterPrefab("Lobby/ProfileFrameUser", () => ProfileFrame("ProfileFrameUser"));
        Resources.RegisterPrefab("Lobby/ProfileFrameFriend", () => ProfileFrame("ProfileFrameFriend"));
        Resources.RegisterPrefab("Lobby/EpisodeButton", EpisodeButton);
        Resources.RegisterPrefab("Lobby/UserIconL", () => UserIcon("UserIconL"));
        Resources.RegisterPrefab("Lobby/UserIconR", () => UserIcon("UserIconR"));
    }

    static GameObject EpisodeMap(string name)
    {
        UIEpisodeMap map = Placeholder.Make<UIEpisodeMap>(name);
        // ObjLevelBallGroupBonus was created by Fill. The returned ball is not kept because
        // parenting it is all that is needed.
        LevelBall(UILevelBallButton.LevelBallType.Bonus, map.ObjLevelBallGroupBonus.transform);

        GameObject click = new GameObject("TreeShake");
        click.transform.SetParent(map.transform, false);
        click.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Shake", length = 3 } } };
        // Fill may have given ObjClicks other elements, and they are replaced by one holding
        // TreeShake.
        LobbyClickAnimation tree = Placeholder.Make<LobbyClickAnimation>("Tree", map.transform);
        tree.ObjClicks = new[] { click };
        LobbyClickCreateObject bird = Placeholder.Make<LobbyClickCreateObject>("Bird", map.transform);
        // PrefabObject is named Prefab*, so Fill builds it as a prefab asset, not a child, when
        // its type is a GameObject or Component. Here it is only renamed.
        bird.PrefabObject.name = "BirdFly";
        bird.playTime = 1.5f;
        return map.gameObject;
    }

    static GameObject LevelBall(UILevelBallButton.LevelBallType type, Transform parent)
    {
        // AddComponent is used instead of Make so the array size and ball type are set before
        // Fill. Fill then fills the three null slots of ImageStarObjects as children
        // "ImageStarObjects0" to "ImageStarObjects2".
        UILevelBallButton ball = new GameObject("LevelBall" + (type == UILevelBallButton.LevelBallType.Bonus ? "Bonus" : "")).AddComponent<UILevelBallButton>();
        // For the registered prefabs the parent is null, which leaves the ball at the root.
        ball.transform.SetParent(parent, false);
        ball.ImageStarObjects = new Image[3];
        ball.m_LevelBallType = type;
        Placeholder.Fill(ball);
        ball.gameObject.AddComponent<Button>().onClick.AddListener(ball.OnPressButton);
        // ImageBoss and OCCTextClear come from Fill and start hidden.
        ball.ImageBoss.gameObject.SetActive(false);
        ball.OCCTextClear.gameObject.SetActive(false);
        return ball.gameObject;
    }

    static GameObject ProfileFrame(string name)
    {
        UILobbyProfileFrame frame = Placeholder.Make<UILobbyProfileFrame>(name);
        frame.gameObject.AddComponent<TweenPosition>().enabled = false;
        return frame.gameObject;
    }

    static GameObject EpisodeButton()
    {
        // The one-element arrays make Fill create a single child for each, "ObjsClearedLayout0"
        // and "ObjsNonClearedLayout0". It also creates the ButtonEpisode that is wired below.
        ItemsLobbyNavigationEpisodeButton item = new GameObject("EpisodeButton").AddComponent<ItemsLobbyNavigationEpisodeButton>();
        item.ObjsClearedLayout = new GameObject[1];
        item.ObjsNonClearedLayout = new GameObject[1];
        Placeholder.Fill(item);
        item.ButtonEpisode.onClick.AddListener(item.OnPressButton);
        return item.gameObject;
    }

    static GameObject UserIcon(string name)
    {
        GameObject icon = new GameObject(name);
        // The icon itself is a bare GameObject. Its UserProfile child's filled imageProfile is
        // renamed "Picture".
        Placeholder.Make<ItemsLobbyNavigationUserProfile>("UserProfile", icon.transform).imageProfile.name = "Picture";
        return icon;
    }
}

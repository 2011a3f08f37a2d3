/*
 * Checks the lobby that LobbyManager builds: the episode map and its level balls, the player
 * marker and friend frames, icon placement, entry popups, the return from a stage clear, episode
 * navigation and downloadable episode bundles, and the rating, step-spin and UX-test icons,
 * decorations and labels. Enter runs the title into the lobby on the host's seed. Helpers read the
 * current map's balls and profile frames from the live hierarchy, and assertions check object
 * state, sprite names and Player output. Tests shape locking through ServerDataTable statics
 * (LockedEpisodeNum, LockedStageNum, PlayableEpisodeMax).
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : ServerGameTest
{
    /// <summary>
    /// Path prefixes for the map content and the right-side menu.
    /// </summary>
    const string Map = "Lobby/Canvas/MapScroll/Map/";
    const string Menu = "Lobby/Canvas/RightSubMenu/";

    /// <summary>Title → Lobby on the server's seed (level 23, friends at 6, 22, 31, 48, 95), quiet: no notice/help.</summary>
    LobbyManager Enter(bool quiet = true)
    {
        // Quiet mode clears the seeded notice and help request. With quiet false they stay, and
        // the first test then expects PopupCSReward on top.
        if (quiet)
        {
            host.State.Player.notice_text = "";
            host.State.Player.help_gid = 0;
        }
        EnterLobby();
        return LobbyManager.Instance;
    }

    /// <summary>
    /// Level balls of the current episode map in hierarchy order. On Episode_1, index i is level i
    /// + 1, for example balls[22] is level 23. Episode_2 starts at 46, so its index 2 is level 48.
    /// </summary>
    static UILevelBallButton[] Balls() => LobbyManager.Instance.ObjEpisodeMap.GetComponent<UIEpisodeMap>().ObjLevelBallGroupNormal.GetComponentsInChildren<UILevelBallButton>();

    /// <summary>
    /// Counts the active star images on a ball.
    /// </summary>
    static int Stars(UILevelBallButton ball) => ball.ImageStarObjects.Count(s => s.gameObject.activeSelf);

    /// <summary>The marker bobs 10 up from its place.</summary>
    static void MarkerOn(UILevelBallButton ball)
    {
        // The single user frame must sit straight above the ball: x exactly 0 and y from 43 to 53,
        // a span of 10 that covers the bob.
        Vector3 offset = Frames("ProfileFrameUser").Single().localPosition - ball.transform.localPosition;
        Assert.True(offset.x == 0 && offset.y >= 43 && offset.y <= 53, offset.ToString());
    }

    /// <summary>
    /// Includes inactive transforms, so hidden frames are found and can be checked for being
    /// inactive.
    /// </summary>
    static Transform[] Frames(string name) => Commands.Find(Map + "Profiles").GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith(name)).ToArray();

    /// <summary>
    /// Requires the tap command to print nothing, so any output it produces fails the test.
    /// </summary>
    static void Tap(string path) => Assert.Equal("", Player("tap " + path));

    [Fact]
    public void EnteringBuildsTheMapOfThePlayersLevelWithFriendsIconsAndEntryPopups()
    {
        Enter(quiet: false);
        UILevelBallButton[] balls = Balls();
        Assert.Equal("Episode_1", LobbyManager.Instance.ObjEpisodeMap.name);
        // Episode_1 has 45 balls, with the first at (−1300, 111).
        Assert.Equal(45, balls.Length);
        Assert.Equal(new Vector3(-1300, 111, 0), balls[0].transform.localPosition);
        // On the seed's level 23, ball 22 is playable and ball 23 shows the lock sprite.
        Assert.True(balls[22].GetComponent<Button>().interactable);
        Assert.False(balls[23].GetComponent<Button>().interactable);
        Assert.Equal("SpriteLevelBallLock", balls[23].ImageLevelBall.sprite.name);
        Assert.Equal(new[] { 2, 3, 1, 0 }, new[] { Stars(balls[0]), Stars(balls[1]), Stars(balls[2]), Stars(balls[22]) });
        Assert.True(balls[4].ImageBoss.gameObject.activeSelf);
        Assert.Equal("SpriteHardLevelBallUnlock", balls[4].ImageLevelBall.sprite.name);
        MarkerOn(balls[22]);
        // Friends at levels 6, 22 and 31 fall on balls 5, 21 and 30, each with the frame offset
        // (59, −56). The friends at 48 and 95 are on other episodes and get no frame here.
        Assert.Equal(new[] { 5, 21, 30 }.Select(i => balls[i].transform.localPosition + new Vector3(59, -56, 0)), Frames("ProfileFrameFriend").Select(t => t.localPosition));
        Assert.Equal("BottomIcons", LobbyManager.Instance.listLobbyIcons[(int)LobbyIconType.League].transform.parent.name);
        Assert.False(Commands.Find(Menu + "ToggleMessage/MessageBadge").activeSelf);
        Assert.Equal(PopupType.PopupCSReward, TopPopup);
    }

    [Fact]
    public void EntryOpensTheCurrentLevelsStartOnlyWhenNothingElseOpenedAndCapsTheBadge()
    {
        // Level 8 with no event, a step spin recorded now and a Facebook login leave only the
        // level start to open on entry. A message count of 150 shows as "99".
        host.State.Player.level = 8;
        host.State.OccOpen = host.State.OccClose = 0;
        PlayerPrefs.SetInt("StepSpinTime", Utils.ConvertToTimestamp(System.DateTime.UtcNow));
        FB.LogInWithReadPermissions(new[] { "public_profile", "user_friends" }, _ => { });
        PlayerDataManager.Instance.MessageCount = 150;
        Enter();
        Assert.Equal(PopupType.PopupGameStart, TopPopup);
        Assert.Equal("Level 8", Commands.Find("PopupManager/PopupGameStart/TextLevel").GetComponent<Text>().text);
        Assert.Equal("99", LobbyManager.Instance.TextMessageAlarmCount.text);
    }

    [Fact]
    public void TheIconTablePlacesAndOrdersIconsAndCountsOnlyActiveOnesBefore()
    {
        LobbyManager lobby = Enter();
        var table = ServerDataTable.Instance.m_dicTableIconLocation;
        // Table keys are the icon type + 1. This moves StepSpin to location 0 with priority 1 and
        // removes League's row.
        table[(int)LobbyIconType.StepSpin + 1] = new ServerDataTable.IconLocation { location = 0, priority = 1 };
        table.Remove((int)LobbyIconType.League + 1);
        lobby.SetIconLocation();
        Transform stepSpin = lobby.listLobbyIcons[(int)LobbyIconType.StepSpin].transform;
        // StepSpin becomes the first child of the side icon parent.
        Assert.Equal((lobby.SideIconLocation, 0), (stepSpin.parent, stepSpin.GetSiblingIndex()));
        // An icon's reported location is its sibling index + 1.
        Assert.Equal(lobby.listLobbyIcons[(int)LobbyIconType.League].transform.GetSiblingIndex() + 1, lobby.GetLobbyIconLocation(LobbyIconType.League));
        Assert.Equal(2, lobby.GetIconLocationOrder(LobbyIconType.DailyBonusLevel));
    }

    [Fact]
    public void ALockedLevelKeepsTheMarkerOnTheLastOpenBallEvenOnThePreviousEpisode()
    {
        // Level 91 with episode 2 and stage 3 locked opens Episode_2 with the marker on its last
        // ball, index 44.
        host.State.Player.level = 91;
        EnterLobby();
        ServerDataTable.LockedEpisodeNum = 2;
        ServerDataTable.LockedStageNum = 3;
        Player("scene Lobby");
        Assert.Equal("Episode_2", LobbyManager.Instance.ObjEpisodeMap.name);
        MarkerOn(Balls()[44]);

        // With stage 2 locked there are 30 balls, levels 46 to 75. Level 76 therefore puts the
        // marker on index 29, which is level 75.
        ServerDataTable.LockedStageNum = 2;
        PlayerDataManager.Instance.CurrentLevelNo = 76;
        Player("scene Lobby");
        Assert.Equal(30, Balls().Length);
        MarkerOn(Balls()[29]);
    }

    [Fact]
    public void AStageClearReturnPlaysTheStarsMovesTheMarkerAndOpensTheNextStart()
    {
        host.State.Player.level = 6;
        host.State.OccOpen = host.State.OccClose = 0;
        PlayerPrefs.SetInt("StepSpinTime", Utils.ConvertToTimestamp(System.DateTime.UtcNow));
        Enter();
        CloseAllPopups();
        // Ball #5 is level 6. The clear arrives with 2 stars and a score of 1500, and the popups
        // that follow are closed.
        Tap(Map + "Episode_1/ObjLevelBallGroupNormal/LevelBall(Clone)#5");
        Tap("PopupManager/PopupGameStart/ButtonPlay");
        Tap("GameResult/ButtonClear 2 1500");
        Tap("PopupManager/PopupGameStart/ButtonClose");
        Player("tap PopupManager/PopupGacha/ButtonClose");
        // The lobby plays the star sound first. Four seconds later, ball 5 holds 2 stars, ball 6
        // is open with the marker, and the start popup shows Level 7.
        Assert.True(RunUntil(() => SoundManager.Instance.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip.name == "EarnStar2")));
        EngineLoop.RunSeconds(4);
        UILevelBallButton[] balls = Balls();
        Assert.Equal(2, Stars(balls[5]));
        Assert.True(balls[6].GetComponent<Button>().interactable);
        MarkerOn(balls[6]);
        Assert.Equal("Level 7", PopupManager.Instance.GetComponentsInChildren<PopupGameStart>(true).Single().TextLevel.text);
    }

    [Fact]
    public void AStageClearIntoTheTreeLevelsStartsTheTreeSequenceOnlyAfterTheEffect()
    {
        host.State.Player.level = 30;
        Enter();
        CloseAllPopups();
        // Clearing level 30 doesn't start the tree tutorial at once. It starts only after the
        // 4-second lobby effect.
        Tap(Map + "Episode_1/ObjLevelBallGroupNormal/LevelBall(Clone)#29");
        Tap("PopupManager/PopupGameStart/ButtonPlay");
        Tap("GameResult/ButtonClear 1");
        Tap("PopupManager/PopupGameStart/ButtonClose");
        Player("tap PopupManager/PopupGacha/ButtonClose");
        Assert.Equal(TutorialBlockerType.NONE, UIManager.Instance.tutorialBlockerEvent.currentBlockerType);
        EngineLoop.RunSeconds(4);
        Assert.Equal(TutorialBlockerType.GretelsTreeFirst, UIManager.Instance.tutorialBlockerEvent.currentBlockerType);
    }

    [Fact]
    public void AClearBeforeALockedLevelOpensComingSoonInstead()
    {
        Enter();
        // Locking episode 1 and faking a clear return for level 30 (map data set and the effect
        // wait flag on) opens Coming Soon. There is no move to a next stage, and the marker stays
        // on ball 29.
        ServerDataTable.LockedEpisodeNum = 1;
        PlayerDataManager.Instance.CurrentLevelNo = 30;
        PlayerDataManager.Instance.SetLevelClear(30, 3, 100);
        MapData.main = new MapData(30);
        LobbyManager.WaitStageClearLobbyEffect = true;
        PopupManager.Instance.CloseAllPopup();
        Player("scene Lobby");
        Assert.Equal(PopupType.PopupComingSoon, TopPopup);
        Assert.False(LobbyManager.Instance.IsNextStageMovingEvent);
        MarkerOn(Balls()[29]);
    }

    [Fact]
    public void ALevelBallOpensItsStartWithItsStarsTheCoinVideoUntilClosedTheLifeVideoOrTheChallengeStart()
    {
        Enter();
        CloseAllPopups();
        // Ball 9 is level 10 with one star.
        ServerDataTable.PlayableEpisodeMax = 1;
        Balls()[9].OnPressButton();
        string start = Player("show PopupManager/PopupGameStart");
        Assert.Contains("TextLevel \"Level 10\"", start);
        Assert.Contains("ObjStars1\n", start);
        Assert.Contains("ObjStars2 (inactive)", start);
        CloseAllPopups();
        // A win streak of 2 makes the ball open the coin video first. After it is closed, the next
        // press goes straight to the start popup.
        PlayerDataManager.sequenceWinCount = 2;
        Balls()[9].OnPressButton();
        Assert.Equal(PopupType.PopupVideoCoin, TopPopup);
        Tap("PopupManager/PopupVideoCoin/ButtonClose");
        CloseAllPopups();
        Balls()[9].OnPressButton();
        Assert.Equal(PopupType.PopupGameStart, TopPopup);
        CloseAllPopups();
        // With no lives, the ball opens the life video instead.
        PlayerDataManager.Instance.LifeCount = 0;
        Balls()[9].OnPressButton();
        Assert.Equal(PopupType.PopupVideoLife, TopPopup);

        // In the challenge scene a level ball opens the challenge start. Coming back must leave a
        // single LobbyManager and a full map of 45 balls.
        Player("scene OneCoinChallenge");
        CloseAllPopups();
        Tap("OneCoinChallenge/LevelBalls0");
        Assert.Equal(PopupType.PopupOneCoinChallengeStart, TopPopup);
        Player("scene Lobby");
        Assert.Single(Object.FindObjectsOfType<LobbyManager>());
        Assert.Equal(45, Balls().Length);
    }

    [Fact]
    public void TheLifeVideoGivesALifeOnlyWhenTheAdFinishes()
    {
        PlayerDataManager.Instance.LifeCount = 0;
        // A Life option of 0 is passed to the ad manager before the popup opens.
        AdNetworkManager.Instance.SetServerOptionData(new Dictionary<string, int> { { "Life", 0 } }, null);
        PopupManager.Instance.Open(PopupType.PopupVideoLife);
        // The ad outcome is static, so finally restores Finished even if the tap throws.
        Advertisement.Outcome = ShowResult.Skipped;
        try
        {
            Tap("PopupManager/PopupVideoLife/ButtonWatch");
            EngineLoop.RunSeconds(2);
        }
        finally
        {
            Advertisement.Outcome = ShowResult.Finished;
        }
        // A skipped ad grants nothing and leaves the popup open. A finished ad gives one life and
        // closes it.
        Assert.Equal(0, PlayerDataManager.Instance.LifeCount);
        Assert.Equal(PopupType.PopupVideoLife, TopPopup);

        Tap("PopupManager/PopupVideoLife/ButtonWatch");

        Assert.True(RunUntil(() => PlayerDataManager.Instance.LifeCount == 1));
        Assert.Equal(PopupType.PopupNone, TopPopup);
    }

    [Fact]
    public void TheEpisodePanelListsEpisodesAndSwitchesTheMapOrAsksForAnUpdate()
    {
        Enter();
        CloseAllPopups();
        Tap(Menu + "ToggleMap");
        Transform buttons = Commands.Find(Menu + "PanelMap/PostionEpisodeButton").transform;
        // There are four episode buttons. The first shows 44 of 135 stars, which is 45 balls times
        // 3.
        Assert.Equal(4, buttons.childCount);
        Assert.Equal("44/135", buttons.GetChild(0).GetComponent<ItemsLobbyNavigationEpisodeButton>().TextClearStarCount.text);
        Assert.Equal(6, Commands.Find(Menu + "PanelMap/PositionUserIcon").transform.childCount);
        // Button #1 opens Episode_2. It shows the friend at level 48 on ball 2 and no user frame,
        // because level 23 is on episode 1.
        Tap(Menu + "PanelMap/PostionEpisodeButton/EpisodeButton(Clone)#1/ButtonEpisode");
        Assert.Equal("Episode_2", LobbyManager.Instance.ObjEpisodeMap.name);
        Assert.Equal(Balls()[2].transform.localPosition + new Vector3(59, -56, 0), Frames("ProfileFrameFriend").Single().localPosition);
        Assert.Equal(48, Balls()[2].LevelNo);
        Assert.False(Frames("ProfileFrameUser").Single().gameObject.activeSelf);
        // With only 2 episodes playable, button #2 opens the info popup instead of a map.
        ServerDataTable.PlayableEpisodeMax = 2;
        Tap(Menu + "ToggleMap");
        Tap(Menu + "PanelMap/PostionEpisodeButton/EpisodeButton(Clone)#2/ButtonEpisode");
        Assert.Equal(PopupType.PopupCommonInfo, TopPopup);
    }

    [Fact]
    public void TheMapPanelRebuildsItsIconsOnceEachTimeAndANewLobbyBuildsItAgain()
    {
        Enter();
        CloseAllPopups();
        // Toggling the panel three times must not duplicate the six user icons.
        for (int i = 0; i < 3; i++)
            Tap(Menu + "ToggleMap");
        Assert.Equal(6, Commands.Find(Menu + "PanelMap/PositionUserIcon").transform.childCount);
        // Logging in with only public_profile and rebuilding the lobby twice must still list four
        // episode buttons.
        FB.LogInWithReadPermissions(new[] { "public_profile" }, _ => { });
        Player("scene Lobby");
        CloseAllPopups();
        Tap(Menu + "ToggleMap");
        Player("scene Lobby");
        CloseAllPopups();
        Tap(Menu + "ToggleMap");
        Assert.Equal(4, Commands.Find(Menu + "PanelMap/PostionEpisodeButton").transform.childCount);
    }

    [Fact]
    public void ArrowsSwitchEpisodesAndTheLockedEpisodeShowsComingSoon()
    {
        host.State.Player.level = 40;
        Enter();
        CloseAllPopups();
        // Level 40 with episode 2 locked: Next shows episode 2 with no user frame, cloud 1 only
        // and the Coming Soon button.
        ServerDataTable.LockedEpisodeNum = 2;
        Tap("Lobby/Canvas/EpisodeArrows/ButtonNext");
        Assert.Equal(2, LobbyManager.Instance.CurrentEpisodeMapNo);
        Assert.DoesNotContain(Frames("ProfileFrameUser"), t => t.gameObject.activeInHierarchy);
        Assert.True(Commands.Find(Map + "ComingSoonCloud1").activeSelf);
        Assert.False(Commands.Find(Map + "ComingSoonCloud0").activeSelf);
        Tap(Map + "ButtonComingSoon");
        Assert.Equal(PopupType.PopupComingSoon, TopPopup);
        CloseAllPopups();
        // Next on the locked episode reopens Coming Soon, and Prev returns to episode 1 with the
        // button hidden.
        Tap("Lobby/Canvas/EpisodeArrows/ButtonNext");
        Assert.Equal(PopupType.PopupComingSoon, TopPopup);
        CloseAllPopups();
        Tap("Lobby/Canvas/EpisodeArrows/ButtonPrev");
        Assert.Equal(1, LobbyManager.Instance.CurrentEpisodeMapNo);
        Assert.False(Commands.Find(Map + "ButtonComingSoon").activeSelf);
    }

    [Theory]
    [InlineData(1, true, true, true)]
    [InlineData(3, false, false, false)]
    [InlineData(7, true, true, true)]
    public void TheCloudsFollowLockedStageNumAndOtherValuesLeaveThem(int stage, bool cloud0, bool cloud1, bool button)
    {
        // Visits locked episode 2 at stage 1 first, then episode 3 at the given stage. Stages 1
        // and 7 show both clouds and the button, and stage 3 shows none.
        Enter();
        ServerDataTable.LockedEpisodeNum = 2;
        ServerDataTable.LockedStageNum = 1;
        LobbyManager.Instance.OnNavigationEpisodeButton(2);
        EngineLoop.RunUntilIdle();
        ServerDataTable.LockedEpisodeNum = 3;
        ServerDataTable.LockedStageNum = stage;
        LobbyManager.Instance.OnNavigationEpisodeButton(3);
        EngineLoop.RunUntilIdle();
        Assert.Equal(new[] { cloud0, cloud1, button }, new[] { "ComingSoonCloud0", "ComingSoonCloud1", "ButtonComingSoon" }.Select(n => Commands.Find(Map + n).activeSelf));
    }

    [Fact]
    public void AnEpisodePastTheThirdAsksToDownloadItsBundleElseFallsBackToTheLocalMap()
    {
        // Level 140 lies in episode 4, which is offered as a bundle. Downloading it loads
        // Episode_4 with levels 136 to 165, and a reload doesn't ask again.
        host.State.Player.level = 140;
        LoadScene("Title");
        Assert.True(RunUntil(() => Commands.Find("UIDownloadEpisode(Clone)") != null));
        Assert.Equal("Download ep_4?", Commands.Find("UIDownloadEpisode(Clone)/TextDesc").GetComponent<Text>().text);
        Tap("UIDownloadEpisode(Clone)/ButtonDownload");
        Assert.Equal("Episode_4", LobbyManager.Instance.ObjEpisodeMap.name);
        Assert.Equal(new[] { 136, 165 }, new[] { Balls()[0].LevelNo, Balls().Last().LevelNo });
        Player("scene Lobby");
        Assert.Null(Commands.Find("UIDownloadEpisode(Clone)"));
        Assert.Equal("Episode_4", LobbyManager.Instance.ObjEpisodeMap.name);

        // Cancelling the episode 5 download shows the Episode_2 map while the episode number stays
        // 5.
        LobbyManager.Instance.OnNavigationEpisodeButton(5);
        EngineLoop.RunUntilIdle();
        Tap("UIDownloadEpisode(Clone)/ObjButtonCancel");
        Assert.Equal("Episode_2", LobbyManager.Instance.ObjEpisodeMap.name);
        Assert.Equal(5, LobbyManager.Instance.CurrentEpisodeMapNo);
    }

    [Fact]
    public void AnEpisodesLastLevelFetchesTheNextEpisodeSoItsFirstLevelAsksNothing()
    {
        // Level 135 is the last of episode 3, 3 × 45. Entering there fetches episode 4, so moving
        // to 136 needs no prompt.
        host.State.Player.level = 135;
        EnterLobby();
        PlayerDataManager.Instance.CurrentLevelNo = 136;
        Player("scene Lobby");
        Assert.Null(Commands.Find("UIDownloadEpisode(Clone)"));
        Assert.Equal("Episode_4", LobbyManager.Instance.ObjEpisodeMap.name);
    }

    [Fact]
    public void WithoutTheBundleServerAnEpisodePastTheThirdUsesTheLocalMap()
    {
        // With the host stopped, level 140 gets the local Episode_2 map starting at 136 and no
        // prompt.
        host.Stop();
        PlayerDataManager.Instance.CurrentLevelNo = 140;
        EnterLobby();
        Assert.Null(Commands.Find("UIDownloadEpisode(Clone)"));
        Assert.Equal("Episode_2", LobbyManager.Instance.ObjEpisodeMap.name);
        Assert.Equal(136, Balls()[0].LevelNo);
    }

    [Fact]
    public void TheStoryTellingWitchRunsOverTheMapThenTheStoryPopupOpens()
    {
        Enter();
        CloseAllPopups();
        // While the witch runs over the map, a ball press opens nothing. The story popup follows
        // after 4 seconds.
        Tap("Lobby/Canvas/HostStoryTelling");
        Assert.NotNull(Commands.Find(Map + "Episode_1/ObjLevelBallGroupNormal/LobbyMapWitchAnimation(Clone)"));
        Balls()[3].OnPressButton();
        Assert.Equal(PopupType.PopupNone, TopPopup);
        EngineLoop.RunSeconds(4);
        Assert.Equal(PopupType.PopupStoryTellingMessage, TopPopup);
    }

    [Fact]
    public void TheRatingPopupTellsNewFromUpdateAndWaitsForTheGapTheStartLevelAndARating()
    {
        LobbyManager lobby = Enter();
        CloseAllPopups();
        // The first check shows the new-user rating, and closing it keeps the check silent.
        lobby.CheckRatingPopupConditionAfterStageClear();
        Assert.Equal((PopupType.PopupRating, RatingType.NEW_POPUP), (TopPopup, PopupRating.type));
        Tap("PopupManager/PopupRating/ButtonClose");
        lobby.CheckRatingPopupConditionAfterStageClear();
        Assert.Equal(PopupType.PopupNone, TopPopup);
        // With the tick reset, level 10 is still too early. Level 23 with a first install version
        // of 0.9.0 gives the update rating, and OK stops any later prompt even after another
        // reset.
        PlayerPrefs.SetInt(LobbyManager.LAST_RATING_TICK, 0);
        PlayerDataManager.Instance.CurrentLevelNo = 10;
        lobby.CheckRatingPopupConditionAfterStageClear();
        Assert.Equal(PopupType.PopupNone, TopPopup);
        PlayerDataManager.Instance.CurrentLevelNo = 23;
        PlayerPrefs.SetString("FirstInstalledVersion", "0.9.0");
        lobby.CheckRatingPopupConditionAfterStageClear();
        Assert.Equal((PopupType.PopupRating, RatingType.UPDATE_POPUP), (TopPopup, PopupRating.type));
        Tap("PopupManager/PopupRating/ButtonOK");
        PlayerPrefs.SetInt(LobbyManager.LAST_RATING_TICK, 0);
        lobby.CheckRatingPopupConditionAfterStageClear();
        Assert.Equal(PopupType.PopupNone, TopPopup);
    }

    [Fact]
    public void TheUxTestPutsTheNoticeOnTheFirstActiveIconElseOnARandomActiveOne()
    {
        LobbyManager lobby = Enter();
        ServerDataTable.Instance.EnableLobbyIconUXTest = true;
        Player("scene Lobby");
        lobby = LobbyManager.Instance;
        GameObject[] icons = lobby.listLobbyIcons;
        // On weekends the notice goes to DailyBonusLevel, otherwise to League.
        bool weekend = System.DateTime.UtcNow.DayOfWeek == System.DayOfWeek.Saturday || System.DateTime.UtcNow.DayOfWeek == System.DayOfWeek.Sunday;
        GameObject first = icons[(int)(weekend ? LobbyIconType.DailyBonusLevel : LobbyIconType.League)];
        Assert.True(first.GetComponent<LobbyIcon>() is LobbyIconLeague league ? league.ObjNotice.activeSelf : first.GetComponent<LobbyIconDailyBonusLevel>().ObjNotice.activeSelf);
        // With every icon removed from the test list and League as the only random choice, the
        // notice falls on League.
        lobby.RandomListWhenNoTarget = new[] { LobbyIconType.League };
        foreach (LobbyIconType type in System.Enum.GetValues(typeof(LobbyIconType)))
            lobby.RemoveUXTestIcon(type);
        lobby.LobbyIconUXTest();
        Assert.True(icons[(int)LobbyIconType.League].GetComponent<LobbyIconLeague>().ObjNotice.activeSelf);
    }

    [Fact]
    public void TheLeagueNoticeSetByTheUxTestIsClearedWhenTheIconComesBack()
    {
        LobbyManager lobby = Enter();
        ServerDataTable.Instance.EnableLobbyIconUXTest = true;
        LobbyIconLeague league = lobby.listLobbyIcons[(int)LobbyIconType.League].GetComponent<LobbyIconLeague>();
        // Hiding and showing the icon, plus one frame, must clear a notice the UX test set.
        league.SetOnNoticeAndAnimation();
        league.gameObject.SetActive(false);
        league.gameObject.SetActive(true);
        EngineLoop.Step();
        Assert.False(league.ObjNotice.activeSelf);
    }

    [Fact]
    public void StepSpinShowsItsIconOpensOnceADayUnderTheCloseLimitAndTheUpdateBanner()
    {
        host.State.Player.level = 8;
        host.State.OccOpen = host.State.OccClose = 0;
        LobbyManager lobby = Enter();
        // Level 8 without the event opens the step-spin reward on entry. Closing it with an old
        // version counted gives a close count of 1 and shows the update banner.
        Assert.Equal(PopupType.PopupEventStepSpinReward, TopPopup);
        UIManager.Instance.VersionChecker.CurrentVersionState = MarketVersionChecker.VersionState.OldVersion;
        Tap("PopupManager/PopupEventStepSpinReward/ButtonClose");
        Assert.Equal(1, PlayerDataManager.Instance.stepSpinCloseCount);
        Assert.NotNull(Commands.Find("BannerManager/BannerUpdate"));
        // Three closes stop the automatic popup, and so does a spin recorded today, which also
        // swaps the icon to its wait sprite.
        PlayerDataManager.Instance.stepSpinCloseCount = 3;
        lobby.OpenStepSpinPopupAuto();
        Assert.Equal(PopupType.PopupNone, TopPopup);
        PlayerDataManager.Instance.stepSpinCloseCount = 0;
        PlayerDataManager.Instance.RecordStepSpin();
        lobby.SetStepSpinImage();
        lobby.OpenStepSpinPopupAuto();
        Assert.Equal(PopupType.PopupNone, TopPopup);
        Assert.Equal("SpriteSpinWait", lobby.listLobbyIcons[(int)LobbyIconType.StepSpin].GetComponent<LobbyIconStepSpin>().ImageStepSpin.sprite.name);
    }

    [Fact]
    public void DecorationsPlayAClickAnimationThenComeBackAndSpawnAnEffectForItsTime()
    {
        Enter();
        // Tapping swaps the tree for its shake object for about 2.5 seconds. The bird spawns a fly
        // effect that is gone after 1 second.
        Tap(Map + "Episode_1/Tree");
        Assert.False(Commands.Find(Map + "Episode_1/Tree").activeSelf);
        Assert.True(Commands.Find(Map + "Episode_1/TreeShake").activeSelf);
        EngineLoop.RunSeconds(2.5f);
        Assert.True(Commands.Find(Map + "Episode_1/Tree").activeSelf);
        Tap(Map + "Episode_1/Bird");
        Assert.NotNull(Commands.Find(Map + "Episode_1/Bird/createPosition/BirdFly(Clone)"));
        EngineLoop.RunSeconds(1);
        Assert.Null(Commands.Find(Map + "Episode_1/Bird/createPosition/BirdFly(Clone)"));
    }

    [Fact]
    public void AClickAnimationWithoutAnAnimatorLeavesTheDecorationShownAndHidesTheClickAfterItsPlayTime()
    {
        Enter();
        // Without an Animator the tree stays shown. The shake object hides after particlePlayTime,
        // set here to 3 seconds.
        Object.DestroyImmediate(Commands.Find(Map + "Episode_1/TreeShake").GetComponent<Animator>());
        Commands.Find(Map + "Episode_1/Tree").GetComponent<LobbyClickAnimation>().particlePlayTime = 3;
        Tap(Map + "Episode_1/Tree");
        Assert.True(Commands.Find(Map + "Episode_1/Tree").activeSelf);
        Assert.True(Commands.Find(Map + "Episode_1/TreeShake").activeSelf);
        EngineLoop.RunSeconds(3);
        Assert.False(Commands.Find(Map + "Episode_1/TreeShake").activeSelf);
    }

    [Fact]
    public void ADraggedScrollViewPlaysTheScrollSoundAndTheLabelsFollowThePlayer()
    {
        host.State.LeagueCookie = 40;
        Enter();
        CloseAllPopups();
        Tap(Menu + "ToggleMap");
        // Dragging the panel's scroll view plays the Scroll sound, which stops within 6 seconds.
        Tap(Menu + "PanelMap/scrollRect 0");
        Assert.Contains(SoundManager.Instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "Scroll");
        EngineLoop.RunSeconds(6);
        Assert.DoesNotContain(SoundManager.Instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "Scroll");
        // One frame after the change, the coin label reads 1234 as "1,234", and the cookie label
        // shows the seeded 40.
        PlayerDataManager.Instance.SetCoin(1234);
        EngineLoop.Step();
        Assert.Equal("1,234", Commands.Find("Lobby/Canvas/TextCoin").GetComponent<Text>().text);
        Assert.Equal("40", Commands.Find("Lobby/Canvas/Cookie/cookieCurrencyText").GetComponent<Text>().text);
    }
}

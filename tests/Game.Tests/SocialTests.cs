/*
 * Checks sign-in, friend permission, the lobby's right sub-menu, the message inbox, the friend
 * ranking, the league, the level-result league list and received help, all against the game server
 * host that ServerGameTest provides. Each test prepares host.State (player, friends, inbox,
 * league), enters the lobby signed in or not, and reads the text shown in the UI through Texts or
 * Player("show"). Some tests also check what the server kept, such as removed inbox messages, the
 * time a life was sent, or a cleared help level.
 */
using System;
using System.Linq;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SocialTests : ServerGameTest
{
    /// <summary>
    /// The menu path prefixes build the message and ranking row paths, so each row path starts
    /// under the dynamic scroll content.
    /// </summary>
    const string Menu = "Lobby/Canvas/RightSubMenu/";
    const string Messages = Menu + "PanelMessage/dynamicScrollRect/Content/";
    const string Ranking = Menu + "PanelRanking/dynamicScrollRect/Content/";

    public SocialTests()
    {
        // Blanked so that entering the lobby does not open the CS reward or received-help popups.
        // The help test sets help_gid again itself.
        host.State.Player.notice_text = "";
        host.State.Player.help_gid = 0;
    }

    /// <summary>Title → Lobby as the player starts, signed in first with the permissions given.</summary>
    static void EnterLobbySignedIn(params string[] permissions)
    {
        // The callback is ignored; the permissions given decide whether the friend-related UI is
        // shown.
        FB.LogInWithReadPermissions(permissions, _ => { });
        EnterLobby();
    }

    static void CloseDownTo(PopupType type)
    {
        // Closes whichever popup comes first in the hierarchy until the wanted type is on top. The
        // Step afterwards lets the closes take effect.
        while (TopPopup != type)
            PopupManager.Instance.Close(PopupManager.Instance.GetComponentsInChildren<Popup>().First());
        EngineLoop.Step();
    }

    static string[] Texts(string path, string field) =>
        Commands.Find(path).GetComponentsInChildren<Transform>().Where(t => t.name == field && t.gameObject.activeInHierarchy)
            .Select(t => t.GetComponent<Text>().text).ToArray();

    void AddFriend(string uid, string name, int stars, int level20Score = 0)
    {
        // Every friend is placed at gid 21. stars[1] sets the star count, and a level 20 score is
        // added only when it is above zero.
        Friend friend = new Friend { uid = uid, name = name, gid = 21 };
        friend.stars[1] = stars;
        if (level20Score > 0)
            friend.scores[20] = level20Score;
        host.State.Friends.Add(friend);
    }

    [Fact]
    public void LoginPopupSignsInThenTheResultPopupClaimsWithTheEffect()
    {
        EnterLobby();
        CloseAllPopups();
        MapData.main = new MapData(23);
        PlayerDataManager.Instance.SetLevelClear(23, 3, 1000);
        LobbyManager.WaitStageClearLobbyEffect = true;
        SceneControlManager.Instance.LoadScene(SceneType.Lobby);
        EngineLoop.RunUntilIdle();
        EngineLoop.RunSeconds(5);
        CloseDownTo(PopupType.PopupInductFacebookLogin);
        // Before sign-in the claim button is hidden; after the login tap, the login button is
        // hidden in its place.
        Assert.Contains("buttonClaim (inactive)", Player("show PopupManager/PopupInductFacebookLogin"));

        Player("tap PopupManager/PopupInductFacebookLogin/buttonLogin");
        CloseDownTo(PopupType.PopupInductFacebookLogin);

        Assert.True(FB.IsLoggedIn);
        Assert.Equal("fb1000", PlayerDataManager.Instance.FbID);
        Assert.Contains("buttonLogin (inactive)", Player("show PopupManager/PopupInductFacebookLogin"));
        Player("tap PopupManager/PopupInductFacebookLogin/buttonClaim");
        Assert.Contains("PrefabGetCoinEffect(Clone)", Player("show PopupManager/PopupInductFacebookLogin/ObjReward"));
        // While the coin effect plays, a second claim tap is refused with input switched off.
        // After 2.5 seconds the popup is gone and the event system is enabled again.
        Assert.Contains("input is off", Player("tap PopupManager/PopupInductFacebookLogin/buttonClaim"));
        EngineLoop.RunSeconds(2.5f);
        Assert.Null(Commands.Find("PopupManager/PopupInductFacebookLogin"));
        Assert.True(UnityEngine.EventSystems.EventSystem.current.enabled);

        // Restarting with another data directory shows no sign-in, and restarting with the
        // original one shows it again, so the sign-in is kept per data directory.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", System.IO.Path.Combine(DataDir, "other"));
        EngineLoop.Reset();
        Assert.False(FacebookManager.Instance.IsLogin);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        EngineLoop.Reset();
        Assert.True(FacebookManager.Instance.IsLogin);
    }

    [Fact]
    public void FriendPermissionPopupAsksForThePermissionOnlyOnline()
    {
        EnterLobbySignedIn("public_profile");
        CloseDownTo(PopupType.PopupFriendPermission);
        string popup = Player("show PopupManager/PopupFriendPermission");
        Assert.Contains("\"Invite Friends\"", popup);
        Assert.Contains("\"Allow access to your friends list to play with your friends.\"", popup);

        // Offline, OK opens the connection-lost popup and no permission is granted. After that
        // popup is closed and the network is back, the same tap grants the permission and closes
        // the popup.
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.Offline;
        Player("tap PopupManager/PopupFriendPermission/ButtonOK");
        Assert.Equal(PopupType.PopupConnectionLost, TopPopup);
        Assert.False(FacebookManager.Instance.Permission_User_Friends);

        PopupManager.Instance.Close(PopupManager.Instance.GetComponentInChildren<PopupCombination>());
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
        Player("tap PopupManager/PopupFriendPermission/ButtonOK");
        Assert.True(FacebookManager.Instance.Permission_User_Friends);
        Assert.Null(Commands.Find("PopupManager/PopupFriendPermission"));
    }

    [Fact]
    public void SubMenuTogglesSlideTheMenuAndSwitchPanelsWithTheMenuLeftOpen()
    {
        EnterLobby();
        CloseAllPopups();
        UILobbyRightSubMenu menu = LobbyManager.Instance.lobbyRightSubMenu;

        // Waiting one second lets the slide finish before the menu's position is compared with the
        // open position.
        Player("tap " + Menu + "ToggleMessage");
        EngineLoop.RunSeconds(1);
        Assert.Equal(menu.PositionMenuOpen.localPosition.x, menu.transform.localPosition.x);
        Assert.Equal(UILobbyRightSubMenu.SubMenuState.Open, menu.subMenuState);
        Assert.True(menu.ObjPanelList[0].activeSelf);
        Assert.Equal("Message", menu.TextPanelTitle.text);

        // Switching to another toggle changes the panel (index 0 to index 2) while the menu stays
        // open.
        Player("tap " + Menu + "ToggleRanking");
        Assert.False(menu.ObjPanelList[0].activeSelf);
        Assert.True(menu.ObjPanelList[2].activeSelf);
        Assert.Equal("Top ranking", menu.TextPanelTitle.text);
        Assert.Equal(UILobbyRightSubMenu.SubMenuState.Open, menu.subMenuState);

        // Tapping the active toggle again slides the menu closed and hides both the panel and the
        // back blocker.
        Player("tap " + Menu + "ToggleRanking");
        EngineLoop.RunSeconds(1);
        Assert.Equal(menu.PositionMenuClose.localPosition.x, menu.transform.localPosition.x);
        Assert.Equal(UILobbyRightSubMenu.SubMenuState.Close, menu.subMenuState);
        Assert.False(menu.ObjPanelList[2].activeSelf);
        Assert.False(menu.ObjBackBlocking.activeSelf);
    }

    [Fact]
    public void MessagePanelListsTheInboxAndAcceptsLivesAndRewards()
    {
        EnterLobbySignedIn("public_profile", "user_friends");
        CloseAllPopups();
        int lives = PlayerDataManager.Instance.LifeCount, coins = PlayerDataManager.Instance.Coin;

        Player("tap " + Menu + "ToggleMessage");
        // The inbox lists the CS reward first, one row grouping the lives from four friends, and a
        // help request naming the friend and level 20.
        string[] rows = Texts(Messages, "TextMessage");
        Assert.Equal("Reward: cs x25", rows[0]);
        Assert.Contains("Lives from Hansel, Mia, Otto, Lena", rows);
        Assert.Contains("Asks for help: Hansel (20)", rows);

        // The lives row's position is looked up rather than assumed, and the row index is used as
        // the clone suffix in the tap path.
        int life = Array.IndexOf(rows, "Lives from Hansel, Mia, Otto, Lena");
        Player("tap " + Messages + "ItemsLobbyMessage(Clone)#" + life + "/buttonAccept");
        Player("tap " + Messages + "ItemsLobbyMessage(Clone)#0/buttonAccept");

        // Both accepts are applied (+4 lives, +25 coins), and the server drops the rlife and cs
        // messages.
        Assert.Equal(lives + 4, PlayerDataManager.Instance.LifeCount);
        Assert.Equal(coins + 25, PlayerDataManager.Instance.Coin);
        Assert.Contains("buttonAccept (inactive)", Player("show " + Messages + "ItemsLobbyMessage(Clone)#0"));
        Assert.Empty(host.State.Inbox.Where(m => m.type == "rlife" || m.type == "cs"));
    }

    [Fact]
    public void MessageKindsMakeTheirRowsAndLogoutOrNoPermissionShowTheirOwnState()
    {
        // Adds eight life messages with the senders fb300 to fb307, plus one key message.
        for (int i = 0; i < 8; i++)
            host.State.Inbox.Add(new Message { type = "rlife", action = "recv", send_uid = "fb30" + i });
        host.State.Inbox.Add(new Message { type = "key", action = "recv", send_uid = "fb2001" });
        EnterLobby();
        CloseAllPopups();
        Player("tap " + Menu + "ToggleMessage");
        // As a guest, the panel shows the guest login UI and no message rows.
        Assert.True(LobbyManager.Instance.lobbyRightSubMenu.uiLobbyPanelMessage.guestLoginUI.activeSelf);
        Assert.Empty(Texts(Messages, "TextMessage"));

        FB.LogInWithReadPermissions(new[] { "public_profile" }, _ => { });
        // Toggling twice closes the panel and opens it again, so the rows are built for the new
        // sign-in, which has no friend permission and so shows only the permission row.
        Player("tap " + Menu + "ToggleMessage");
        Player("tap " + Menu + "ToggleMessage");
        Assert.Equal(new[] { "Allow access to your friends list to play with your friends." }, Texts(Messages, "TextMessage"));
        Player("tap " + Messages + "ItemsLobbyMessage(Clone)/friendPermissionUI/ButtonPermission");
        Assert.True(FacebookManager.Instance.Permission_User_Friends);

        Player("tap " + Menu + "ToggleMessage");
        Player("tap " + Menu + "ToggleMessage");
        string[] rows = Texts(Messages, "TextMessage");
        // 12 senders of lives make rows of 5, 5 and 2; keys are not shown; every client row has no sender.
        Assert.Equal(3, rows.Count(r => r.StartsWith("Lives from")));
        Assert.Contains("Lives from fb306, fb307", rows);
        Assert.DoesNotContain(rows, r => r.Contains("Karl"));
        Assert.Contains("A lucky letter is waiting for you! ", rows);
        // The expected MessageCount adds one more when UILobbyPanelMessage.showMessageViral is
        // set.
        Assert.Equal(PlayerDataManager.Instance.MessageCount, 1 + 1 + 3 + 2 + 1 + (UILobbyPanelMessage.showMessageViral ? 1 : 0));
    }

    [Fact]
    public void MessageRowsPastTheFirstTwelveShowWhenTheListIsScrolled()
    {
        for (int i = 0; i < 4; i++)
            host.State.Inbox.Add(new Message { mid = 50 + i, type = "cs", action = "claim", send_uid = "cs", item_idx = ItemId.Currency, count = 10 + i });
        for (int i = 0; i < 3; i++)
            host.State.Inbox.Add(new Message { type = "help", action = "help", send_uid = "fb2004", gid = 10 + i, expire = ServerState.Now + 3600 });
        EnterLobbySignedIn("public_profile", "user_friends");
        CloseAllPopups();
        Player("tap " + Menu + "ToggleMessage");
        // Only twelve rows are built at first, although there are more messages than that.
        Assert.Equal(12, Texts(Messages, "TextMessage").Length);
        Assert.True(PlayerDataManager.Instance.MessageCount > 12);

        // Scrolling the list with the argument 0 builds further rows, including the row that asks
        // friends for lives.
        Player("tap " + Menu + "PanelMessage/dynamicScrollRect 0");

        Assert.Contains("Ask your friends for lives! ", Texts(Messages, "TextMessage"));
    }

    [Fact]
    public void RankingPanelRanksFriendsWithThePlayerAndSendsALife()
    {
        AddFriend("fb3001", "Top", 300);
        AddFriend("fb3002", "Low", 1);
        EnterLobbySignedIn("public_profile", "user_friends");
        CloseAllPopups();
        Player("tap " + Menu + "ToggleRanking");

        string[] names = Texts(Ranking, "TextName");
        int[] stars = Texts(Ranking, "starPoint").Select(int.Parse).ToArray();
        // Eight rows: Top, with 300 stars, must come first and Low, with 1 star, last, and the
        // star column must fall from top to bottom.
        Assert.Equal(8, names.Length);
        Assert.Equal("Top", names[0]);
        Assert.Equal("Low", names[7]);
        Assert.Equal(stars.OrderByDescending(s => s), stars);
        // The player's own row, found by the name Gretel, shows TotalStarPoint and has no send
        // button.
        int me = Array.IndexOf(names, "Gretel");
        Assert.Equal(PlayerDataManager.Instance.TotalStarPoint, stars[me]);
        Assert.Contains("buttonSend (inactive)", Player("show " + Ranking + "ItemsLobbyRanking(Clone)#" + me));

        Button send = Commands.Find(Ranking + "ItemsLobbyRanking(Clone)#0/buttonSend").GetComponent<Button>();
        Commands.Tap(send.gameObject);
        // The button is disabled while the send is in flight. Once it is interactable again, the
        // row hides the button and shows a check, and the server records rlife_send_time for
        // fb3001.
        Assert.False(send.interactable);
        Assert.True(RunUntil(() => send.interactable));
        Assert.Contains("buttonSend (inactive)", Player("show " + Ranking + "ItemsLobbyRanking(Clone)#0"));
        Assert.Contains("Img_Check\n", Player("show " + Ranking + "ItemsLobbyRanking(Clone)#0"));
        Assert.True(host.State.Friends.First(f => f.uid == "fb3001").rlife_send_time > 0);
    }

    [Fact]
    public void AFailedSendLeavesTheButtonToTryAgain()
    {
        EnterLobbySignedIn("public_profile", "user_friends");
        CloseAllPopups();
        Player("tap " + Menu + "ToggleRanking");
        // Stopping the host makes the send fail. The test expects no exception and the send button
        // still shown.
        host.Stop();

        Player("tap " + Ranking + "ItemsLobbyRanking(Clone)#0/buttonSend");

        Assert.Null(EngineLoop.LastException);
        Assert.Contains("buttonSend (button)", Player("show " + Ranking + "ItemsLobbyRanking(Clone)#0"));
    }

    [Fact]
    public void LeagueIconShowsRankAndOpensTheRankingOrFetchesTheEndedResult()
    {
        // With LeagueEnd set, the icon shows rank 3 before the tap. The tap fetches the ended
        // result, granting 30 coins and opening the ranking.
        host.State.LeagueEnd = 1;
        EnterLobby();
        CloseAllPopups();
        string icon = "Lobby/Canvas/BottomIcons/IconLeague";
        Assert.Contains("leagueTimeText \"League\"", Player("show " + icon));
        Assert.Contains("leagueRankText \"3\"", Player("show " + icon));
        int coins = PlayerDataManager.Instance.Coin;

        Player("tap " + icon);

        Assert.Equal(PopupType.PopupLeagueRanking, TopPopup);
        Assert.Equal(coins + 30, PlayerDataManager.Instance.Coin);
        Assert.Contains("leagueRankText \"?\"", Player("show " + icon));
        // After the result is fetched, the rank shows "?" and the timer starts at 167 or 168,
        // which allows for the seconds that pass before the read.
        Assert.Matches("leagueTimeText \"16[78]:", Player("show " + icon));
        CloseAllPopups();
        Player("tap " + icon);
        Assert.Equal(PopupType.PopupLeagueRanking, TopPopup);
        // A second tap only opens the ranking; the coins stay at the first gain.
        Assert.Equal(coins + 30, PlayerDataManager.Instance.Coin);
    }

    [Fact]
    public void TheGameStartLeagueListRanksTheLevelWithThePlayerHereAndTheGuestOffer()
    {
        AddFriend("fb3001", "Ace", 3, 9000);
        EnterLobby();
        // A bonus chance of 100 makes the guest ad offer appear. The lobby is reloaded before the
        // level ball is tapped.
        ServerDataTable.Instance.guestBonusChance = 100;
        SceneControlManager.Instance.LoadScene(SceneType.Lobby);
        EngineLoop.RunUntilIdle();
        CloseAllPopups();

        // Ball #19 is used, and the list is expected to rank by level 20 scores.
        Player("tap Lobby/Canvas/MapScroll/Map/Episode_1/ObjLevelBallGroupNormal/LevelBall(Clone)#19");

        string list = "PopupManager/PopupGameStart/ViewLeagueList/";
        string[] names = Texts(list, "TextName");
        Assert.Equal(new[] { "Pete", "Ace", "HERE", "Andrew" }, names.Take(4));
        Assert.Equal(new[] { "10000", "9000", "5000", "5000" }, Texts(list, "TextScore").Take(4));
        // The rank numbers must run 1, 2, 3 and so on down the list, with no gaps, including the
        // rows with equal scores.
        Assert.Equal(Enumerable.Range(1, names.Length).Select(i => i.ToString()), Texts(list, "TextRankNo"));
        Assert.Contains("guestAdsCountText \"30:00\"", Player("show " + list + "guestAdsUI"));
        Assert.Contains("guestLoginUI (inactive)", Player("show " + list.TrimEnd('/')));
    }

    [Fact]
    public void ReceivedHelpNamesTheFriendThenClearsTheFlag()
    {
        host.State.Player.help_gid = 22;
        host.State.Player.help_f_uid = "fb2002";
        EnterLobbySignedIn("public_profile", "user_friends");

        // The popup names the helping friend fb2002 as Mia. The server's help_gid is cleared, and
        // the client keeps no helped level.
        Assert.Contains("\"Mia helped you clear the level!\"", Player("show PopupManager/PopupRecvGetHelp"));
        Assert.True(RunUntil(() => host.State.Player.help_gid == 0));
        Assert.Null(PlayerDataManager.Instance.recvFriendHelpLevel);
    }

    [Fact]
    public void ALevelsEndOpensItsResultThatAsksTheRatingAndThanksByTheKeptSignInsNameOrItsRetryWithTheInviteAndNoQuestion()
    {
        // Starting from level 20 with no stars, the clear is the first result for this level.
        host.State.Player.level = 20;
        host.State.Player.stars.Clear();
        EnterLobbySignedIn("public_profile");
        CloseAllPopups();
        MapData.main = new MapData(20);
        SceneControlManager.Instance.LoadScene(SceneType.Game);
        EngineLoop.Step();
        string result = "PopupManager/PopupGameStart/";
        // A 2-star clear with a score of 1500 opens the result, and rating Yes thanks the
        // signed-in name "Player".
        Player("tap GameResult/ButtonClear 2 1500");
        string popup = Player("show " + result);
        Assert.Contains("TextLevel \"Level 20\"", popup);
        Assert.Contains("ObjStars2 (inactive)", popup);
        Player("tap " + result + "ViewLeagueList/levelRatingUI/levelRatingSubMainUI/ButtonYes");
        Assert.Contains("\"Thank you for your answer, Player!\"", Player("show " + result + "ViewLeagueList/levelRatingUI"));
        Player("tap " + result + "ButtonClose");
        // Closing logs the answered rating with its star count and opens the random box.
        Assert.Contains("log: [analytics] LevelRatingConversionRate level=20, answered=True, star=2", Debug.History);
        Assert.Equal(PopupType.PopupGacha, TopPopup);

        CloseAllPopups();
        MapData.main = new MapData(20);
        SceneControlManager.Instance.LoadScene(SceneType.Game);
        EngineLoop.Step();
        // A fail opens the retry type of the popup with the rating hidden. Invite opens the invite
        // popup.
        Player("tap GameResult/ButtonFail");
        Assert.Equal(PopupGameStart.PoupGameStartType.GameRetry, Commands.Find(result).GetComponent<PopupGameStart>().m_Type);
        Assert.Contains("levelRatingUI (inactive)", Player("show " + result + "ViewLeagueList"));
        Player("tap " + result + "ViewLeagueList/ButtonInvite");
        Assert.Equal(PopupType.PopupInviteFriends, TopPopup);
        Player("tap PopupManager/PopupInviteFriends/ObjCloseButton");
        Player("tap " + result + "ButtonClose");
        Assert.Equal("Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // After the retry result is closed back to the lobby, no unanswered rating has been
        // logged.
        Assert.DoesNotContain("answered=False", Debug.History);
    }
}

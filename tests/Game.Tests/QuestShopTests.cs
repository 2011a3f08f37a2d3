/*
 * Drives quests, the fortune cookie, the life shop, the random box, the CS reward and the step
 * spin tutorial through scenes, taps and the server host, then checks coins, lives, quest
 * progress, saved prefs and analytics log lines. Tests that reach the server call StartServer
 * first; the others run with host left null. GiveQuests writes quest state straight into
 * QuestManager and saves it, so later steps start from known progress. ClearLevel23 leads into the
 * random box. Several tests restart the engine with EngineLoop.Reset and then reload, to check
 * what was saved.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Fortune cookie and quests, life shop, random box, CS reward and coin spin tutorial, and the rules they rest
/// on.
/// </summary>
public class QuestShopTests : GameTest
{
    /// <summary>
    /// Set only by StartServer, so it stays null in tests that never talk to a server.
    /// </summary>
    GameServerHost host;

    public override void Dispose()
    {
        // The null-conditional call lets tests without a server share this teardown; the host is
        // stopped before the base cleanup runs.
        host?.Stop();
        base.Dispose();
    }

    PlayerDataManager Me => PlayerDataManager.Instance;
    QuestManager Quests => QuestManager.Instance;

    void StartServer()
    {
        // The client is then pointed at this host's URL, so every request in the test reaches it.
        host = GameServerHost.Start(0);
        GlobalSetting.ServerUrl = host.Url;
    }

    /// <summary>Saved quests (table id, progress) as the fortune cookie would have left them.</summary>
    void GiveQuests(params (int id, int progress)[] quests)
    {
        // Each tuple becomes a QuestUserData built from its table row, which must exist or the
        // dictionary lookup throws, with progressNum set by hand. The new list replaces the old
        // one completely.
        Quests.m_QuestUserData = quests.Select(q => new QuestUserData(ServerDataTable.Instance.m_dicTableQuest[q.id]) { progressNum = q.progress }).ToList();
        // Saving here is what lets tests that call EngineLoop.Reset and LoadData find these quests
        // again.
        Quests.SaveData();
    }

    /// <summary>Clears level 23 with 3 stars and, unless toTheBox is false, closes its result popup for the random box.</summary>
    void ClearLevel23(bool toTheBox = true)
    {
        // The level has to be set before the Game scene loads, and the single Step lets the scene
        // come up before GameResult is tapped.
        MapData.main = new MapData(23);
        SceneControlManager.Instance.LoadScene(SceneType.Game);
        EngineLoop.Step();
        // The tap passes a star count of 3 and a score of 1000. Closing the result popup
        // afterwards is what opens PopupGacha in the random box tests.
        Player("tap GameResult/ButtonClear 3 1000");
        if (toTheBox)
            Player("tap PopupManager/PopupGameStart/ButtonClose");
    }

    /// <summary>The Lobby scene alone, after its entry popups.</summary>
    static void OpenLobby()
    {
        LoadScene("Lobby");
        // One second of engine time lets the lobby's entry popups run before the test starts
        // tapping.
        EngineLoop.RunSeconds(1);
    }

    static string Show(string path) => Commands.Show(path);

    [Fact]
    public void TheCookieCracksIntoAFortuneAndListsTheDrawnQuestsRowByRow()
    {
        // At level 23 the cookie is offered on entering the lobby, and the eight seconds that
        // follow the claim let its reveal finish before the text is read.
        Me.CurrentLevelNo = 23;
        EnterLobby();
        Player("tap PopupManager/PopupFortuneCookie/claim");
        EngineLoop.RunSeconds(8);

        string popup = Show("PopupManager/PopupFortuneCookie");
        PopupFortuneCookie cookie = Commands.Find("PopupManager/PopupFortuneCookie").GetComponent<PopupFortuneCookie>();
        // The shown fortune must be the language entry picked by the popup's own fortuneIndex, so
        // the check holds whichever fortune was drawn.
        Assert.Contains("fortuneContent \"" + ServerDataTable.Instance.GetLangValue("Popup_FortuneCookie_Content_" + cookie.fortuneIndex) + "\"", popup);
        Assert.Equal(3, Quests.m_QuestUserData.Count);
        // Three quests with three distinct types means the draw never gave two quests of the same
        // type.
        Assert.Equal(3, Quests.m_QuestUserData.Select(q => q.questType).Distinct().Count());
        // Each fresh quest must appear at zero progress against its clearNum, for example "0 / 20"
        // for a quest with clearNum 20.
        foreach (QuestUserData quest in Quests.m_QuestUserData)
            Assert.Contains("TextProgress \"0 / " + quest.clearNum + "\"", popup);
        Assert.Contains("TextQuestAllClearRewardCount \"x30\"", popup);

        Player("tap PopupManager/PopupFortuneCookie/ObjButtonChallenge");
        // Only the most recent analytics line is checked, so earlier analytics from the lobby do
        // not matter.
        Assert.Equal("log: [analytics] QuestAccept button=ACCEPT", Debug.History.Last(l => l.Contains("[analytics]")));
        Assert.DoesNotContain("PopupFortuneCookie", Show("PopupManager"));
    }

    [Fact]
    public void FortuneCookieCancelIsLoggedAndClosesThePopup()
    {
        // Opens the cookie popup directly, without entering the lobby, so the cancel path is
        // tested on its own.
        PopupManager.Instance.Open(PopupType.PopupFortuneCookie, false, null, null, null, false, false, false, false, true);
        EngineLoop.Step();

        Player("tap PopupManager/PopupFortuneCookie/ObjButtonClose");

        Assert.Equal("log: [analytics] QuestAccept button=CANCEL", Debug.History.Last(l => l.Contains("[analytics]")));
        Assert.Equal(PopupType.PopupNone, TopPopup);
    }

    [Fact]
    public void ADrawTakesOneQuestPerTypeFromTheRowsInUseAtThePlayersEpisode()
    {
        var table = ServerDataTable.Instance.m_dicTableQuest;
        table.Clear();
        // Each row is id, category, clear_type, is_use. Row 5 is the only row with is_use 0, and
        // row 6 is the only row with restriction 2. Category 1 therefore keeps rows 1 and 2,
        // category 2 keeps rows 3 and 4, and category 3 is left with nothing, so a draw should
        // produce exactly two quests.
        int[][] rows = { new[] { 1, 1, 1, 1 }, new[] { 2, 1, 1, 1 }, new[] { 3, 2, 1, 1 }, new[] { 4, 2, 1, 1 }, new[] { 5, 3, 1, 0 }, new[] { 6, 3, 3, 1 } };
        foreach (int[] r in rows)
            table[r[0]] = new PacketDataSpecQuest { id = r[0], category = r[1], clear_type = r[2], is_use = r[3], restriction = r[0] == 6 ? 2 : 1, clear_num = 1 };

        // Drawing twenty times makes a draw that picked an excluded row, or two rows of one
        // category, very unlikely to slip through by chance.
        for (int i = 0; i < 20; i++)
        {
            Quests.GenerateQuests();
            // The types are sorted before comparing because the order of the draw is random.
            Assert.Equal(new[] { QuestType.ClearCandyRed, QuestType.ClearGameModeCollect }, Quests.m_QuestUserData.Select(q => q.questType).OrderBy(t => t));
        }
    }

    [Fact]
    public void TheDailyDrawCountRestartsOnAnotherDateWithTheSameDayOfMonth()
    {
        // Exactly one year earlier usually falls on the same day of the month. A reset that
        // compared only the day number would then keep the old count of 2 and end at 3 rather than
        // 1.
        ObscuredPrefs.SetInt("LastQuestDay", Utils.ConvertToTimestamp(DateTime.Now.AddYears(-1)));
        ObscuredPrefs.SetInt("DayRecvQuestCount", 2);
        Quests.GenerateQuests();
        Assert.Equal(1, Quests.GetHowMayTimesInADayRecvQuest());
    }

    [Fact]
    public void ALevelClearMovesItsQuestsShowsTheBannerAndTheProgressOutlivesARestart()
    {
        // Quest 5 starts at 2 and quest 6 at 0. One 3-star clear is expected to move one quest to
        // "3 / 3" and another to "1 / 5", and to leave a third at "0 / 20".
        GiveQuests((5, 2), (6, 0), (1, 0));
        ClearLevel23(false);

        // The banner shows the quest that has just been completed.
        Assert.Contains("TextMessage \"3 / 3\"", Show("BannerManager"));

        // Restarting the engine and reloading the quests checks that the progress was saved, not
        // just held in memory.
        EngineLoop.Reset();
        Quests.LoadData();
        OpenLobby();
        Player("tap IconQuest");
        string list = Show("PopupManager/PopupQuestList");
        Assert.Contains("TextProgress \"3 / 3\"", list);
        Assert.Contains("TextProgress \"1 / 5\"", list);
        Assert.Contains("TextProgress \"0 / 20\"", list);
        // One quest done out of three gives 1/3, which is shown rounded as 0.333.
        Assert.Contains("TotalProgress value=0.333", list);
    }

    [Fact]
    public void ProgressCountsUpAFailRestartsItAndACompletedQuestStaysDone()
    {
        GiveQuests((5, 0), (6, 4));
        // Two consecutive-clear events take quest 5 from 0 to 2. sequenceWinCount is set to match,
        // so the fail that follows has a streak to reset.
        Quests.Process(QuestType.ClearLevelContinuosClear);
        Quests.Process(QuestType.ClearLevelContinuosClear);
        PlayerDataManager.sequenceWinCount = 2;
        Assert.Equal(2, Quests.m_QuestUserData[0].progressNum);
        LoadScene("Game");
        // A failed level resets both the streak quest's progress and the win counter to zero.
        Player("tap GameResult/ButtonFail");
        Assert.Equal(0, Quests.m_QuestUserData[0].progressNum);
        Assert.Equal(0, PlayerDataManager.sequenceWinCount);

        // Quest 6 starts at 4 of 5. The first event completes it, and the two calls after it,
        // including the one passing true, must leave it at 5 and add no second completion log.
        Quests.Process(QuestType.ClearLevel1Star);
        Quests.Process(QuestType.ClearLevel1Star, true);
        Quests.Process(QuestType.ClearLevel1Star);
        Assert.Equal(5, Quests.m_QuestUserData[1].progressNum);
        Assert.Single(Debug.History, "log: [analytics] QuestClearSingle quest=6");
    }

    [Fact]
    public void TheAllClearRewardIsGivenOnceAndTheResetCountsThisWeeksDraws()
    {
        // Both quests start complete (3/3 and 5/5). With coins at 0, every coin change below can
        // be read directly: +30 for the all-clear reward, then +20 for the claim.
        GiveQuests((5, 3), (6, 5));
        Me.SetCoin(0);
        OpenLobby();
        Player("tap IconQuest");
        Player("tap PopupManager/PopupQuestList/ButtonAllClear");
        Assert.Equal(30, Me.Coin);
        // A second tap on the all-clear button is refused as not interactable, and the coins stay
        // at 30.
        Assert.Equal("ButtonAllClear: not interactable\n", Player("tap PopupManager/PopupQuestList/ButtonAllClear"));
        Assert.Equal(30, Me.Coin);
        Player("tap PopupManager/PopupQuestList/ButtonClaim");
        Assert.Equal(50, Me.Coin);
        Assert.True(Quests.CheckRefreshQuest());
        // The two OK taps close the two reward popups the claims opened, so the reset button
        // underneath can be reached.
        Player("tap PopupManager/PopupRewardItems/ButtonOK");
        Player("tap PopupManager/PopupRewardItems/ButtonOK");

        // Two resets in a row are expected to log times_in_week=2, counted within the same week.
        Player("tap PopupManager/PopupQuestList/ButtonReset");
        Player("tap PopupManager/PopupQuestList/ButtonReset");
        Assert.Contains(Debug.History, line => line.StartsWith("log: [analytics] QuestClaimAgain times_in_week=2,"));
        Assert.Contains("ButtonAllClear (button) (disabled)", Show("PopupManager/PopupQuestList"));
        // After the reset the list holds three new quests, all at zero progress.
        Assert.Equal(3, Quests.m_QuestUserData.Count(q => q.progressNum == 0));
    }

    [Fact]
    public void TheWeeklyResetCountRestartsInANewWeekOnTheSameWeekday()
    {
        // Six days, 23 hours and 59 minutes ago falls in the previous week on the same weekday.
        // Counting elapsed days alone would keep the old count of 4, while a calendar-week check
        // starts the count again at 1.
        ObscuredPrefs.SetInt(LocalDataString.GetString(StringIndex.LastResetQuestCountTime), Utils.ConvertToTimestamp(DateTime.UtcNow.AddDays(-7).AddMinutes(1)));
        ObscuredPrefs.SetInt(LocalDataString.GetString(StringIndex.HowManyTimesInAWeekResetQuest), 4);
        Quests.ResetQuest();
        Assert.Equal(1, ObscuredPrefs.GetInt(LocalDataString.GetString(StringIndex.HowManyTimesInAWeekResetQuest), 0));
    }

    [Fact]
    public void AnEmptiedQuestListStaysEmptyAfterARestart()
    {
        GiveQuests((1, 5));
        // Emptying the quest table makes GenerateQuests produce no quests. The restart then checks
        // that this empty list is what was saved.
        ServerDataTable.Instance.m_dicTableQuest.Clear();
        Quests.GenerateQuests();

        EngineLoop.Reset();
        Quests.LoadData();
        Assert.Empty(Quests.m_QuestUserData);
    }

    [Fact]
    public void AQuestsTwoRewardsReachTheServerAtOnceSoALifePurchaseInTheSameVisitAndARestartCountBothOnce()
    {
        StartServer();
        // A blank notice text and a help level of 0 keep the CS reward and received-help popups
        // from opening on lobby entry.
        host.State.Player.notice_text = "";
        host.State.Player.help_gid = 0;
        GiveQuests((4, 3));
        EnterLobby();
        // Setting the row's second reward to Currency is what makes the claim send two rewards to
        // the server in one request.
        ServerDataTable.Instance.m_dicTableQuest[4].reward_2 = (int)ServerItemIndex.Currency;
        Player("tap IconQuest");
        Player("tap PopupManager/PopupQuestList/ButtonClaim");
        Player("tap PopupManager/PopupRewardItems/ButtonOK");
        Player("tap PopupManager/PopupQuestList/ButtonClose");
        Player("tap Lobby/Canvas/IconLife");
        Player("tap PopupManager/PopupShopLife2/ButtonPurchaseByCoin");
        EngineLoop.RunSeconds(3);
        // 120 starting coins plus the two quest rewards of 10 and 15, minus the 24-coin life
        // price, gives 121.
        Assert.Equal(120 + 10 + 15 - 24, Me.Coin);

        EngineLoop.Reset();
        EnterLobby();
        // After a restart, both the client and the server must show 121, so neither the rewards
        // nor the purchase was applied twice.
        Assert.Equal(121, Me.Coin);
        Assert.Equal(121, host.State.Player.coin);
    }

    [Fact]
    public void LivesAreBoughtWithCoinsThroughTheServerAndTheUnpaidMoneyPackFails()
    {
        StartServer();
        EnterLobby();
        Player("tap Lobby/Canvas/IconLife");
        string shop = Show("PopupManager/PopupShopLife2");
        Assert.Contains("textNeedNumOfCoin \"24\"", shop);
        Assert.Contains("textNeedNumOfLife0 \"3 Lives\"", shop);
        Assert.Contains("PackageCost \"$2.99\"", shop);
        // No receipt is prepared for the store, so the cash purchase fails, and neither the coins
        // nor the server's pay_cnt change.
        Player("tap PopupManager/PopupShopLife2/ButtonPurchaseByCash");
        Assert.Contains("PopupInAppPurchaseFailed", Show("PopupManager"));
        Assert.Equal(120, Me.Coin);
        Assert.Equal(0, host.State.Player.pay_cnt);
        Player("tap PopupManager/PopupInAppPurchaseFailed/ObjCloseButton");

        Player("tap PopupManager/PopupShopLife2/ButtonPurchaseByCoin");
        EngineLoop.RunSeconds(3);

        // 120 − 24 = 96 on both the client and the server.
        Assert.Equal(96, Me.Coin);
        Assert.Equal(96, host.State.Player.coin);
        Assert.Equal(5, Me.LifeCount);
        Assert.DoesNotContain("PopupShopLife2", Show("PopupManager"));
    }

    [Fact]
    public void APaidMoneyPackShowsTheCoinsItBroughtOnce()
    {
        StartServer();
        EnterLobby();
        // The receipt is marked paid on the server before the tap, so the pack is credited: 120 +
        // 50 = 170.
        FakeStore.NextPurchaseReceipt = "r1";
        host.MarkPaid("r1");
        Player("tap Lobby/Canvas/IconLife");
        Commands.Tap("PopupManager/PopupShopLife2/ButtonPurchaseByCash");

        // The tap is made without waiting, and the loop then runs until the coin effect appears.
        Assert.True(RunUntil(() => Show("PopupManager").Contains("GetCoinEffect")));
        Assert.Contains("GetCoinEffect \"+50\"", Show("PopupManager"));
        Assert.Equal(170, Me.Coin);
    }

    [Fact]
    public void WithoutTheLifePackageTheLifeShopClosesInsteadOfThrowing()
    {
        // Removing package 2 from the table makes the life shop have nothing to show. The test
        // expects no exception and no open shop.
        ServerDataTable.Instance.m_dicTablePackage.Remove(2);
        OpenLobby();
        Player("tap Lobby/Canvas/IconLife");
        Assert.Null(EngineLoop.LastException);
        Assert.DoesNotContain("PopupShopLife2", Show("PopupManager"));
    }

    [Fact]
    public void TheRandomBoxGivesAFreePickThenSellsAnotherForCoins()
    {
        StartServer();
        Me.SetCoin(120);
        ClearLevel23();
        // Slot 10 of the box shows a 20-coin reward. The free pick then takes coins from 120 to
        // 140 on both the client and the server.
        Assert.Contains("Count \"x20\"", Show("PopupManager/PopupGacha/Rewards10"));

        Player("tap PopupManager/PopupGacha/ButtonsSelect0");
        EngineLoop.RunSeconds(3);
        Assert.Equal(140, Me.Coin);
        Assert.Equal(140, host.State.Player.coin);

        // A second pick is bought for 15 coins, taking 140 to 125, and two boxes are left.
        Player("tap PopupManager/PopupGacha/ButtonsPurchase1");
        EngineLoop.RunSeconds(3);
        Assert.Equal(125, Me.Coin);
        Assert.Contains("ObjRestBoxes2\n", Show("PopupManager/PopupGacha"));

        Player("tap PopupManager/PopupGacha/ExitButton");
        EngineLoop.RunSeconds(4);
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);

        // A later clear gives a fresh free pick: 125 + 20 = 145.
        ClearLevel23();
        Player("tap PopupManager/PopupGacha/ButtonsSelect0");
        EngineLoop.RunSeconds(3);
        Assert.Equal(145, Me.Coin);
        Player("tap PopupManager/PopupGacha/ExitButton");
        EngineLoop.RunSeconds(4);
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WithoutTheNetworkTheRandomBoxTurnsACoinPickIntoMileage()
    {
        // With the network marked offline, the coin pick is stored as one Mileage item in
        // PlayerPrefs, and the coins stay at 0.
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.Offline;
        ClearLevel23();
        Player("tap PopupManager/PopupGacha/ButtonsSelect0");
        EngineLoop.RunSeconds(3);

        Assert.Contains("Icon [Mileage]", Show("PopupManager/PopupGacha/Rewards10"));
        Assert.Equal(1, PlayerPrefs.GetInt("Item_" + (int)ServerItemIndex.Mileage));
        Assert.Equal(0, Me.Coin);
    }

    [Fact]
    public void TooFewCoinsSendTheLifeAndTheBoxBuyerToTheCoinShopThenABoughtCoinBoxCountsItsCoinsOnce()
    {
        StartServer();
        // With only 10 coins, both the 24-coin life and the 15-coin box send the player to the
        // coin shop. Lives stay at 2 and the server keeps 10.
        host.State.Player.coin = 10;
        EnterLobby();
        Player("tap Lobby/Canvas/IconLife");
        Player("tap PopupManager/PopupShopLife2/ButtonPurchaseByCoin");
        Assert.Contains("PopupShopCoin", Show("PopupManager"));
        Assert.Equal(2, Me.LifeCount);

        ClearLevel23();
        Player("tap PopupManager/PopupGacha/ButtonsSelect1");
        EngineLoop.RunSeconds(3);
        Player("tap PopupManager/PopupGacha/ButtonsPurchase0");
        Assert.Contains("PopupShopCoin", Show("PopupManager"));
        Assert.Equal(10, host.State.Player.coin);

        // The server and the client are both raised to 30 so the next purchase can go through: 30
        // − 15 + 20 = 35.
        host.State.Player.coin = 30;
        Me.SetCoin(30);
        Player("tap PopupManager/PopupShopCoin/ObjCloseButton");
        Player("tap PopupManager/PopupGacha/ButtonsPurchase0");
        EngineLoop.RunSeconds(3);
        Assert.Equal(30 - 15 + 20, Me.Coin);
    }

    [Fact]
    public void TheCSRewardIsClaimedThroughTheServerAndEveryItemGranted()
    {
        StartServer();
        EnterLobby();
        // The server's notice text is shown as the message of the CS reward popup.
        Assert.Contains("TextMessage \"Sorry for the trouble: here is a gift.\"", Show("PopupManager/PopupCSReward"));

        Player("tap PopupManager/PopupCSReward/ButtonOK");

        string rewards = Show("PopupManager/PopupRewardItems");
        // Every reward item is both listed and granted: coins go from 120 to 150 and lives from 2
        // to 4. The server's notice is cleared so the reward is not offered again.
        Assert.Contains("Icon [Currency]\n    Count \"x30\"", rewards);
        Assert.Contains("Icon [Life]\n    Count \"x2\"", rewards);
        Assert.Equal(150, Me.Coin);
        Assert.Equal(4, Me.LifeCount);
        Assert.Null(host.State.Player.notice_text);
    }

    [Fact]
    public void TheFirstStepSpinPressOpensTheStagedCoinSpinTutorialThenTheStepSpinTutorialWhoseCloseIsNotCounted()
    {
        Me.CurrentLevelNo = 23;
        OpenLobby();
        // The step spin icon is tapped directly from the lobby's icon list, without a path.
        Commands.Tap(LobbyManager.Instance.listLobbyIcons[(int)LobbyIconType.StepSpin]);
        EngineLoop.RunUntilIdle();
        // Read right after the popup opens, only the first stage is shown: arrow1 is active, while
        // gameplay2 and the OK button are still hidden.
        string early = Show("PopupManager/PopupCoinSpinTutorial");
        Assert.Contains("arrow1\n", early);
        Assert.Contains("gameplay2 (inactive)", early);
        Assert.Contains("buttonOk (inactive)", early);

        // After three seconds every stage is visible, including the OK button.
        EngineLoop.RunSeconds(3);
        Assert.DoesNotContain("(inactive)", Show("PopupManager/PopupCoinSpinTutorial"));

        Player("tap PopupManager/PopupCoinSpinTutorial/buttonOk");
        string popups = Show("PopupManager");
        Assert.DoesNotContain("PopupCoinSpinTutorial", popups);
        // OK opens the step spin reward popup with its tutorial object and saves StepSpinTutorial
        // as 1.
        Assert.Contains("PopupEventStepSpinReward\n    ObjTutorial\n", popups);
        Assert.Equal(1, ObscuredPrefs.GetInt("StepSpinTutorial", 0));

        // Closing the tutorial's reward popup leaves stepSpinCloseCount at 0 and clears the
        // isTutorial flag.
        Player("tap PopupManager/PopupEventStepSpinReward/ButtonClose");
        Assert.Equal(0, Me.stepSpinCloseCount);
        Assert.False(PopupStepSpinReward.isTutorial);
    }
}

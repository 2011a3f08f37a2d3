/*
 * Drives the one-coin challenge event, cohort and coin sales, the daily bonus level, buffs,
 * cross-promotion and the coin and life icons end to end against a ServerGameTest host. Each test
 * seeds host.State, which plays the server, and then calls EnterLobby to run the client into the
 * lobby. It then drives the client with Player text commands ("show", "tap", "scene", "wait",
 * "frames", "key") and matches their printed hierarchy, or it calls ContentsEventManager directly.
 * EngineLoop advances frames and time so timers can be checked. The constructor resets the statics
 * and server fields these tests share.
 */
using System;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EventTests : ServerGameTest
{
    /// <summary>
    /// Reads the singleton on every use instead of caching it, so it follows the manager after
    /// EngineLoop.Reset and a new EnterLobby.
    /// </summary>
    ContentsEventManager Events => ContentsEventManager.Instance;

    /// <summary>
    /// xUnit builds a new instance for each fact, so this runs before every test. It clears statics
    /// that outlive a test (MapData.main, the ad-completed flag, QuitRequested). It also returns
    /// the seeded player to no notice, no help request, one payment, no coin sale and no cohort,
    /// which single tests override before EnterLobby.
    /// </summary>
    public EventTests()
    {
        MapData.main = null;
        PopupVideoOneCoin.isAdCompleted = false;
        Application.QuitRequested = false;
        host.State.Player.notice_text = "";
        host.State.Player.help_gid = 0;
        // A pay count of 1 makes the default player a payer. The retry-ad test sets it to 0 to
        // show that the ad is withheld.
        host.State.Player.pay_cnt = 1;
        host.State.CoinSaleEnd = 0;
        host.State.CohortId = 0;
    }

    /// <summary>
    /// Finds the PopupManager child named after the enum value. It returns null when that child is
    /// absent or lacks a T. A non-null result proves only that the popup object exists.
    /// </summary>
    static T Opened<T>(PopupType type) where T : Component
    {
        Transform popup = PopupManager.Instance.transform.Find(type.ToString());
        return popup == null ? null : popup.GetComponent<T>();
    }

    /// <summary>
    /// Closes every popup, opens one, and steps a single frame so the popup's setup runs before its
    /// contents are printed.
    /// </summary>
    static void ShowOnly(PopupType type)
    {
        CloseAllPopups();
        PopupManager.Instance.Open(type);
        EngineLoop.Step();
    }

    [Fact]
    public void InfoOpensTheEventWithItsGidsAndRewardsAndTheIconAndEntranceShowTokens()
    {
        // A fee of 4 is the denominator in "0/4" on the side icon and "0 / 4" on the entrance
        // popup.
        host.State.OccFee = 4;
        EnterLobby();

        Assert.True(Events.IsStartedOneCoinChallengeEvent());
        // Level 1 maps to gid 450001 and the last level, MaxOCCLevelCount, maps to 450005.
        Assert.Equal(450001, Events.GetOCCGid(1));
        Assert.Equal(450005, Events.GetOCCGid(ContentsEventManager.MaxOCCLevelCount));
        // The final reward list holds four entries, and its currency entry is 100.
        Assert.Equal(100, Events.listOCCRewards[(int)ServerItemIndex.Currency]);
        Assert.Equal(4, Events.listOCCRewards.Count);
        string icon = Player("show Lobby/Canvas/SideIcons/IconOneCoinChallenge");
        Assert.Contains("TextOCCToken \"0/4\"", icon);
        // The regex also accepts 71:59:xx because a second may tick between entering and printing
        // the icon.
        Assert.Matches("TextOCCRemainTime \"(72:00:00|71:59:..)\"", icon);
        Assert.Contains("OCCTokenGage value=0.12", icon);

        CloseAllPopups();
        Player("tap Lobby/Canvas/SideIcons/IconOneCoinChallenge");
        string entrance = Player("show PopupManager/PopupOneCoinChallengeEntrance");
        Assert.Contains("TextToken \"0 / 4\"", entrance);
        Assert.Contains("Reward1 [Life]\n      Count \"5\"", entrance);
    }

    [Fact]
    public void ASecondInfoAnswerReplacesTheRewardLists()
    {
        EnterLobby();
        // Changes the first reward's amount on the server to 150 and asks for the info again. The
        // count stays 4 and the mid list stays single, so the answer replaces the lists rather
        // than appending to them.
        host.State.OccRewards[0][1] = 150;
        Events.NetworkOCCInfo();
        EngineLoop.RunUntilIdle();
        Assert.Null(EngineLoop.LastException);
        Assert.Equal(150, Events.listOCCRewards[(int)ServerItemIndex.Currency]);
        Assert.Equal(4, Events.listOCCRewards.Count);
        Assert.Single(Events.listOCCMidRewards);
    }

    [Fact]
    public void TokensUpToTheFeeOpenTheDungeonTheStartPopupSendsTheStartAndAClearMovesToTheNextLevel()
    {
        // With a fee of 2, the first token tap shows a banner "1". A third tap leaves the count at
        // 2, so tokens stop at the fee, and both the finish alarm and the entry check turn true.
        host.State.OccFee = 2;
        EnterLobby();
        Player("scene Game");
        Player("tap OneCoin/ButtonToken");
        Assert.Contains("TextMessage \"1\"", Player("show BannerManager"));
        Player("tap OneCoin/ButtonToken");
        Player("tap OneCoin/ButtonToken");
        Assert.Equal(2, Events.GetOCCTokenCount());
        Assert.True(Events.AlarmFinishGettingToken && Events.CanIEnterDungoen());

        // Entering the challenge scene with an open dungeon puts the caution popup on top first.
        Player("scene OneCoinChallenge");
        Assert.Equal(PopupType.PopupOneCoinChallengeCaution, TopPopup);
        Assert.True(Events.IsOpeningOCCDungeon());
        CloseAllPopups();
        Player("tap OneCoinChallenge/LevelBalls0");
        string start = Player("show PopupManager/PopupOneCoinChallengeStart");
        Assert.Contains("textLevel \"Level 1\"", start);
        Assert.Contains("TextGoal \"Collect the candies!\"", start);
        Assert.Contains("BoosterPrePlusMove (button)", start);
        // Ball 1 stays disabled while level 1 is uncleared.
        Assert.Contains("LevelBalls1 (button) (disabled)", Player("show OneCoinChallenge"));

        // Play sends only gid 450001 to the server and loads Game. No GameResult object exists in
        // this mode, and the OneCoin clear button ends the level instead.
        Player("tap PopupManager/PopupOneCoinChallengeStart/ButtonPlay");
        Assert.Equal(new[] { 450001 }, host.State.OccStarts);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Null(Commands.Find("GameResult"));
        // A clear moves the current level from 1 to 2 and labels ball 0 "Clear!".
        Player("tap OneCoin/ButtonClear");
        Assert.Equal(2, Events.OCCGetCurrentLevel());
        Assert.Contains("OCCTextClear \"Clear!\"", Player("show OneCoinChallenge/LevelBalls0"));
    }

    [Fact]
    public void TheMidRewardComesAtItsLevelAndTheFinalRewardClosesTheEventInTheLobby()
    {
        EnterLobby();
        int coins = PlayerDataManager.Instance.Coin;
        // Clearing levels 1 to 3 pays the mid reward of 10 coins at level 3 and leaves the current
        // level at 4.
        for (int level = 1; level <= 3; level++)
            Events.OCCSuccessProcess(Events.GetOCCGid(level));
        EngineLoop.RunFrames(5);
        Assert.Equal(coins + 10, PlayerDataManager.Instance.Coin);
        Assert.Contains("Reward0 [Currency]\n    Count \"10\"", Player("show PopupManager/PopupOneCoinChallengeReward"));
        Assert.Equal(4, Events.OCCGetCurrentLevel());

        // Levels 4 and 5 add the final 100 coins, for a total of coins + 110. They also activate a
        // buff, mark the event cleared and ended, and open the reward popup without the exit
        // popup.
        Events.OCCSuccessProcess(Events.GetOCCGid(4));
        Events.OCCSuccessProcess(Events.GetOCCGid(5));
        EngineLoop.RunUntilIdle();
        Assert.Equal(coins + 110, PlayerDataManager.Instance.Coin);
        Assert.True(PlayerDataManager.Instance.IsActiveGameBuff());
        Assert.True(Events.DoesClearOneCoinChallenge());
        Assert.False(Events.IsStartedOneCoinChallengeEvent());
        Assert.NotNull(Opened<PopupOneCoinChallengeReward>(PopupType.PopupOneCoinChallengeReward));
        Assert.Null(Opened<Popup>(PopupType.PopupOneCoinChallengeExit));
        Assert.Contains("IconBuffItem (button)", Player("show Lobby/Canvas/SideIcons"));
    }

    [Fact]
    public void ClaimingTheFinalOneCoinRewardEarlyStillBringsTheMusicBack()
    {
        // The flag is set before the lobby loads, so the final reward popup is there on entry.
        // Claiming it after a second and two frames must still leave a looping audio source
        // playing 4 seconds later.
        Events.IsOpeningPopupRewardFinal = true;
        LoadScene("Lobby");
        EngineLoop.RunSeconds(1);
        EngineLoop.RunFrames(2);
        Player("tap PopupManager/PopupOneCoinChallengeReward/ButtonClaim");
        EngineLoop.RunSeconds(4);
        Assert.Contains(SoundManager.Instance.GetComponents<AudioSource>(), s => s.loop && s.isPlaying);
    }

    [Fact]
    public void AFailOffersTheRetryAdOnlyFromLevelFourToAPayerWhoUsedABooster()
    {
        EnterLobby();
        // Three increases from level 1 reach level 4. The retry ad then needs a booster used and a
        // pay count above 0, and each of these is checked in turn.
        for (int level = 1; level <= 3; level++)
            Events.OCCIncreaseCurrentLevel();
        Assert.False(Events.CheckConditionToRetryAd());
        Events.CheckUsingBooster();
        PlayerDataManager.Instance.myInfo.pay_cnt = 0;
        Assert.False(Events.CheckConditionToRetryAd());
        PlayerDataManager.Instance.myInfo.pay_cnt = 1;
        Assert.True(Events.CheckConditionToRetryAd());

        // A fail at level 4 under those conditions opens the video popup. Watching it returns to
        // the challenge scene with the level 4 start popup.
        Events.OCCFailProcess(Events.GetOCCGid(4));
        Assert.Equal(PopupType.PopupVideoOneCoin, TopPopup);
        Player("tap PopupManager/PopupVideoOneCoin/ButtonWatch");
        Player("wait 2");
        Assert.Equal("OneCoinChallenge", SceneManager.GetActiveScene().name);
        Assert.Contains("textLevel \"Level 4\"", Player("show PopupManager/PopupOneCoinChallengeStart"));

        // Right after one ad retry, the condition is false. The next fail at level 4 therefore
        // shows the fail popup with its second effect and drops the current level back to 1.
        Assert.False(Events.CheckConditionToRetryAd());
        Events.OCCFailProcess(Events.GetOCCGid(4));
        Player("wait 1.5");
        Assert.Contains("  ObjsFailEffect2\n", Player("show PopupManager/PopupOneCoinChallengeFail"));
        Assert.Equal(1, Events.OCCGetCurrentLevel());
        // Exiting the fail popup keeps the player in the challenge scene.
        Player("tap PopupManager/PopupOneCoinChallengeFail/ButtonExit");
        Assert.Equal("OneCoinChallenge", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheEventEndingOpensTheExitPopupInTheLobby()
    {
        // The event closes 2 seconds after entry. RunUntil waits up to 5 seconds for the end, and
        // the next lobby load shows the exit popup and hides the icon.
        host.State.OccClose = ServerState.Now + 2;
        EnterLobby();
        Assert.True(Events.IsStartedOneCoinChallengeEvent());
        Assert.True(RunUntil(() => !Events.IsStartedOneCoinChallengeEvent(), 5));
        Player("scene Lobby");
        Assert.NotNull(Opened<PopupOneCoinChallengeExit>(PopupType.PopupOneCoinChallengeExit));
        Assert.Contains("IconOneCoinChallenge (inactive)", Player("show Lobby/Canvas/SideIcons"));
    }

    [Fact]
    public void ANewEventAlreadyEndedRaisesNoExitPopup()
    {
        // An event that closed 10 seconds before entry is simply not started, and it raises no end
        // flag and no exit popup.
        host.State.OccClose = ServerState.Now - 10;
        EnterLobby();
        Assert.False(Events.IsStartedOneCoinChallengeEvent());
        Assert.False(Events.IsOpeningPopupEventEnd);
        Assert.Null(Opened<Popup>(PopupType.PopupOneCoinChallengeExit));
    }

    [Fact]
    public void ANewEventDropsTheOldDungeon()
    {
        // Saved prefs name the previous event id with a dungeon opened 4 hours ago. Entering drops
        // that dungeon and restarts its timer, so the remaining time is within 5 seconds of the
        // full period.
        PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCID), host.State.OccId - 1);
        PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCIsOpeningDungeon), 1);
        PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCLastDungeonOpenTime), Utils.ConvertToTimestamp(DateTime.UtcNow) - 4 * 3600);
        EnterLobby();
        Assert.True(Events.IsStartedOneCoinChallengeEvent());
        Assert.False(Events.IsOpeningOCCDungeon());
        Assert.False(Events.IsOpeningPopupEventEnd);
        Assert.InRange(Events.GetOCCDungeonRemainTime(), host.State.OccDungeonPeriod - 5, host.State.OccDungeonPeriod);
    }

    [Fact]
    public void ARestartInTheSameEventKeepsTheTokensSinceTheLastDungeonAndTheOpenDungeonsLevelCanBeCleared()
    {
        // The saved id matches the running event, so the one saved token survives entry.
        PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCID), host.State.OccId);
        PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCTokenCount), 1);
        PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCLastDungeonOpenTime), Utils.ConvertToTimestamp(DateTime.UtcNow) - 4 * 3600);
        EnterLobby();
        Assert.Equal(1, Events.GetOCCTokenCount());

        // Adds fee − 1 tokens to reach the fee, for example 3 more when the fee is 4, and then
        // opens the dungeon.
        for (int i = 1; i < host.State.OccFee; i++)
            Events.IncreaseOCCToken();
        Events.OpenDungeon();
        // Reset and a new temp box stand for an app restart before the second entry, which must
        // find the dungeon still open.
        EngineLoop.Reset();
        AppEventManager.m_TempBox = new AppEventTempBox();
        EnterLobby();
        Assert.True(Events.IsOpeningOCCDungeon());
        Events.OCCSuccessProcess(Events.GetOCCGid(1));
        Assert.Equal(2, Events.OCCGetCurrentLevel());
    }

    [Fact]
    public void CohortSaleCountsDownThenStaysEndedAndTooFewCoinsRestartItWithTheTimeSync()
    {
        // A 4-second cohort sale starting now opens its popup on entry, and the icon shows
        // 00:00:0x.
        host.State.CohortId = 3;
        host.State.CohortBuyTime = 4;
        host.State.CohortStart = ServerState.Now;
        EnterLobby();
        Assert.NotNull(Opened<PopupCohortSale>(PopupType.PopupCohortSale));
        Assert.Contains("TextCohortSaleRemainTimeSec \"00:00:0", Player("show Lobby/Canvas/SideIcons/IconCohortSale"));
        // The sale ends within 6 seconds and its remaining time stays at 0 afterwards.
        Assert.True(RunUntil(() => !Events.isOnCohortSale, 6));
        Assert.Equal(0, Events.GetCohortSaleRemainTimeSec());

        CloseAllPopups();
        // Buying a life by coin with only 10 coins makes the server record cohort type 2. It
        // restarts the sale at 3 to 4 seconds, puts its popup on top and leaves the coin shop
        // inactive.
        PlayerDataManager.Instance.SetCoin(10);
        Player("tap Lobby/Canvas/IconLife");
        Player("tap PopupManager/PopupShopLife2/ButtonPurchaseByCoin");
        Assert.Equal(2, host.State.CohortType);
        Assert.True(Events.isOnCohortSale);
        Assert.InRange(Events.GetCohortSaleRemainTimeSec(), 3, 4);
        Assert.Equal(PopupType.PopupCohortSale, TopPopup);
        Assert.Contains("PopupShopCoin (inactive)", Player("show PopupManager"));
    }

    [Fact]
    public void CoinSaleShowsTheHighestRateGoesToTheShopAndEndsOnTime()
    {
        host.State.CohortId = 3;
        // A coin sale ends 3 seconds after entry. Its popup opens on entry while no cohort sale
        // runs.
        host.State.CoinSaleEnd = ServerState.Now + 3;
        EnterLobby();
        Assert.NotNull(Opened<PopupCoinSale>(PopupType.PopupCoinSale));
        Assert.False(Events.isOnCohortSale);
        ShowOnly(PopupType.PopupCoinSale);
        Assert.Contains("TextRate \"50%\"", Player("show PopupManager/PopupCoinSale"));
        Player("tap PopupManager/PopupCoinSale/ButtonGoCoinShop");
        Assert.Equal(PopupType.PopupCoinSaleShop, TopPopup);

        Assert.True(Events.IsEnableCoinSale());
        // After the coin sale ends, the lobby hook is free to start the cohort sale.
        Assert.True(RunUntil(() => !Events.IsEnableCoinSale(), 6));
        Events.OnCohortSaleInLobby();
        Assert.True(Events.isOnCohortSale);
    }

    [Fact]
    public void DailyBonusIconNoticeByDaysSinceLastPlayAndTheEndPopupShowsThisWeek()
    {
        // A last play one day ago lights the icon notice and opens the start popup on entry.
        PlayerPrefs.SetInt("DailyBonusLevelTime", Utils.ConvertToTimestamp(DateTime.UtcNow.AddDays(-1)));
        EnterLobby();
        Assert.Contains("IconDailyBonusLevel (button)\n  ObjNotice\n", Player("show Lobby/Canvas/SideIcons/IconDailyBonusLevel"));
        Assert.NotNull(Opened<PopupCombination>(PopupType.PopupDailyBonusLevelStart));

        ShowOnly(PopupType.PopupDailyBonusLevelStart);
        // Playing with 3 puts the effect gingerman on today. Earlier days of the week show level
        // 0, and later days don't.
        Player("tap PopupManager/PopupDailyBonusLevelStart/ButtonPlay 3");
        int today = (int)DateTime.Now.DayOfWeek;
        string end = Player("show PopupManager/PopupDailyBonusLevelEnd");
        Assert.Contains("ObjDayOfWeek" + today + "\n    Gingerman3WithEff(Clone)", end);
        for (int day = 0; day < 7; day++)
            if (day != today)
                Assert.Equal(day < today, end.Contains("ObjDayOfWeek" + day + "\n    GingermanLevel0(Clone)"));

        // Playing again with 2 and reopening the end popup after a reset shows level 1 on today.
        ShowOnly(PopupType.PopupDailyBonusLevelStart);
        Player("tap PopupManager/PopupDailyBonusLevelStart/ButtonPlay 2");
        EngineLoop.Reset();
        ShowOnly(PopupType.PopupDailyBonusLevelEnd);
        Assert.Contains("ObjDayOfWeek" + today + "\n    GingermanLevel1(Clone)", Player("show PopupManager/PopupDailyBonusLevelEnd"));

        // A play or a start in a later week begins the history empty.
        PlayerDataManager.Instance.DailyBonusLevelHistory[(DayOfWeek)((today + 1) % 7)] = 3;
        // With the time set a week back, a play with 1 drops the planted entry for tomorrow and
        // keeps only today.
        PlayerPrefs.SetInt("DailyBonusLevelTime", Utils.ConvertToTimestamp(DateTime.UtcNow.AddDays(-7)));
        ShowOnly(PopupType.PopupDailyBonusLevelStart);
        Player("tap PopupManager/PopupDailyBonusLevelStart/ButtonPlay 1");
        Assert.Equal(new[] { (DayOfWeek)today }, PlayerDataManager.Instance.DailyBonusLevelHistory.Keys);
        // A week-old time alone is enough, after a reset, to empty the history.
        PlayerPrefs.SetInt("DailyBonusLevelTime", Utils.ConvertToTimestamp(DateTime.UtcNow.AddDays(-7)));
        EngineLoop.Reset();
        Assert.Empty(PlayerDataManager.Instance.DailyBonusLevelHistory);

        // With the minimum gap at 2 days, a play one day ago leaves the notice off.
        ServerDataTable.Instance.DailyBonusLevelNotiMinDay = 2;
        PlayerPrefs.SetInt("DailyBonusLevelTime", Utils.ConvertToTimestamp(DateTime.UtcNow.AddDays(-1)));
        Player("scene Lobby");
        Assert.Contains("ObjNotice (inactive)", Player("show Lobby/Canvas/SideIcons/IconDailyBonusLevel"));
    }

    [Fact]
    public void BuffIconShowsTheActiveBuffAndItsTimeAndASecondBuffAddsItsTime()
    {
        EnterLobby();
        Assert.Contains("IconBuffItem (inactive)", Player("show Lobby/Canvas/SideIcons"));
        // Each reward of 30 prints as 30 minutes. The regexes allow a few seconds to pass, and the
        // second reward lifts the timer to one hour.
        PlayerDataManager.Instance.RewardServerItem(ServerItemIndex.BuffRainbowBomb, 30, AppEventManager.ItemEarnedBy.OneCoin);
        Player("frames 2");
        string icon = Player("show Lobby/Canvas/SideIcons/IconBuffItem");
        Assert.Contains("BuffIcon2(Clone)", icon);
        Assert.Matches("TextItemBuffRemainTimeSec \"00:(30:00|29:5)", icon);

        PlayerDataManager.Instance.RewardServerItem(ServerItemIndex.BuffRainbowBomb, 30, AppEventManager.ItemEarnedBy.OneCoin);
        Player("frames 2");
        Assert.Matches("TextItemBuffRemainTimeSec \"(01:00:00|00:59:5)", Player("show Lobby/Canvas/SideIcons/IconBuffItem"));
    }

    [Fact]
    public void CrossPromotionIconPopupAndAppQuitPopup()
    {
        EnterLobby();
        CloseAllPopups();
        // The icon shows the cross-promotion small icon sprite, and tapping it opens the
        // cross-promotion popup.
        Assert.Contains("[CM_SmallIcon]", Player("show Lobby/Canvas/BottomIcons/IconCrossPromotion"));
        Player("tap Lobby/Canvas/BottomIcons/IconCrossPromotion");
        Assert.Equal(PopupType.PopupDorteriaCrossPromotion, TopPopup);

        CloseAllPopups();
        // Escape opens the quit popup. OK logs an OpenURL to the target app and doesn't quit,
        // while Exit sets QuitRequested, which the constructor resets.
        Player("key Escape");
        Assert.Contains("ImageBanner [CM_LageBanner]", Player("show PopupManager/PopupAppQuitCrossPromotion"));
        Player("tap PopupManager/PopupAppQuitCrossPromotion/ButtonOK");
        Assert.Contains("log: OpenURL " + CM_main.instance.TargetAppUrl, Debug.History);
        Assert.False(Application.QuitRequested);
        Player("key Escape");
        Player("tap PopupManager/PopupAppQuitCrossPromotion/ButtonExit");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void CoinAndLifeIconsShowAndTheLifeIconOpensTheLifeShop()
    {
        EnterLobby();
        CloseAllPopups();
        // The coin icon carries a UIEffect child, and the life icon opens the second life shop.
        Assert.Contains("IconCoin\n  UIEffect\n", Player("show Lobby/Canvas/IconCoin"));
        Player("tap Lobby/Canvas/IconLife");
        Assert.Equal(PopupType.PopupShopLife2, TopPopup);
    }
}

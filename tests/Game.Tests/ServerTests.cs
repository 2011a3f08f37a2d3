using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>Each request type through the client's transport to the server stand-in: the answer follows from the
/// request and the server's state.</summary>
public class ServerTests : ServerGameTest
{
    ServerState state => host.State;

    static T Send<T>(Action<Action<T>> request) where T : ResPacketBase
    {
        T answer = null;
        request(res => answer = res);
        EngineLoop.RunUntilIdle();
        Assert.NotNull(answer);
        return answer;
    }

    [Fact]
    public void LoginAnswersThePlayerAndTheHelpFlagClearsTheReceivedHelp()
    {
        state.Player.coin = 77;
        ResPacketLogin login = Send<ResPacketLogin>(cb => NetRequestLogin.Request(new ReqPacketLogin(), cb));
        Assert.False(login.IsError());
        Assert.Equal(77, login.myinfo.coin);
        Assert.Equal(state.Player.level - 1, login.myinfo.levels.Count);
        Assert.Equal(state.Friends.Select(f => f.uid), login.friends.Select(f => f.uid));
        Assert.Equal(3, login.league.rank);
        Assert.Equal("fb2002", login.help.f_uid);

        Assert.False(Send<ResPacketBase>(cb => NetRequestHelpLevelFlag.Request(cb)).IsError());
        Assert.Null(Send<ResPacketLogin>(cb => NetRequestLogin.Request(new ReqPacketLogin(), cb)).help);
    }

    [Fact]
    public void UsersInfoAnswersOnlyTheAskedFriendsAndRankIsSortedByScore()
    {
        ResPacketUsersInfo users = Send<ResPacketUsersInfo>(cb => NetRequestUsersInfo.Request(new ReqPacketUsersInfo { app_users = "fb2003,nobody,fb2001" }, cb));
        Assert.Equal(new[] { "fb2001", "fb2003" }, users.m_GAME_INFO.User.App_Friends.Select(f => f.uid));

        ResPacketGameRank rank = Send<ResPacketGameRank>(cb => NetRequestGameRank.Request(10, cb));
        var expected = state.Friends.Where(f => f.gid > 10).Select(f => f.uid).Append("fb1000");
        Assert.Equal(expected.OrderBy(u => u), rank.m_GAME_RANK.rank.Select(r => r.uid).OrderBy(u => u));
        Assert.Equal(rank.m_GAME_RANK.rank.Select(r => r.score).OrderByDescending(s => s), rank.m_GAME_RANK.rank.Select(r => r.score));
    }

    [Fact]
    public void MessagesComeFromTheInboxAndAcceptingALifeRemovesIt()
    {
        ResPacketMessageCenter inbox = Send<ResPacketMessageCenter>(cb => NetRequestMessageCenter.Request(cb));
        var lives = inbox.m_MESSAGE_CENTER.msg.Single(g => g.type == "rlife").GetValidItemList().Single();
        Assert.Equal(new[] { "fb2001", "fb2002", "fb2003", "fb2004" }, lives.send_uid);
        Assert.Equal(new[] { 20, 30 }, inbox.m_MESSAGE_CENTER.help.level.Select(h => h.help.gid));
        Assert.Equal(25, inbox.m_MESSAGE_CENTER.cs.rwd.Single().reward.value);

        int life = state.Player.life;
        ResPacketGiftSend accept = Send<ResPacketGiftSend>(cb => NetRequestGiftSend.Request("fb2002", "recv", "rlife", cb));
        Assert.Equal(life + 1, accept.m_GIFT_SEND.myinfo.life);
        inbox = Send<ResPacketMessageCenter>(cb => NetRequestMessageCenter.Request(cb));
        Assert.DoesNotContain("fb2002", inbox.m_MESSAGE_CENTER.msg.Single(g => g.type == "rlife").list.Single().send_uid);
    }

    [Fact]
    public void BuyingLivesTakesTheCoinsAndIsRefusedWithTooFewCoins()
    {
        ReqPacketBuyItem req = new ReqPacketBuyItem { target_id = 13, target_type = 1 };
        state.Player.coin = 30;
        ResPacketBuyItem res = Send<ResPacketBuyItem>(cb => NetRequestBuyItem.Request(req, cb));
        Assert.Equal(30 - 24, res.m_EXCHANGE_ITEM.myinfo.coin);
        Assert.Equal(2 + 3, res.m_EXCHANGE_ITEM.myinfo.life);

        res = Send<ResPacketBuyItem>(cb => NetRequestBuyItem.Request(req, cb));
        Assert.True(res.IsError());
        Assert.Null(res.m_EXCHANGE_ITEM);
    }

    [Fact]
    public void APackageNeedsAReceiptMarkedPaidAndEachReceiptCountsOnce()
    {
        ReqPacketControlBuyPackage req = new ReqPacketControlBuyPackage { lid = 2, receipt = "receipt-1" };
        Assert.Equal(GameApi.NotPaid, Send<ResPacketControlBuyPackage>(cb => NetRequestControl.RequestBuyPackage(req, cb)).errorCode);

        host.MarkPaid("receipt-1");
        ResPacketControlBuyPackage res = Send<ResPacketControlBuyPackage>(cb => NetRequestControl.RequestBuyPackage(req, cb));
        Assert.Equal(170, res.m_BUY_PACKAGE.myinfo.coin);
        Assert.Equal(1, res.m_BUY_PACKAGE.myinfo.pay_cnt);
        Assert.NotNull(res.m_BUY_PACKAGE.cs);
        Assert.True(Send<ResPacketControlBuyPackage>(cb => NetRequestControl.RequestBuyPackage(req, cb)).IsError());
    }

    [Fact]
    public void GachaGivesOneFreePickADayAndChargesTheBoxPrice()
    {
        ResPacketGachaResult free = Send<ResPacketGachaResult>(cb => NetRequestGachaResult.Request(20, 0, cb));
        Assert.Equal(140, free.m_GIFT_BOX_RESULT.myinfo.coin);
        Assert.Equal(3, free.m_GIFT_BOX_RESULT.item_list.Length);
        Assert.Equal(GameApi.Refused, Send<ResPacketGachaResult>(cb => NetRequestGachaResult.Request(0, 0, cb)).errorCode);

        Assert.Equal(140 - 15 + 5, Send<ResPacketGachaResult>(cb => NetRequestGachaResult.Request(5, 15, cb)).m_GIFT_BOX_RESULT.myinfo.coin);
        state.Player.coin = 10;
        Assert.Equal(GameApi.NotEnoughCoin, Send<ResPacketGachaResult>(cb => NetRequestGachaResult.Request(0, 15, cb)).errorCode);
    }

    [Fact]
    public void CSRewardGrantsThePendingItemsOnce()
    {
        ResPacketCSRewarded res = Send<ResPacketCSRewarded>(cb => NetRequestCSRewarded.Request(cb));
        Assert.Equal(120 + 30, res.m_NOTICE_CHECK.myinfo.coin);
        Assert.Equal(2 + 2, res.m_NOTICE_CHECK.myinfo.life);
        Assert.Null(res.m_NOTICE_CHECK.myinfo.notice.n_txt);
        Assert.True(Send<ResPacketCSRewarded>(cb => NetRequestCSRewarded.Request(cb)).IsError());
    }

    [Fact]
    public void LeagueResultOnlyAfterTheEndAndTheCookieIsKept()
    {
        Assert.True(Send<ResPacketLeagueResult>(cb => NetRequestLeagueResult.Request(cb)).IsError());
        state.LeagueEnd = ServerState.Now - 1;
        ResPacketLeagueResult res = Send<ResPacketLeagueResult>(cb => NetRequestLeagueResult.Request(cb));
        Assert.Equal(3, res.m_LEAGUE_RESULT.rank);
        Assert.Equal(120 + 30, res.m_LEAGUE_RESULT.myinfo.coin);
        Assert.Equal(-1, res.m_LEAGUE_RESULT.league.rank);
        Assert.True(res.m_LEAGUE_RESULT.league.remain_time > 0);

        Send<ResPacketBase>(cb => NetRequestLeagueSetCookie.Request(4, cb));
        Assert.Equal(4, state.LeagueCookie);
    }

    [Fact]
    public void OneCoinChallengeInfoFollowsTheEventAndStartChecksIt()
    {
        ResPacketOneCoinChallenge info = Send<ResPacketOneCoinChallenge>(cb => NetRequestOneCoinChallenge.Request(cb));
        Assert.Equal(state.OccId, info.m_ONECOIN_INFO.oid);
        Assert.Equal(string.Join(",", state.OccGids), info.m_ONECOIN_INFO.gids);
        Assert.InRange(info.m_ONECOIN_INFO.remain_time, state.OccClose - ServerState.Now - 2, state.OccClose - ServerState.Now);

        Assert.Equal(1, Send<ResPacketOneCoinChallengeStart>(cb => NetRequestOneCoinChallengeStart.Request(450002, state.OccId, cb)).m_ONECOIN_START.play_count);
        Assert.True(Send<ResPacketOneCoinChallengeStart>(cb => NetRequestOneCoinChallengeStart.Request(450002, state.OccId + 1, cb)).IsError());

        state.OccOpen = ServerState.Now + 60;
        Assert.Equal(0, Send<ResPacketOneCoinChallenge>(cb => NetRequestOneCoinChallenge.Request(cb)).m_ONECOIN_INFO.remain_time);
    }

    [Fact]
    public void CohortTimeRestartsTheSaleAndCoinSaleAnswersItsPrices()
    {
        state.CohortStart = ServerState.Now - state.CohortBuyTime;
        var req = new ReqPacketControlSetCohortSaleTime { cid = state.CohortId };
        ResPacketControlCohortTime res = Send<ResPacketControlCohortTime>(cb => NetRequestControl.RequestSetCohortSaleTime(req, cb));
        Assert.Equal(state.CohortBuyTime, res.m_COHORT_TIME.remain_time);
        Assert.Equal(2, res.m_COHORT_TIME.is_type);
        req.cid = 99;
        Assert.True(Send<ResPacketControlCohortTime>(cb => NetRequestControl.RequestSetCohortSaleTime(req, cb)).IsError());

        state.CoinSaleEnd = ServerState.Now + 100;
        PacketDataCoinSale sale = Send<ResPacketCoinSale>(cb => NetRequestCoinSale.Request(cb)).m_COIN_SALE;
        Assert.InRange(sale.remain_time, 98, 100);
        Assert.Equal(state.CoinSaleRates[4], sale.rate_5);
    }
}

using System;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CoreTests : GameTest
{
    [Fact]
    public void TitleLogsInAndReachesTheLobbyWithTheServersPlayer()
    {
        GameServerHost host = GameServerHost.Start(0);
        try
        {
            GlobalSetting.ServerUrl = host.Url;
            LoadScene("Title");
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Lobby"));

            Assert.True(SceneTitle.IsGameServerLogined);
            Assert.Equal(SceneType.Lobby, SceneControlManager.Instance.CurrentSceneType);
            Assert.Equal(23, PlayerDataManager.Instance.CurrentLevelNo);
            Assert.Equal(120, PlayerDataManager.Instance.Coin);
            Assert.Equal("Gretel", PlayerDataManager.Instance.GetFacebookName("fb1000"));
        }
        finally
        {
            host.Stop();
        }
    }

    [Fact]
    public void WithoutTheServerTitleGoesOnFromTheLocalSave()
    {
        PlayerDataManager.Instance.CurrentLevelNo = 7;
        GlobalSetting.ServerUrl = "http://127.0.0.1:1";
        LoadScene("Title");
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Lobby"));

        Assert.False(SceneTitle.IsGameServerLogined);
        Assert.Equal(7, PlayerDataManager.Instance.CurrentLevelNo);
        Assert.NotNull(PlayerDataManager.Instance.myInfo.notice);
    }

    [Fact]
    public void ARestartKeepsLevelCoinsAndStars()
    {
        PlayerDataManager player = PlayerDataManager.Instance;
        player.SetCoin(340);
        player.SetLevelClear(1, 2, 900);
        player.SetLevelClear(1, 1, 500);

        EngineLoop.Reset();

        player = PlayerDataManager.Instance;
        Assert.Equal(2, player.CurrentLevelNo);
        Assert.Equal(340, player.Coin);
        Assert.Equal(2, player.GetLevelStarPoint(1));
        Assert.Equal(900, player.dicPlayedLevelInfo[1].best_score);
        Assert.True(LocalDataManager.IsExistOfflineSyncFile);
    }

    [Theory]
    [InlineData(1, 1)]
    [InlineData(45, 1)]
    [InlineData(46, 2)]
    [InlineData(136, 4)]
    public void TheEpisodeFollowsTheLevel(int level, int episode)
    {
        PlayerDataManager.Instance.CurrentLevelNo = level;
        Assert.Equal(episode, PlayerDataManager.Instance.CurrentEpisode);
    }

    [Fact]
    public void LevelsPastTheOpenStagesOfTheLastEpisodeAreLocked()
    {
        ServerDataTable table = ServerDataTable.Instance;
        ServerDataTable.LockedEpisodeNum = 4;
        ServerDataTable.LockedStageNum = 2;
        ServerDataTable.PlayableEpisodeMax = 3;

        Assert.False(ServerDataTable.IsLockedLevel(165));
        Assert.True(ServerDataTable.IsLockedLevel(166));
        Assert.False(ServerDataTable.IsLockedEpisode(4));
        Assert.True(ServerDataTable.IsLockedEpisode(5));
        Assert.True(table.IsPlayableEpisode(3));
        Assert.False(table.IsPlayableEpisode(4));

        ServerDataTable.LockedStageNum = 3;
        Assert.False(ServerDataTable.IsLockedLevel(180));
        Assert.True(ServerDataTable.IsLockedLevel(181));
    }

    [Fact]
    public void LangValuesFillTheirParametersAndAMissingKeyIsItself()
    {
        ServerDataTable table = ServerDataTable.Instance;
        Assert.Equal("No_Such_Key", table.GetLangValue("No_Such_Key"));
        Assert.Equal("Hansel helped you clear the level!",
            table.GetLangValueParam("Popup_GetHelpClearFB_Description", 0, 0, 0, 0, 0, 0, "Hansel", null, null, null, 0, 0, 0));
        Assert.Contains("for 30 minutes", table.GetLangValueParam("UI_LvStartPopup_GuestAdsDesc", 0, 0, 0, 0, 0, 0, null, null, null, "30", 0, 0, 0));

        UnityEngine.UI.Text text = new GameObject("Label").AddComponent<UnityEngine.UI.Text>();
        table.SetLangValueParam(text, "Popup_LevelInfo_Title", 7);
        Assert.Equal("Level 7", text.text);
    }

    [Fact]
    public void TimestampsRoundTripAndFormat()
    {
        DateTime day = new DateTime(2024, 3, 5, 6, 7, 8, DateTimeKind.Utc);
        int stamp = Utils.ConvertToTimestamp(day);
        Assert.Equal(1709618828, stamp);
        Assert.Equal(day, Utils.UnixTimeStampToDateTime(stamp));
        Assert.Equal(3600, Utils.ConvertToTimestamp(day.AddHours(1)) - stamp);
        Assert.Equal("26:01:05", Utils.GetTimeFormat(26 * 3600 + 65));
        Assert.Equal("00:00:00", Utils.GetTimeFormat(-5));
        Assert.Equal("1,234,567", Utils.GetCurrencyNumberString(1234567));
    }

    [Fact]
    public void RewardedCoinsAreAddedAndReportedAndBuffsStack()
    {
        PlayerDataManager player = PlayerDataManager.Instance;
        player.SetCoin(10);
        player.RewardServerItem(ServerItemIndex.Currency, 25, AppEventManager.ItemEarnedBy.Quest_Reward);
        Assert.Equal(35, player.Coin);
        Assert.Contains(AnalyticsSdk.Analytics.Logged, line => line.Contains("CoinEarned") && line.Contains("35"));

        player.RewardServerItem(ServerItemIndex.BuffRainbowBomb, 30, AppEventManager.ItemEarnedBy.Quest_Reward);
        player.RewardServerItem(ServerItemIndex.BuffRainbowBomb, 30, AppEventManager.ItemEarnedBy.Quest_Reward);
        Assert.True(player.IsActiveGameBuff());
        Assert.InRange(player.RemainGameBuffTimeSec(), 3590, 3600);
        Assert.Equal("30 mins", PlayerDataManager.GetRewardCountValue(ServerItemIndex.BuffRainbowBomb, 30));
    }
}

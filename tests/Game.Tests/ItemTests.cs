using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

public class ItemTests : GameTest
{
    [Fact]
    public void GameStartShowsTheLevelAndPlaysIt()
    {
        var popup = (PopupGameStart)PopupManager.Instance.Open(PopupType.PopupGameStart);
        popup.SetPopupLevelStart(7, MapData.GetGoalTarget(7), 2, PopupGameStart.PoupGameStartType.GameStart, false);
        string screen = Player("show PopupManager/PopupGameStart");
        Assert.DoesNotContain("ObjStars1 (inactive)", screen);
        Assert.Contains("ObjStars2 (inactive)", screen);

        Player("tap PopupManager/PopupGameStart/ButtonPlay");

        Assert.Equal(7, MapData.main.gid);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RewardItemsListsEveryItemItWasGiven()
    {
        var popup = (PopupRewardItems)PopupManager.Instance.Open(PopupType.PopupRewardItems);
        popup.SetData(new[] { new PacketDataItemList { item_idx = (int)ServerItemIndex.Currency, item_count = 30 },
            new PacketDataItemList { item_idx = (int)ServerItemIndex.Life, item_count = 2 } });

        string screen = Player("show PopupManager/PopupRewardItems");

        Assert.Contains("[Currency]", screen);
        Assert.Contains("\"" + PlayerDataManager.GetRewardCountValue(ServerItemIndex.Currency, 30) + "\"", screen);
        Assert.Contains("[Life]", screen);
        Assert.Contains("\"" + PlayerDataManager.GetRewardCountValue(ServerItemIndex.Life, 2) + "\"", screen);
    }

    [Fact]
    public void VideoLifeGivesALifeOnlyWhenTheAdFinishes()
    {
        PlayerDataManager.Instance.LifeCount = 0;
        AdNetworkManager.Instance.SetServerOptionData(new Dictionary<string, int> { { "Life", 0 } }, null);
        PopupManager.Instance.Open(PopupType.PopupVideoLife);
        Advertisement.Outcome = ShowResult.Skipped;
        try
        {
            Player("tap PopupManager/PopupVideoLife/ButtonWatch");
            EngineLoop.RunSeconds(2);
        }
        finally
        {
            Advertisement.Outcome = ShowResult.Finished;
        }
        Assert.Equal(0, PlayerDataManager.Instance.LifeCount);
        Assert.Equal(PopupType.PopupVideoLife, PopupManager.Instance.CurrentPopupType);

        Player("tap PopupManager/PopupVideoLife/ButtonWatch");

        Assert.True(RunUntil(() => PlayerDataManager.Instance.LifeCount == 1));
        Assert.Equal(PopupType.PopupNone, PopupManager.Instance.CurrentPopupType);
    }

    [Fact]
    public void ClosingTheCoinVideoOfferStopsLevelBallsOpeningIt()
    {
        PlayerDataManager.isRejectCoinVideoPopup = false;
        PopupManager.Instance.Open(PopupType.PopupVideoCoin);

        Player("tap PopupManager/PopupVideoCoin/ButtonClose");

        Assert.True(PlayerDataManager.isRejectCoinVideoPopup);
        PlayerDataManager.isRejectCoinVideoPopup = false;
    }

    [Fact]
    public void RatingMarksThisVersionRated()
    {
        PopupRating.type = RatingType.UPDATE_POPUP;
        PopupManager.Instance.Open(PopupType.PopupRating);

        Player("tap PopupManager/PopupRating/ButtonOK");

        Assert.Equal(1, PlayerPrefs.GetInt("IS_RATING_OK" + GlobalSetting.ConfigData.AppVersion, 0));
        Assert.NotEqual(0, PlayerPrefs.GetInt(LobbyManager.LAST_RATING_TICK, 0));
    }

    [Fact]
    public void StepSpinClosesCountOnlyOutsideTheTutorial()
    {
        PopupManager.Instance.Open(PopupType.PopupEventStepSpinReward);
        Player("tap PopupManager/PopupEventStepSpinReward/ButtonClose");
        PopupStepSpinReward.isTutorial = true;
        PopupManager.Instance.Open(PopupType.PopupEventStepSpinReward);
        Player("tap PopupManager/PopupEventStepSpinReward/ButtonClose");

        Assert.Equal(1, PlayerDataManager.Instance.stepSpinCloseCount);
        Assert.False(PopupStepSpinReward.isTutorial);
    }
}

/*
 * Each test works on the game's singletons through the GameTest harness. EngineLoop.Reset serves
 * as a restart, and EngineLoop.Step is called before popups that were just opened are checked.
 * Player sends text commands such as "tap" and "show" for a path in the object tree, and the
 * asserts search the text it returns.
 */
using UnityEngine;
using Xunit;

/// <summary>The game-wide rules: the local save, locked levels, lang values with parameters, the
/// popup stack.</summary>
public class CoreTests : GameTest
{
    [Fact]
    public void ARestartKeepsLevelCoinsAndStars()
    {
        PlayerDataManager player = PlayerDataManager.Instance;
        player.SetCoin(340);
        player.SetLevelClear(1, 2, 900);
        // Clearing level 1 again with fewer stars and a lower score is expected to leave its 2
        // stars and best score of 900 in place.
        player.SetLevelClear(1, 1, 500);

        // After the reset every value has to be read back from the local save, and the last assert
        // checks that its sync file was written.
        EngineLoop.Reset();

        player = PlayerDataManager.Instance;
        Assert.Equal(2, player.CurrentLevelNo);
        Assert.Equal(340, player.Coin);
        Assert.Equal(2, player.GetLevelStarPoint(1));
        Assert.Equal(900, player.dicPlayedLevelInfo[1].best_score);
        Assert.True(LocalDataManager.IsExistOfflineSyncFile);
    }

    [Fact]
    public void LevelsPastTheOpenStagesOfTheLastEpisodeAreLocked()
    {
        ServerDataTable table = ServerDataTable.Instance;
        ServerDataTable.LockedEpisodeNum = 4;
        ServerDataTable.LockedStageNum = 2;
        // With these values level 165 is the last open level and episode 4 the last unlocked
        // episode. The later LockedStageNum of 3 moves the last open level up by 15, from 165 to
        // 180.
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
        // The arguments are positional: the name fills the seventh slot and "30" fills the tenth,
        // and each replaces its own parameter in the text.
        Assert.Equal("Hansel helped you clear the level!",
            table.GetLangValueParam("Popup_GetHelpClearFB_Description", 0, 0, 0, 0, 0, 0, "Hansel", null, null, null, 0, 0, 0));
        Assert.Contains("for 30 minutes", table.GetLangValueParam("UI_LvStartPopup_GuestAdsDesc", 0, 0, 0, 0, 0, 0, null, null, null, "30", 0, 0, 0));

        UnityEngine.UI.Text text = new GameObject("Label").AddComponent<UnityEngine.UI.Text>();
        table.SetLangValueParam(text, "Popup_LevelInfo_Title", 7);
        Assert.Equal("Level 7", text.text);
    }

    [Fact]
    public void ClosingTheTopPopupReturnsToTheOneBelow()
    {
        PopupManager popups = PopupManager.Instance;
        popups.Open(PopupType.PopupDebugRevisionLog);
        popups.Open(PopupType.PopupConnectionLost);
        // The opened popups are checked only after a Step, and at that point the lower popup is
        // still in the tree but inactive.
        EngineLoop.Step();
        Assert.Equal(PopupType.PopupConnectionLost, TopPopup);
        Assert.Contains("PopupDebugRevisionLog (inactive)", Player("show PopupManager"));

        // Tapping the close button removes the top popup, and the one below becomes the top again.
        Player("tap PopupManager/PopupConnectionLost/ObjCloseButton");
        Assert.Equal(PopupType.PopupDebugRevisionLog, TopPopup);
        Assert.Contains("Current Version : ", Player("show PopupManager/PopupDebugRevisionLog"));

        Player("tap PopupManager/PopupDebugRevisionLog/ObjCloseButton");
        Assert.Equal(PopupType.PopupNone, TopPopup);
        // After the last popup is closed, no popup object is left under PopupManager.
        Assert.DoesNotContain("PopupDebugRevisionLog", Player("show PopupManager"));
    }
}

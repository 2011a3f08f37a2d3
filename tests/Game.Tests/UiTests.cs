using System;
using System.IO;
using System.Linq;
using AnalyticsSdk;
using UnityEngine;
using Xunit;

public class UiTests : GameTest
{
    [Fact]
    public void ClosingTheTopPopupReturnsToTheOneBelow()
    {
        PopupManager popups = PopupManager.Instance;
        popups.Open(PopupType.PopupDebugRevisionLog);
        popups.Open(PopupType.PopupConnectionLost);
        EngineLoop.Step();
        Assert.Equal(PopupType.PopupConnectionLost, popups.CurrentPopupType);
        Assert.Contains("PopupDebugRevisionLog (inactive)", Player("show PopupManager"));

        Player("tap PopupManager/PopupConnectionLost/ObjCloseButton");
        Assert.Equal(PopupType.PopupDebugRevisionLog, popups.CurrentPopupType);
        Assert.Contains("Current Version : ", Player("show PopupManager/PopupDebugRevisionLog"));

        Player("tap PopupManager/PopupDebugRevisionLog/ObjCloseButton");
        Assert.Equal(PopupType.PopupNone, popups.CurrentPopupType);
        Assert.DoesNotContain("PopupDebugRevisionLog", Player("show PopupManager"));
    }

    [Fact]
    public void CheckMissingAudioReportsOnlyTheSoundWithoutAFile()
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Sound", "SFX", "GetCoin.wav");
        string away = Path.Combine(DataDir, "GetCoin.wav");
        File.Move(file, away);
        try
        {
            new GameObject("CheckMissingAudio").AddComponent<CheckMissingAudio>();
            EngineLoop.Step();
        }
        finally
        {
            File.Move(away, file);
        }
        Assert.Equal(new[] { "warning: Missing audio file: Sound/SFX/GetCoin" }, Debug.History.Where(l => l.Contains("audio")));
    }

    [Fact]
    public void FortuneCookieCancelIsLoggedAndClosesThePopup()
    {
        PopupManager.Instance.Open(PopupType.PopupFortuneCookie, false, null, null, null, false, false, false, false, true);
        EngineLoop.Step();

        Player("tap PopupManager/PopupFortuneCookie/ObjButtonClose");

        Assert.Equal("[analytics] QuestAccept button=CANCEL", Analytics.Logged.Last());
        Assert.Equal(PopupType.PopupNone, PopupManager.Instance.CurrentPopupType);
    }
}

using System;
using System.IO;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test class: a fresh engine (EngineLoop.Reset), PlayerPrefs in a new temp GAME_DATA_DIR,
/// the player's scenes and prefabs registered once, logs kept in Debug.History instead of printed, the game's statics
/// a run changes set back (no stage-clear return, no win streak, no signed-in name), no server reachable; a fresh data folder starts
/// signed out.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Debug.Output = null;
        EngineLoop.Reset();
        SceneTitle.IsGameServerLogined = LobbyManager.WaitStageClearLobbyEffect = PopupStepSpinReward.isTutorial = false;
        UILobbyPanelMap.IsInitialize = PlayerDataManager.isRejectCoinVideoPopup = false;
        PlayerDataManager.sequenceWinCount = 0;
        FacebookManager.FBName = null;
        GlobalSetting.ServerUrl = "http://127.0.0.1:1";
        Registry.RegisterAll();
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }

    /// <summary>Loads a registered scene and runs its first frame.</summary>
    protected static void LoadScene(string name)
    {
        SceneManager.LoadScene(name);
        EngineLoop.Step();
    }

    /// <summary>Runs a player command line ("tap Lobby/ButtonPlay", "key Alpha1", ...) and frames until idle;
    /// returns what the player would print.</summary>
    protected static string Player(string command)
    {
        var output = new StringWriter();
        Commands.Execute(command, output);
        return output.ToString();
    }

    protected static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f) => EngineLoop.RunUntil(condition, timeoutSeconds);

    /// <summary>Title → Lobby as the player starts (logging in when a server is up), then frames until idle.</summary>
    protected static void EnterLobby()
    {
        LoadScene("Title");
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Lobby"));
        EngineLoop.RunUntilIdle();
    }

    protected static PopupType TopPopup => PopupManager.Instance.CurrentPopupType;

    protected static Slot At(int x, int y) => BoardManager.main.GetSlot(x, y);

    protected static void CloseAllPopups()
    {
        PopupManager.Instance.CloseAllPopup();
        EngineLoop.Step();
    }
}

/// <summary>A GameTest with the server stand-in running in process (its seed: level 23, 120 coins, 2 lives, friends,
/// a CS notice, a received help) and the client pointed at it.</summary>
public abstract class ServerGameTest : GameTest
{
    protected readonly GameServerHost host = GameServerHost.Start(0);

    protected ServerGameTest() => GlobalSetting.ServerUrl = host.Url;

    public override void Dispose()
    {
        host.Stop();
        base.Dispose();
    }
}

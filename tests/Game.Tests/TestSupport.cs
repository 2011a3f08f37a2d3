using System;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test class: a fresh engine (EngineLoop.Reset), PlayerPrefs in a new temp GAME_DATA_DIR,
/// the player's scenes and prefabs registered once, logs kept in Debug.History instead of printed, the game's statics
/// a run changes set back (logged out, no stage-clear return, no win streak).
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
        FB.LogOut();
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
}

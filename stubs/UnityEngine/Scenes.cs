// Stand-in for the Unity engine (UnityEngine.SceneManagement: scenes the host registers as builders), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single }

public struct Scene
{
    readonly string m_Name;
    internal Scene(string name) { m_Name = name; }
    public string name => m_Name ?? "";
}

/// <summary>Scenes are builders the host registers; LoadScene applies at the start of the next frame: destroys
/// every root not under DontDestroyOnLoad, runs the builder, fires sceneLoaded.</summary>
public class SceneManager
{
    static readonly List<(string name, Action build)> s_Scenes = new List<(string, Action)>();
    static Scene s_Active;
    static int? s_Pending;

    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

    /// <summary>Host API: the builder creates the scene's root objects (re-registering a name replaces it).</summary>
    public static void RegisterScene(string name, Action build)
    {
        int i = s_Scenes.FindIndex(s => s.name == name);
        if (i >= 0)
            s_Scenes[i] = (name, build);
        else
            s_Scenes.Add((name, build));
    }

    /// <summary>Host API: registered scene names in registration order.</summary>
    public static IEnumerable<string> RegisteredScenes => s_Scenes.Select(s => s.name);

    public static Scene GetActiveScene() => s_Active;

    public static void LoadScene(string sceneName)
    {
        int index = s_Scenes.FindIndex(s => s.name == sceneName);
        if (index < 0)
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        else
            s_Pending = index;
    }

    internal static void ApplyPending()
    {
        if (s_Pending == null)
            return;
        int index = s_Pending.Value;
        s_Pending = null;
        foreach (GameObject go in EngineLoop.s_Objects.ToArray())
            if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroy && !go.IsAsset)
                EngineLoop.DestroyNow(go);
        s_Active = new Scene(s_Scenes[index].name);
        try
        {
            EngineLoop.Deferred(() => { s_Scenes[index].build(); return 0; });
        }
        catch (Exception e)
        {
            EngineLoop.ReportException(e);
        }
        sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
    }

    internal static void Reset()
    {
        s_Active = default;
        s_Pending = null;
    }
}

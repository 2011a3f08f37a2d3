// Stand-in for the Unity engine (UnityEngine.SceneManagement: scenes the host registers as builders), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public struct Scene
{
    readonly string m_Name;
    readonly int m_Index;
    internal Scene(string name, int index) { m_Name = name; m_Index = index; }
    public string name => m_Name ?? "";
    public int buildIndex => m_Index;
    public bool isLoaded => m_Name != null;
    public bool IsValid() => m_Name != null;
    public static bool operator ==(Scene a, Scene b) => a.m_Name == b.m_Name && a.m_Index == b.m_Index;
    public static bool operator !=(Scene a, Scene b) => !(a == b);
    public override bool Equals(object o) => o is Scene s && s == this;
    public override int GetHashCode() => (m_Name ?? "").GetHashCode();
}

/// <summary>Scenes are builders the host registers; LoadScene applies at the start of the next frame: destroys
/// every root not under DontDestroyOnLoad (Single mode), runs the builder, fires sceneLoaded.</summary>
public class SceneManager
{
    static readonly List<(string name, Action build)> s_Scenes = new List<(string, Action)>();
    static Scene s_Active;
    static (int index, LoadSceneMode mode, AsyncOperation op)? s_Pending;

    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
    public static int sceneCountInBuildSettings => s_Scenes.Count;

    /// <summary>Host API: the builder creates the scene's root objects (re-registering a name replaces it).</summary>
    public static void RegisterScene(string name, Action build)
    {
        int i = s_Scenes.FindIndex(s => s.name == name);
        if (i >= 0)
            s_Scenes[i] = (name, build);
        else
            s_Scenes.Add((name, build));
    }

    /// <summary>Host API: registered scene names in registration (build index) order.</summary>
    public static IEnumerable<string> RegisteredScenes => s_Scenes.Select(s => s.name);

    public static Scene GetActiveScene() => s_Active;

    public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
    public static void LoadScene(string sceneName, LoadSceneMode mode) => Schedule(s_Scenes.FindIndex(s => s.name == sceneName), sceneName, mode);
    public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
    public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Schedule(sceneBuildIndex < s_Scenes.Count ? sceneBuildIndex : -1, "#" + sceneBuildIndex, mode);
    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Schedule(s_Scenes.FindIndex(s => s.name == sceneName), sceneName, mode);

    static AsyncOperation Schedule(int index, string name, LoadSceneMode mode)
    {
        if (index < 0)
        {
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return null;
        }
        var op = new AsyncOperation();
        s_Pending = (index, mode, op);
        return op;
    }

    internal static void ApplyPending()
    {
        if (s_Pending == null)
            return;
        var (index, mode, op) = s_Pending.Value;
        s_Pending = null;
        if (mode == LoadSceneMode.Single)
        {
            foreach (GameObject go in EngineLoop.s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroy && !go.IsAsset)
                    EngineLoop.DestroyNow(go);
        }
        s_Active = new Scene(s_Scenes[index].name, index);
        EngineLoop.s_LevelLoadTime = EngineLoop.s_Time;
        try
        {
            EngineLoop.Deferred(() => { s_Scenes[index].build(); return 0; });
        }
        catch (Exception e)
        {
            EngineLoop.ReportException(e);
        }
        sceneLoaded?.Invoke(s_Active, mode);
        op.Complete();
    }

    internal static void Reset()
    {
        s_Active = default;
        s_Pending = null;
    }
}

/*
 * Tracks the current and previous scene as SceneType values and loads scenes by enum name. Awake
 * reads the active scene and subscribes to sceneLoaded. After that, each load moves
 * CurrentSceneType into OldSceneType. A scene name with no matching enum member becomes
 * SceneType.None.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneControlManager : MonoSingleton<SceneControlManager>
{
    public SceneType CurrentSceneType { get; private set; }
    public SceneType OldSceneType { get; private set; }
    public MonoBehaviour CurrentScene;

    public override void Awake()
    {
        base.Awake();
        CurrentSceneType = ParseSceneType(SceneManager.GetActiveScene().name);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public void LoadScene(SceneType sceneType, SceneChangeEffect effect = SceneChangeEffect.None, Color color = default(Color))
    {
        // Closes every popup before the switch, kept ones included, so each popup's eventClose
        // runs.
        MonoSingleton<PopupManager>.Instance.CloseAllPopup();
        SceneManager.LoadScene(sceneType.ToString());
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        OldSceneType = CurrentSceneType;
        CurrentSceneType = ParseSceneType(scene.name);
    }

    static SceneType ParseSceneType(string sceneName)
    {
        SceneType type;
        return Enum.TryParse(sceneName, out type) ? type : SceneType.None;
    }
}

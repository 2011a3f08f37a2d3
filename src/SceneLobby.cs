/*
 * Registers this lobby as SceneControlManager's current scene when it wakes.
 */
using UnityEngine;

public class SceneLobby : MonoBehaviour
{
    public Camera LobbyCamera;
    public Camera LobbyMapCamera;

    void Awake()
    {
        MonoSingleton<SceneControlManager>.Instance.CurrentScene = this;
    }
}

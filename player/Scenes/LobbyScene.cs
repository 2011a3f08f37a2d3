using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The "Lobby" scene: SceneLobby with its two cameras and the lobby canvas.
/// </summary>
public static class LobbyScene
{
    public static void Register()
    {
        SceneManager.RegisterScene("Lobby", Build);
    }

    static void Build()
    {
        SceneLobby scene = Placeholder.Make<SceneLobby>("Lobby");
        Placeholder.Make<Canvas>("Canvas", scene.transform);
    }
}

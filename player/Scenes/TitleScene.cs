using UnityEngine.SceneManagement;

/// <summary>
/// The "Title" scene: one object with SceneTitle, which logs in and loads the lobby.
/// </summary>
public static class TitleScene
{
    public static void Register()
    {
        SceneManager.RegisterScene("Title", () => Placeholder.Make<SceneTitle>("Title"));
    }
}

/// <summary>
/// Scenes that SceneControlManager.LoadScene can switch to; None is the first value, 0.
/// </summary>
public enum SceneType
{
    None,
    Title,
    Lobby,
    Game,
    OneCoinChallenge,
    GretelsTree,
    MapTool,
}

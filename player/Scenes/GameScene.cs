using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The "Game" scene: GameMain builds the board of MapData.main under "Board" (slots, chips, a wall, a teleport
/// pair) and starts the level's TutorialGuide. Also the "ButtonBooster" prefab PreBoosterSetter loads.
/// </summary>
public static class GameScene
{
    public static void Register()
    {
        SceneManager.RegisterScene("Game", () =>
        {
            Placeholder.Make<Camera>("Main Camera").gameObject.tag = "MainCamera";
            Placeholder.Make<CPanelGameUI>("CPanelGameUI").gameObject.AddComponent<CanvasScaler>();
            Placeholder.Make<AnimationAssistant>("AnimationAssistant");
            Placeholder.Make<BoardManager>("Board");
            GameMain game = Placeholder.Make<GameMain>("GameMain");
            game.tutorialGuide.gameObject.SetActive(false);
        });

        Resources.RegisterPrefab("ButtonBooster", () =>
        {
            ButtonBooster button = Placeholder.Make<ButtonBooster>("ButtonBooster");
            button.booster.gameObject.AddComponent<Button>();
            return button.gameObject;
        });
    }
}

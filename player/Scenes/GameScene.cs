using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The "Game" scene: GameMain builds the board of MapData.main under "Board" (slots, chips, a wall, a teleport
/// pair), shows the level's tutorial card, then starts its TutorialGuide. Also the "ButtonBooster" prefab
/// PreBoosterSetter loads and the tutorial cards' art.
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
            // A tap on the guide screen moves a highlight-only step on.
            game.tutorialGuide.gameObject.AddComponent<Button>().onClick.AddListener(game.tutorialGuide.NextGuideWhenOnlyHighlightGuide);
            QuestShopPrefabs.AddToGame(game);
        });

        // The tutorial card's art (ServerDataTable tutorial's resource_file_m).
        Resources.RegisterPrefab("Tutorial/Tutorial_0", () => new GameObject("Tutorial_0"));

        Resources.RegisterPrefab("ButtonBooster", () =>
        {
            ButtonBooster button = Placeholder.Make<ButtonBooster>("ButtonBooster");
            button.booster.gameObject.AddComponent<Button>();
            return button.gameObject;
        });
    }
}

using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The "OneCoinChallenge" scene: SceneOneCoinChallenge with a level ball per challenge level and a back button.
/// </summary>
public static class OneCoinChallengeScene
{
    public static void Register()
    {
        SceneManager.RegisterScene("OneCoinChallenge", () =>
        {
            SceneOneCoinChallenge scene = Placeholder.Make<SceneOneCoinChallenge>("OneCoinChallenge");
            foreach (UILevelBallButton ball in scene.LevelBalls)
            {
                ball.gameObject.AddComponent<Button>().onClick.AddListener(ball.OnPressButton);
            }
            Placeholder.Make<Button>("ButtonBack", scene.transform).onClick.AddListener(scene.OnPressButtonBack);
        });
    }
}

using UnityEngine;

/// <summary>
/// Gretel's tree content: open past its start level; its first-visit tutorial runs once.
/// </summary>
public class SceneGretelsTree
{
    const string TutorialKey = "GretelsTreeTutorial";

    public static bool IsEnableContents()
    {
        return MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo > MonoSingleton<ServerDataTable>.Instance.gretelsTreeStartLevel;
    }

    public static bool DidTutorial()
    {
        return PlayerPrefs.GetInt(TutorialKey, 0) == 1;
    }

    public static void SetTutorial()
    {
        PlayerPrefs.SetInt(TutorialKey, 1);
    }
}

using UnityEngine;

/// <summary>
/// The step spin reward popup. Closing it outside the tutorial counts towards the close limit
/// that stops the automatic popup, then refreshes the lobby icon and may show the update banner.
/// </summary>
public class PopupStepSpinReward : Popup
{
    public static bool isAfterSpinAd;
    public static bool isTutorial;
    public static int tutorialStep;

    public GameObject ObjTutorial;

    public override void Start()
    {
        base.Start();
        ObjTutorial.SetActive(isTutorial);
    }

    public override void OnEventClose()
    {
        if (!isTutorial)
        {
            MonoSingleton<PlayerDataManager>.Instance.stepSpinCloseCount++;
        }
        isTutorial = false;
        tutorialStep = 0;
        base.OnEventClose();
        if (MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.Lobby)
        {
            MonoSingleton<LobbyManager>.Instance.AfterStepSpinClose();
            MonoSingleton<LobbyManager>.Instance.OpenUpdateBannerAfterDailySpin();
        }
    }
}

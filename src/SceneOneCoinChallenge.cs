using UnityEngine;

/// <summary>
/// The one-coin challenge map: entering opens the dungeon, one ball per challenge level, and the
/// current level's start popup opens at once when ContentsEventManager asked for it.
/// </summary>
public class SceneOneCoinChallenge : MonoBehaviour
{
    public UILevelBallButton[] LevelBalls = new UILevelBallButton[ContentsEventManager.MaxOCCLevelCount];

    void Start()
    {
        MonoSingleton<SceneControlManager>.Instance.CurrentScene = this;
        ContentsEventManager events = MonoSingleton<ContentsEventManager>.Instance;
        events.OCCScene = this;
        events.OpenDungeon();
        for (int i = 0; i < LevelBalls.Length; i++)
        {
            LevelBalls[i].m_LevelBallType = UILevelBallButton.LevelBallType.OneCoinChallenge;
            LevelBalls[i].SetLevelBallOCC(i + 1, events.GetOCCGid(i), events.IsLockedLevel(i + 1));
        }
        if (events.CheckDoesOpenStartPopupByForce())
        {
            LevelBalls[events.OCCGetCurrentLevel() - 1].OnPressButton();
        }
    }

    public void OnPressButtonBack()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.Lobby);
    }
}

using UnityEngine;

/// <summary>
/// The one-coin challenge map: entering opens the dungeon, one ball per challenge level, and the
/// current level's start popup opens at once when ContentsEventManager asked for it (the mid reward popup first).
/// </summary>
public class SceneOneCoinChallenge : MonoBehaviour
{
    public UILevelBallButton[] LevelBalls = new UILevelBallButton[ContentsEventManager.MaxOCCLevelCount];

    void Start()
    {
        ContentsEventManager events = MonoSingleton<ContentsEventManager>.Instance;
        events.OCCScene = this;
        events.OpenDungeon();
        for (int i = 0; i < LevelBalls.Length; i++)
        {
            LevelBalls[i].SetLevelBallOCC(i + 1, events.GetOCCGid(i + 1), events.IsLockedLevel(i + 1));
        }
        if (events.IsOpeningPopupRewardMid)
        {
            events.IsOpeningPopupRewardMid = false;
            (MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupOneCoinChallengeReward) as PopupOneCoinChallengeReward).SetData(false);
        }
        else if (events.CheckDoesOpenStartPopupByForce())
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

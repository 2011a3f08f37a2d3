/// <summary>
/// After a failed challenge level, offers a retry of the same level for watching an ad.
/// ContentsEventManager's close callback reads isAdCompleted: without it the fail popup opens
/// and the challenge restarts from level 1.
/// </summary>
public class PopupVideoOneCoin : Popup
{
    public static bool isAdCompleted;

    public void OnPressButtonWatch()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        MonoSingleton<AdNetworkManager>.Instance.ShowRewardVideo(AdRewardType.OneCoinRetry, OnAdFinished);
    }

    void OnAdFinished(bool completed)
    {
        if (!completed)
            return;
        isAdCompleted = true;
        MonoSingleton<ContentsEventManager>.Instance.MarkUsedRetryChance();
        MonoSingleton<ContentsEventManager>.Instance.SetOpenPopupByForce();
        OnEventClose();
        MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.OneCoinChallenge);
    }
}

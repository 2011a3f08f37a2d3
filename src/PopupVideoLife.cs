/// <summary>
/// Offers a life for watching an ad; the life is given only when the ad completes.
/// </summary>
public class PopupVideoLife : Popup
{
    public void OnPressButtonWatch()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        MonoSingleton<AdNetworkManager>.Instance.ShowRewardVideo(AdRewardType.Life, OnAdFinished);
    }

    void OnAdFinished(bool completed)
    {
        if (!completed)
            return;
        MonoSingleton<PlayerDataManager>.Instance.IncreaseLife(1, AppEventManager.ItemEarnedBy.Video_Ad);
        OnEventClose();
    }
}

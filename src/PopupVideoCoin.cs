/// <summary>
/// Offers coins for watching an ad; the coins are given only when the ad completes. Closing the
/// offer marks it rejected, so level balls stop opening it.
/// </summary>
public class PopupVideoCoin : Popup
{
    public void OnPressButtonWatch()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        MonoSingleton<AdNetworkManager>.Instance.ShowRewardVideo(AdRewardType.Coin, OnAdFinished);
    }

    void OnAdFinished(bool completed)
    {
        if (!completed)
            return;
        int coin = MonoSingleton<AdNetworkManager>.Instance.dicServerOptionData[AdRewardType.Coin].rewardCount;
        MonoSingleton<PlayerDataManager>.Instance.RewardServerItem(ServerItemIndex.Currency, coin, AppEventManager.ItemEarnedBy.Video_Ad);
        base.OnEventClose();
    }

    public override void OnEventClose()
    {
        PlayerDataManager.isRejectCoinVideoPopup = true;
        base.OnEventClose();
    }
}

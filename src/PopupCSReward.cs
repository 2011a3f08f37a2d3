/*
 * Customer-support reward popup. SetPopup stores the message and reward items, and OK sends a
 * claim request. Only an error-free response grants each item, opens the reward list popup, sets
 * coins from the response's balance and clears the stored notice text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCSReward : Popup
{
	public Text TextMessage;

	private PacketDataItemList[] rewardItemDatas;

	public void SetPopup(string message, PacketDataItemList[] rewardItemDatas)
	{
		TextMessage.text = message;
		this.rewardItemDatas = rewardItemDatas;
	}

	public override void OnEventOK()
	{
		MonoSingleton<UIManager>.Instance.ShowLoading();
		NetRequestCSRewarded.Request(WaitNetworkClaim);
	}

	private void WaitNetworkClaim(ResPacketCSRewarded res)
	{
		MonoSingleton<UIManager>.Instance.HideLoading();
		// On error only the loading indicator is hidden, and the base OK handling is skipped.
		if (!res.IsError())
		{
			base.OnEventOK();
			for (int i = 0; i < rewardItemDatas.Length; i++)
			{
				MonoSingleton<PlayerDataManager>.Instance.RewardServerItem((ServerItemIndex)rewardItemDatas[i].item_idx, rewardItemDatas[i].item_count, AppEventManager.ItemEarnedBy.CS_Reward);
			}
			PopupRewardItems popupRewardItems = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupRewardItems) as PopupRewardItems;
			popupRewardItems.SetData(rewardItemDatas);
			MonoSingleton<PlayerDataManager>.Instance.SetCoin(res.m_NOTICE_CHECK.myinfo.coin);
			MonoSingleton<PlayerDataManager>.Instance.myInfo.notice.n_txt = null;
		}
	}
}

/*
 * Shows the highest coin sale rate as a percent, and its button closes this popup and opens the
 * sale shop.
 */
using UnityEngine.UI;

public class PopupCoinSale : Popup
{
	public Text TextRate;

	public override void Start()
	{
		base.Start();
		TextRate.text = MonoSingleton<ContentsEventManager>.Instance.GetTheHighestRate() + "%";
	}

	public void OnPressButtonGoCoinShop()
	{
		OnEventClose();
		MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupCoinSaleShop);
	}
}

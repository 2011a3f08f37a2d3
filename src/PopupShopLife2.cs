/*
 * Shop popup for a life pack that offers two routes. The player can buy the missing lives with
 * coins through NetRequestBuyItem, or buy server package 2 with real money through IAPManager
 * product 12. SetPopup fills in prices and the matching life item. The coin path ends in
 * WaitNetworkBuyItemByCoin and a life effect; the cash path runs BuyProduct, then
 * OnPurchaseSuccess, then WaitNetworkPurchasePackage. purchaseReachedStep tracks funnel progress
 * so that OnEventClose can report where the player stopped. Loading is shown before each request
 * and hidden in its callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;

public class PopupShopLife2 : Popup
{
    //---------------//
    public GameObject ObjIdleLife;
    public GameObject ObjEffLife;

    /// <summary>
    /// textNeedNumOfCoin, needNumOfCoin and currentBuySpecItemData come from the item matched in
    /// SetPopup; they keep 0 and null when no item matches.
    /// </summary>
    public Text textNeedNumOfCoin;
	public Text[] textNeedNumOfLife;
	private PacketDataSpecItemData currentBuySpecItemData = null;
	private int needNumOfCoin = 0;
	private int needNumOfLife = 0;
    //---------------//

    public Text RewardCoinCount;
    public Text RewardLifeTime;
    public Text PackageCost;

	/// <summary>
	/// Store product index, set to 12 by SetPopup and -1 until then.
	/// </summary>
	private int orderIndex = -1;

    PacketDataSpecPackage packageData = new PacketDataSpecPackage();
    /// <summary>
    /// Key of the package in m_dicTablePackage. Start closes the popup when this key is absent, and
    /// GetPriceDollar then returns 0.
    /// </summary>
    readonly int packageIndex = 2;


    /// <summary>
    /// Last funnel step reached. OnEventClose reports it unless it is Purchased.
    /// </summary>
    private AppEventManager.PurchaseReachedStep purchaseReachedStep;

    private PurchaseEventArgs purchaseEvent;


	/// <summary>
	/// Elapsed seconds count from PopupOpenDateTime and are truncated: a popup opened 42.7 seconds
	/// ago reports 42.
	/// </summary>
	public void SendAppEventPurchaseFunnel(int beforeCoin, AppEventManager.PurchaseReachedStep step)
	{
        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchaseFunnelConversionRate(
            AppEventManager.PurchaseTypeOfPopup.Unlimited_Life_Pack, step, beforeCoin, 0, GetPriceDollar(),
            (int)(System.DateTime.Now - PopupOpenDateTime).TotalSeconds);
	}

	public void SetPopup()
	{
		// Clears the coin category; the coin path sets it to Life again only when coins fall
		// short.
		AppEventManager.m_TempBox.coinCategory = AppEventManager.CoinCategory.Null;

		ObjIdleLife.SetActive(true);
		ObjEffLife.SetActive(false);

		MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(true);

        orderIndex = 12;
        // If the package is missing this returns before any text is set, leaving orderIndex at 12
        // and the life fields unset.
        if (!MonoSingleton<ServerDataTable>.Instance.m_dicTablePackage.TryGetValue(packageIndex, out packageData))
            return;

        // Coins come from reward 0 and minutes from reward 1's seconds by integer division, so
        // 3600 gives 60 mins. With fewer than two rewards, fixed text is shown instead.
        if ( packageData.list.Length >= 2 )
        {
            RewardCoinCount.text = packageData.list[0].r_cnt.ToString();
            RewardLifeTime.text = packageData.list[1].r_cnt / 60 + " mins";
        } else {
            RewardCoinCount.text = "50";
            RewardLifeTime.text = "60 mins";
        }
		// The dollar text is replaced by the store's localized price whenever the product is
		// found.
		PackageCost.text =  "US $ " + packageData.price;

        Product product = MonoSingleton<IAPManager>.Instance.GetProduct(orderIndex);
        if (product != null)
        {
            PackageCost.text = MonoSingleton<IAPManager>.Instance.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
        }

		// Lives to buy are the gap to the maximum: max 5 with 2 left needs 3.
		needNumOfLife = MonoSingleton<PlayerDataManager>.Instance.MaxLifeCount - MonoSingleton<PlayerDataManager>.Instance.LifeCount;

        // Picks the enabled type-1 shop item whose normal_cnt equals the missing lives; if several
        // match, the last in enumeration order wins. With full lives the count is 0, so only an
        // item for 0 lives can match.
        foreach (PacketDataSpecItemData specItemData in MonoSingleton<ServerDataTable>.Instance.m_dicTableItemShop.Values)
		{
            if (specItemData.item_type == 1 && specItemData.use == 1 )
			{
                if ( needNumOfLife == specItemData.normal_cnt )
				{
					for( int i=0; i<textNeedNumOfLife.Length; i++ )
						textNeedNumOfLife[i].text = specItemData.item_name;
                    needNumOfCoin = specItemData.normal_price;
                    textNeedNumOfCoin.text = specItemData.normal_price.ToString();
                    currentBuySpecItemData = specItemData;
				}
			}
		}
	}

	public override void Start()
	{
        // Closes through the base class before base.Start when the package is missing, so no
        // popup-shown event is sent.
        if ( MonoSingleton<ServerDataTable>.Instance.m_dicTablePackage.ContainsKey( packageIndex ) == false )
        {
            base.OnEventClose();
            return;
        }

		base.Start();

		purchaseReachedStep = AppEventManager.PurchaseReachedStep.PopupOpened;
        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchaseFunnelPopupShown(AppEventManager.PurchaseTypeOfPopup.Unlimited_Life_Pack);
	}

	public void OnPressButtonPurchaseByCoin()
	{
		SoundSFX.Play(SFXIndex.ButtonClick);

		// Offline players get the connection-lost popup and no request is sent.
		if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.Offline)
		{
			MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
			return;
		}

		// A player short on coins is sent to the coin shop, tagged as a life purchase, instead of
		// buying.
		if (MonoSingleton<PlayerDataManager>.Instance.Coin - needNumOfCoin < 0)
		{
			AppEventManager.m_TempBox.coinCategory = AppEventManager.CoinCategory.Life;
			AppEventManager.m_TempBox.adAccessedBy = AppEventManager.AdAccessedBy.Coin_Store_Automatic_Popup;
			MonoSingleton<PopupManager>.Instance.OpenPopupShopCoin();
		}
		else
		{
			// With no matched item nothing is sent, as when lives are full.
			if (currentBuySpecItemData != null)
			{
				ReqPacketBuyItem reqPacket = new ReqPacketBuyItem();
				reqPacket.gid = MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo;
				reqPacket.target_id = currentBuySpecItemData.iid;
				reqPacket.target_type = currentBuySpecItemData.item_type;

				MonoSingleton<UIManager>.Instance.ShowLoading();
                NetRequestBuyItem.Request(reqPacket, WaitNetworkBuyItemByCoin);
			}
		}
	}

    public void WaitNetworkBuyItemByCoin(ResPacketBuyItem res)
    {
		// Every response part used below must exist and the response must not be an error;
		// otherwise the failure popup opens. Loading is hidden in both cases.
		if( res != null
			&& currentBuySpecItemData != null
            && res.m_EXCHANGE_ITEM != null
            && res.m_EXCHANGE_ITEM.myinfo != null
            && !res.IsError() )
		{
			// Coins are read before SetCoin so the events get both the old balance and the
			// server's new one.
			int coinBefore = MonoSingleton<PlayerDataManager>.Instance.Coin;
            MonoSingleton<AppEventManager>.Instance.SendAppEventCoinConsumed(currentBuySpecItemData.normal_price, -1,
                MonoSingleton<PlayerDataManager>.Instance.Coin, res.m_EXCHANGE_ITEM.myinfo.coin,
                AppEventManager.CoinCategory.Life, string.Format("Life Pack : {0} Lives", needNumOfLife),
                currentBuySpecItemData.iid);
			MonoSingleton<PlayerDataManager>.Instance.SetCoin(res.m_EXCHANGE_ITEM.myinfo.coin);
			MonoSingleton<PlayerDataManager>.Instance.IncreaseLife(needNumOfLife, AppEventManager.ItemEarnedBy.Purchased_with_Coins);

			MonoSingleton<AppEventManager>.Instance.SendAppEventLifePurchased(needNumOfLife,
                coinBefore, currentBuySpecItemData.normal_price,
                MonoSingleton<PlayerDataManager>.Instance.lastPlayedLevel);
            
            UIManager.TuneLogUsedCoin(currentBuySpecItemData.normal_price);

			// The effect runs on UIManager rather than on this popup, so it checks after its wait
			// that the popup still exists.
			MonoSingleton<UIManager>.Instance.StartCoroutine(processEffGetLife());			
		}
		else
		{
			MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupInAppPurchaseFailed);
		}
		
		MonoSingleton<UIManager>.Instance.HideLoading();	
    }

	private IEnumerator processEffGetLife()
	{
		ObjIdleLife.SetActive(false);
		ObjEffLife.SetActive(true);
        
        yield return new WaitForSeconds(2.167f);

        // Unity reports a destroyed component as null, so a popup closed during the 2.167-second
        // wait skips the reward effect and OnEventClose.
        if (this == null)
            yield break;

		MonoSingleton<UIOverlayEffectManager>.Instance.ShowGetRewardEffect(ServerItemIndex.Life);
        
		ObjIdleLife.SetActive(true);
		ObjEffLife.SetActive(false);
	
        OnEventClose();
	}

    public void OnPressButtonPurchaseByCash()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);

        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchaseFunnelButtonClicked(
            AppEventManager.PurchaseTypeOfPopup.Unlimited_Life_Pack, 0, GetPriceDollar(),
            (int)(System.DateTime.Now - AppEventManager.m_TempBox.PurchaseFunnelStepElapsedTime).TotalSeconds);

        // When BuyProduct returns true, loading stays up until WaitNetworkPurchasePackage or
        // OnPurchaseFailed hides it.
        if (MonoSingleton<IAPManager>.Instance.BuyProduct(orderIndex,
            OnPurchaseSuccess, OnPurchaseFailed))
        {
            MonoSingleton<UIManager>.Instance.ShowLoading();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideLoading();
        }
    }

    public void OnPurchaseSuccess(PurchaseEventArgs e = null)
    {
        purchaseEvent = e;

        ReqPacketControlBuyPackage reqBuyPackage = new ReqPacketControlBuyPackage();        
        // The store receipt is copied into the server request, which names the package by sp_idx.
        // The server's answer arrives in WaitNetworkPurchasePackage.
        IAPManager.ConvertUnityIAPReceiptToDorteriaServerReceiptData(purchaseEvent, reqBuyPackage);
        reqBuyPackage.lid = packageData.sp_idx;
        NetRequestControl.RequestBuyPackage(reqBuyPackage, WaitNetworkPurchasePackage);

        IAPManager.IAPTuneEvent(purchaseEvent, packageData.sp_idx, "UnlimitedLifePack");

        MonoSingleton<AppEventManager>.Instance.SendFBPredefinedAppEventPurchase(
            (float)purchaseEvent.purchasedProduct.metadata.localizedPrice,
            purchaseEvent.purchasedProduct.metadata.isoCurrencyCode);
    }

    public void WaitNetworkPurchasePackage(ResPacketControlBuyPackage res)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();

        if (res != null
            && !res.IsError()
            && res.m_BUY_PACKAGE != null
            && res.m_BUY_PACKAGE.myinfo != null
            && res.m_BUY_PACKAGE.cs != null)
        {
            // The balance is captured before any pack rewards are applied, so both reward items
            // and SetCoin count toward the coins received.
            int coinBeforeChargingThePack = MonoSingleton<PlayerDataManager>.Instance.Coin;
            //@ 보상 처리
            if (res.m_BUY_PACKAGE.item != null)
            {
                for (int i = 0; i < res.m_BUY_PACKAGE.item.Length; i++)
                {
                    MonoSingleton<PlayerDataManager>.Instance.RewardServerItem(res.m_BUY_PACKAGE.item[i],
                        AppEventManager.ItemEarnedBy.Purchased_with_Real_Money);
                }
            }

            // Coins received is the difference across the rewards and SetCoin, e.g. 120 before and
            // 170 after gives 50.
            MonoSingleton<PlayerDataManager>.Instance.SetCoin(res.m_BUY_PACKAGE.myinfo.coin);
            int numberOfCoinsReceived = MonoSingleton<PlayerDataManager>.Instance.Coin - coinBeforeChargingThePack;

            int gid = (MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.Game) ?
                MapData.main.gid : -1;
            AppEventManager.m_TempBox.coinProductType = AppEventManager.CoinPurchasedProductType.Unlimited_Life_Pack;
            MonoSingleton<AppEventManager>.Instance.SendAppEventCoinPurchased(gid, coinBeforeChargingThePack, numberOfCoinsReceived, 0, GetPriceDollar());
            MonoSingleton<AppEventManager>.Instance.SendAppEventPurchased(gid, coinBeforeChargingThePack, numberOfCoinsReceived, 0, GetPriceDollar());

            MonoSingleton<AppEventManager>.Instance.SendAppEventCoinEarned(gid, coinBeforeChargingThePack, numberOfCoinsReceived,
                MonoSingleton<PlayerDataManager>.Instance.Coin, AppEventManager.ItemEarnedBy.Purchased_with_Real_Money);
            // pay_cnt is read from myInfo before myInfo is replaced with the server's copy below,
            // so first-purchase detection uses the state from before this buy.
            if (MonoSingleton<PlayerDataManager>.Instance.myInfo.pay_cnt == 0)
            {
                MonoSingleton<AppEventManager>.Instance.SendAppEventFirstTimePurchase(gid, coinBeforeChargingThePack, numberOfCoinsReceived, 0, GetPriceDollar(), orderIndex);
            }


            MonoSingleton<AppEventManager>.Instance.SendAppEventPurchaseFunnelConfirmed(
                AppEventManager.PurchaseTypeOfPopup.Unlimited_Life_Pack, coinBeforeChargingThePack, 0, GetPriceDollar(),
                (int)(System.DateTime.Now - AppEventManager.m_TempBox.PurchaseFunnelStepElapsedTime).TotalSeconds);
            // Marking Purchased here stops OnEventClose from sending a second funnel event.
            purchaseReachedStep = AppEventManager.PurchaseReachedStep.Purchased;
			SendAppEventPurchaseFunnel(coinBeforeChargingThePack, AppEventManager.PurchaseReachedStep.Purchased);

            MonoSingleton<PlayerDataManager>.Instance.myInfo = res.m_BUY_PACKAGE.myinfo;
            MonoSingleton<UIManager>.Instance.UpdateCoinShopTag();
            // The coin effect closes the popup when it finishes.
            MonoSingleton<UIManager>.Instance.ShowGetCoinEffect(transform, Vector2.zero, OnEventClose, numberOfCoinsReceived);

        }
        else
        {

            // On a bad response the popup stays open, hides the currency layer and shows a generic
            // error.
            MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(false);

            MonoSingleton<PopupManager>.Instance.OpenCommonPopup(PopupType.PopupCommonInfo, "Error", "Purchase error");
        }

    }

    public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();

        // A user cancel records the funnel step as the button click instead of showing the failure
        // popup.
        if (reason != PurchaseFailureReason.UserCancelled)
        {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupInAppPurchaseFailed);
        }
        else
        {
            MonoSingleton<AppEventManager>.Instance.SendAppEventPurchaseFunnelCanceled(
                AppEventManager.PurchaseTypeOfPopup.Unlimited_Life_Pack, 0, GetPriceDollar(),
                (int)(System.DateTime.Now - AppEventManager.m_TempBox.PurchaseFunnelStepElapsedTime).TotalSeconds);
            purchaseReachedStep = AppEventManager.PurchaseReachedStep.ClickedPurchaseButton;
        }
    }

    public override void OnEventClose()
    {
        base.OnEventClose();

        MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(false);

        // Reports the step reached so far, for example PopupOpened when the player closes without
        // buying.
        if (purchaseReachedStep != AppEventManager.PurchaseReachedStep.Purchased)
        {
            SendAppEventPurchaseFunnel(MonoSingleton<PlayerDataManager>.Instance.Coin, purchaseReachedStep);
        }
    }

    /// <summary>
    /// Package price from the server table, or 0 when package 2 is missing.
    /// </summary>
    private float GetPriceDollar()
    {
        float price = 0;
        if (MonoSingleton<ServerDataTable>.Instance.m_dicTablePackage.ContainsKey(packageIndex))
        {
            price = MonoSingleton<ServerDataTable>.Instance.m_dicTablePackage[packageIndex].price;
        }

        return price;
    }
}

/*
 * Runs a three-box reward popup where the player opens one box for free and may then pay coins for
 * a second. SetPopup must supply the item list before any box is pressed, and Start loads the
 * price from the shop table. Each pick goes to the server when the connection is verified; the
 * free pick can also be granted locally when it is not. After the reward is applied, timed
 * coroutines on the UIManager reveal the box and switch box and button states. Those coroutines
 * can outlive this popup, so each state change first checks whether it still exists. Closing opens
 * any untouched boxes and then reports how many rewards were opened.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ServerPacketInfo;

public class PopupGacha : Popup
{
    [Header("Buttons, Texts")]
    public Text[] TextItemPrice;
    public GameObject TextDesc01, TextDesc02;
    public GameObject ExitButton;
    public GameObject[] ButtonsSelect;
    public GameObject[] ButtonsPurchase;
    /// <summary>
    /// ObjBoxesIdle, ObjRewards and ObjRestBoxes are indexed by box number like BoxStates, and
    /// UpdateBoxStates is their only toggle.
    /// </summary>
    public GameObject[] ObjBoxesIdle;
    public GameObject[] ObjRewards;
    public GameObject[] ObjRestBoxes;
    /// <summary>
    /// Both sets are filled from itemList by SetRewards, so element i shows itemList[i], and each
    /// set needs at least itemList.Length entries.
    /// </summary>
    public GameObject[] Rewards1;
    public GameObject[] Rewards2;

    private PacketDataGachaItemList[] itemList;
    /// <summary>
    /// The box last chosen. The network callbacks and effect coroutines read it when they run, not
    /// when the press happened.
    /// </summary>
    private int rewardedItemIndex;
    /// <summary>
    /// Set once the free reveal starts. From then on, idle-box presses go to the paid path and the
    /// X button closes the popup.
    /// </summary>
    private bool reward1stBox = false;
    /// <summary>
    /// Box states: 0 idle, 1 reward shown, 2 rest box opened. Button states: 0 select, 1 purchase,
    /// 2 hidden.
    /// </summary>
    private int[] BoxStates = new int[3];
    private int[] ButtonStates = new int[3];
    /// <summary>
    /// True while a reveal or closing coroutine runs. Idle-box presses and ShowEffectBeforeClose
    /// are ignored during that time.
    /// </summary>
    private bool EffectWaiting;
    /// <summary>
    /// Replaced in Start only when the shop table has the RandomBox key. Otherwise it keeps this
    /// new instance's price.
    /// </summary>
    private PacketDataSpecItemData buyItem = new PacketDataSpecItemData();

    public override void Start()
    {
        base.Start();

        SoundSFX.Play(SFXIndex.RandomBoxPopupOpen);

        TextDesc01.SetActive(true);
        TextDesc02.SetActive(false);
        ExitButton.SetActive(false);

        for (int i = 0; i < 3; i++)
        {
            UpdateBoxStates(i, 0);
            UpdateButtonStates(i, 0);
        }

        // The key check avoids a dictionary lookup failure when the shop table lacks the item.
        if (MonoSingleton<ServerDataTable>.Instance.m_dicTableItemShop.ContainsKey((int)ServerItemIndex.RandomBox))
        {
            buyItem = MonoSingleton<ServerDataTable>.Instance.m_dicTableItemShop[(int)ServerItemIndex.RandomBox];
            for (int i = 0; i < TextItemPrice.Length; i++)
            {
                TextItemPrice[i].text = buyItem.normal_price.ToString();
            }
        }
    }

    public void SetPopup(PacketDataGachaItemList[] list)
    {
        // The array is kept by reference, and the offline path in OnPressSelectButton edits its
        // elements.
        itemList = list;
        SetRewards(Rewards1);
        SetRewards(Rewards2);
    }


    //Reward items on boxes
    private void SetRewards(GameObject[] rewardObjects)
    {
        // GetComponentInChildren returns the first matching component on the object or its
        // children, so each slot shows one icon and one count.
        for (int i = 0; i < itemList.Length; i++)
        {
            Image iconObject = (Image)rewardObjects[i].GetComponentInChildren(typeof(Image));
            if (iconObject)
            {
                iconObject.sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite((ServerItemIndex)itemList[i].item_id);
            }

            Text countObject = (Text)rewardObjects[i].GetComponentInChildren(typeof(Text));
            if (countObject)
            {
                countObject.text = PlayerDataManager.GetRewardCountValue((ServerItemIndex)itemList[i].item_id, itemList[i].reward_count);
            }
        }
    }

    #region Update States and Animations
    /// <summary>
    /// Handles the free pick for box index (0 to 2).
    /// </summary>
    public void OnPressSelectButton(int index)
    {
        rewardedItemIndex = index;
        SoundSFX.Play(SFXIndex.ButtonClick);

        // Only a Currency reward sends its count to the server. For example, Currency with
        // reward_count 50 sends 50, and any other item sends 0.
        int nReqCount = 0;
        if (itemList[rewardedItemIndex].item_id == (int)ServerItemIndex.Currency)
        {
            nReqCount = itemList[rewardedItemIndex].reward_count;
        }

        // Hides every button so no second request can start while this one is pending.
        for (int i = 0; i < ButtonStates.Length; i++)
        {
            UpdateButtonStates(i, 2);
        }

        if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.NetVerified)
        {
            MonoSingleton<UIManager>.Instance.ShowLoading();

            // The second argument is the coin price, which is 0 here. The paid path passes
            // buyItem.normal_price instead.
            NetRequestGachaResult.Request(nReqCount, 0, OnNetworkCompleteSelectButton);
        }
        else
        {
            //Internet connection is not good. It may be happend from air plane mode
            //Randombox Reward is completely handled at client side
            if (itemList[rewardedItemIndex].item_id == (int)ServerItemIndex.Currency)
            {
                // Without the server, a Currency reward becomes one Mileage, and both reward sets
                // are redrawn so the icons match what is granted.
                itemList[rewardedItemIndex].item_id = (int)ServerItemIndex.Mileage;
                itemList[rewardedItemIndex].reward_count = 1;
                SetRewards(Rewards1);
                SetRewards(Rewards2);
            }
            // The reward is granted locally with no server coin balance applied.
            MonoSingleton<PlayerDataManager>.Instance.RewardServerItem((ServerItemIndex)itemList[rewardedItemIndex].item_id, itemList[rewardedItemIndex].reward_count, AppEventManager.ItemEarnedBy.Random_Box);
            MonoSingleton<UIManager>.Instance.StartCoroutine(ProcessSelectEffect());
        }
    }
    /// <summary>
    /// If the result is null or an error, only the loading indicator is hidden, and the buttons
    /// stay in state 2.
    /// </summary>
    private void OnNetworkCompleteSelectButton(ResPacketGachaResult res)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();
        if ((res != null) && (res.m_GIFT_BOX_RESULT != null) && !res.IsError())
        {
            //record: coin earned, if normal map
            if (MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.Game && itemList[rewardedItemIndex].item_id == (int)ServerItemIndex.Currency)
            {
                // Read before SetCoin below, so it is the balance before the reward.
                int before = MonoSingleton<PlayerDataManager>.Instance.Coin;
                int earned = itemList[rewardedItemIndex].reward_count;
                int after = res.m_GIFT_BOX_RESULT.myinfo.coin;
                MonoSingleton<AppEventManager>.Instance.SendAppEventCoinEarned(MapData.main.gid, before, earned, after, AppEventManager.ItemEarnedBy.Random_Box);
            }

            //Completed
            MonoSingleton<PlayerDataManager>.Instance.RewardServerItem((ServerItemIndex)itemList[rewardedItemIndex].item_id, itemList[rewardedItemIndex].reward_count, AppEventManager.ItemEarnedBy.Random_Box);
            // Runs after RewardServerItem, so the server's coin value is the final balance.
            MonoSingleton<PlayerDataManager>.Instance.SetCoin(res.m_GIFT_BOX_RESULT.myinfo.coin);
            MonoSingleton<UIManager>.Instance.StartCoroutine(ProcessSelectEffect());
        }
    }
    /// <summary>
    /// Waits 0.3 s, reveals the chosen box, then waits 2.667 s before switching the buttons and
    /// texts.
    /// </summary>
    private IEnumerator ProcessSelectEffect()
    {
        EffectWaiting = true;
        reward1stBox = true;

        //Waiting Card Effect 
        yield return new WaitForSeconds(0.3f);

        UpdateBoxStates(rewardedItemIndex, 1);
        SoundSFX.Play(SFXIndex.RandomBoxReward);

        //Waiting Animation Finish
        yield return new WaitForSeconds(2.667f);

        // The coroutine runs on the UIManager and can outlive this popup, whose fields would then
        // be unusable.
        if (this == null)
        {
            yield break;
        }

        // The opened box's button stays hidden, and the other two become purchase buttons.
        for (int i = 0; i < ButtonStates.Length; i++)
        {
            if (i == rewardedItemIndex)
            {
                //Get out state relay on animation
                UpdateButtonStates(i, 2);
            }
            else
            {
                //Get More Gift State
                UpdateButtonStates(i, 1);
            }
        }

        //deactivate random text / activate random text02
        TextDesc01.SetActive(false);
        TextDesc02.SetActive(true);

        //activate exit button
        ExitButton.SetActive(true);

        EffectWaiting = false;
        MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(true);
    }

    /// <summary>
    /// Handles the paid pick. It is refused only when the status is Offline, while the free pick
    /// needs NetVerified to go to the server.
    /// </summary>
    public void OnPressGetMoreGiftButton(int index)
    {
        SoundSFX.Play(SFXIndex.ButtonClick);

        if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.Offline)
        {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
            return;
        }


        rewardedItemIndex = index;

        int nReqCount = 0;
        if (itemList[rewardedItemIndex].item_id == (int)ServerItemIndex.Currency)
        {
            nReqCount = itemList[rewardedItemIndex].reward_count;
        }

        // Client-side funds check. With a price of 100 and Coin of 100 it passes, because the
        // comparison is greater-or-equal.
        if (MonoSingleton<PlayerDataManager>.Instance.Coin >= buyItem.normal_price)
        {
            for (int i = 0; i < ButtonStates.Length; i++)
            {
                UpdateButtonStates(i, 2);
            }
            MonoSingleton<UIManager>.Instance.ShowLoading();

            NetRequestGachaResult.Request(nReqCount, buyItem.normal_price, OnNetworkCompleteGetMoreGiftButton);
        }
        else
        {
            //Lack of Money
            AppEventManager.m_TempBox.coinCategory = AppEventManager.CoinCategory.RandomBox;
            // The coin category is stored before the coin shop opens.
            MonoSingleton<PopupManager>.Instance.OpenPopupShopCoin();
        }
    }

    /// <summary>
    /// Like OnNetworkCompleteSelectButton, it does nothing beyond hiding loading when the result is
    /// missing or an error.
    /// </summary>
    public void OnNetworkCompleteGetMoreGiftButton(ResPacketGachaResult res)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();
        if ((res != null) && (res.m_GIFT_BOX_RESULT != null) && !res.IsError())
        {
            // Both values are taken before SetCoin, so the event logs the balances before and
            // after the purchase.
            int before = MonoSingleton<PlayerDataManager>.Instance.Coin;
            int after = res.m_GIFT_BOX_RESULT.myinfo.coin;

            //record: coin consumed & reward coin, if normal map
            if (MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.Game)
            {
                // The price is reported as consumed even when the bought reward is itself
                // Currency. In that case an earned event follows.
                MonoSingleton<AppEventManager>.Instance.SendAppEventCoinConsumed(buyItem.normal_price, MapData.main.gid, before, after, AppEventManager.CoinCategory.RandomBox, string.Format("Random Box : 1st Box"), buyItem.iid);

                if (itemList[rewardedItemIndex].item_id == (int)ServerItemIndex.Currency)
                {
                    int earned = itemList[rewardedItemIndex].reward_count;
                    MonoSingleton<AppEventManager>.Instance.SendAppEventCoinEarned(MapData.main.gid, before, earned, after, AppEventManager.ItemEarnedBy.Random_Box);
                }
            }

            MonoSingleton<PlayerDataManager>.Instance.RewardServerItem((ServerItemIndex)itemList[rewardedItemIndex].item_id, itemList[rewardedItemIndex].reward_count, AppEventManager.ItemEarnedBy.Random_Box);
            MonoSingleton<PlayerDataManager>.Instance.SetCoin(res.m_GIFT_BOX_RESULT.myinfo.coin);
            MonoSingleton<UIManager>.Instance.StartCoroutine(ProcessPurchaseEffect());
        }
    }

    /// <summary>
    /// Reveals the bought box, then opens every box still idle as a rest box. After that, no box
    /// remains for another purchase.
    /// </summary>
    private IEnumerator ProcessPurchaseEffect()
    {
        EffectWaiting = true;

        //Waiting Card Effect 
        yield return new WaitForSeconds(0.3f);

        UpdateBoxStates(rewardedItemIndex, 1);
        SoundSFX.Play(SFXIndex.RandomBoxReward);

        //Waiting Animation Finish
        yield return new WaitForSeconds(2.667f);

        // A box the player never picked is still 0 here and becomes 2. The boxes already revealed
        // are 1 and are skipped.
        for (int i = 0; i < BoxStates.Length; i++)
        {
            if (BoxStates[i] == 0)
            {
                SoundSFX.Play(SFXIndex.RandomBoxOpenRestBox, false, 0.717f);
                UpdateBoxStates(i, 2);
            }
        }

        if (this != null)
        {
            //deactivate random text
            TextDesc01.SetActive(false);
            // Both descriptions are hidden, unlike after the free pick, where the second text is
            // shown.
            TextDesc02.SetActive(false);

            //activate exit button
            ExitButton.SetActive(true);
        }

        EffectWaiting = false;
    }


    /// <summary>
    /// Sets a box's state and swaps its visible objects to match. Values other than 0, 1 and 2
    /// store the state but change no objects.
    /// </summary>
    private void UpdateBoxStates(int index, int value)
    {
        //Handle Exception - When scene is changed and this object is destroyed, but coroutin remains forever
        if (this == null)
        {
            return;
        }

        BoxStates[index] = value;
        switch (value)
        {
            case 0:
                {
                    ObjBoxesIdle[index].SetActive(true);
                    ObjRewards[index].SetActive(false);
                    ObjRestBoxes[index].SetActive(false);
                }
                break;
            case 1:
                {
                    ObjBoxesIdle[index].SetActive(false);
                    ObjRewards[index].SetActive(true);
                    // Stops the reward animator 2.967 s after the reveal. The Animator is looked
                    // up now, and OffAnimator checks it for null later.
                    MonoSingleton<UIManager>.Instance.StartCoroutine(OffAnimator(ObjRewards[index].GetComponent<Animator>(), index));
                }
                break;
            case 2:
                {
                    ObjBoxesIdle[index].SetActive(false);
                    ObjRestBoxes[index].SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// The wait is slightly longer than the 2.667 s the callers wait, so the animator stops after
    /// the reveal animation ends.
    /// </summary>
    private IEnumerator OffAnimator(Animator ani, int index)
    {
        yield return new WaitForSeconds(2.967f);

        if (ani != null)
        {
            ani.enabled = false;
        }
    }

    /// <summary>
    /// Sets a button state and shows at most one of the select and purchase buttons for that box.
    /// </summary>
    private void UpdateButtonStates(int index, int value)
    {
        //Handle Exception - When scene is changed and this object is destroyed, but coroutin remains forever
        if (this == null)
        {
            return;
        }

        ButtonStates[index] = value;
        switch (value)
        {
            case 0:
                {
                    //First
                    ButtonsSelect[index].SetActive(true);
                    ButtonsPurchase[index].SetActive(false);
                }
                break;
            case 1:
                {
                    //Get More Gift
                    ButtonsSelect[index].SetActive(false);
                    ButtonsPurchase[index].SetActive(true);
                }
                break;
            case 2:
                {
                    //After the second box
                    ButtonsSelect[index].SetActive(false);
                    ButtonsPurchase[index].SetActive(false);
                }
                break;
        }
    }
    #endregion

    #region Effects and Close
    /// <summary>
    /// Ignored while any effect is running, so the close sequence cannot start twice or interrupt a
    /// reveal.
    /// </summary>
    public void ShowEffectBeforeClose()
    {
        if (EffectWaiting == true)
        {
            return;
        }

        SoundSFX.Play(SFXIndex.ButtonClick);
        MonoSingleton<UIManager>.Instance.StartCoroutine(ProcessShowEffect());
    }
    /// <summary>
    /// Opens any idle boxes at once and waits 3 s only if at least one opened. For example, after a
    /// single free pick, two boxes open and the close follows 3 s later.
    /// </summary>
    private IEnumerator ProcessShowEffect()
    {
        EffectWaiting = true;

        int count = 0;
        for (int i = 0; i < BoxStates.Length; i++)
        {
            if (BoxStates[i] == 0)
            {
                count++;
                SoundSFX.Play(SFXIndex.RandomBoxOpenRestBox, false, 0.717f);
                UpdateBoxStates(i, 2);
            }
        }

        if (count > 0)
        {
            //Waiting box open 
            yield return new WaitForSeconds(3.0f);
        }

        OnEventClose();
    }

    /// <summary>
    /// The count includes only boxes in state 1, so it is 1 after a free pick alone and 2 after a
    /// purchase. Rest boxes are not counted.
    /// </summary>
    public override void OnEventClose()
    {
        base.OnEventClose();
        MonoSingleton<UIManager>.Instance.HideCoinCurrentMenuLayer();

        int openCount = 0;
        for (int i = 0; i < BoxStates.Length; i++)
        {
            if (BoxStates[i] == 1)
            {
                openCount++;
            }
        }

        MonoSingleton<AppEventManager>.Instance.SendAppEventRandomBoxResult(openCount);
    }

    /// <summary>
    /// Before any reward, X logs the event and opens a random box. Afterwards it starts the close
    /// sequence.
    /// </summary>
    public void OnPressXButton()
    {
        if (reward1stBox == false)
        {
            MonoSingleton<AppEventManager>.Instance.SendAppEventRandomBoxClosedByX();
            // The integer Range excludes its upper bound, giving 0, 1 or 2.
            OnPressSelectButton(Random.Range(0, 3));
        }
        else
        {
            ShowEffectBeforeClose();
        }
    }

    /// <summary>
    /// Pressing a box acts like its button: a free pick before the first reward and a paid pick
    /// after it.
    /// </summary>
    public void OnPressIdleBox(int index)
    {
        if (EffectWaiting == true)
        {
            return;
        }

        if (reward1stBox == false)
        {
            OnPressSelectButton(index);
        }
        else
        {
            OnPressGetMoreGiftButton(index);
        }
    }
    #endregion
}

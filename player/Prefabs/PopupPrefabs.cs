/*
 * Registers the ui area's builders: popups through Popup<T>, sixteen info popups as titled
 * PopupCombination objects, banners under "Banners/<BannerType>", and the "UI/..." objects.
 * Popup<T> is internal and is also used by EventPrefabs. Its builder makes the filled popup, adds
 * the close button, then ButtonOK, and runs setUp last. Wire adds a Button to a GameObject that
 * Fill has already created.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Prefabs of the ui area: the game's popups, the plain info popups, the banners and the
/// objects UIManager and the lobby load ("UI/...").
/// </summary>
public static class PopupPrefabs
{
    public static void Register()
    {
        Popup<PopupCSReward>(PopupType.PopupCSReward);
        // buttonOk is a GameObject made by Fill, and Wire turns it into a button.
        Popup<PopupCoinSpinTutorial>(PopupType.PopupCoinSpinTutorial, p => Wire(p.buttonOk, p.OnClick));
        Popup<PopupDebugRevisionLog>(PopupType.PopupDebugRevisionLog);
        Popup<PopupFacebookLogin>(PopupType.PopupInductFacebookLogin, p =>
        {
            Wire(p.buttonLogin, p.OnPressButtonLogin);
            Wire(p.buttonClaim, p.OnPressButtonClaim);
        });
        Popup<PopupFortuneCookie>(PopupType.PopupFortuneCookie, p =>
        {
            // claim already is a Button, so only the listener is added.
            p.claim.onClick.AddListener(p.OnPressClaim);
            Wire(p.ObjButtonClose, p.OnPressButtonCancel);
            Wire(p.ObjButtonChallenge, p.OnPressButtonAccept);
            // AddComponent does not fill, so the new ItemsQuestList is filled explicitly.
            Placeholder.Fill(p.ObjBaseQuestList.AddComponent<ItemsQuestList>());
        });
        Popup<PopupFriendPermission>(PopupType.PopupFriendPermission);
        Popup<PopupGacha>(PopupType.PopupGacha, p =>
        {
            // After Make these arrays are empty, because Fill gives null arrays zero length.
            // Refilling them with three null slots lets the second Fill create children, for
            // example Rewards1 becomes Rewards10, Rewards11 and Rewards12. WireGacha indexes 0 to
            // 2 into these arrays.
            p.TextItemPrice = new Text[3];
            p.ButtonsSelect = new GameObject[3];
            p.ButtonsPurchase = new GameObject[3];
            p.ObjBoxesIdle = new GameObject[3];
            p.ObjRewards = new GameObject[3];
            p.ObjRestBoxes = new GameObject[3];
            p.Rewards1 = new GameObject[3];
            p.Rewards2 = new GameObject[3];
            Placeholder.Fill(p);
            Placeholder.AddButton(p.transform, "ButtonX", p.OnPressXButton);
            QuestShopPrefabs.WireGacha(p);
        });
        Popup<PopupShopLife2>(PopupType.PopupShopLife2, p =>
        {
            // The same way, one slot gives a single "textNeedNumOfLife0" Text.
            p.textNeedNumOfLife = new Text[1];
            Placeholder.Fill(p);
            Placeholder.AddButton(p.transform, "ButtonPurchaseByCoin", p.OnPressButtonPurchaseByCoin);
            Placeholder.AddButton(p.transform, "ButtonPurchaseByCash", p.OnPressButtonPurchaseByCash);
        });
        Popup<PopupTutorial>(PopupType.PopupTutorial, p =>
        {
            Wire(p.ObjSkipButton, p.OnEventClose);
            // PrefabGretel is replaced by a Gretel asset built with EngineLoop.BuildAsset.
            p.PrefabGretel = EngineLoop.BuildAsset(() => Placeholder.Make<CharacterAnimationGretel>("Gretel").gameObject);
        });

        // Every name in this list starts with "Popup", which the Substring below removes.
        PopupType[] infoPopups =
        {
            PopupType.PopupAmazonChallenge, PopupType.PopupCoinSaleShop, PopupType.PopupComingSoon,
            PopupType.PopupCommonInfo, PopupType.PopupConnectionLost, PopupType.PopupDailyBonusLevelSeeYouAgain,
            PopupType.PopupDorteriaCrossPromotion, PopupType.PopupGetWaterByTime,
            PopupType.PopupInAppPurchaseFailed, PopupType.PopupInviteFriends, PopupType.PopupLeagueRanking,
            PopupType.PopupShopCoin, PopupType.PopupStarterPack,
            PopupType.PopupStoryTellingMessage, PopupType.PopupVideoHelp, PopupType.PopupVideoPackage
        };
        foreach (PopupType type in infoPopups)
            Popup<PopupCombination>(type, p => p.strTitle = type.ToString().Substring("Popup".Length));

        // Each banner is registered as "Banners/" plus its enum name and its object carries that
        // name.
        Banner<BannerGettingToken>(BannerType.GettingToken);
        Banner<BannerUpdateNotification>(BannerType.BannerUpdate);
        Banner<BannerCompleteQuest>(BannerType.CompleteQuest);

        Resources.RegisterPrefab("UI/LoadingAnimation", () => Placeholder.Make<Text>("LoadingAnimation").gameObject);
        Resources.RegisterPrefab("UI/CoinCurrencyMenu", () =>
        {
            Text coin = Placeholder.Make<Text>("CoinCurrencyMenu");
            coin.gameObject.AddComponent<UpdateCoin>();
            // The SALE tag is a child Text of the coin text.
            Placeholder.Make<Text>("SaleTag", coin.transform).text = "SALE";
            return coin.gameObject;
        });
        Resources.RegisterPrefab("UI/UIDownloadEpisode", () =>
        {
            UIDownloadEpisode ui = Placeholder.Make<UIDownloadEpisode>("UIDownloadEpisode");
            Placeholder.AddButton(ui.transform, "ButtonDownload", ui.OnPressDownload);
            Wire(ui.ObjButtonCancel, ui.OnPressCancel);
            return ui.gameObject;
        });
    }

    /// <summary>
    /// A popup with its serialized fields as placeholders, ButtonClose wired to OnEventClose (a
    /// PopupCombination's ObjCloseButton instead) and ButtonOK to OnEventOK or the given handler.
    /// </summary>
    internal static void Popup<T>(PopupType type, Action<T> setUp = null, Func<T, UnityAction> ok = null) where T : Popup
    {
        // setUp runs last, so it finds the fields filled and both buttons already present.
        Resources.RegisterPrefab("Popups/" + type, () =>
        {
            T popup = Placeholder.Make<T>(type.ToString());
            // A PopupCombination uses its filled ObjCloseButton as the close button instead of a
            // new ButtonClose child.
            PopupCombination combination = popup as PopupCombination;
            if (combination != null)
                Wire(combination.ObjCloseButton, popup.OnEventClose);
            else
                Placeholder.AddButton(popup.transform, "ButtonClose", popup.OnEventClose);
            // ok is called with the built popup to choose the handler; with no ok, OnEventOK is
            // used.
            Placeholder.AddButton(popup.transform, "ButtonOK", ok != null ? ok(popup) : popup.OnEventOK);
            if (setUp != null)
                setUp(popup);
            return popup.gameObject;
        });
    }

    static void Banner<T>(BannerType type) where T : MonoBehaviour
    {
        // The path and object name both come from the enum, for example "Banners/GettingToken".
        Resources.RegisterPrefab("Banners/" + type, () => Placeholder.Make<T>(type.ToString()).gameObject);
    }

    static void Wire(GameObject obj, UnityAction onClick)
    {
        obj.AddComponent<Button>().onClick.AddListener(onClick);
    }
}

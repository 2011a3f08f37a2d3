/*
 * Awake builds the loading overlay and the coin menu as hidden children of this object and adds
 * the version checker and tutorial blocker components, so ShowLoading, HideLoading,
 * SetCoinCurrencyMenuLayer and UpdateCoinShopTag only work after Awake has run. Update polls the
 * screen size every frame to raise eventOrientation and opens the quit popup on Escape. The coin
 * effect coroutine holds isWaitingToUpdateForEffect true for its whole run, so other code can wait
 * before updating coin labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AnalyticsSdk;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen-wide UI kept across scenes: the loading overlay, the coin menu shown above popups, fonts,
/// item icons, the coin effect and the screen orientation event.
/// </summary>
public class UIManager : MonoSingleton<UIManager>
{
    /// <summary>
    /// Seconds the "+count" text stays on screen, which is also how long isWaitingToUpdateForEffect
    /// stays true.
    /// </summary>
    const float GetCoinEffectTime = 1.5f;

    public static int ShortCutStartIndex;

    public Font FontDefault;
    public Font FontKorean;
    public Font FontSimpledChinese;

    public GameObject PrefabLoadingAnimation;

    public MarketVersionChecker VersionChecker;
    public TutorialBlockerEvent tutorialBlockerEvent;

    public bool isWaitingToUpdateForEffect;
    public bool isWaitingToUpdateForCookieEffect;

    public event Action<ScreenOrientation> eventOrientation;

    GameObject ObjLoading;
    GameObject ObjCoinCurrencyMenu;
    GameObject ObjCoinShopSaleTag;
    ScreenOrientation lastOrientation;

    public ScreenOrientation CurrentOrientationLandscapeOrPortrait
    {
        // Only width against height counts, so both landscape sides give LandscapeLeft, and a
        // square screen, such as 1080 by 1080, gives Portrait.
        get { return Screen.width > Screen.height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait; }
    }

    /// <summary>
    /// Builds the loading overlay from "UI/LoadingAnimation", the coin menu from "UI/CoinCurrencyMenu",
    /// the version checker and the tutorial blocker.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        // Seeding lastOrientation here means Update raises eventOrientation only on a later
        // change, not on the first frame.
        lastOrientation = CurrentOrientationLandscapeOrPortrait;
        // Any prefab assigned in the inspector is replaced by the resource before the overlay is
        // built.
        PrefabLoadingAnimation = Resources.Load<GameObject>("UI/LoadingAnimation");
        ObjLoading = AddHidden(PrefabLoadingAnimation, "Loading");
        ObjCoinCurrencyMenu = AddHidden(Resources.Load<GameObject>("UI/CoinCurrencyMenu"), "CoinCurrencyMenu");
        // The coin menu prefab needs a direct child named SaleTag, which UpdateCoinShopTag
        // switches on and off.
        ObjCoinShopSaleTag = ObjCoinCurrencyMenu.transform.Find("SaleTag").gameObject;
        VersionChecker = gameObject.AddComponent<MarketVersionChecker>();
        tutorialBlockerEvent = gameObject.AddComponent<TutorialBlockerEvent>();
    }

    GameObject AddHidden(GameObject prefab, string objName)
    {
        // Parenting under this object keeps the instance with the manager, and it stays hidden
        // until a caller activates it.
        GameObject obj = Instantiate(prefab, transform);
        obj.name = objName;
        obj.SetActive(false);
        return obj;
    }

    void Update()
    {
        ScreenOrientation orientation = CurrentOrientationLandscapeOrPortrait;
        // Comparing with the last value makes the event fire once per change rather than every
        // frame.
        if (orientation != lastOrientation)
        {
            lastOrientation = orientation;
            if (eventOrientation != null)
                eventOrientation(orientation);
        }
        // Escape opens the quit popup only when no popup is open; with any popup on the stack it
        // does nothing here.
        if (Input.GetKeyDown(KeyCode.Escape) && MonoSingleton<PopupManager>.Instance.CurrentPopupType == PopupType.PopupNone)
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupAppQuitCrossPromotion);
    }

    public void ShowLoading()
    {
        ObjLoading.SetActive(true);
    }

    public void HideLoading()
    {
        ObjLoading.SetActive(false);
    }

    public Font GetLocalizeFont()
    {
        switch (GlobalSetting.GetSystemLanguage())
        {
            case SystemLanguage.Korean:
                return FontKorean;
            case SystemLanguage.ChineseSimplified:
                return FontSimpledChinese;
            default:
                return FontDefault;
        }
    }

    public void OpenLifePopup()
    {
        PopupShopLife2 popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupShopLife2) as PopupShopLife2;
        if (popup != null)
            popup.SetPopup();
    }

    public void OnPopupShopLife()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        OpenLifePopup();
    }

    /// <summary>
    /// Shows the coin menu over the popups (true) or takes it away (false).
    /// </summary>
    public void SetCoinCurrencyMenuLayer(bool overPopups)
    {
        ObjCoinCurrencyMenu.SetActive(overPopups);
        // The sale tag is refreshed each time the menu is shown, so it follows the current coin
        // sale state.
        if (overPopups)
            UpdateCoinShopTag();
    }

    public void HideCoinCurrentMenuLayer()
    {
        SetCoinCurrencyMenuLayer(false);
    }

    public void UpdateCoinShopTag()
    {
        ObjCoinShopSaleTag.SetActive(MonoSingleton<ContentsEventManager>.Instance.IsEnableCoinSale());
    }

    /// <summary>
    /// The item's icon, the sprite resource "ItemIcon/&lt;ServerItemIndex&gt;".
    /// </summary>
    public Sprite GetServerRewardItemTypeSprite(ServerItemIndex item)
    {
        // Resources.Load returns null when no sprite has that name, and callers get that null.
        return Resources.Load<Sprite>("ItemIcon/" + item);
    }

    /// <summary>
    /// The starter pack is offered only to players who have never paid.
    /// </summary>
    public bool IsEnableStarterPack()
    {
        return !MonoSingleton<PlayerDataManager>.Instance.IsPayUser();
    }

    public static void TuneLogUsedCoin(int coin)
    {
        Analytics.LogEvent("UsedCoin", new Dictionary<string, object> { { "coin", coin } });
    }

    /// <summary>
    /// Shows "+count" at position under parent while the coin labels wait, then runs onComplete.
    /// </summary>
    public void ShowGetCoinEffect(Transform parent, Vector2 position, Action onComplete, int count)
    {
        StartCoroutine(GetCoinEffect(parent, position, onComplete, count));
    }

    IEnumerator GetCoinEffect(Transform parent, Vector2 position, Action onComplete, int count)
    {
        // This is set before the effect appears and cleared after it is destroyed but before
        // onComplete runs, so the callback already sees false.
        isWaitingToUpdateForEffect = true;
        GameObject effect = new GameObject("GetCoinEffect");
        effect.transform.SetParent(parent, false);
        // The position is local to parent, not a screen or world position.
        effect.transform.localPosition = position;
        effect.AddComponent<Text>().text = "+" + count;
        SoundSFX.Play(SFXIndex.GetCoin);

        yield return new WaitForSeconds(GetCoinEffectTime);

        Destroy(effect);
        isWaitingToUpdateForEffect = false;
        if (onComplete != null)
            onComplete();
    }
}

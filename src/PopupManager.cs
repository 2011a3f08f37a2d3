using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens each popup from its prefab "Popups/&lt;PopupType&gt;" on a stack: the newest is on top, and
/// closing it shows the one below again. A dark back-blocking image sits right under the top popup.
/// </summary>
public class PopupManager : MonoSingleton<PopupManager>
{
    class Entry
    {
        public PopupType type;
        public Popup popup;
        public bool keep;
        public bool noBackBlocking;
    }

    static readonly Color BackBlockingLight = new Color(0f, 0f, 0f, 0.5f);
    static readonly Color BackBlockingDark = new Color(0f, 0f, 0f, 0.8f);

    readonly List<Entry> stack = new List<Entry>();
    Image ImageBackBlocking;

    public PopupType CurrentPopupType
    {
        get
        {
            Entry top = Top();
            return top == null ? PopupType.PopupNone : top.type;
        }
    }

    public override void Awake()
    {
        base.Awake();
        gameObject.AddComponent<Canvas>();
        ImageBackBlocking = new GameObject("ImageBackBlocking").AddComponent<Image>();
        ImageBackBlocking.transform.SetParent(transform, false);
        ImageBackBlocking.color = BackBlockingLight;
        ImageBackBlocking.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the popup on top. The popup below is hidden until this one closes, unless isOverlap.
    /// eventClose runs when the popup closes; title and desc fill a PopupCombination. A popup opened
    /// with isKeep stays when CloseAllPopup(false) closes the others.
    /// </summary>
    public Popup Open(PopupType popupType, bool isOverlap = false, Action eventClose = null, string title = null, string desc = null,
        bool hideCloseButton = false, bool playOpenSound = false, bool showCoinMenu = false, bool noBackBlocking = false, bool isKeep = false)
    {
        GameObject prefab = Resources.Load<GameObject>("Popups/" + popupType);
        if (prefab == null)
        {
            Debug.LogWarning("Popup prefab missing: Popups/" + popupType);
            return null;
        }

        Entry below = Top();
        if (below != null && !isOverlap)
            below.popup.gameObject.SetActive(false);

        GameObject obj = Instantiate(prefab, transform);
        obj.name = popupType.ToString();
        Popup popup = obj.GetComponent<Popup>();
        popup.eventClose = eventClose;
        PopupCombination combination = popup as PopupCombination;
        if (combination != null)
        {
            if (title != null)
                combination.strTitle = title;
            if (desc != null)
                combination.TextDesc.text = desc;
            if (hideCloseButton)
                combination.showCloseButton = false;
        }
        stack.Add(new Entry { type = popupType, popup = popup, keep = isKeep, noBackBlocking = noBackBlocking });
        obj.SetActive(true);
        ShowTop();

        if (playOpenSound)
            SoundSFX.Play(SFXIndex.PopupShowAfterClick);
        if (showCoinMenu)
            MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(true);
        return popup;
    }

    public void OpenCommonPopup(PopupType popupType, string title, string desc)
    {
        Open(popupType, false, null, title, desc);
    }

    /// <summary>
    /// The coin shop for a player who lacks coins; with cohort data the sale's own rules may restart it on top.
    /// </summary>
    public void OpenPopupShopCoin()
    {
        Open(PopupType.PopupShopCoin);
        if (MonoSingleton<ContentsEventManager>.Instance.IsThereCohortData())
            MonoSingleton<ContentsEventManager>.Instance.OnCohortSaleNeedCoinForSomething();
    }

    /// <summary>
    /// Closes the popup and runs its eventClose once. A popup that is not open is only destroyed.
    /// </summary>
    public void Close(Popup popup)
    {
        Entry entry = stack.Find(e => e.popup == popup);
        if (entry == null)
        {
            Destroy(popup.gameObject);
            return;
        }
        Remove(entry);
        ShowTop();
    }

    /// <summary>
    /// Closes every popup; with closeKept false, the popups opened with isKeep stay.
    /// </summary>
    public void CloseAllPopup(bool closeKept = true)
    {
        for (int i = stack.Count - 1; i >= 0; i--)
        {
            if (i < stack.Count && (closeKept || !stack[i].keep))
                Remove(stack[i]);
        }
        ShowTop();
    }

    public void SetImageBackBlockingDarken()
    {
        ImageBackBlocking.color = BackBlockingDark;
    }

    public void SetImageBackBlockingLighten()
    {
        ImageBackBlocking.color = BackBlockingLight;
    }

    Entry Top()
    {
        stack.RemoveAll(e => !e.popup);
        return stack.Count > 0 ? stack[stack.Count - 1] : null;
    }

    void Remove(Entry entry)
    {
        stack.Remove(entry);
        entry.popup.gameObject.SetActive(false);
        Destroy(entry.popup.gameObject);
        if (entry.popup.eventClose != null)
            entry.popup.eventClose();
    }

    void ShowTop()
    {
        Entry top = Top();
        ImageBackBlocking.gameObject.SetActive(top != null && !top.noBackBlocking);
        if (top == null)
            return;
        top.popup.gameObject.SetActive(true);
        ImageBackBlocking.transform.SetAsLastSibling();
        top.popup.transform.SetAsLastSibling();
    }
}

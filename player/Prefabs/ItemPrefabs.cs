/*
 * Registers builders under "Items/<type name>" and "Popups/<PopupType name>". Item<T> and Popup<T>
 * each make a filled component with Placeholder.Make and then run an optional setUp. Popup(type,
 * make) wraps every popup builder so that ButtonClose is added after make returns. Unlike
 * PopupPrefabs.Popup, no ButtonOK is added here. PopupGameStart is built by hand because it and
 * its league list must reference each other.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prefabs of the items area: its popups ("Popups/&lt;PopupType&gt;"), and the list rows and lobby icons
/// that scenes take as prefabs ("Items/&lt;class name&gt;").
/// </summary>
public static class ItemPrefabs
{
    public static void Register()
    {
        // With no setUp, the row is only the filled component.
        Item<ItemsLeagueName>();
        Item<ItemsQuestList>();
        Item<ItemsLobbyMessage>(row =>
        {
            // buttonAccept is a GameObject, so a Button is added to it directly.
            // friendPermissionUI gets its own button and is then hidden.
            row.buttonAccept.AddComponent<Button>().onClick.AddListener(row.OnPressButtonAccept);
            Placeholder.AddButton(row.friendPermissionUI.transform, "ButtonPermission", row.OnPressButtonPermission);
            row.friendPermissionUI.SetActive(false);
        });
        // The icon's own GameObject becomes the button.
        Item<LobbyIconStepSpin>(icon => icon.gameObject.AddComponent<Button>().onClick.AddListener(icon.OnPressButtonStepSpin));
        Item<LobbyIconSweetGarden>(icon => icon.ObjHitEffect.SetActive(false));

        // The popup and its league list point at each other, so they are joined before the fill.
        Popup(PopupType.PopupGameStart, () =>
        {
            // AddComponent is used instead of Make so that Fill does not run before the two
            // objects are linked.
            PopupGameStart popup = new GameObject("PopupGameStart").AddComponent<PopupGameStart>();
            ViewLeagueList league = new GameObject("ViewLeagueList").AddComponent<ViewLeagueList>();
            league.transform.SetParent(popup.transform, false);
            popup.viewLeagueList = league;
            league.popupGameStart = popup;
            // This loads the path that Item<ItemsLeagueName>() registers above, at the time the
            // popup is built.
            league.PrefabItemsLeagueName = Resources.Load<GameObject>("Items/ItemsLeagueName");
            // Because viewLeagueList and popupGameStart are already set, Fill skips them. Filled
            // first, the popup would get an unrelated blank ViewLeagueList child instead.
            Placeholder.Fill(popup);
            Placeholder.Fill(league);
            // dynamicScrollRect is made by Fill on the league, so Fill must run before its content
            // is replaced.
            league.dynamicScrollRect.content = Placeholder.Make<RectTransform>("Content", league.dynamicScrollRect.transform);
            SocialPrefabs.SetUpLeagueList(league);
            Placeholder.AddButton(popup.transform, "ButtonPlay", popup.OnPressButtonPlay);
            return popup;
        });
        Popup<PopupRating>(PopupType.PopupRating, popup => Placeholder.AddButton(popup.transform, "ButtonOK", popup.OnEventOK));
        Popup<PopupRecvGetHelp>(PopupType.PopupRecvGetHelp, popup => Placeholder.AddButton(popup.transform, "ButtonOK", popup.OnEventOK));
        Popup<PopupCohortSale>(PopupType.PopupCohortSale);
        Popup<PopupRewardItems>(PopupType.PopupRewardItems, popup =>
        {
            // ItemTemplate gets an Icon and a Count and is then hidden.
            Placeholder.Make<Image>("Icon", popup.ItemTemplate.transform);
            Placeholder.Make<Text>("Count", popup.ItemTemplate.transform);
            popup.ItemTemplate.SetActive(false);
            Placeholder.AddButton(popup.transform, "ButtonOK", popup.OnEventOK);
        });
        Popup<PopupStepSpinReward>(PopupType.PopupEventStepSpinReward);
        Popup<PopupVideoCoin>(PopupType.PopupVideoCoin, popup => Placeholder.AddButton(popup.transform, "ButtonWatch", popup.OnPressButtonWatch));
        Popup<PopupVideoLife>(PopupType.PopupVideoLife, popup => Placeholder.AddButton(popup.transform, "ButtonWatch", popup.OnPressButtonWatch));
        Popup<PopupVideoOneCoin>(PopupType.PopupVideoOneCoin, popup => Placeholder.AddButton(popup.transform, "ButtonWatch", popup.OnPressButtonWatch));
    }

    /// <summary>
    /// A popup with its serialized fields as placeholders and ButtonClose wired to OnEventClose.
    /// </summary>
    static void Popup<T>(PopupType type, Action<T> setUp = null) where T : Popup
    {
        Popup(type, () =>
        {
            // The popup is named after its enum value, for example "PopupRating".
            T popup = Placeholder.Make<T>(type.ToString());
            if (setUp != null)
                setUp(popup);
            return popup;
        });
    }

    static void Popup(PopupType type, Func<Popup> make)
    {
        // The path uses the enum name, for example "Popups/PopupRating". The lambda builds the
        // prefab only when it is invoked, not during Register.
        Resources.RegisterPrefab("Popups/" + type, () =>
        {
            Popup popup = make();
            // ButtonClose is added after make returns, so it comes after any buttons that setUp
            // added.
            Placeholder.AddButton(popup.transform, "ButtonClose", popup.OnEventClose);
            return popup.gameObject;
        });
    }

    static void Item<T>(Action<T> setUp = null) where T : Component
    {
        // The type name is both the path suffix and the object name, for example ItemsQuestList
        // gives "Items/ItemsQuestList".
        string name = typeof(T).Name;
        Resources.RegisterPrefab("Items/" + name, () =>
        {
            T item = Placeholder.Make<T>(name);
            if (setUp != null)
                setUp(item);
            return item.gameObject;
        });
    }
}

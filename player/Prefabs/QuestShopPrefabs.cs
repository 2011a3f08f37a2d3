using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quest and shop parts of the player: the quest list popup's prefab, the random box's indexed buttons, and the callers the
/// game's code does not have: a level end in the Game scene, which hands GameMain the outcome the user types (a clear's
/// "stars [score]", or a fail), and the lobby's quest icon.
/// </summary>
public static class QuestShopPrefabs
{
    public static void Register()
    {
        Resources.RegisterPrefab("Popups/" + PopupType.PopupQuestList, () =>
        {
            PopupQuestList popup = Placeholder.Make<PopupQuestList>(PopupType.PopupQuestList.ToString());
            popup.strTitle = "QuestList";
            popup.ObjCloseButton.AddComponent<Button>().onClick.AddListener(popup.OnEventClose);
            popup.ButtonAllClear.onClick.AddListener(popup.AllClear);
            Placeholder.AddButton(popup.transform, "ButtonClaim", popup.Claim);
            Placeholder.AddButton(popup.transform, "ButtonReset", popup.ResetQuests);
            return popup.gameObject;
        });
    }

    /// <summary>Called from the Game scene's builder: the level's end, which nothing in the game makes (a one-coin level
    /// ends through the "OneCoin" buttons instead). "tap GameResult/ButtonClear 2 1500" clears with 2 stars and 1500
    /// points.</summary>
    public static void AddToGame(GameMain game)
    {
        if (MapData.main != null && MonoSingleton<ContentsEventManager>.Instance.IsOCCLevel(MapData.main.gid))
            return;
        Transform end = new GameObject("GameResult").transform;
        Placeholder.Make<InputField>("ButtonClear", end).onEndEdit.AddListener(outcome =>
        {
            string[] values = outcome.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            game.GameClear(int.Parse(values[0]), values.Length > 1 ? int.Parse(values[1]) : 0);
        });
        Placeholder.AddButton(end, "ButtonFail", game.GameFail);
    }

    /// <summary>Called from the Lobby scene's builder.</summary>
    public static void AddToLobby(LobbyManager lobby)
    {
        lobby.listLobbyIcons[(int)LobbyIconType.Quest].GetComponent<Button>().onClick.AddListener(OpenQuestList);
    }

    static void OpenQuestList() => MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupQuestList);

    /// <summary>PopupGacha's box buttons call its handlers with the box index.</summary>
    public static void WireGacha(PopupGacha popup)
    {
        for (int i = 0; i < 3; i++)
        {
            popup.ButtonsSelect[i].AddComponent<Button>().onClick.AddListener(Box(popup, popup.ButtonsSelect[i], i).Select);
            popup.ButtonsPurchase[i].AddComponent<Button>().onClick.AddListener(Box(popup, popup.ButtonsPurchase[i], i).More);
            popup.ObjBoxesIdle[i].AddComponent<Button>().onClick.AddListener(Box(popup, popup.ObjBoxesIdle[i], i).Idle);
            Placeholder.Make<Image>("Icon", popup.Rewards1[i].transform);
            Placeholder.Make<Text>("Count", popup.Rewards1[i].transform);
            Placeholder.Make<Image>("Icon", popup.Rewards2[i].transform);
            Placeholder.Make<Text>("Count", popup.Rewards2[i].transform);
        }
        popup.ExitButton.AddComponent<Button>().onClick.AddListener(popup.ShowEffectBeforeClose);
    }

    static GachaBox Box(PopupGacha popup, GameObject button, int index)
    {
        GachaBox box = button.AddComponent<GachaBox>();
        box.popup = popup;
        box.index = index;
        return box;
    }
}

public class GachaBox : MonoBehaviour
{
    public PopupGacha popup;
    public int index;

    public void Select() => popup.OnPressSelectButton(index);
    public void More() => popup.OnPressGetMoreGiftButton(index);
    public void Idle() => popup.OnPressIdleBox(index);
}

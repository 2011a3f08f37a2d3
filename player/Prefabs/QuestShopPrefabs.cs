using ServerPacketInfo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quest and shop parts of the player: the quest list popup's prefab, the random box's indexed buttons, and the callers the
/// first commit does not have: a level end in the Game scene (clear: quest progress + the random box; fail: the
/// quest fail reset), and the lobby's quest icon.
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

    /// <summary>Called from the Game scene's builder: the level's end, which nothing in the game makes.</summary>
    public static void AddToGame()
    {
        LevelEnd end = Placeholder.Make<LevelEnd>("GameResult");
        Placeholder.AddButton(end.transform, "ButtonClear", end.Clear);
        Placeholder.AddButton(end.transform, "ButtonFail", end.Fail);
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

/// <summary>
/// The end of the level in the Game scene (the board plays no match to its end here): a 3-star clear counts
/// the clear and its quests, then opens the random box with three rewards; a fail resets the winning-streak
/// quest. Both go back to the Lobby.
/// </summary>
public class LevelEnd : MonoBehaviour
{
    public void Clear()
    {
        GameMain.main.isGameResult = true;
        MonoSingleton<PlayerDataManager>.Instance.SetLevelClear(MapData.main.gid, 3, 1000);
        MonoSingleton<QuestManager>.Instance.ProcessGameClear(3);
        PlayerDataManager.sequenceWinCount++;
        LobbyManager.WaitStageClearLobbyEffect = true;
        PopupGacha box = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupGacha, false, ToLobby) as PopupGacha;
        box.SetPopup(new[] { Reward(ServerItemIndex.Currency, 20), Reward(ServerItemIndex.Life, 1), Reward(ServerItemIndex.BuffRainbowBomb, 30) });
    }

    public void Fail()
    {
        PlayerDataManager.sequenceWinCount = 0;
        MonoSingleton<QuestManager>.Instance.Process(QuestType.ClearLevelContinuosClear, true);
        ToLobby();
    }

    static PacketDataGachaItemList Reward(ServerItemIndex item, int count) => new PacketDataGachaItemList { item_id = (int)item, reward_count = count };

    static void ToLobby() => MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.Lobby);
}

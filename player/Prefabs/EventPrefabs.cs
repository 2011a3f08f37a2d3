/*
 * Registers the event-area popup builders through PopupPrefabs.Popup. Each popup is built from a
 * filled component, then gets its close and OK buttons, then the extra buttons and reward slots
 * its lambda adds. Register also subscribes to SceneManager.sceneLoaded, so each time a scene
 * named "Game" loads, AddToGame builds a "OneCoin" root of buttons. SetUpLobby gives the lobby's
 * buff icon six icon prefabs. Rewards and Slots build the four-slot reward rows that the entrance
 * and reward popups share.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Prefabs of the events area: the one-coin challenge, coin sale, daily bonus and cross-promotion popups, the
/// lobby's event parts (SetUpLobby) and, in the Game scene, "OneCoin" buttons standing in for what play does
/// there: a token picked up, a booster used, the one-coin level cleared or failed.
/// </summary>
public static class EventPrefabs
{
    public static void Register()
    {
        PopupPrefabs.Popup<PopupOneCoinChallengeCaution>(PopupType.PopupOneCoinChallengeCaution);
        // The entrance popup holds two reward displays, "RewardsFinal" and "RewardsMid". Its
        // ButtonOK calls OnPressButtonOK, picked by the third argument, instead of OnEventOK.
        PopupPrefabs.Popup<PopupOneCoinChallengeEntrance>(PopupType.PopupOneCoinChallengeEntrance, p =>
        {
            Rewards(p.transform, "RewardsFinal", true);
            Rewards(p.transform, "RewardsMid", false);
        }, p => p.OnPressButtonOK);
        PopupPrefabs.Popup<PopupOneCoinChallengeExit>(PopupType.PopupOneCoinChallengeExit, null, p => p.OnPressButtonOK);
        // The setUp lambda runs after ButtonClose and ButtonOK are added, so ButtonExit is a third
        // button beside them.
        PopupPrefabs.Popup<PopupOneCoinChallengeFail>(PopupType.PopupOneCoinChallengeFail, p => Placeholder.AddButton(p.transform, "ButtonExit", p.OnPressButtonExit));
        PopupPrefabs.Popup<PopupOneCoinChallengeReward>(PopupType.PopupOneCoinChallengeReward, p =>
        {
            p.ObjsRewardItems = Slots(p.transform, "Reward");
            Placeholder.AddButton(p.transform, "ButtonClaim", p.OnPressButtonClaim);
        });
        PopupPrefabs.Popup<PopupOneCoinChallengeStart>(PopupType.PopupOneCoinChallengeStart, p =>
        {
            // Fill only sets fields that are still null or destroyed, so calling it again on
            // preBoosterSetter leaves the fields that are already set as they are.
            Placeholder.Fill(p.preBoosterSetter);
            Placeholder.AddButton(p.transform, "ButtonPlay", p.OnPressButtonPlay);
        });
        PopupPrefabs.Popup<PopupCoinSale>(PopupType.PopupCoinSale, p => Placeholder.AddButton(p.transform, "ButtonGoCoinShop", p.OnPressButtonGoCoinShop));
        PopupPrefabs.Popup<PopupCombination>(PopupType.PopupDailyBonusLevelStart, p =>
        {
            p.strTitle = "DailyBonusLevelStart";
            // An InputField named ButtonPlay takes the typed reward-box count when editing ends.
            // For example, "2" calls PlayDailyBonusLevel(2). int.Parse throws on text that is not
            // an integer, such as an empty entry.
            Placeholder.Make<InputField>("ButtonPlay", p.transform).onEndEdit.AddListener(boxes => PlayDailyBonusLevel(int.Parse(boxes)));
        });
        PopupPrefabs.Popup<PopupDailyBonusLevelEnd>(PopupType.PopupDailyBonusLevelEnd, p => p.Gingerman3WithEff.SetActive(false));
        PopupPrefabs.Popup<PopupAppQuitCrossPromotion>(PopupType.PopupAppQuitCrossPromotion, p => Placeholder.AddButton(p.transform, "ButtonExit", p.OnEventExit));
        // Each Register call adds another handler, and each matching scene load adds a new
        // "OneCoin" root.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "Game")
                AddToGame();
        };
    }

    /// <summary>The lobby's event parts: the buff icons.</summary>
    public static void SetUpLobby(LobbyManager lobby)
    {
        // The buff icon is found by using LobbyIconType.BuffItem, cast to int, as an index into
        // listLobbyIcons.
        LobbyIconBuffItem buff = lobby.listLobbyIcons[(int)LobbyIconType.BuffItem].GetComponent<LobbyIconBuffItem>();
        string[] buffIds = { "2", "3", "4", "5", "6", "12" };
        // Array.ConvertAll keeps the order of buffIds: six ids give six prefab assets. Each is an
        // Image named "BuffIcon" plus its id, for example "BuffIcon12", with a "Count" Text child.
        buff.PrefabBuffItemIconLists = Array.ConvertAll(buffIds, id => EngineLoop.BuildAsset(() =>
        {
            Image icon = Placeholder.Make<Image>("BuffIcon" + id);
            Placeholder.Make<Text>("Count", icon.transform);
            return icon.gameObject;
        }));
    }

    static void AddToGame()
    {
        Transform root = new GameObject("OneCoin").transform;
        // A null MapData.main goes to the token branch. The clear and fail lambdas read
        // MapData.main.gid when they are clicked, not when they are built.
        if (MapData.main != null && MonoSingleton<ContentsEventManager>.Instance.IsOCCLevel(MapData.main.gid))
        {
            Placeholder.AddButton(root, "ButtonUseBooster", MonoSingleton<ContentsEventManager>.Instance.CheckUsingBooster);
            Placeholder.AddButton(root, "ButtonClear", () => MonoSingleton<ContentsEventManager>.Instance.OCCSuccessProcess(MapData.main.gid));
            Placeholder.AddButton(root, "ButtonFail", () => MonoSingleton<ContentsEventManager>.Instance.OCCFailProcess(MapData.main.gid));
        }
        else
            Placeholder.AddButton(root, "ButtonToken", MonoSingleton<ContentsEventManager>.Instance.IncreaseOCCToken);
    }

    /// <summary>The daily bonus level played with the reward boxes the user types ("tap .../ButtonPlay 2").</summary>
    static void PlayDailyBonusLevel(int rewardBoxCount)
    {
        MonoSingleton<PopupManager>.Instance.CloseAllPopup();
        // The typed count is recorded before the end popup opens.
        MonoSingleton<PlayerDataManager>.Instance.RecordDailyBonusLevel(rewardBoxCount);
        MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupDailyBonusLevelEnd);
    }

    static void Rewards(Transform parent, string name, bool final)
    {
        // Make has already filled the component, so isFinalReward and ObjsRewardItems overwrite
        // whatever Fill gave them.
        ShowOneCoinChallengeRewards rewards = Placeholder.Make<ShowOneCoinChallengeRewards>(name, parent);
        rewards.isFinalReward = final;
        rewards.ObjsRewardItems = Slots(rewards.transform, "Reward");
    }

    static GameObject[] Slots(Transform parent, string name)
    {
        // There are always four slots, named from the prefix and index, for example "Reward0" to
        // "Reward3". Each is an Image with a "Count" Text child.
        GameObject[] slots = new GameObject[4];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = Placeholder.Make<Image>(name + i, parent).gameObject;
            Placeholder.Make<Text>("Count", slots[i].transform);
        }
        return slots;
    }
}

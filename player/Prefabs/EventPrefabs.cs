using System;
using UnityEngine;
using UnityEngine.Events;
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
        Popup<PopupOneCoinChallengeCaution>(PopupType.PopupOneCoinChallengeCaution);
        Popup<PopupOneCoinChallengeEntrance>(PopupType.PopupOneCoinChallengeEntrance, p =>
        {
            Rewards(p.transform, "RewardsFinal", true);
            Rewards(p.transform, "RewardsMid", false);
        }, p => p.OnPressButtonOK);
        Popup<PopupOneCoinChallengeExit>(PopupType.PopupOneCoinChallengeExit, null, p => p.OnPressButtonOK);
        Popup<PopupOneCoinChallengeFail>(PopupType.PopupOneCoinChallengeFail, p => AddButton(p.transform, "ButtonExit", p.OnPressButtonExit));
        Popup<PopupOneCoinChallengeReward>(PopupType.PopupOneCoinChallengeReward, p =>
        {
            p.ObjsRewardItems = Slots(p.transform, "Reward");
            AddButton(p.transform, "ButtonClaim", p.OnPressButtonClaim);
        });
        Popup<PopupOneCoinChallengeStart>(PopupType.PopupOneCoinChallengeStart, p =>
        {
            Placeholder.Fill(p.preBoosterSetter);
            AddButton(p.transform, "ButtonPlay", p.OnPressButtonPlay);
        });
        Popup<PopupCoinSale>(PopupType.PopupCoinSale, p => AddButton(p.transform, "ButtonGoCoinShop", p.OnPressButtonGoCoinShop));
        Popup<PopupCombination>(PopupType.PopupDailyBonusLevelStart, p =>
        {
            p.strTitle = "DailyBonusLevelStart";
            AddButton(p.transform, "ButtonPlay", PlayDailyBonusLevel);
        });
        Popup<PopupDailyBonusLevelEnd>(PopupType.PopupDailyBonusLevelEnd, p => p.Gingerman3WithEff.SetActive(false));
        Popup<PopupAppQuitCrossPromotion>(PopupType.PopupAppQuitCrossPromotion, p => AddButton(p.transform, "ButtonExit", p.OnEventExit));
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "Game")
                AddToGame();
        };
    }

    /// <summary>The lobby's event parts: the buff icons.</summary>
    public static void SetUpLobby(LobbyManager lobby)
    {
        LobbyIconBuffItem buff = lobby.listLobbyIcons[(int)LobbyIconType.BuffItem].GetComponent<LobbyIconBuffItem>();
        string[] buffIds = { "2", "3", "4", "5", "6", "12" };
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
        if (MapData.main != null && MonoSingleton<ContentsEventManager>.Instance.IsOCCLevel(MapData.main.gid))
        {
            AddButton(root, "ButtonUseBooster", MonoSingleton<ContentsEventManager>.Instance.CheckUsingBooster);
            AddButton(root, "ButtonClear", () => MonoSingleton<ContentsEventManager>.Instance.OCCSuccessProcess(MapData.main.gid));
            AddButton(root, "ButtonFail", () => MonoSingleton<ContentsEventManager>.Instance.OCCFailProcess(MapData.main.gid));
        }
        else
            AddButton(root, "ButtonToken", MonoSingleton<ContentsEventManager>.Instance.IncreaseOCCToken);
    }

    static void PlayDailyBonusLevel()
    {
        MonoSingleton<PopupManager>.Instance.CloseAllPopup();
        MonoSingleton<PlayerDataManager>.Instance.RecordDailyBonusLevel(PopupDailyBonusLevelReward.MaxRewardBox);
        MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupDailyBonusLevelEnd);
    }

    static void Rewards(Transform parent, string name, bool final)
    {
        ShowOneCoinChallengeRewards rewards = Placeholder.Make<ShowOneCoinChallengeRewards>(name, parent);
        rewards.isFinalReward = final;
        rewards.ObjsRewardItems = Slots(rewards.transform, "Reward");
    }

    static GameObject[] Slots(Transform parent, string name)
    {
        GameObject[] slots = new GameObject[4];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = Placeholder.Make<Image>(name + i, parent).gameObject;
            Placeholder.Make<Text>("Count", slots[i].transform);
        }
        return slots;
    }

    /// <summary>
    /// A popup with its serialized fields as placeholders, ButtonClose (a PopupCombination's ObjCloseButton) wired to
    /// OnEventClose and ButtonOK to OnEventOK or the given handler.
    /// </summary>
    static void Popup<T>(PopupType type, Action<T> setUp = null, Func<T, UnityAction> ok = null) where T : Popup
    {
        Resources.RegisterPrefab("Popups/" + type, () =>
        {
            T popup = Placeholder.Make<T>(type.ToString());
            PopupCombination combination = popup as PopupCombination;
            if (combination != null)
                combination.ObjCloseButton.AddComponent<Button>().onClick.AddListener(popup.OnEventClose);
            else
                AddButton(popup.transform, "ButtonClose", popup.OnEventClose);
            AddButton(popup.transform, "ButtonOK", ok != null ? ok(popup) : popup.OnEventOK);
            if (setUp != null)
                setUp(popup);
            return popup.gameObject;
        });
    }

    static void AddButton(Transform parent, string name, UnityAction onClick)
    {
        Placeholder.Make<Button>(name, parent).onClick.AddListener(onClick);
    }
}

/*
 * Start popup for one level of the one-coin challenge. SetPopup writes the static start state for
 * Booster and PopupGameStart, then shows the level title, goal image, level progress effects,
 * final-or-normal art and goal text. Play builds MapData for the stored gid, sends analytics,
 * raises the saved play count and sends the start request. It then switches to the Game scene, but
 * only from the OneCoinChallenge scene. preBoosterSetter is initialised in Start and disabled in
 * OnDisable.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using UnityEngine.UI;

public class PopupOneCoinChallengeStart : Popup
{
    /// <summary>
    /// The array is indexed by the GoalTarget value, so every target in use needs an int value
    /// below its 11 entries.
    /// </summary>
    public GameObject[] ObjsTargetImage = new GameObject[11];


    public GameObject ObjNormalLevel;
    public GameObject ObjFinalLevel;
    public Text textLevel;
    public Text TextGoal;

    public GameObject[] ObjsClearEffect = new GameObject[ContentsEventManager.MaxOCCLevelCount];
    public GameObject[] ObjsIdleEffect = new GameObject[ContentsEventManager.MaxOCCLevelCount];

    private int OCCGID;

    public PreBoosterSetter preBoosterSetter;


    public override void Start()
    {
        base.Start();

        preBoosterSetter.PreBoosterInit();
    }

    void OnDisable()
    {
        preBoosterSetter.SetDisable();
    }

    public void SetPopup(int level, int gid, GoalTarget target)
    {
        PopupGameStart.isStartStep = true;

        // Booster.startLevel receives the gid, not the displayed level number.
        Booster.startLevel = gid;

        Booster.startTarget = target;


        preBoosterSetter.SetLevelStart();

        MonoSingleton<ServerDataTable>.Instance.SetLangValueParam(textLevel, "Popup_LevelInfo_Title", level);

        OCCGID = gid;

        foreach (GameObject ObjTarget in ObjsTargetImage)
        {
            ObjTarget.SetActive(false);
        }

        // NotAssign shares image slot 0; every other target picks the slot at its enum value.
        int index = target == GoalTarget.NotAssign ? 0 : (int)target;
        ObjsTargetImage[index].SetActive(true);

        StartCoroutine(SetLevelEffect(level));

        

        // Only the last level, equal to MaxOCCLevelCount, gets the final-level art.
        if (level == ContentsEventManager.MaxOCCLevelCount)
        {
            ObjNormalLevel.SetActive(false);
            ObjFinalLevel.SetActive(true);
        }
        else
        {
          ObjNormalLevel.SetActive(true);
          ObjFinalLevel.SetActive(false);
        }

        SetGoalText(target);
    }

    IEnumerator SetLevelEffect(int level)
    {
        for (int i = 0; i < ContentsEventManager.MaxOCCLevelCount; i++)
        {
            ObjsIdleEffect[i].SetActive(false);
            ObjsClearEffect[i].SetActive(false);
        }
        for (int i = 0; i < ContentsEventManager.MaxOCCLevelCount; i++)
        {
            // Cleared slots follow ContentsEventManager's current level, while the idle slot
            // follows the level argument. With both at 3, slots 0 and 1 light up with a sound at 0
            // and 0.3 seconds, and slot 2 idles at 0.6 seconds.
            if (i < MonoSingleton<ContentsEventManager>.Instance.OCCGetCurrentLevel() - 1)
            {
                SoundSFX.Play(SFXIndex.OCCLevelClearEffect);
                ObjsClearEffect[i].SetActive(true);
            }
            if (i == level - 1)
            {
               
                ObjsIdleEffect[i].SetActive(true);
            }

            

            // The wait runs after every slot, lit or not, so the loop lasts MaxOCCLevelCount times
            // 0.3 seconds.
            yield return new WaitForSeconds(.3f);
        }
      
    }

    public void OnPressButtonPlay()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);

        // MapData.main is replaced with data for the stored gid before the start request goes out.
        MapData.main = new MapData(OCCGID);

        MonoSingleton<AppEventManager>.Instance.SendAppEventOneCoinLevelStarted(MonoSingleton<ContentsEventManager>.Instance.GetOCCLevel(OCCGID));

        string playCountKey = LocalDataString.GetString(StringIndex.OCCDungeonLevelPlayCount);
        // Pre-increment stores the new count: 4 becomes 5 both in memory and under the PlayerPrefs
        // key.
        PlayerPrefs.SetInt(playCountKey, ++AppEventManager.m_TempBox.DungeonLevelPlayCount);

        // The network reply goes to GameMain.OnNetworkCompleteOneCoinChallengeStart, not to this
        // popup.
        NetRequestOneCoinChallengeStart.Request(OCCGID, MonoSingleton<ContentsEventManager>.Instance.oid, GameMain.OnNetworkCompleteOneCoinChallengeStart);

        // The Game scene is loaded here only from the OneCoinChallenge scene; from anywhere else
        // this method loads nothing.
        if (MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.OneCoinChallenge)
        {
            MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.Game);
        }
    }

    /// <summary>
    /// This reads OCCGID, which SetPopup assigns before calling it. NotAssign and Score share the
    /// collect text, switching to the make-special variant when the map needs it. Any target
    /// without a case leaves TextGoal unchanged.
    /// </summary>
    private void SetGoalText(GoalTarget target)
    {
        switch (target)
        {
            case GoalTarget.NotAssign:
            case GoalTarget.Score:
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextGoal, MapData.IsCollectMakeSpecial(OCCGID) ?
                    "Popup_LevelInfo_CollectMakeSpecial" : "Popup_LevelInfo_CollectMode");
                break;

            case GoalTarget.BringDown:
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextGoal, "Popup_LevelInfo_BringDownMode");
                break;

            case GoalTarget.SweetRoad:
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextGoal, "Popup_LevelInfo_SweetRoadMode");
                break;

            case GoalTarget.RescueVS:
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextGoal, "Popup_LevelInfo_WitchDefeatMode");
                break;

            case GoalTarget.RescueMouse:
            case GoalTarget.RescueGingerMan:
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextGoal, "Popup_LevelInfo_GingerRescueMode");
                break;

            case GoalTarget.Jelly:
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextGoal, "Popup_LevelInfo_JellyMode");
                break;

            case GoalTarget.Digging:
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextGoal, "Popup_LevelInfo_DiggingMode");
                break;
            default:
                break;
        }
    }
}

/*
 * Fills the level-start popup in SetPopupLevelStart, and on play closes it and loads the Game
 * scene for the stored level. SetPopupLevelStart also writes static state (isStartStep,
 * Booster.startLevel, Booster.startTarget). PreBoosterInit then uses that state in Start, so
 * SetPopupLevelStart has to be called before the popup's first frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level-start popup: level, goal, stars, pre-boosters and the league list; play loads the level.
/// </summary>
public class PopupGameStart : Popup
{
    public enum PoupGameStartType
    {
        GameStart,
        GameResult,
        GameRetry,
    }

    public static bool isStartStep;
    public static AppEventManager.AdAccessedBy accessedBy;

    public Text TextLevel;
    public Text TextGoal;
    public GameObject[] ObjStars = new GameObject[3];
    public GameObject ObjHardLevel;
    public ViewLeagueList viewLeagueList;
    public PreBoosterSetter preBoosterSetter;
    public PoupGameStartType m_Type;

    int level;

    public override void Start()
    {
        base.Start();
        preBoosterSetter.PreBoosterInit();
    }

    void OnDisable()
    {
        preBoosterSetter.SetDisable();
    }

    public void SetPopupLevelStart(int level, GoalTarget target, int starPoint, PoupGameStartType type, bool isHard)
    {
        this.level = level;
        m_Type = type;
        // PreBoosterInit reads these when the popup starts.
        isStartStep = type == PoupGameStartType.GameStart;
        Booster.startLevel = level;
        Booster.startTarget = target;

        MonoSingleton<ServerDataTable>.Instance.SetLangValueParam(TextLevel, "Popup_LevelInfo_Title", level);
        // Picks the goal text key. Targets without their own mode fall back to a collect key,
        // split by MapData.IsCollectMakeSpecial. For example, a Jelly level gives
        // "Popup_LevelInfo_JellyMode".
        string mode = target switch
        {
            GoalTarget.BringDown => "BringDownMode",
            GoalTarget.SweetRoad => "SweetRoadMode",
            GoalTarget.RescueVS => "WitchDefeatMode",
            GoalTarget.RescueMouse or GoalTarget.RescueGingerMan => "GingerRescueMode",
            GoalTarget.Jelly => "JellyMode",
            GoalTarget.Digging => "DiggingMode",
            _ => MapData.IsCollectMakeSpecial(level) ? "CollectMakeSpecial" : "CollectMode",
        };
        MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextGoal, "Popup_LevelInfo_" + mode);

        // Lights the first starPoint stars. A starPoint of 2 shows ObjStars[0] and ObjStars[1], 0
        // or less shows none, and 3 or more shows all three.
        for (int i = 0; i < ObjStars.Length; i++)
        {
            ObjStars[i].SetActive(i < starPoint);
        }
        ObjHardLevel.SetActive(isHard);

        // The list is told whether this is a result view. The answer to the rank request is passed
        // to recvRankingData.
        viewLeagueList.SetLevel(level, type == PoupGameStartType.GameResult);
        viewLeagueList.StartLoadingAnimation(false);
        NetRequestGameRank.Request(level, viewLeagueList.recvRankingData);
    }

    public void OnPressButtonPlay()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        // Closes this popup through PopupManager before the scene changes. LoadScene then closes
        // any popups still open.
        base.OnEventOK();
        // MapData.main is replaced with data for the stored level before the Game scene loads.
        MapData.main = new MapData(level);
        MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.Game);
    }
}

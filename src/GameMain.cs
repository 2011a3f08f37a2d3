using UnityEngine;

/// <summary>
/// Runs the Game scene: builds the board of MapData.main (level 1 when none was chosen) and starts its
/// tutorial guide when the level has one.
/// </summary>
public class GameMain : MonoBehaviour
{
    public static GameMain main;

    public Camera UIGameCamera;
    public TutorialGuide tutorialGuide;
    public bool isGameResult;

    // The four 2x2 squares that hold a cell: up-right, up-left, down-left, down-right.
    public int[] findBoxCombinationOffsetX = { 1, -1, -1, 1 };
    public int[] findBoxCombinationOffsetY = { 1, 1, -1, -1 };

    void Awake()
    {
        main = this;
    }

    void Start()
    {
        StartLevel();
    }

    public void StartLevel()
    {
        if (MapData.main == null)
            MapData.main = new MapData(1);

        isGameResult = false;
        BoardManager.main.CreateBoard(MapData.main.CurrentMapBoardData);

        if (tutorialGuide && MapData.main.CurrentMapBoardData.listTutorialGuide.Count > 0)
            tutorialGuide.StartGuide();
    }

    public bool CanIGravity()
    {
        return !isGameResult;
    }

    /// <summary>
    /// The server accepted the one-coin-challenge start: the level (MapData.main) is played in the Game scene.
    /// </summary>
    public static void OnNetworkCompleteOneCoinChallengeStart(ResPacketOneCoinChallengeStart res)
    {
        if (res.IsError() || main)
            return;
        if (MonoSingleton<SceneControlManager>.Instance.CurrentSceneType != SceneType.Game)
            MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.Game);
    }

    /// <summary>
    /// One match found at (x, y): 2x2 squares (boxCombination*) and/or lines (h, v, count, color).
    /// </summary>
    public class Solution
    {
        public int x;
        public int y;
        public int count;
        public int color;
        public bool h;
        public bool v;
        public int posH;
        public int negH;
        public int posV;
        public int negV;
        public int potential;
        public int boxCombinationCount;
        public bool[] boxCombinationPos = new bool[4];
        public int itemBlock51Count;
        public int itemBlock41Count;
        public int itemBlock33Count;
        public int aiBackStoneCount;
        public int aiBackStoneNullCount;
        public int aiBackStoneIncludeRescueGingerManCount;
    }
}

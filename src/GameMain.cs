using ServerPacketInfo;
using UnityEngine;

/// <summary>
/// Runs the Game scene: builds the board of MapData.main (level 1 when none was chosen), shows its tutorial
/// card, starts its tutorial guide when the level has one, swaps chips on slot taps, and ends the level with
/// the outcome it is handed.
/// </summary>
public class GameMain : MonoBehaviour
{
    public static GameMain main;

    public Camera UIGameCamera;
    public TutorialGuide tutorialGuide;
    public bool isGameResult;

    Slot selectedSlot;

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

        // A level with a tutorial card shows it first; its skip starts the guide.
        if (MapData.main.tutorial >= 0)
            (MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupTutorial) as PopupTutorial).SetPopup(MapData.main.tutorial, StartGuide);
        else
            StartGuide();
    }

    void StartGuide()
    {
        if (tutorialGuide && MapData.main.CurrentMapBoardData.listTutorialGuide.Count > 0)
            tutorialGuide.StartGuide();
    }

    /// <summary>
    /// A tap on a slot: the first picks it, the next swaps the two chips when that slot is its neighbour
    /// (not behind a wall) and neither has a swap blocker. A swap that makes no match on either slot is undone;
    /// one that does moves the tutorial guide on.
    /// </summary>
    public void OnPressSlot(Slot slot)
    {
        Slot picked = selectedSlot;
        selectedSlot = picked ? null : slot;
        if (!picked || Mathf.Abs(picked.x - slot.x) + Mathf.Abs(picked.y - slot.y) != 1 || !picked.nearSlot.ContainsValue(slot)
            || picked.transform.Find("SwapBlocker") || slot.transform.Find("SwapBlocker") || !picked.GetChip() || !slot.GetChip())
            return;

        SwapChips(picked, slot);
        if (picked.GetComponent<SlotForChip>().MatchAnaliz() == null && slot.GetComponent<SlotForChip>().MatchAnaliz() == null)
            SwapChips(picked, slot);
        else if (tutorialGuide && tutorialGuide.isGuidePlaying)
            tutorialGuide.NextGuide();
    }

    static void SwapChips(Slot a, Slot b)
    {
        Chip chip = a.GetChip();
        AnimationAssistant.main.TeleportChip(b.GetChip(), a);
        AnimationAssistant.main.TeleportChip(chip, b);
    }

    public bool CanIGravity()
    {
        return !isGameResult;
    }

    /// <summary>
    /// The level is cleared with its stars and score: the clear is recorded, its quests and the win streak move
    /// on, a clear of the current level asks for the lobby's stage-clear effect, and the level's result popup
    /// opens; closing it opens the random box with three rewards, and closing that goes back to the Lobby.
    /// </summary>
    public void GameClear(int starPoint, int score)
    {
        isGameResult = true;
        PlayerDataManager player = MonoSingleton<PlayerDataManager>.Instance;
        LobbyManager.WaitStageClearLobbyEffect = MapData.main.gid == player.CurrentLevelNo;
        player.SetLevelClear(MapData.main.gid, starPoint, score);
        MonoSingleton<QuestManager>.Instance.ProcessGameClear(starPoint);
        PlayerDataManager.sequenceWinCount++;
        OpenResult(PopupGameStart.PoupGameStartType.GameResult, OpenRandomBox);
    }

    /// <summary>
    /// The level is failed: the win streak and its quest start again, and the level's retry popup opens; its
    /// play replays the level and closing it goes back to the Lobby.
    /// </summary>
    public void GameFail()
    {
        isGameResult = true;
        PlayerDataManager.sequenceWinCount = 0;
        MonoSingleton<QuestManager>.Instance.Process(QuestType.ClearLevelContinuosClear, true);
        OpenResult(PopupGameStart.PoupGameStartType.GameRetry, ToLobby);
    }

    static void OpenResult(PopupGameStart.PoupGameStartType type, System.Action onClose)
    {
        int gid = MapData.main.gid;
        PopupGameStart popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupGameStart, false, onClose) as PopupGameStart;
        popup.SetPopupLevelStart(gid, MapData.GetGoalTarget(gid), MonoSingleton<PlayerDataManager>.Instance.GetLevelStarPoint(gid), type, MapData.IsHardLevel(gid));
    }

    static void OpenRandomBox()
    {
        PopupGacha box = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupGacha, false, ToLobby) as PopupGacha;
        box.SetPopup(new[] { Reward(ServerItemIndex.Currency, 20), Reward(ServerItemIndex.Life, 1), Reward(ServerItemIndex.BuffRainbowBomb, 30) });
    }

    static PacketDataGachaItemList Reward(ServerItemIndex item, int count)
    {
        return new PacketDataGachaItemList { item_id = (int)item, reward_count = count };
    }

    static void ToLobby()
    {
        MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.Lobby);
    }

    /// <summary>
    /// The server accepted the one-coin-challenge start: the level (MapData.main) is played in the Game scene.
    /// </summary>
    public static void OnNetworkCompleteOneCoinChallengeStart(ResPacketOneCoinChallengeStart res)
    {
        if (!res.IsError() && MonoSingleton<SceneControlManager>.Instance.CurrentSceneType != SceneType.Game)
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

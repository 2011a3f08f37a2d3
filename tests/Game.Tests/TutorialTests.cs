/*
 * Tests the level 1 tutorial flow, the tutorial blocker sequences, pre-level boosters, the map
 * tool and the dev scenes, mostly by driving the player's command line. Each test starts from the
 * fresh engine and data folder that GameTest sets up. Swaps are made with two taps, and boards are
 * checked against the column table above. Errors raised inside a frame are read back from
 * EngineLoop.LastException, so a test can assert that a throw happened without failing on it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Level 1 (Resources/LevelData.json: a tutorial card, two guide steps, a wall on (2,2) Top, a teleport
/// (0,0) → (4,4)), the blocker sequences, the level start boosters, the map tool and the dev scenes.
/// Level 1's columns, bottom first: x0 2 4 1 4 3, x1 1 4 4 2 1, x2 1 2 1 3 2, x3 1 3 2 1 1, x4 4 1 3 1 -.
/// </summary>
public class TutorialTests : GameTest
{
    /// <summary>
    /// Selects the first slot and then taps the second, as a player would; whether the chips really
    /// trade places is left to the game's rules.
    /// </summary>
    static void Swap(int x1, int y1, int x2, int y2)
    {
        Player("tap Board/Slot_" + x1 + "_" + y1);
        Player("tap Board/Slot_" + x2 + "_" + y2);
    }

    static void PlayLevel1()
    {
        // MapData.main must be set before the Game scene loads, because the scene reads the level
        // from it on its first frame.
        MapData.main = new MapData(1);
        LoadScene("Game");
    }

    static void PlayLevel1WithoutTutorial()
    {
        // A tutorial of -1 and an empty guide list stop the card and the guide from opening, so
        // swaps go straight to the board.
        MapData.main = new MapData(1) { tutorial = -1 };
        MapData.main.CurrentMapBoardData.listTutorialGuide.Clear();
        LoadScene("Game");
        // Two more frames settle the board so that, for example, the teleport has already moved
        // its chip when the test begins.
        EngineLoop.RunFrames(2);
    }

    [Fact]
    public void Level1ShowsItsTutorialCardAndTheSkipStartsTheGuide()
    {
        PlayLevel1();
        // Tapping close does not dismiss the card: it stays on screen with its skip button hidden
        // until the wait below.
        Player("tap PopupManager/PopupTutorial/ButtonClose");
        string card = Player("show PopupManager/PopupTutorial");
        Assert.Contains("ObjSkipButton (inactive)", card);
        Assert.Contains("animator state=IdleTutorial", card);
        Assert.Contains("Tutorial_0(Clone)", Player("show PrefabTutorialRenderCamera(Clone)"));
        Assert.False(GameMain.main.tutorialGuide.isGuidePlaying);

        Player("wait 4");
        Assert.Contains("\"Match three candies of the same color!\"", Player("show PopupManager/PopupTutorial/TextTutorialMessage"));
        Player("tap PopupManager/PopupTutorial/ObjSkipButton");

        Assert.Equal(PopupType.PopupNone, TopPopup);
        Assert.True(GameMain.main.tutorialGuide.isGuidePlaying);
    }

    [Fact]
    public void ACardWithoutTutorialDataClosesAtOnce()
    {
        // The popup is opened straight from PopupManager, with no scene loaded.
        var popup = (PopupTutorial)PopupManager.Instance.Open(PopupType.PopupTutorial);
        // No tutorial data is given, so the card has nothing to show and closes on the next frame.
        popup.SetPopup(9, null);
        EngineLoop.Step();
        Assert.Equal(PopupType.PopupNone, TopPopup);
    }

    [Fact]
    public void ABlockerSequenceRunsItsMessagesAndWaitStepsInOrder()
    {
        TutorialBlockerEvent blocker = UIManager.Instance.tutorialBlockerEvent;
        blocker.StartBlockerEvent(TutorialBlockerType.BuyCoin);
        // BuyCoin is already running, so this second start does not replace it; the type stays
        // BuyCoin and falls to NONE once BuyCoin ends, without GretelsTreeFirst ever running.
        blocker.StartBlockerEvent(TutorialBlockerType.GretelsTreeFirst);
        Player("wait 4");
        Assert.Contains("\"Out of coins? Here are some for free!\"", Player("show PopupManager/PopupTutorial"));

        Player("tap PopupManager/PopupTutorial/ObjSkipButton");
        Assert.Contains("\"UICoinCurrency (Right)\"", Player("show UIManager/TutorialBlocker"));
        Player("tap UIManager/TutorialBlocker");
        // This event is not the one the current step waits for, so the blocker keeps pointing at
        // WaitGetCoinFree.
        blocker.OnEvent(TutorialBlockerEventType.WaitGet5MoveFree);
        Assert.Contains("\"WaitGetCoinFree (Bottom)\"", Player("show UIManager/TutorialBlocker"));
        blocker.OnEvent(TutorialBlockerEventType.WaitGetCoinFree);
        Player("wait 5");
        Assert.Contains("\"Use coins to buy lives and boosters.\"", Player("show PopupManager/PopupTutorial"));
        Assert.Equal(TutorialBlockerType.BuyCoin, blocker.currentBlockerType);

        Player("tap PopupManager/PopupTutorial/ObjSkipButton");
        Assert.Equal(TutorialBlockerType.NONE, blocker.currentBlockerType);
        Assert.Equal(PopupType.PopupNone, TopPopup);
    }

    [Fact]
    public void TheGuideMasksEachStepAndLetsOnlyTheGuidedSwapThrough()
    {
        PlayLevel1();
        Player("wait 1.5");
        Player("tap PopupManager/PopupTutorial/ObjSkipButton");
        TutorialGuide guide = GameMain.main.tutorialGuide;
        // The guide has four masks in place before the first tap on it.
        Assert.Equal(4, guide.GetComponentsInChildren<Transform>().Count(t => t.name == "prefabMask(Clone)"));
        Assert.Contains("Chip_4", Player("show Board/Slot_4_0"));
        // Before the guide is tapped the board refuses this swap, and (4,0) keeps its 4.
        Swap(4, 1, 4, 0);
        Assert.Equal(4, At(4, 0).GetChip().id);

        Player("tap GameMain/tutorialGuide");
        Assert.Contains("TutorialGuideCursor_4_1_to_4_0", Player("show Board"));
        Assert.Null(At(4, 1).transform.Find("SwapBlocker"));
        // Only the guided slot (4,1) is left free; a neighbour such as (3,0) gets a SwapBlocker.
        Assert.NotNull(At(3, 0).transform.Find("SwapBlocker"));
        Player("tap GameMain/tutorialGuide");
        Assert.True(guide.isGuidePlaying);

        Swap(4, 1, 4, 0);
        // The guided swap goes through: the 1 from (4,1) lands on (4,0), and row 0 already holds
        // 1s at x1 to x3.
        Assert.Equal(1, At(4, 0).GetChip().id);
        Assert.Contains("tutorialGuide (inactive)", Player("show GameMain"));
        Assert.DoesNotContain("SwapBlocker", Player("show Board"));
    }

    [Fact]
    public void ASwapStaysOnlyWhenItMakesAMatchAndTheBoardDataFollows()
    {
        PlayLevel1WithoutTutorial();

        // Swapping 3 and 4 in column 0 makes no match, so the chips go back and (0,4) still holds
        // its 3.
        Swap(0, 4, 0, 3);
        Assert.Equal(3, At(0, 4).GetChip().id);

        Swap(0, 2, 0, 3);
        Assert.Contains("Chip_4", Player("show Board/Slot_0_2"));
        // The board data array follows the view: (0,2) now holds 4 and (0,3) holds 1.
        Assert.Equal(4, BoardManager.main.boardData.chips[0, 2]);
        Assert.Equal(1, BoardManager.main.boardData.chips[0, 3]);
    }

    [Fact]
    public void Level1TeleportsItsCornerChipAndATeleportWithoutATargetWaits()
    {
        PlayLevel1WithoutTutorial();
        Assert.Contains("Chip_2", Player("show Board/Slot_4_4"));
        // The chip 2 from (0,0) has moved to the empty (4,4), leaving -1 in the data at (0,0).
        Assert.Equal(-1, BoardManager.main.boardData.chips[0, 0]);

        // A teleport added at runtime has no target, so over the next five frames it should
        // neither throw nor move the 1 at (1,0).
        At(1, 0).gameObject.AddComponent<SlotTeleport>();
        Player("frames 5");

        Assert.Null(EngineLoop.LastException);
        Assert.Equal(1, At(1, 0).GetChip().id);
    }

    [Fact]
    public void AWallBlocksTheSwapAcrossItAndATapTurnsIt()
    {
        PlayLevel1WithoutTutorial();
        // The wall on top of (2,2) blocks this swap, so the 3 stays at (2,3).
        Swap(2, 2, 2, 3);
        Assert.Equal(3, At(2, 3).GetChip().id);

        Player("tap Board/Slot_2_2/Wall_Top");
        Assert.Contains("Wall_Right", Player("show Board/Slot_2_2"));
        Assert.True(At(2, 2).existWall);
        // Turning the wall keeps (2,2) walled and its link to (2,3) whole; only the blocked side
        // changes.
        Assert.Same(At(2, 2), At(2, 3).nearSlot[Side.Bottom]);
        Swap(2, 2, 3, 2);
        // The wall now faces right, so the 2 at (3,2) stays where it is.
        Assert.Equal(2, At(3, 2).GetChip().id);

        Swap(2, 2, 2, 3);
        // The top side is open now, and the 1 from (2,2) moves up to (2,3).
        Assert.Equal(1, At(2, 3).GetChip().id);
    }

    [Fact]
    public void LevelStartBoostersKeepTheirMarkAndShowTheChoiceOnceUnlocked()
    {
        const string setter = "PopupManager/PopupGameStart/preBoosterSetter/";
        ((PopupGameStart)PopupManager.Instance.Open(PopupType.PopupGameStart)).SetPopupLevelStart(1, GoalTarget.Score, 0, PopupGameStart.PoupGameStartType.GameStart, false);
        EngineLoop.Step();
        // At level 1 the text that asks the player to choose a booster is hidden.
        Assert.Contains("chooseBoosterTextObj (inactive)", Player("show " + setter));

        Player("tap " + setter + "preBoosterRoot/BoosterPrePlusMove");
        // Index 0 of markPreBooster is the mark for the plus-move booster.
        Assert.True(PlayerDataManager.Instance.markPreBooster[0]);
        Player("tap PopupManager/PopupGameStart/ButtonClose");
        PlayerDataManager.Instance.CurrentLevelNo = 6;
        // Reopened without SetPopupLevelStart, the popup takes CurrentLevelNo 6, where the choice
        // text shows and the mark set earlier is still drawn.
        PopupManager.Instance.Open(PopupType.PopupGameStart);

        string screen = Player("show " + setter);
        Assert.DoesNotContain("objMark (inactive)", screen);
        Assert.DoesNotContain("chooseBoosterTextObj (inactive)", screen);
    }

    [Fact]
    public void SpecialDropProbabilitiesAreStoredAndSummed()
    {
        LoadScene("MapTool");
        Player("tap SpecialDropList/Items/ItemBomb 30");
        Player("tap SpecialDropList/Items/ItemLine 15");

        // The total is the sum of the set probabilities: 30 + 15 = 45.
        Assert.Contains("TextTotal \"45\"", Player("show SpecialDropList"));
        Assert.Equal(30, MapData.main.CurrentMapBoardData.specialDropItemsProb["ItemBomb"]);
    }

    [Fact]
    public void EveryRescueBearPieceIsPickedAsOneState()
    {
        LoadScene("MapTool");
        Player("tap RescueBear/ItemRoot/RB_Big");
        // Each piece tapped is selected under the single RescueBear state, with the piece's name
        // shown in brackets.
        Assert.Contains("\"RescueBear: RB (RB_Big)\"", Player("show MapTool/TextSelected"));
        Player("tap RescueBear/ItemRoot/Eraser");
        Assert.Contains("\"RescueBear: Eraser (Eraser)\"", Player("show MapTool/TextSelected"));
    }

    [Fact]
    public void TutorialStepsAreAddedSelectedWithTheirCellsAndDeleted()
    {
        LoadScene("MapTool");
        Player("tap SubMenuTutorial/ButtonAdd");
        Player("tap SubMenuTutorial/ObjTutorialListGrid/ButtonGuide(Clone)#1");
        // Selecting step #1 marks its cells on the map-tool grid: slot (4,1) shows both a
        // highlight and a control marker.
        Assert.Equal("MapToolSlot_4_1\n  TutorialHighlight\n  TutorialControl\n", Player("show MapTool/MapToolSlot_4_1"));

        Player("tap SubMenuTutorial/ButtonDel");

        // Deleting the selected step hides its control marker and leaves two steps, none with a
        // control in column 4; the remaining buttons are renumbered, so #1 now reads "2".
        Assert.Contains("TutorialControl (inactive)", Player("show MapTool/MapToolSlot_4_1"));
        Assert.Equal(2, MapData.main.CurrentMapBoardData.listTutorialGuide.Count);
        Assert.DoesNotContain(MapData.main.CurrentMapBoardData.listTutorialGuide, step => step.TutoControl1.x == 4);
        Assert.Contains("ButtonGuide(Clone)#1 (button)\n      Text \"2\"", Player("show SubMenuTutorial"));
    }

    [Fact]
    public void DeleteAfterThePanelIsReopenedDeletesNothing()
    {
        LoadScene("MapTool");
        Player("tap SubMenuTutorial/ObjTutorialListGrid/ButtonGuide(Clone)#0");
        // Tapping the toggle twice closes the tutorial panel and opens it again, which drops the
        // selection made above.
        Player("tap ToggleTutorial");
        Player("tap ToggleTutorial");
        Player("tap SubMenuTutorial/ButtonDel");

        Assert.Null(EngineLoop.LastException);
        // With nothing selected, the delete does nothing: no error, both steps are kept, and
        // button #1 is still there.
        Assert.Equal(2, MapData.main.CurrentMapBoardData.listTutorialGuide.Count);
        Assert.Contains("ButtonGuide(Clone)#1", Player("show SubMenuTutorial"));
    }

    [Fact]
    public void CharacterDropdownsPlayTheChosenAnimation()
    {
        LoadScene("CharacterEffectTest");
        // The witch dropdown is set by a number and the gretel dropdown by a state name; each
        // character's animator shows what was chosen.
        Player("tap CharacterEffectTest/DropdownWitch 4");
        Player("tap CharacterEffectTest/DropdownGretel IdleTutorial");

        string screen = Player("show CharacterEffectTest");
        Assert.Contains("gretel\n    animator state=IdleTutorial", screen);
        Assert.Contains("witch\n    animator state=102", screen);
    }

    [Fact]
    public void KeysOneAndTwoSwapTheLabelFont()
    {
        LoadScene("TestPerformance");
        TestPerformance test = UnityEngine.Object.FindObjectOfType<TestPerformance>();

        Player("key Alpha2");
        Assert.Equal("FontB", test.testLabel.font.name);
        Assert.Contains("\"Font test\" font=FontB", Player("show TestPerformance"));

        Player("key Alpha1");
        Assert.Equal("FontA", test.testLabel.font.name);
    }

    [Fact]
    public void KeyTwoWithOneFontThrowsAndTheLabelKeepsItsFont()
    {
        LoadScene("TestPerformance");
        TestPerformance test = UnityEngine.Object.FindObjectOfType<TestPerformance>();
        // With only one font in the array, Alpha2 asks for index 1 and throws.
        test.test = new[] { new Font("Only") };

        Player("key Alpha1");
        Player("key Alpha2");

        Assert.IsType<IndexOutOfRangeException>(EngineLoop.LastException);
        // Alpha1 set the label to "Only" first, and the failed Alpha2 leaves that font in place.
        Assert.Equal("Only", test.testLabel.font.name);
    }

    [Fact]
    public void TheDevToolsButtonOpensTheRevisionLog()
    {
        LoadScene("TestPerformance");
        Player("tap DevTools/ButtonRevisionLog");
        // The popup text holds an escaped newline between the current revision and the first entry
        // of the log.
        Assert.Contains("\"Current Version : " + BuildNumber.GetSVNRevision() + "\\nr1  First build", Player("show PopupManager/PopupDebugRevisionLog"));
    }

    [Fact]
    public void CheckMissingAudioReportsOnlyTheSoundWithoutAFile()
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Sound", "SFX", "GetCoin.wav");
        string away = Path.Combine(DataDir, "GetCoin.wav");
        // Moving the sound into the test's own data folder makes it missing for the check, and the
        // finally block puts it back even if the frame throws.
        File.Move(file, away);
        try
        {
            new GameObject("CheckMissingAudio").AddComponent<CheckMissingAudio>();
            EngineLoop.Step();
        }
        finally
        {
            File.Move(away, file);
        }
        // Only the moved sound is reported among the audio log lines, which the base class keeps
        // in Debug.History.
        Assert.Equal(new[] { "warning: Missing audio file: Sound/SFX/GetCoin" }, Debug.History.Where(l => l.Contains("audio")));
    }
}

/*
 * Holds ready-made tutorial step scripts as public lists of TutorialBlockerScript, one list per
 * tutorial flow, each built by object initializers. Each list is an ordered sequence of steps.
 * Every step sets an eventType and, where needed, an arrow side, a camera type, a delay, a message
 * key or a board cell. The lists are marked NonSerialized, so Unity neither saves them with the
 * component nor shows them in the inspector. The values written here are therefore the ones
 * present at runtime.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

/// <summary>
/// Every field is a list created per instance by its initializer, so each TutorialList component
/// owns separate step objects and changes to one instance's steps do not reach another.
/// </summary>
public class TutorialList : MonoBehaviour
{
    // 5무브 구매 튜토리얼
    [System.NonSerialized]
    public List<TutorialBlockerScript> listScriptBuy5Move = new List<TutorialBlockerScript>()
    {
        new TutorialBlockerScript()
        {
            // Two steps: a message with key FORCE_TUTORIAL_BUY_5MOVE and no arrow, then a
            // WaitGet5MoveFree step with the arrow at the bottom on the popup camera and a delay
            // of 0.2f. The life-purchase list below has the same shape.
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_BUY_5MOVE"
        },
        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitGet5MoveFree, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Popup,
            delay = 0.2f
        },
    };

    // 코인 구매 튜토리얼
    [System.NonSerialized]
    public List<TutorialBlockerScript> listScriptBuyCoin = new List<TutorialBlockerScript>()
    {
        new TutorialBlockerScript()
        {
            // Four steps. An opening message (FORCE_TUTORIAL_2_1) is followed by UICoinCurrency
            // with a right arrow on the CoinCurrency camera, the only use of that camera in these
            // lists. Next is WaitGetCoinFree on the popup camera with delay 0.4f. A second message
            // (FORCE_TUTORIAL_2_2), also delayed 0.4f, closes the list.
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_2_1"
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.UICoinCurrency, arrowDirection = Side.Right, cameraType = BlockerCameraType.CoinCurrency,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitGetCoinFree, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Popup,
            delay = 0.4f
        },


        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_2_2",
            delay = 0.4f
        },
    };

    // 생명 구매 튜토리얼
    [System.NonSerialized]
    public List<TutorialBlockerScript> listScriptBuyLife = new List<TutorialBlockerScript>()
    {
        new TutorialBlockerScript()
        {
            // Same two-step shape as the five-move list: message FORCE_TUTORIAL_BUY_LIFE with no
            // arrow, then WaitGetLifeFree on the popup camera with a bottom arrow and delay 0.2f.
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_BUY_LIFE"
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitGetLifeFree, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Popup,
            delay = 0.2f
        },
    };

    // 그레텔 나무
    [System.NonSerialized]
    public List<TutorialBlockerScript> listScriptGretelsTreeFirst = new List<TutorialBlockerScript>()
    {
        new TutorialBlockerScript()
        {
            // Eleven steps. Its Message steps leave arrowDirection at the class default rather
            // than setting Side.Null. The flow waits for the lobby button, then the scene load on
            // the GretelsTree camera, then the last fruit. It then waits for the plan-or-grow
            // button, tree selection on the popup camera, and the plan-or-grow button a second
            // time. Messages fall between these waits with delays 1f, 2.4f, 5.6f and 4.6f. The
            // message keys run Script1, Script5, Script2, Script3, Script4 in list order, not in
            // numeric order.
            eventType = TutorialBlockerEventType.Message,
            nForceTutorialMessageKey = "Tutorial_META_Script1"
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitGoGretelsTreeInLobby, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Lobby,
            delay = 0.2f,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitGretelsTreeSceneLoad, cameraType = BlockerCameraType.GretelsTree,
        },
        
        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.Message,
            nForceTutorialMessageKey = "Tutorial_META_Script5",
            delay = 1f
        },
        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitGretelsTreeGetLastFruit, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.GretelsTree,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.Message,
            nForceTutorialMessageKey = "Tutorial_META_Script2",
            delay = 2.4f
        },
        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitGretelsTreePlanOrGrowButton, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.GretelsTree,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitGretelsTreeSelectTree, cameraType = BlockerCameraType.Popup,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.Message,
            nForceTutorialMessageKey = "Tutorial_META_Script3",
            delay = 5.6f
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitGretelsTreePlanOrGrowButton, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.GretelsTree,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.Message,
            nForceTutorialMessageKey = "Tutorial_META_Script4",
            delay = 4.6f
        },
    };

    // 인게임 캔디크레인튜토리얼
    [System.NonSerialized]
    public List<TutorialBlockerScript> listScriptInGameItemStoreCandyCranes = new List<TutorialBlockerScript>()
    {
        new TutorialBlockerScript()
        {
            // Ten steps: message, wait for the crane button, free buy in the popup (0.4f), buying
            // effect wait (2.0f) and use button. Then come two UseBoosterCandyCrane steps on board
            // cells (4,3) and then (4,7), a message delayed 4.8f, FinalGetCrane in the popup
            // (0.4f) and a closing buying effect wait (2.0f). It is the only list with two
            // board-targeted steps.
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_3_1"
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitBoosterCandyCraneButton, arrowDirection = Side.Right, cameraType = BlockerCameraType.GameUI,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.BoosterCandyCranePopupBuyFree, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Popup,
            delay = 0.4f
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.BoosterCandyCraneWaitBuyingEffect, cameraType = BlockerCameraType.GameUI,
            delay = 2.0f
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.UseBoosterCandyCraneButton, arrowDirection = Side.Right, cameraType = BlockerCameraType.GameUI,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.UseBoosterCandyCrane, boardX = 4, boardY = 3, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Game,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.UseBoosterCandyCrane, boardX = 4, boardY = 7, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Game,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_3_2_NEW",
            delay = 4.8f
        },
        
        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.FinalGetCrane, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Popup,
            delay = 0.4f
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.BoosterCandyCraneWaitBuyingEffect, cameraType = BlockerCameraType.GameUI,
            delay = 2.0f
        },
    };

    // 인게임 캔디백튜토리얼
    [System.NonSerialized]
    public List<TutorialBlockerScript> listScriptInGameItemStoreCandyPack = new List<TutorialBlockerScript>()
    {
        new TutorialBlockerScript()
        {
            // Nine steps with the same shape as the hammer list: message, button, free buy, effect
            // wait, use button, then one UseBoosterCandyPack step on cell (4,4). It ends with a
            // message delayed 3.4f, FinalGetCandyPack in the popup and a final 2.0f effect wait.
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_5_1"
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitBoosterCandyPackButton, arrowDirection = Side.Right, cameraType = BlockerCameraType.GameUI,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.BoosterCandyPackPopupBuyFree, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Popup,
            delay = 0.4f
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.BoosterCandyPackWaitBuyingEffect, cameraType = BlockerCameraType.GameUI,
            delay = 2.0f
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.UseBoosterCandyPackButton, arrowDirection = Side.Right, cameraType = BlockerCameraType.GameUI,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.UseBoosterCandyPack, boardX = 4, boardY = 4, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Game,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_5_2_NEW",
            delay = 3.4f
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.FinalGetCandyPack, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Popup,
            delay = 0.4f
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.BoosterCandyPackWaitBuyingEffect, cameraType = BlockerCameraType.GameUI,
            delay = 2.0f
        },
    };

    // 인게임 캔디해머튜토리얼
    [System.NonSerialized]
    public List<TutorialBlockerScript> listScriptInGameItemStoreHammer = new List<TutorialBlockerScript>()
    {
        new TutorialBlockerScript()
        {
            // Nine steps. After the message, button wait, free buy (0.4f), effect wait (2.0f) and
            // use button comes a single UseBoosterHammer step on cell (4,4), the same cell as the
            // candy pack list. Then follow a message delayed 1.6f, FinalGetHammer in the popup and
            // a 2.0f effect wait.
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_1_1"
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitBoosterHammerButton, arrowDirection = Side.Right, cameraType = BlockerCameraType.GameUI,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.BoosterHammerStorePopupBuyFree, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Popup,
            delay = 0.4f
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.BoosterHammerWaitBuyingEffect, cameraType = BlockerCameraType.GameUI,
            delay = 2.0f
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.UseBoosterHammerButton, arrowDirection = Side.Right, cameraType = BlockerCameraType.GameUI,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.UseBoosterHammer, boardX = 4, boardY = 4, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Game,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_1_2_NEW",
            delay = 1.6f
        },
        
        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.FinalGetHammer, arrowDirection = Side.Bottom, cameraType = BlockerCameraType.Popup,
            delay = 0.4f
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.BoosterHammerWaitBuyingEffect, cameraType = BlockerCameraType.GameUI,
            delay = 2.0f
        },
    };

    // 인게임 캔디셔플 튜토리얼
    [System.NonSerialized]
    public List<TutorialBlockerScript> listScriptInGameItemStoreShuffle = new List<TutorialBlockerScript>()
    {
        new TutorialBlockerScript()
        {
            // Three steps with no buy or use steps: message FORCE_TUTORIAL_6_1, a wait for the
            // shuffle button with a right arrow on the GameUI camera, then message
            // FORCE_TUTORIAL_6_2 delayed 3.4f.
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_6_1"
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitBoosterShuffleButton, arrowDirection = Side.Right, cameraType = BlockerCameraType.GameUI,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.Message, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_6_2",
            delay = 3.4f
        },
    };

    // 부스터! 튜토리얼
    [System.NonSerialized]
    public List<TutorialBlockerScript> listScriptPreBooster = new List<TutorialBlockerScript>()
    {
        new TutorialBlockerScript()
        {
            // Three steps that use MessageEnableOverlapPopup instead of Message for both texts.
            // Between them is a wait for the pre-booster button on the popup camera with a right
            // arrow. The second message has a delay of 0.1f.
            eventType = TutorialBlockerEventType.MessageEnableOverlapPopup, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_PRE_1"
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitPreBoosterButton, arrowDirection = Side.Right, cameraType = BlockerCameraType.Popup,
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.MessageEnableOverlapPopup, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_PRE_2",
            delay = 0.1f
        },
    };

    // 스텝스핀 튜토리얼
    [System.NonSerialized]
    public List<TutorialBlockerScript> listScriptStepSpin = new List<TutorialBlockerScript>()
    {
        new TutorialBlockerScript()
        {
            // Two steps: a MessageEnableOverlapPopup message, then a wait for the step spin button
            // with a right arrow on the popup camera. The list ends on that wait with no closing
            // message.
            eventType = TutorialBlockerEventType.MessageEnableOverlapPopup, arrowDirection = Side.Null,
            nForceTutorialMessageKey = "FORCE_TUTORIAL_STEPSPIN_FIRST_1"
        },

        new TutorialBlockerScript()
        {
            eventType = TutorialBlockerEventType.WaitStepSpinButton, arrowDirection = Side.Right, cameraType = BlockerCameraType.Popup,
        },
    };
}

/*
 * Each public method flattens its arguments into alternating name/value items and passes them to
 * Send. Send builds a dictionary from them and logs the event through Analytics.LogEvent. Some
 * events also read context from the static m_TempBox, such as the coin product type, how the life
 * screen was reached, and the one-coin counters. Those fields must be set before the event is
 * sent. Purchase-funnel step events go through SendFunnel, which restarts the step clock in
 * m_TempBox after sending.
 */
using System;
using System.Collections.Generic;
using AnalyticsSdk;

/// <summary>
/// Builds each analytics event from its arguments (a name and its parameters) and hands it to the
/// analytics SDK.
/// </summary>
public class AppEventManager : MonoSingleton<AppEventManager>
{
    /// <summary>
    /// These enums are the value sets for event parameters. An enum value goes into the parameter
    /// dictionary boxed as the enum itself, not as a string.
    /// </summary>
    public enum AdAccessedBy { No_more_life_Automatic_Popup, AD_Help_Popup, AD_Package_Popup, Levelball_from_Lobby, Coin_Store_Automatic_Popup, Coin_ADReward_Popup, No_more_life_Popup }
    public enum ButtonLocation { Top, Right }
    public enum CoinCategory { Null, AutomaticPopup, RandomBox, Life }
    public enum CoinPurchasedProductType { Unlimited_Life_Pack }
    public enum FacebookLoginFromWhere { ETC, Auto_Popup__x__Cleared_Level_, Message_Center, Leader_Board__x__Lobby_Popup, Leader_Board__x__Game_Start_Popup, Leader_Board__x__Game_Result_Popup }
    public enum GetPermissionAccessedBy { ETC, InvitePopup, LeaderBoard_GameStart, LeaderBoard_GameEnd }
    public enum InitialLaunchFunnel { Purchase_Tutorial_Purchase_small_coin__started_ }
    public enum InitialLaunchFunnelParameter { Null }
    public enum InvitePopupAccessedBy { Ranking_UI }
    public enum ItemEarnedBy { OneCoin, CS_Reward, Random_Box, Purchased_with_Coins, Purchased_with_Real_Money, Quest_All_Clear_Reward, Quest_Reward, Friend_Gift, Video_Ad }
    public enum LifeAccessedBy { Friends_Ranking_UI, No_more_life_Automatic_Popup }
    public enum LobbyButtonType { Buff, Cohort_Pack, Cross_Promotion, Daily_Bonus_Level, League, Heart, One_Coin_Clear, Message_Box, Ranking, World_Map }
    public enum PurchaseReachedStep { PopupOpened, ClickedPurchaseButton, Purchased }
    public enum PurchaseTypeOfPopup { Unlimited_Life_Pack }
    public enum QuestAcceptButtonType { CANCEL, ACCEPT, RESET }

    /// <summary>
    /// Static, so one box is shared by every caller, and its fields keep their values between
    /// events until they are overwritten.
    /// </summary>
    public static AppEventTempBox m_TempBox = new AppEventTempBox();

    static void Send(string name, params object[] keyValues)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Reads keyValues as name, value pairs and stops once fewer than two items remain. With 5
        // items, pairs (0,1) and (2,3) are used and item 4 is dropped. Each key is cast to string,
        // so a non-string key throws. A repeated key keeps the later value, and no arguments give
        // an empty dictionary.
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
            parameters[(string)keyValues[i]] = keyValues[i + 1];
        Analytics.LogEvent(name, parameters);
    }

    /// <summary>
    /// Funnel events also restart the step clock that the next step's elapsed time is measured from.
    /// </summary>
    static void SendFunnel(string name, params object[] keyValues)
    {
        Send(name, keyValues);
        // The time is taken after sending. The event just sent carries the seconds its caller
        // passed, and the clock now measures up to the next step.
        m_TempBox.PurchaseFunnelStepElapsedTime = DateTime.Now;
    }

    public void SendAppEventCoinConsumed(int price, int gid, int coinBefore, int coinAfter, CoinCategory category, string detail, int iid)
    {
        Send("CoinConsumed", "price", price, "gid", gid, "coin_before", coinBefore, "coin_after", coinAfter, "category", category, "detail", detail, "iid", iid);
    }

    public void SendAppEventCoinEarned(int gid, int coinBefore, int earned, int coinAfter, ItemEarnedBy earnedBy)
    {
        Send("CoinEarned", "gid", gid, "coin_before", coinBefore, "earned", earned, "coin_after", coinAfter, "earned_by", earnedBy);
    }

    public void SendAppEventCoinPurchased(int gid, int coinBefore, int coinReceived, int bonusCoin, float priceDollar)
    {
        // The product field is not an argument; it comes from m_TempBox.coinProductType, which the
        // caller sets first.
        Send("CoinPurchased", "gid", gid, "coin_before", coinBefore, "coin_received", coinReceived, "bonus_coin", bonusCoin, "price_usd", priceDollar, "product", m_TempBox.coinProductType);
    }

    public void SendAppEventPurchased(int gid, int coinBefore, int coinReceived, int bonusCoin, float priceDollar)
    {
        Send("Purchased", "gid", gid, "coin_before", coinBefore, "coin_received", coinReceived, "bonus_coin", bonusCoin, "price_usd", priceDollar);
    }

    public void SendAppEventFirstTimePurchase(int gid, int coinBefore, int coinReceived, int bonusCoin, float priceDollar, int orderIndex)
    {
        Send("FirstTimePurchase", "gid", gid, "coin_before", coinBefore, "coin_received", coinReceived, "bonus_coin", bonusCoin, "price_usd", priceDollar, "order", orderIndex);
    }

    public void SendFBPredefinedAppEventPurchase(float price, string currency)
    {
        Send("fb_mobile_purchase", "value", price, "currency", currency);
    }

    public void SendAppEventDorteriaCrossPromotionConversionRate(bool closed, string where)
    {
        Send("CrossPromotionConversionRate", "closed", closed, "where", where);
    }

    public void SendAppEventFortuneCookieCompleted(string message, int index)
    {
        Send("FortuneCookieCompleted", "message", message, "index", index);
    }

    public void SendAppEventInitialLaunchFunnel(InitialLaunchFunnel step, InitialLaunchFunnelParameter parameter)
    {
        Send("InitialLaunchFunnel", "step", step, "parameter", parameter);
    }

    public void SendAppEventLevelRatingAnswer(int level, bool yes, int starPoint)
    {
        Send("LevelRatingAnswer", "level", level, "yes", yes, "star", starPoint);
    }

    public void SendAppEventLevelRatingConversionRate(int level, bool answered, int starPoint)
    {
        Send("LevelRatingConversionRate", "level", level, "answered", answered, "star", starPoint);
    }

    public void SendAppEventLifePurchased(int lives, int coinBefore, int price, int lastPlayedLevel)
    {
        // Uses askLifeAccessedBy, while the send-life event uses sendLifeAccessedBy. Keeping two
        // fields stops asking for lives and sending lives from overwriting each other's source.
        Send("LifePurchased", "lives", lives, "coin_before", coinBefore, "price", price, "level", lastPlayedLevel, "accessed_by", m_TempBox.askLifeAccessedBy);
    }

    public void SendAppEventLifeSendSent(int lives, int friends, int level)
    {
        Send("LifeSendSent", "lives", lives, "friends", friends, "level", level, "accessed_by", m_TempBox.sendLifeAccessedBy);
    }

    public void SendAppEventMISCExceptionGretelsTreeTutorial()
    {
        Send("MISCExceptionGretelsTreeTutorial");
    }

    public void SendAppEventMISCUseIOSShortcutItemMenu(int index)
    {
        Send("MISCUseIOSShortcutItemMenu", "index", index);
    }

    public void SendAppEventMISCWorldMapObjectClicked(int episode, string objectName)
    {
        Send("MISCWorldMapObjectClicked", "episode", episode, "object", objectName);
    }

    public void SendAppEventOneCoinWhenDungeonOpens()
    {
        // The one-coin events only read the counters in m_TempBox; none of these methods change
        // them.
        Send("OneCoinWhenDungeonOpens", "open_count", m_TempBox.DungeonOpenCount);
    }

    public void SendAppEventOneCoinLevelStarted(int level)
    {
        Send("OneCoinLevelStarted", "level", level, "play_count", m_TempBox.DungeonLevelPlayCount, "fail_count", m_TempBox.DungeonLevelFailCount);
    }

    public void SendAppEventOneCoinGetMidReward()
    {
        Send("OneCoinGetMidReward", "in_dungeon", m_TempBox.MidRewardCountInDungeon, "in_event", m_TempBox.MidRewardCountInEvent, "failed", m_TempBox.MidRewardFailedCount);
    }

    public void SendAppEventOneCoinClearDungeon()
    {
        Send("OneCoinClearDungeon", "open_count", m_TempBox.DungeonOpenCount, "mid_rewards", m_TempBox.MidRewardCountInDungeon);
    }

    public void SendAppEventPurchaseFunnelPopupShown(PurchaseTypeOfPopup type)
    {
        // Shown goes through SendFunnel, so the step clock starts when the popup appears.
        SendFunnel("PurchaseFunnelPopupShown", "type", type);
    }

    public void SendAppEventPurchaseFunnelButtonClicked(PurchaseTypeOfPopup type, int coin, float priceDollar, int elapsedSeconds)
    {
        SendFunnel("PurchaseFunnelButtonClicked", "type", type, "coin", coin, "price_usd", priceDollar, "seconds", elapsedSeconds);
    }

    public void SendAppEventPurchaseFunnelCanceled(PurchaseTypeOfPopup type, int coin, float priceDollar, int elapsedSeconds)
    {
        SendFunnel("PurchaseFunnelCanceled", "type", type, "coin", coin, "price_usd", priceDollar, "seconds", elapsedSeconds);
    }

    public void SendAppEventPurchaseFunnelConfirmed(PurchaseTypeOfPopup type, int coinBefore, int coin, float priceDollar, int elapsedSeconds)
    {
        SendFunnel("PurchaseFunnelConfirmed", "type", type, "coin_before", coinBefore, "coin", coin, "price_usd", priceDollar, "seconds", elapsedSeconds);
    }

    /// <summary>
    /// This uses plain Send, so the conversion-rate event does not restart the funnel step clock.
    /// </summary>
    public void SendAppEventPurchaseFunnelConversionRate(PurchaseTypeOfPopup type, PurchaseReachedStep step, int coinBefore, int coin, float priceDollar, int secondsSinceOpen)
    {
        Send("PurchaseFunnelConversionRate", "type", type, "step", step, "coin_before", coinBefore, "coin", coin, "price_usd", priceDollar, "seconds", secondsSinceOpen);
    }

    public void SendAppEventQuestApccept(QuestAcceptButtonType button)
    {
        Send("QuestAccept", "button", button);
    }

    public void SendAppEventQuestClaimAgain(int timesInWeek, List<QuestUserData> oldQuests)
    {
        // Each quest is written as index:progress/clear and joined with spaces. For example, index
        // 3 with progress 2 of 5 gives "3:2/5".
        List<string> quests = oldQuests.ConvertAll(q => q.index + ":" + q.progressNum + "/" + q.clearNum);
        Send("QuestClaimAgain", "times_in_week", timesInWeek, "quests", string.Join(" ", quests));
    }

    public void SendAppEventQuestClearAll()
    {
        Send("QuestClearAll");
    }

    public void SendAppEventQuestClearSingle(int questIndex)
    {
        Send("QuestClearSingle", "quest", questIndex);
    }

    public void SendAppEventRandomBoxClosedByX()
    {
        Send("RandomBoxClosedByX");
    }

    public void SendAppEventRandomBoxResult(int openCount)
    {
        Send("RandomBoxResult", "open_count", openCount);
    }

    /// <summary>
    /// notice defaults to 0 when the caller leaves it out.
    /// </summary>
    public void SendAppEventUXLobbyButtonClicked(LobbyButtonType button, ButtonLocation location, int order, int notice = 0)
    {
        Send("UXLobbyButtonClicked", "button", button, "location", location, "order", order, "notice", notice);
    }

    public void SendAppEventUXLobbyButtonAnimationTest(LobbyButtonType button, ButtonLocation location, int order, bool animating)
    {
        Send("UXLobbyButtonAnimationTest", "button", button, "location", location, "order", order, "animating", animating);
    }
}

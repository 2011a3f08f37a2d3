/*
 * Keeps the player's current quests and their progress in ObscuredPrefs, together with whether the
 * all-clear reward was taken. GenerateQuests draws a fresh set from the server quest table, and
 * ResetQuest wraps it with reset bookkeeping and events. Game code reports events through Process
 * or ProcessGameClear, which advance matching quests, open a completion banner and save. LoadData
 * must run before the list is read, since the list starts empty. Static helpers map table codes to
 * quest types, icons and localized text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using SRF;

public class QuestManager : MonoSingleton<QuestManager>
{
    /// <summary>
    /// Upper bound on how many quests GenerateQuests draws; fewer are drawn when picking stops
    /// early.
    /// </summary>
    public static readonly int MaxQuestCount = 3;

    /// <summary>
    /// Whether the all-clear reward was claimed; stored under "QuestAll" by SaveData.
    /// </summary>
    private bool isRecvAllClearReward = false;
    /// <summary>
    /// Timestamp of the last ResetQuest, read in LoadData and written by ResetQuest; 0 means none
    /// was stored.
    /// </summary>
    public int lastResetTimestamp = 0;

    public bool IsRecvAllClearReward
    {
        get
        {
            return isRecvAllClearReward;
        }

        // The private setter saves at once, so each change writes both the flag and the whole
        // quest list.
        private set
        {
            isRecvAllClearReward = value;
            SaveData();
        }
    }

    /// <summary>
    /// The live quest list; the methods here change it in place and SaveData serializes all of it.
    /// </summary>
    [HideInInspector]
    public List<QuestUserData> m_QuestUserData = new List<QuestUserData>();

    void Update()
    {
    }

    /// <summary>
    /// Serializes the list as a JSON array with JsonFx and stores it with the all-clear flag;
    /// lastResetTimestamp is not written here, ResetQuest stores it itself.
    /// </summary>
    public void SaveData()
    {
        string json = JsonFx.Json.JsonWriter.Serialize(m_QuestUserData.ToArray());
        
        ObscuredPrefs.SetString("QuestData", json);
     
        ObscuredPrefs.SetBool("QuestAll", isRecvAllClearReward);
    }

    public void LoadData()
    {
        string json = ObscuredPrefs.GetString("QuestData", string.Empty);
        // An empty or "[]" payload leaves the in-memory list as it was instead of replacing it, so
        // with nothing stored the list stays empty.
        if (!string.IsNullOrEmpty(json) && json != "[]")
        {
            // Replaces the list object itself, so code holding the old list does not see the
            // loaded quests.
            m_QuestUserData = new List<QuestUserData>(JsonFx.Json.JsonReader.Deserialize<QuestUserData[]>(json));
        }

        isRecvAllClearReward = ObscuredPrefs.GetBool("QuestAll", false);

        // The reset-time key comes from LocalDataString, the same key ResetQuest writes.
        lastResetTimestamp = ObscuredPrefs.GetInt(LocalDataString.GetString(StringIndex.LastQuestResetTime), 0);
    }

    /// <summary>
    /// Returns the counter GenerateQuests keeps; it is zeroed only inside GenerateQuests when the
    /// date changes, so between generations it can still hold an earlier day's count.
    /// </summary>
    public int GetHowMayTimesInADayRecvQuest()
    {
        return ObscuredPrefs.GetInt("DayRecvQuestCount", 0);
    }

    //이전 퀘스트 부터 지난 시간을 가지고 있는 데이터
    public int GetSpentHourFromPrevRecvQuest()
    {
        int timestamp = ObscuredPrefs.GetInt("LastQuestDay", 0);
        // -1 means no quest set was ever generated; otherwise the hours since the last
        // GenerateQuests, truncated, e.g. 90 minutes gives 1.
        if (timestamp == 0) return -1;

        TimeSpan spentTime = System.DateTime.Now - Utils.UnixTimeStampToDateTime(timestamp);
        return (int)spentTime.TotalHours;
    }

    /// <summary>
    /// Same as the hour variant but in whole minutes, e.g. 90 minutes gives 90; -1 when nothing is
    /// stored.
    /// </summary>
    public int GetSpentMinuteFromPrevRecvQuest()
    {
        int timestamp = ObscuredPrefs.GetInt("LastQuestDay", 0);
        if (timestamp == 0) return -1;

        TimeSpan spentTime = System.DateTime.Now - Utils.UnixTimeStampToDateTime(timestamp);
        return (int)spentTime.TotalMinutes;
    }

    /// <summary>
    /// Sets the flag first, which saves, then grants the server-configured all-clear item and
    /// reports the event; neither IsAllClear nor the current flag is checked here, so the caller
    /// decides eligibility.
    /// </summary>
    public void RecvAllClearReward()
    {
        IsRecvAllClearReward = true;
        MonoSingleton<PlayerDataManager>.Instance.RewardServerItem((ServerItemIndex)MonoSingleton<ServerDataTable>.Instance.QuestAllCelarRewardItemIndex, MonoSingleton<ServerDataTable>.Instance.QuestAllClearRewardCount, AppEventManager.ItemEarnedBy.Quest_All_Clear_Reward);
        MonoSingleton<AppEventManager>.Instance.SendAppEventQuestClearAll();
    }

    /// <summary>
    /// Fraction of completed quests, e.g. 2 complete of 3 gives about 0.667; with an empty list the
    /// float division is 0/0 and yields NaN.
    /// </summary>
    public float GetTotalProgressSliderValue()
    {
        int completeCount = 0;
        for (int i = 0; i < m_QuestUserData.Count; i++)
        {
            if (m_QuestUserData[i].IsComplete())
            {
                completeCount += 1;
            }
        }
        return (float)completeCount / (float)m_QuestUserData.Count;
    
    }

    /// <summary>
    /// True when every quest is complete; an empty list counts as all clear, since 0 equals 0.
    /// </summary>
    public bool IsAllClear()
    {
        int completeCount = 0;
        for (int i = 0; i < m_QuestUserData.Count; i++)
        {
            if (m_QuestUserData[i].IsComplete())
            {
                completeCount += 1;
            }
        }
        return (completeCount == m_QuestUserData.Count);
    }

    /// <summary>
    /// Replaces the whole quest list, clears the all-clear flag (which saves the now empty list),
    /// picks new quests, then updates the per-day counter and saves again.
    /// </summary>
    public void GenerateQuests()
    {
        m_QuestUserData.Clear();
        IsRecvAllClearReward = false;

        List<PacketDataSpecQuest> seletedQuests = new List<PacketDataSpecQuest>();
        
        // The pool holds enabled quests (is_use 1) whose restriction the player's current episode
        // has reached.
        foreach (PacketDataSpecQuest data in MonoSingleton<ServerDataTable>.Instance.m_dicTableQuest.Values)
        {
            if (data.is_use != 1) continue;
            if (MonoSingleton<PlayerDataManager>.Instance.CurrentEpisode >= data.restriction)
            {
                seletedQuests.Add(data);
            }
        }

        List<PacketDataSpecQuest> tempQuestList = new List<PacketDataSpecQuest>();
        // Each pick removes every pooled quest with the same questType, so the chosen quests all
        // have distinct types.
        for (int i = 0; i < MaxQuestCount; i++)
        {
            try
            {
                // Any exception while picking ends the drawing, leaving fewer than MaxQuestCount
                // quests.
                PacketDataSpecQuest selectedData = seletedQuests.Random();
                tempQuestList.Add(selectedData);
                seletedQuests.Remove(selectedData);
                seletedQuests.RemoveAll(item => item.questType == selectedData.questType);
            }
            catch(Exception)
            {
                break;
            }
        }
        
        for (int i = 0; i < tempQuestList.Count; i++)
        {
            m_QuestUserData.Add(new QuestUserData(tempQuestList[i]));
        }

        // Counts the sets generated on the current local date: a different date from the last
        // generation restarts at 0 before adding one, e.g. a third set on the same day stores 3.
        // With no stored time the timestamp 0 date differs from today, so the count starts at 1.
        int howManyDayRecvQuest = ObscuredPrefs.GetInt("DayRecvQuestCount", 0);
        int lastQuestTimeStamp = ObscuredPrefs.GetInt("LastQuestDay", 0);
        if (System.DateTime.Now.Date != Utils.UnixTimeStampToDateTime(lastQuestTimeStamp).Date)
        {
            howManyDayRecvQuest = 0;
        }
        howManyDayRecvQuest++;
        // This stored time is what GetSpentHourFromPrevRecvQuest and
        // GetSpentMinuteFromPrevRecvQuest measure from.
        ObscuredPrefs.SetInt("LastQuestDay", Utils.ConvertToTimestamp(System.DateTime.Now));
        ObscuredPrefs.SetInt("DayRecvQuestCount", howManyDayRecvQuest);
        SaveData();
    }

    /// <summary>
    /// True when a new set may be generated: the list is empty, or every quest is complete and
    /// claimed and the all-clear reward was taken. The first unfinished or unclaimed quest returns
    /// false at once.
    /// </summary>
    public bool CheckRefreshQuest()
    {
        if (m_QuestUserData.Count == 0) return true;
        for (int i = 0; i < m_QuestUserData.Count; i++)
        {
            if (!m_QuestUserData[i].IsComplete())
            {
                return false;
            }
            if (!m_QuestUserData[i].isRecvReward)
            {
                return false;
            }
        }
        if (!isRecvAllClearReward)
        {
            return false;
        }
        return true;
    }

    public void Process(QuestType type, bool isFail = false)
    {
        // Progress is ignored when the previous scene was the map tool.
        if (MonoSingleton<SceneControlManager>.Instance.OldSceneType == SceneType.MapTool) return;

        bool isProcessAble = false;
        for (int i = 0; i < m_QuestUserData.Count; i++)
        {
            // Every quest of this type advances, and completed ones are skipped, so progress stops
            // at clearNum.
            if (type == m_QuestUserData[i].questType)
            {
                if (!m_QuestUserData[i].IsComplete())
                {
                    // isFail resets progress to zero; since completed quests are skipped, a
                    // finished quest is never reset.
                    m_QuestUserData[i].Progress(isFail);
                    isProcessAble = true;
                    if (m_QuestUserData[i].IsComplete())
                    {
						// The banner and the single-clear event fire only on the call that moves
						// the quest to complete.
						var banner = MonoSingleton<BannerManager>.Instance.Open(BannerType.CompleteQuest) as BannerCompleteQuest;
						banner.SetData(m_QuestUserData[i]);
						MonoSingleton<AppEventManager>.Instance.SendAppEventQuestClearSingle(m_QuestUserData[i].index);
                    }
                }
            }
        }

        // Saves only when some quest changed, so events matching no open quest cause no write.
        if (isProcessAble) SaveData();
    }

    /// <summary>
    /// Reports one level clear: the continuous-clear quest, the quest for the level's goal type,
    /// the hard-level quest and the star quests. Star quests count cumulatively, e.g. 3 stars
    /// advances the 1-, 2- and 3-star quests, and 2 stars advances the first two.
    /// </summary>
    public void ProcessGameClear(int starPoint)
    {
        //순차 플레이
        Process(QuestType.ClearLevelContinuosClear, false);

        // Goal targets not listed here advance no mode quest.
        switch (MapData.main.target)
        {
            case GoalTarget.Score:
                Process(QuestType.ClearGameModeCollect, false);
                break;
            case GoalTarget.BringDown:
                Process(QuestType.ClearGameModeBringDown, false);
                break;
            case GoalTarget.SweetRoad:
                Process(QuestType.ClearGameModeSweetRoad, false);
                break;
            case GoalTarget.RescueVS:
                Process(QuestType.ClearGameModeRescueVS, false);
                break;
            case GoalTarget.RescueGingerMan:
                Process(QuestType.ClearGameModeResudeGingerMan, false);
                break;
            case GoalTarget.Jelly:
                Process(QuestType.ClearGameModeJelly, false);
                break;
            case GoalTarget.Digging:
                Process(QuestType.ClearGameModeDigging, false);
                break;
        }

        if (MapData.IsHardLevel(MapData.main.gid)) Process(QuestType.ClearLevelHardLevel, false);

        if (starPoint >= 1) Process(QuestType.ClearLevel1Star, false);
        if (starPoint >= 2) Process(QuestType.ClearLevel2Star, false);
        if (starPoint == 3) Process(QuestType.ClearLevel3Star, false);
    }

    /// <summary>
    /// Maps the table's category and clear_type codes to a QuestType, e.g. category 2 with
    /// clear_type 3 gives ClearGameModeSweetRoad. Any pair not listed, such as category 3 with
    /// clear_type 2, falls through to ClearCandyRed.
    /// </summary>
    public static QuestType ConvertToQuestType(int category, int clear_type)
    {
        switch (category)
        {
            case 1:
                {
                    switch (clear_type)
                    {
                        case 1:
                            return QuestType.ClearCandyRed;
                        case 2:
                            return QuestType.ClearCandyOrange;
                        case 3:
                            return QuestType.ClearCandyYellow;
                        case 4:
                            return QuestType.ClearCandyGreen;
                        case 5:
                            return QuestType.ClearCandyBlue;
                        case 6:
                            return QuestType.ClearCandyPurple;
                    }
                }
                // An unmatched clear_type leaves the inner switch and reaches the default return
                // below.
                break;
            case 2:
                {

                    switch (clear_type)
                    {
                        case 1:
                            return QuestType.ClearGameModeCollect;
                        case 2:
                            return QuestType.ClearGameModeBringDown;
                        case 3:
                            return QuestType.ClearGameModeSweetRoad;
                        case 4:
                            return QuestType.ClearGameModeRescueVS;
                        case 5:
                            return QuestType.ClearGameModeResudeGingerMan;
                        case 6:
                            return QuestType.ClearGameModeJelly;
                        case 7:
                            return QuestType.ClearGameModeDigging;
                    }

                }
                break;
            case 3:
                {
                    switch (clear_type)
                    {
                        case 1:
                            return QuestType.ClearLevelContinuosClear;
                        case 3:
                            return QuestType.ClearLevelHardLevel;
                        case 4:
                            return QuestType.ClearLevel3Star;
                        case 5:
                            return QuestType.ClearLevel2Star;
                        case 6:
                            return QuestType.ClearLevel1Star;
                    }
                }
                break;
            case 4:
                {
                    switch (clear_type)
                    {
                        case 1:
                            return QuestType.MakeBombHVBomb;
                        case 2:
                            return QuestType.MakeBombSimpleBomb;
                        case 3:
                            return QuestType.MakeCandyChip;
                        case 4:
                            return QuestType.MakeRainbowChip;
                    }
                }
                break;
            case 5:
                {
                    switch (clear_type)
                    {
                        case 1:
                            return QuestType.DoBombHVBomb;
                        case 2:
                            return QuestType.DoBombSimpleBomb;
                        case 3:
                            return QuestType.DoBombCandyBomb;
                        case 4:
                            return QuestType.DoBombRainbowBomb;
                        case 5:
                            return QuestType.MixBombHVHV;
                        case 6:
                            return QuestType.MixBombSimpleSimple;
                        case 7:
                            return QuestType.MixBombCandyCandy;
                        case 8:
                            return QuestType.MixBombRainbowRainbow;
                        case 9:
                            return QuestType.MixBombHVSimple;
                        case 10:
                            return QuestType.MixBombHVCandy;
                        case 11:
                            return QuestType.MixBombHVRainbow;
                        case 12:
                            return QuestType.MixBombSimpleCandy;
                        case 13:
                            return QuestType.MixBombSimpleRainbow;
                        case 14:
                            return QuestType.MixBombCandyRainbow;
                    }
                }
                break;
			case 6: // gretels tree
				{
					switch(clear_type)
					{
						case 1:
							return QuestType.GretelsTreePlantTree;
						case 2:
							return QuestType.GretelsTreeBuyTree;
						case 3:
							return QuestType.GretelsTreeUseWater;
						case 4:
							return QuestType.GretelsTreeRecvFruit;
						case 5:
							return QuestType.GretelsTreeCompleteTree;
					}
				}
				break;

			case 7: // run the roulette
				{
					switch(clear_type)
					{
						case 1:
							return QuestType.RunTheRoulette;
					}
				}
				break;
        }

        // The default for unmatched codes, indistinguishable from a real ClearCandyRed mapping.
        return QuestType.ClearCandyRed;
    }

    /// <summary>
    /// Picks an icon name under Resources/UI/QuestIcon, falling back to icon_quest5 for types not
    /// listed; the level-clear, GretelsTree and roulette groups each share one icon.
    /// </summary>
    public static Sprite GetSprite(QuestType questType)
    {
        string index = "icon_quest5";

        switch (questType)
        {
            case QuestType.ClearCandyRed: index = "icon_quest1_1"; break;
            case QuestType.ClearCandyOrange: index = "icon_quest1_2"; break;
            case QuestType.ClearCandyYellow: index = "icon_quest1_3"; break;
            case QuestType.ClearCandyGreen: index = "icon_quest1_4"; break;
            case QuestType.ClearCandyBlue: index = "icon_quest1_5"; break;
            case QuestType.ClearCandyPurple: index = "icon_quest1_6"; break;
            case QuestType.ClearLevelContinuosClear:
            case QuestType.ClearLevelHardLevel:
            case QuestType.ClearLevel3Star:
            case QuestType.ClearLevel2Star:
            case QuestType.ClearLevel1Star: index = "icon_quest3"; break;

            case QuestType.MakeBombHVBomb: index = "icon_quest4_1"; break;
            case QuestType.MakeBombSimpleBomb: index = "icon_quest4_2"; break;
            case QuestType.MakeCandyChip: index = "icon_quest4_3"; break;
            case QuestType.MakeRainbowChip: index = "icon_quest4_4"; break;
            case QuestType.DoBombHVBomb: index = "icon_quest5_1"; break;
            case QuestType.DoBombSimpleBomb: index = "icon_quest5_2"; break;
            case QuestType.DoBombCandyBomb: index = "icon_quest5_3"; break;
            case QuestType.DoBombRainbowBomb: index = "icon_quest5_4"; break;
            case QuestType.MixBombHVHV: index = "icon_quest5_5"; break;
            case QuestType.MixBombSimpleSimple: index = "icon_quest5_6"; break;
            case QuestType.MixBombCandyCandy: index = "icon_quest5_7"; break;
            case QuestType.MixBombRainbowRainbow: index = "icon_quest5_8"; break;
            case QuestType.MixBombHVSimple: index = "icon_quest5_9"; break;
            case QuestType.MixBombHVCandy: index = "icon_quest5_10"; break;
            case QuestType.MixBombHVRainbow: index = "icon_quest5_11"; break;
            case QuestType.MixBombSimpleCandy: index = "icon_quest5_12"; break;
            case QuestType.MixBombSimpleRainbow: index = "icon_quest5_13"; break;
            case QuestType.MixBombCandyRainbow: index = "icon_quest5_14"; break;

            case QuestType.ClearGameModeCollect: index = "icon_quest2_1"; break;
            case QuestType.ClearGameModeBringDown: index = "icon_quest2_2"; break;
            case QuestType.ClearGameModeSweetRoad: index = "icon_quest2_3"; break;
            case QuestType.ClearGameModeRescueVS: index = "icon_quest2_4"; break;
            case QuestType.ClearGameModeResudeGingerMan: index = "icon_quest2_5"; break;
            case QuestType.ClearGameModeJelly: index = "icon_quest2_6"; break;
            case QuestType.ClearGameModeDigging: index = "icon_quest2_7"; break;

			case QuestType.GretelsTreePlantTree:
			case QuestType.GretelsTreeBuyTree:
			case QuestType.GretelsTreeUseWater:
			case QuestType.GretelsTreeRecvFruit:
			case QuestType.GretelsTreeCompleteTree:
					index = "icon_quest6" ; break;

			case QuestType.RunTheRoulette:
					index = "icon_quest7" ; break;
        }

        // Resources.Load returns null when no sprite exists at the built path.
        return Resources.Load<Sprite>("UI/QuestIcon/" + index);
    }

    /// <summary>
    /// Builds the key LIST_QUEST_DESC_{category}_{clear_type} from the quest's table row, then
    /// formats the localized text with clear_num, e.g. category 1 with clear_type 2 reads
    /// LIST_QUEST_DESC_1_2 and fills its {0} with the target count. questIndex must be a key of
    /// m_dicTableQuest.
    /// </summary>
    public static void SetQuestDescText(Text descText, int questIndex)
    {
        // The font is set on the Text before its content is assigned.
        MonoSingleton<ServerDataTable>.Instance.SetFont(descText);

        string text = MonoSingleton<ServerDataTable>.Instance.GetLangValue(string.Format("LIST_QUEST_DESC_{0}_{1}", MonoSingleton<ServerDataTable>.Instance.m_dicTableQuest[questIndex].category, MonoSingleton<ServerDataTable>.Instance.m_dicTableQuest[questIndex].clear_type));
        descText.text = string.Format(text, MonoSingleton<ServerDataTable>.Instance.m_dicTableQuest[questIndex].clear_num);
    }

    /// <summary>
    /// Uses the same key scheme with the TITLE prefix and no placeholder formatting.
    /// </summary>
    public static void SetQuestTitleText(Text titleText, int questIndex)
    {
        MonoSingleton<ServerDataTable>.Instance.SetFont(titleText);

        titleText.text = MonoSingleton<ServerDataTable>.Instance.GetLangValue(string.Format("LIST_QUEST_TITLE_{0}_{1}", MonoSingleton<ServerDataTable>.Instance.m_dicTableQuest[questIndex].category, MonoSingleton<ServerDataTable>.Instance.m_dicTableQuest[questIndex].clear_type));
    }

    /// <summary>
    /// Replaces the quests with a fresh set, records the reset time and counts resets per week,
    /// then reports the old set with the weekly count. The copy is taken first because
    /// GenerateQuests clears the list in place.
    /// </summary>
    public void ResetQuest()
    {
        System.Collections.Generic.List<QuestUserData> oldQuestData = new System.Collections.Generic.List<QuestUserData>(this.m_QuestUserData);
        this.GenerateQuests();
        MonoSingleton<AppEventManager>.Instance.SendAppEventQuestApccept(AppEventManager.QuestAcceptButtonType.RESET);
        this.lastResetTimestamp = Utils.ConvertToTimestamp(DateTime.UtcNow);
        ObscuredPrefs.SetInt(LocalDataString.GetString(StringIndex.LastQuestResetTime), this.lastResetTimestamp);

        // A missing weekly count starts from 0.
        int howManyTimesInAWeek = ObscuredPrefs.GetInt(LocalDataString.GetString(StringIndex.HowManyTimesInAWeekResetQuest), 0);

        int timeStampLastResetQuestCount = ObscuredPrefs.GetInt(LocalDataString.GetString(StringIndex.LastResetQuestCountTime), 0);
        // The week starts Monday 00:00 UTC: (DayOfWeek + 6) % 7 gives days since Monday, e.g.
        // Wednesday is 3, so (3 + 6) % 7 = 2 and the boundary is two days back; Sunday is 0,
        // giving 6.
        DateTime lastResetQuestCountTime = Utils.UnixTimeStampToDateTime(timeStampLastResetQuestCount);

        //초기화 시간 7일 + 월요일 체크
        if (lastResetQuestCountTime < DateTime.UtcNow.Date.AddDays(-(((int)DateTime.UtcNow.DayOfWeek + 6) % 7)))
        {
            // The weekly count restarts when the stored time is before this week's Monday 00:00
            // (UTC). The stored time moves only here, so it marks the week's first reset.
            howManyTimesInAWeek = 0;
            ObscuredPrefs.SetInt(LocalDataString.GetString(StringIndex.LastResetQuestCountTime), Utils.ConvertToTimestamp(DateTime.UtcNow));
        }
        // Pre-increment stores and reports the count including this reset, e.g. the first reset of
        // a week stores 1.
        ObscuredPrefs.SetInt(LocalDataString.GetString(StringIndex.HowManyTimesInAWeekResetQuest), ++howManyTimesInAWeek);

        // Receives the quests that were replaced, not the new set.
        MonoSingleton<AppEventManager>.Instance.SendAppEventQuestClaimAgain(howManyTimesInAWeek, oldQuestData);

    }
}

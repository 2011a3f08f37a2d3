/*
 * Holds server-side settings read as JSON from the Resources text "ServerDataTable" straight into
 * this singleton's fields. From them it builds lookup dictionaries and a key=value language table
 * from the "Lang" file. Load runs in Awake and can run again; it clears and rebuilds every
 * dictionary, so lookups follow the last load. The static episode-lock properties and lock checks
 * all work on the instance's episodeLock. The text helpers fill UI Text from the language table
 * with the localized font.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ServerDataTable : MonoSingleton<ServerDataTable>
{
    [Serializable]
    public class EpisodeLock
    {
        public int LockedEpisodeNum;
        public int LockedStageNum;
        public int PlayableEpisodeMax;
    }

    [Serializable]
    public class IconLocation
    {
        public int index;
        public int location;
        public int priority;
    }

    [Serializable]
    public class TutorialData
    {
        public int index;
        public string resource_file_m;
        public string key_string;
    }

    [Serializable]
    public class BoosterUnlock
    {
        public string booster;
        public int level;
    }

    [Serializable]
    public class RealTimeOptionData
    {
        /// <summary>
        /// Empty by default, so AskLevelRating answers false for every level until the JSON
        /// supplies a list.
        /// </summary>
        public int[] levelRatingLevels = new int[0];

        public bool AskLevelRating(int level)
        {
            return Array.IndexOf(levelRatingLevels, level) >= 0;
        }
    }

    /// <summary>
    /// Splits each episode's normal levels into this many stages; IsLockedLevel uses it to turn
    /// LockedStageNum into a level count.
    /// </summary>
    const int StagesPerEpisode = 3;

    /// <summary>
    /// These three statics read and write the singleton's episodeLock fields, so setting one
    /// changes what later IsLockedEpisode and IsLockedLevel calls return.
    /// </summary>
    public static int LockedEpisodeNum
    {
        get { return Instance.episodeLock.LockedEpisodeNum; }
        set { Instance.episodeLock.LockedEpisodeNum = value; }
    }

    public static int LockedStageNum
    {
        get { return Instance.episodeLock.LockedStageNum; }
        set { Instance.episodeLock.LockedStageNum = value; }
    }

    public static int PlayableEpisodeMax
    {
        get { return Instance.episodeLock.PlayableEpisodeMax; }
        set { Instance.episodeLock.PlayableEpisodeMax = value; }
    }

    public EpisodeLock episodeLock;
    public PacketDataSpecItemData[] itemShop;
    public PacketDataSpecPackage[] packages;
    public PacketDataSpecQuest[] quests;
    public IconLocation[] iconLocations;
    public TutorialData[] tutorials;
    public BoosterUnlock[] boosterUnlocks;
    /// <summary>
    /// Created here so AskLevelRating still works when the JSON has no m_RealTimeOptionData entry,
    /// because FromJsonOverwrite leaves fields it does not mention unchanged.
    /// </summary>
    public RealTimeOptionData m_RealTimeOptionData = new RealTimeOptionData();

    public int DailyBonusLevelNotiMinDay;
    public int DailyBonusLevelStartLevel;
    public bool EnableDorteriaCrossPromotion;
    public bool EnableLobbyIconUXTest;
    public int OCCMidRewardLevel;
    public int OCCPlayableMinLevel;
    public int QuestAllCelarRewardItemIndex;
    public int QuestAllClearRewardCount;
    public int TutorialBuyCoinLevel;
    public int adRewardNeedDayHelp;
    public int adRewardNeedDayPackage;
    public int coinVideoStartLevel;
    public int enableStepSpin;
    public int gretelsTreeStartLevel;
    public int guestBonusChance;
    public int guestBonusRewardMins;
    public int guestBonusStartLevel;
    public int maxViralCount;
    public int minRatingTimeGap;
    public int newRatingOn;
    public int ratingStartLevel;
    public int sequenceWinCountForVideoCoinView;
    public int spinCloseLimitCount;
    public int stepSpinStartLevel;

    /// <summary>
    /// Filled by Load from the arrays above, keyed by each row's id field.
    /// </summary>
    public Dictionary<int, PacketDataSpecItemData> m_dicTableItemShop = new Dictionary<int, PacketDataSpecItemData>();
    public Dictionary<int, PacketDataSpecPackage> m_dicTablePackage = new Dictionary<int, PacketDataSpecPackage>();
    public Dictionary<int, PacketDataSpecQuest> m_dicTableQuest = new Dictionary<int, PacketDataSpecQuest>();
    public Dictionary<int, IconLocation> m_dicTableIconLocation = new Dictionary<int, IconLocation>();

    /// <summary>
    /// Filled by Load from the Lang file; GetLangValue reads it.
    /// </summary>
    readonly Dictionary<string, string> dicLang = new Dictionary<string, string>();

    public override void Awake()
    {
        base.Awake();
        // Loads right after base.Awake, so the tables are ready before other objects' Start runs.
        Load();
    }

    public void Load()
    {
        // Overwrites only the fields present in the JSON; any field it omits keeps its current
        // value, including the defaults set above.
        JsonUtility.FromJsonOverwrite(Utils.GetResourcesStringFile("ServerDataTable"), this);

        m_dicTableItemShop.Clear();
        // The indexer assignment lets a repeated id replace the earlier row instead of throwing as
        // Dictionary.Add would, so the last duplicate wins.
        foreach (PacketDataSpecItemData row in itemShop)
            m_dicTableItemShop[row.iid] = row;
        m_dicTablePackage.Clear();
        foreach (PacketDataSpecPackage row in packages)
            m_dicTablePackage[row.sp_idx] = row;
        m_dicTableQuest.Clear();
        foreach (PacketDataSpecQuest row in quests)
            m_dicTableQuest[row.id] = row;
        m_dicTableIconLocation.Clear();
        foreach (IconLocation row in iconLocations)
            m_dicTableIconLocation[row.index] = row;

        dicLang.Clear();
        // Splits each line at its first '='. Lines with no '=', or with '=' as the first character
        // (split 0), are skipped. Trimming also removes the carriage return left by CRLF line
        // ends. In the value, a backslash followed by n becomes a real newline. A repeated key
        // keeps its last value.
        foreach (string line in Utils.GetResourcesStringFile("Lang").Split('\n'))
        {
            int split = line.IndexOf('=');
            if (split > 0)
                dicLang[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim().Replace("\\n", "\n");
        }
    }

    public static bool IsLockedEpisode(int episodeNo)
    {
        // Episodes after LockedEpisodeNum are locked; that episode itself is open.
        return episodeNo > LockedEpisodeNum;
    }

    public static bool IsLockedLevel(int levelNo)
    {
        int levelsPerEpisode = MapData.LEVEL_NORMAL_COUNT_PER_EPISODE;
        // Example with 30 levels per episode, LockedEpisodeNum 3 and LockedStageNum 2: (3-1)*30 +
        // 2*30/3 = 60 + 20 = 80, so level 80 is open and level 81 is locked. The multiply runs
        // before the integer division, so a per-episode count not divisible by 3 rounds the stage
        // share down.
        int lastOpenLevel = (LockedEpisodeNum - 1) * levelsPerEpisode + LockedStageNum * levelsPerEpisode / StagesPerEpisode;
        return levelNo > lastOpenLevel;
    }

    public bool IsPlayableEpisode(int episodeNo)
    {
        // Episodes up to and including PlayableEpisodeMax are playable.
        return episodeNo <= PlayableEpisodeMax;
    }

    public void RecommendUpdatePopupForPlayEpisode()
    {
        // Both texts come from the language table, so a missing key shows as the key itself.
        MonoSingleton<PopupManager>.Instance.OpenCommonPopup(PopupType.PopupCommonInfo, GetLangValue("Popup_Update_Title"), GetLangValue("Popup_Update_Description"));
    }

    public int GetBoosterUnlockLevel(Booster.BoosterType type)
    {
        // Compares against the enum name as text, so a JSON booster string must match a
        // BoosterType name exactly; the first matching row wins.
        foreach (BoosterUnlock row in boosterUnlocks)
        {
            if (row.booster == type.ToString())
                return row.level;
        }
        // A booster with no row unlocks from level 1.
        return 1;
    }

    public TutorialData GetTutorialData(int index)
    {
        // Returns the first tutorial with this index, or null when none has it.
        return Array.Find(tutorials, row => row.index == index);
    }

    public string GetLangValue(string key)
    {
        string value;
        // A null key, or one not in the table, is returned unchanged, so an untranslated key shows
        // on screen instead of failing.
        return key != null && dicLang.TryGetValue(key, out value) ? value : key;
    }

    public string GetLangValueParam(string key, int num1, int num2, int num3, int num4, int num5, int num6, string str1, string str2, string str3, string str4 = null, int num7 = 0, int num8 = 0, int num9 = 0)
    {
        // The format string picks arguments by position: {0} to {5} are num1 to num6, {6} to {9}
        // are str1 to str4, and {10} to {12} are num7 to num9. A placeholder above {12} or
        // unbalanced braces make string.Format throw FormatException.
        return string.Format(GetLangValue(key), num1, num2, num3, num4, num5, num6, str1, str2, str3, str4, num7, num8, num9);
    }

    public void SetLangValue(Text text, string key)
    {
        SetFont(text);
        text.text = GetLangValue(key);
    }

    public void SetLangValueParam(Text text, string key, int num1)
    {
        SetFont(text);
        // Only num1 carries a value, so the text's format should use just {0}; the other slots are
        // 0 or null.
        text.text = GetLangValueParam(key, num1, 0, 0, 0, 0, 0, null, null, null);
    }

    public void SetFont(Text text)
    {
        // The Text keeps its own font when UIManager has no localized font.
        Font font = MonoSingleton<UIManager>.Instance.GetLocalizeFont();
        if (font != null)
            text.font = font;
    }
}

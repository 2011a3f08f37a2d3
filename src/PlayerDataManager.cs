/*
 * Holds the player's state. Level progress, coin, lives, buffs, cooldown timestamps and
 * played-level records live in PlayerPrefs, while friends, league and server info stay in memory.
 * RefreshServerPlayerInfoData merges a login answer with the local records, keeping the higher
 * level and the best stars and scores. Grants go through RewardServerItem or IncreaseLife, which
 * change the stored counts and then pass through KeepDeviceGrant; that method queues the grants
 * the server does not make itself for the offline sync. Timestamps are Unix seconds from Now, and
 * each cooldown compares a stored timestamp plus a fixed length against it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PlayerDataManager : MonoSingleton<PlayerDataManager>
{
    /// <summary>
    /// Lowest CurrentLevelNo at which CheckFortuneCondition can be true.
    /// </summary>
    const int FortuneStartLevel = 10;
    /// <summary>
    /// Viral cooldown after StartNewViralRemain, in seconds: one day, 86400.
    /// </summary>
    const int ViralCooldownSec = 24 * 3600;
    /// <summary>
    /// Step spin cooldown after RecordStepSpin, in seconds: one hour.
    /// </summary>
    const int StepSpinCooldownSec = 3600;
    /// <summary>
    /// GameBuffID stored for the rainbow bomb buff; a new grant extends the remaining time only
    /// while this ID is stored.
    /// </summary>
    const int RainbowBombBuffID = 2;

    public static bool existRecievingHeart;
    public static bool isPressedByLeaguRankButton;
    public static bool isRejectCoinVideoPopup;
    public static int sequenceWinCount;

    /// <summary>
    /// Also the LifeCount read before any life count has been stored.
    /// </summary>
    public int MaxLifeCount = 5;
    /// <summary>
    /// Starts with an empty notice so that myInfo.notice is non-null even before login.
    /// </summary>
    public PacketDataMyInfo myInfo = new PacketDataMyInfo { notice = new PacketDataNotice() };
    public Dictionary<string, PacketDataAppFriend> dicFriendsInfo = new Dictionary<string, PacketDataAppFriend>();
    /// <summary>
    /// Keyed by level gid; Awake loads it from the PlayedLevels pref and SavePlayedLevels writes it
    /// back.
    /// </summary>
    public Dictionary<int, PacketDataLevelInfo> dicPlayedLevelInfo = new Dictionary<int, PacketDataLevelInfo>();
    /// <summary>
    /// Reward box counts by local weekday, for the current Sunday-to-Saturday week only.
    /// </summary>
    public Dictionary<DayOfWeek, int> DailyBonusLevelHistory = new Dictionary<DayOfWeek, int>();
    public List<int> OpenedTreeFruitsRewards = new List<int>();
    public PacketDataHelpLevel recvFriendHelpLevel;
    public Booster.BoosterType[] enablePreBoosterIndexes = { Booster.BoosterType.PrePlusMove };
    public bool[] markPreBooster = new bool[1];

    public string FbID;
    /// <summary>
    /// After RefreshServerPlayerInfoData, the previous login's local time; before that, the time
    /// this object was made.
    /// </summary>
    public DateTime lastLoginDateTime = DateTime.Now;
    public int lastPlayedLevel = -1;
    public bool playingExtraStage;
    public int extraStageLevel;
    public int CurrentTreeCode;
    public int CurrentTreeDepth;
    public bool SkippedLobbyPopup;
    public bool IsShowAutoGetWaterEffect;
    public bool isTitleMarked;
    public bool CheckedCanGetFreeLife;
    public bool isLuckyLetterMessageOn;
    public bool isViralMessageOn;
    public bool isStepSpinEnded;
    public int MessageCount;
    public int adsCount;
    /// <summary>
    /// Stays -1 until league data gives a rank.
    /// </summary>
    public int leagueRank = -1;
    public int tempCookieForReward;
    public int Cookie { get; private set; }

    PacketDataLeague league;
    /// <summary>
    /// Unix time at which the league ends, from the last league data's remain_time.
    /// </summary>
    int leagueEndTime;

    public override void Awake()
    {
        base.Awake();
        // Records are restored before any login, so levels cleared offline still count.
        string saved = PlayerPrefs.GetString("PlayedLevels", string.Empty);
        if (!string.IsNullOrEmpty(saved))
        {
            foreach (PacketDataLevelInfo info in JsonFx.Json.JsonReader.Deserialize<PacketDataLevelInfo[]>(saved))
                dicPlayedLevelInfo[info.gid] = info;
        }
        // History from an earlier week is not loaded, so the dictionary starts empty.
        if (IsDailyBonusLevelPlayedThisWeek())
            DailyBonusLevelHistory = JsonFx.Json.JsonReader.Deserialize<Dictionary<DayOfWeek, int>>(PlayerPrefs.GetString("DailyBonusLevelHistory", "{}"));
    }

    static int Now
    {
        // Current Unix time in seconds; every stored timestamp in this class uses it.
        get { return Utils.ConvertToTimestamp(DateTime.UtcNow); }
    }

    public int CurrentLevelNo
    {
        // Reads 1 before any progress has been saved.
        get { return PlayerPrefs.GetInt("CurrentLevelNo", 1); }
        set { PlayerPrefs.SetInt("CurrentLevelNo", value); }
    }

    public int CurrentEpisode
    {
        // With 45 levels per episode, level 45 gives 44/45+1 = 1 and level 46 gives 45/45+1 = 2.
        get { return (CurrentLevelNo - 1) / MapData.LEVEL_NORMAL_COUNT_PER_EPISODE + 1; }
    }

    public int Coin
    {
        get { return PlayerPrefs.GetInt("Coin", 0); }
    }

    public void SetCoin(int coin)
    {
        PlayerPrefs.SetInt("Coin", coin);
    }

    public int LifeCount
    {
        get { return PlayerPrefs.GetInt("LifeCount", MaxLifeCount); }
        // Negative values are stored as 0; there is no upper cap.
        set { PlayerPrefs.SetInt("LifeCount", Mathf.Max(0, value)); }
    }

    public void IncreaseLife(int count, AppEventManager.ItemEarnedBy earnedBy)
    {
        // MaxLifeCount does not cap this; the grant then goes to KeepDeviceGrant with its source.
        LifeCount += count;
        KeepDeviceGrant(ServerItemIndex.Life, count, earnedBy);
    }

    /// <summary>
    /// A grant the server did not make is kept as offline sync data and handed to the server by the sync, at once
    /// when the lobby's sync could run now, else by the lobby's next one. The server makes CS rewards, purchases
    /// and friends' gifts itself, and a random box's coins (it adds them on an online pick; an offline pick gives
    /// no coins).
    /// </summary>
    void KeepDeviceGrant(ServerItemIndex index, int count, AppEventManager.ItemEarnedBy earnedBy)
    {
        switch (earnedBy)
        {
            case AppEventManager.ItemEarnedBy.CS_Reward:
            case AppEventManager.ItemEarnedBy.Purchased_with_Coins:
            case AppEventManager.ItemEarnedBy.Purchased_with_Real_Money:
            case AppEventManager.ItemEarnedBy.Friend_Gift:
                return;
            case AppEventManager.ItemEarnedBy.Random_Box:
                if (index == ServerItemIndex.Currency)
                    return;
                break;
        }
        // Appends to the saved list and sets the sync flag, even when a sync starts right below.
        LocalDataManager.AddOfflineSyncItem(index, count);
        // RefreshServerPlayerInfoData is handed to the sync as its callback.
        if (GameDataLoadManager.CanSyncLocalGameData)
            MonoSingleton<GameDataLoadManager>.Instance.ProcessNetworkSyncLocalGameData(RefreshServerPlayerInfoData);
    }

    public bool IsUnlimitLife()
    {
        // unlimit_life_end is a Unix time, so 0 or a past value means no unlimited life.
        return myInfo.unlimit_life_end > Now;
    }

    public int GameBuffID
    {
        // Reads 0 before any buff has been granted.
        get { return PlayerPrefs.GetInt("GameBuffID", 0); }
    }

    public bool IsActiveGameBuff()
    {
        return RemainGameBuffTimeSec() > 0;
    }

    public int RemainGameBuffTimeSec()
    {
        // Clamped at 0, so a buff that has ended or was never set reads 0 seconds.
        return Mathf.Max(0, PlayerPrefs.GetInt("GameBuffEnd", 0) - Now);
    }

    public string UserSignedKey
    {
        // Empty until the first login stores the uid.
        get { return PlayerPrefs.GetString("UserSignedKey", string.Empty); }
    }

    public string UserSignedKeyEncrypt
    {
        // The Base64 of the uid's UTF-8 bytes, written at login together with UserSignedKey.
        get { return PlayerPrefs.GetString("UserSignedKeyEncrypt", string.Empty); }
    }

    public int GetLevelStarPoint(int levelNo)
    {
        PacketDataLevelInfo info;
        // A level with no record counts 0 stars.
        return dicPlayedLevelInfo.TryGetValue(levelNo, out info) ? info.star_point : 0;
    }

    public int TotalStarPoint
    {
        get
        {
            // Summed afresh on every read over every recorded level.
            int total = 0;
            foreach (PacketDataLevelInfo info in dicPlayedLevelInfo.Values)
                total += info.star_point;
            return total;
        }
    }

    public void SetLevelClear(int gid, int starPoint, int score)
    {
        PacketDataLevelInfo info;
        if (!dicPlayedLevelInfo.TryGetValue(gid, out info))
            dicPlayedLevelInfo[gid] = info = new PacketDataLevelInfo { gid = gid };
        // Keeps the best of old and new, so a worse replay lowers neither stars nor score.
        info.star_point = Mathf.Max(info.star_point, starPoint);
        info.best_score = Mathf.Max(info.best_score, score);
        lastPlayedLevel = gid;
        // Progress moves only when the newest level is cleared: clearing 12 while on 12 makes it
        // 13, and replaying 5 leaves it.
        if (gid == CurrentLevelNo)
            CurrentLevelNo = gid + 1;
        SavePlayedLevels();
        // Without a game server login, the clear is marked as needing a server sync.
        if (!SceneTitle.IsGameServerLogined)
            LocalDataManager.IsExistOfflineSyncFile = true;
    }

    void SavePlayedLevels()
    {
        // Saved as a JSON array, the shape Awake reads back.
        PlayerPrefs.SetString("PlayedLevels", JsonFx.Json.JsonWriter.Serialize(new List<PacketDataLevelInfo>(dicPlayedLevelInfo.Values)));
    }

    public void RefreshServerPlayerInfoData(ResPacketLogin res)
    {
        myInfo = res.myinfo;
        // Keeps notice non-null, as the initial myInfo does.
        if (myInfo.notice == null)
            myInfo.notice = new PacketDataNotice();
        FbID = myInfo.fb_id;
        PlayerPrefs.SetString("UserSignedKey", myInfo.uid);
        PlayerPrefs.SetString("UserSignedKeyEncrypt", Convert.ToBase64String(Encoding.UTF8.GetBytes(myInfo.uid)));

        // The higher of the local and server levels wins, so offline progress stays; coin and
        // lives are taken from the server as sent.
        CurrentLevelNo = Mathf.Max(CurrentLevelNo, myInfo.level);
        SetCoin(myInfo.coin);
        LifeCount = myInfo.life;
        if (myInfo.levels != null)
        {
            foreach (PacketDataLevelInfo level in myInfo.levels)
            {
                PacketDataLevelInfo local;
                if (dicPlayedLevelInfo.TryGetValue(level.gid, out local))
                {
                    // Both records keep the higher stars and score: server 2 stars with local 3
                    // keeps 3. Local levels the server lacks stay as they are.
                    level.star_point = Mathf.Max(level.star_point, local.star_point);
                    level.best_score = Mathf.Max(level.best_score, local.best_score);
                }
                dicPlayedLevelInfo[level.gid] = level;
            }
            SavePlayedLevels();
        }

        // Friends are replaced, not merged; a missing list leaves none.
        dicFriendsInfo.Clear();
        if (res.friends != null)
        {
            foreach (PacketDataAppFriend friend in res.friends)
                dicFriendsInfo[friend.uid] = friend;
        }
        // Overwritten on each login, so it is null when the answer has no help entry.
        recvFriendHelpLevel = res.help;
        // A missing league leaves the previous league data in place.
        SetLeague(res.league);

        // On the first login there is no stored time, so lastLoginDateTime becomes the current
        // time.
        long lastLogin = long.Parse(PlayerPrefs.GetString("LastLoginTime", DateTime.Now.ToBinary().ToString()));
        lastLoginDateTime = DateTime.FromBinary(lastLogin);
        // Written after the read, so the next login sees this one.
        PlayerPrefs.SetString("LastLoginTime", DateTime.Now.ToBinary().ToString());
    }

    void SetLeague(PacketDataLeague data)
    {
        if (data == null)
            return;
        league = data;
        leagueRank = data.rank;
        // Makes the relative time absolute: remain_time 3600 at Now 1000 gives an end of 4600.
        leagueEndTime = Now + data.remain_time;
        Cookie = data.cookie;
    }

    public string GetFacebookName(string uid)
    {
        // The player's own FbID returns their own name; other uids are looked up among friends,
        // giving null when absent.
        if (uid == FbID)
            return myInfo.name;
        PacketDataAppFriend friend;
        return uid != null && dicFriendsInfo.TryGetValue(uid, out friend) ? friend.name : null;
    }

    public string GetFriendProfileURL(string uid)
    {
        PacketDataAppFriend friend;
        return uid != null && dicFriendsInfo.TryGetValue(uid, out friend) ? friend.profile_url : null;
    }

    public bool IsPayUser()
    {
        return myInfo.pay_cnt > 0;
    }

    public bool IsEnableLeague()
    {
        // Enabled only once league data has arrived with a positive lid.
        return league != null && league.lid > 0;
    }

    public int GetLeagueRemainTime()
    {
        // Counts down to leagueEndTime and stops at 0.
        return Mathf.Max(0, leagueEndTime - Now);
    }

    public void NetworkLeagueResult()
    {
        NetRequestLeagueResult.Request(OnNetworkLeagueResult);
    }

    void OnNetworkLeagueResult(ResPacketLeagueResult res)
    {
        // Hidden before the error check, so a failed request does not leave the loading indicator
        // up.
        MonoSingleton<UIManager>.Instance.HideLoading();
        if (res.IsError() || res.m_LEAGUE_RESULT == null)
            return;
        // Only the coin is taken from this answer's myinfo.
        if (res.m_LEAGUE_RESULT.myinfo != null)
            SetCoin(res.m_LEAGUE_RESULT.myinfo.coin);
        SetLeague(res.m_LEAGUE_RESULT.league);
        // The ranking popup opens only for a request from the league rank button, and the flag is
        // reset first.
        if (isPressedByLeaguRankButton)
        {
            isPressedByLeaguRankButton = false;
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupLeagueRanking);
        }
    }

    public void RewardServerItem(PacketDataItemList item, AppEventManager.ItemEarnedBy earnedBy)
    {
        RewardServerItem((ServerItemIndex)item.item_idx, item.item_count, earnedBy);
    }

    public void RewardServerItem(ServerItemIndex index, int count, AppEventManager.ItemEarnedBy earnedBy, int gid = -1)
    {
        switch (index)
        {
            case ServerItemIndex.Currency:
                int before = Coin;
                SetCoin(before + count);
                // Reports the before and after coin counts, with gid (-1 unless given), to the app
                // events.
                MonoSingleton<AppEventManager>.Instance.SendAppEventCoinEarned(gid, before, count, Coin, earnedBy);
                break;
            case ServerItemIndex.Life:
                IncreaseLife(count, earnedBy);
                // Returns, not breaks, because IncreaseLife already calls KeepDeviceGrant;
                // breaking would queue the grant twice.
                return;
            case ServerItemIndex.BuffRainbowBomb:
                // count is in minutes. With the rainbow bomb ID stored and 5 minutes left, count
                // 10 ends 15 minutes from now; otherwise the buff runs count minutes from now.
                PlayerPrefs.SetInt("GameBuffEnd", (GameBuffID == RainbowBombBuffID ? Now + RemainGameBuffTimeSec() : Now) + count * 60);
                // Replaces any other buff ID, so that buff's remaining time no longer applies.
                PlayerPrefs.SetInt("GameBuffID", RainbowBombBuffID);
                break;
            default:
                string key = "Item_" + (int)index;
                // Other items are counted under Item_ plus the numeric index; index 7 would use
                // Item_7.
                PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + count);
                break;
        }
        KeepDeviceGrant(index, count, earnedBy);
    }

    public static string GetRewardCountValue(ServerItemIndex index, int count)
    {
        // Rainbow bomb counts are minutes, so 30 gives "30 mins"; any other item with 3 gives
        // "x3".
        if (index == ServerItemIndex.BuffRainbowBomb)
            return count + " mins";
        return "x" + count;
    }

    public bool CheckFortuneCondition()
    {
        // The level check runs first, so the quest refresh check runs only from level 10 on.
        return CurrentLevelNo >= FortuneStartLevel && MonoSingleton<QuestManager>.Instance.CheckRefreshQuest();
    }

    public int viralCount
    {
        get { return PlayerPrefs.GetInt("ViralCount", 0); }
    }

    public int GetViralConditionRemainTimeSec()
    {
        // Reads 0 once a day has passed since StartNewViralRemain, and from the start when none
        // was recorded.
        return Mathf.Max(0, PlayerPrefs.GetInt("ViralTime", 0) + ViralCooldownSec - Now);
    }

    public void StartNewViralRemain()
    {
        isViralMessageOn = true;
        PlayerPrefs.SetInt("ViralCount", viralCount + 1);
        // The cooldown runs from this call.
        PlayerPrefs.SetInt("ViralTime", Now);
    }

    public void StartLuckyLetter()
    {
        isLuckyLetterMessageOn = true;
    }

    public int stepSpinCloseCount
    {
        get { return PlayerPrefs.GetInt("StepSpinCloseCount", 0); }
        set { PlayerPrefs.SetInt("StepSpinCloseCount", value); }
    }

    public DateTime GetStepSpinDate()
    {
        // Converts the stored Unix time to local time.
        return Utils.UnixTimeStampToDateTime(PlayerPrefs.GetInt("StepSpinTime", 0)).ToLocalTime();
    }

    public float GetStepSpinRemainTimeSec()
    {
        // Reads 0 once an hour has passed since RecordStepSpin; a spin recorded 600 seconds ago
        // leaves 3000.
        return Mathf.Max(0, PlayerPrefs.GetInt("StepSpinTime", 0) + StepSpinCooldownSec - Now);
    }

    public void RecordStepSpin()
    {
        PlayerPrefs.SetInt("StepSpinTime", Now);
    }

    public DateTime GetLastPlayedDailyBonusLevelDate()
    {
        return Utils.UnixTimeStampToDateTime(PlayerPrefs.GetInt("DailyBonusLevelTime", 0)).ToLocalTime();
    }

    /// <summary>
    /// The daily bonus history holds the week (Sunday to Saturday) of its last play; a later week begins it empty.
    /// </summary>
    bool IsDailyBonusLevelPlayedThisWeek()
    {
        DateTime last = GetLastPlayedDailyBonusLevelDate();
        // Compares the Sunday that starts each week: a Wednesday play and a Saturday today share
        // that Sunday, while the next Sunday starts a new week.
        return last.Date.AddDays(-(int)last.DayOfWeek) == DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
    }

    public void RecordDailyBonusLevel(int rewardBoxCount)
    {
        // History from an earlier week is cleared before today's entry is added.
        if (!IsDailyBonusLevelPlayedThisWeek())
            DailyBonusLevelHistory.Clear();
        // Written first, so the week check sees this week from now on.
        PlayerPrefs.SetInt("DailyBonusLevelTime", Now);
        // Keyed by local weekday, so a second play on the same day replaces that day's count.
        DailyBonusLevelHistory[DateTime.Now.DayOfWeek] = rewardBoxCount;
        PlayerPrefs.SetString("DailyBonusLevelHistory", JsonFx.Json.JsonWriter.Serialize(DailyBonusLevelHistory));
    }
}

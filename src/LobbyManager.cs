/*
 * Drives the level-map lobby: it loads one episode map at a time, either from built-in resources
 * or from a downloaded asset bundle, builds its level-ball buttons, places the player marker and
 * friend frames, and scrolls the map to the relevant ball. Each time the object is enabled,
 * OnEnableCoroutine reruns the whole entry flow. That flow loads the map for the player's progress
 * and opens the popups that the current state and static request flags call for. On a return from
 * a cleared stage it also starts processStageClearEffect, which replays stars and moves the marker
 * forward. Update keeps event icons shown or hidden each frame once the first load has finished.
 * Level numbers are global and map to an episode and a ball index at 45 levels per episode. Most
 * ball lookups index listLevelBallButton, which only LoadEpisodeMap fills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class LobbyManager : MonoSingleton<LobbyManager>
{
    /// <summary>
    /// Episodes up to this number load their map prefab and level-ball layout from Resources.
    /// Higher episodes, except EXTRA_STAGE_EPISODE, come from the asset bundle named "ep_" plus the
    /// episode number.
    /// </summary>
    public static readonly int BASE_EPISODE_RES_DATA = 3;
    /// <summary>
    /// Levels per episode map. A global level n sits in episode (n - 1) / 45 + 1 at ball index (n -
    /// 1) % 45; level 91, for example, is episode 3, index 0.
    /// </summary>
    public static readonly int LEVEL_COUNT_BY_EPISODE = 45;
    /// <summary>
    /// Episode number used for the extra-stage map. It loads from Resources like a base episode,
    /// gets narrower scroll content (1520 wide) and a map x offset of 760, and its balls are never
    /// skipped as locked.
    /// </summary>
    public static readonly int EXTRA_STAGE_EPISODE = 10010;   

    public static readonly string RATING_RETRY_COUNT = "RATING_RETRY_COUNT";
    /// <summary>
    /// PlayerPrefs key read by CheckRatingPopupConditionAfterStageClear for the timestamp of the
    /// last rating. A missing key reads as 0, so the time-gap check then measures from timestamp 0.
    /// </summary>
    public static readonly string LAST_RATING_TICK = "LAST_RATING_TICK";

    /// <summary>
    /// Set once the help video popup has been opened after a failed level. While it is true, the
    /// automatic post-failure offer can only be the package video.
    /// </summary>
    public static bool isVideoHelpOpened;

    [HideInInspector]
    public GameObject ObjEpisodeMap;

    public Transform PositionMap;    
    public Transform PositionProfileParent;
    public UILobbyRightSubMenu lobbyRightSubMenu;
    public RectTransform mapScrollContent;
    public Transform BottomIconLocation;
    public Transform SideIconLocation;

    [Space(10)]
    public UIOptionButton ObjOptionButton;

    public static GameObject PrefabLevelBall;
    public GameObject PrefabProfileFrameUser;
    public GameObject PrefabProfileFrameFriend;
    public GameObject PrefabCurrentHardLevelEffect;
    public GameObject PrefabCurrentLevelEffect;
    public GameObject PrefabCurrentBossHardLevelEffect;
    public GameObject PrefabCurrentBossLevelEffect;
    public GameObject PrefabClearLevelEffect;
    public GameObject PrefabEffectGetStar;
    public GameObject PrefabEffectGetStarCandy;
    public GameObject PrefabLevelBallButtonNormal;
    public GameObject PrefabLevelBallButtonBonus;
    public GameObject PrefabUIDownloadEpisode;
    public GameObject ButtonComingSoon;
    public GameObject[] ComingSoonCloud = new GameObject[2];
    public GameObject AmazonChallengeIcon;

    [Header("Levelball Effect")]
    [Space(10)]
    public GameObject PrefabLevelBallEffectBoss;

	public Sprite[] SpriteLevelBallModeType;
	
    /// <summary>
    /// Static request flags that other code sets before the lobby opens. The lobby sets
    /// onAskLoginPopup, onAskLoginResultPopup, afterFailed and CanIOpenPopupInvite back to false as
    /// it acts on them, so each request is handled once.
    /// </summary>
    public static bool onAskLoginPopup;
    public static bool onAskLoginResultPopup;
    /// <summary>
    /// Instance field, unlike its static neighbours. When it is true and the player has no lives
    /// and no unlimited life, the entry flow opens a life popup once and clears the flag.
    /// </summary>
    public bool onAskLifePopup;
    public static bool onAskStarterPackPopup;
    /// <summary>
    /// True on a return from a cleared stage. While it is set, the entry flow skips the automatic
    /// level-start popup and the garden tutorial, and RefreshLobbyPlayerState places the marker one
    /// ball back. processStageClearEffect clears it after two frames.
    /// </summary>
    public static bool WaitStageClearLobbyEffect;
    public static bool CanIOpenPopupInvite;
    public static bool CanRewardHardLevel;
    public static bool afterFailed;
	
	bool isDailyRewardPopupAutoOpen = true;

    [HideInInspector]
    public int CurrentEpisodeMapNo = 1;
    /// <summary>
    /// True while the marker slides to the next ball after a stage clear. OnEnable and OnDisable
    /// reset it, so an interrupted animation does not leave it set.
    /// </summary>
    public bool IsNextStageMovingEvent;
    /// <summary>
    /// True while the witch story animation runs, from StartLobbyMapStoryTellingWitch until its map
    /// scroll completes.
    /// </summary>
    public bool IsDoingStoryTelling;
    /// <summary>
    /// Request flag: on the first load, the quest list popup opens and the flag is cleared.
    /// </summary>
    public bool ShowQuestPopup;
    public bool CanISendLobbyUXAppEvent;
    /// <summary>
    /// Set during the first load and cleared by OpenUpdateBannerAfterDailySpin, so the update
    /// banner can show at most once per first load.
    /// </summary>
    bool canShowUpdateBanner;

    /// <summary>
    /// Player marker. It is created on its first placement and reused afterwards, and it is hidden
    /// while a map of another episode is shown.
    /// </summary>
    GameObject ObjPlayerProfile;
    /// <summary>
    /// Highlight effect on the current level's ball. Its prefab (boss or normal, hard or not) is
    /// chosen only when the effect is first created; later placements reuse it.
    /// </summary>
    GameObject ObjCurrentLevelEffect;

    public UnityEngine.UI.Text TextMessageAlarmCount;

    /// <summary>
    /// Friend frames on the loaded map. LoadEpisodeMap destroys them and builds them again on every
    /// load.
    /// </summary>
    List<GameObject> listFriendProfileFrames = new List<GameObject>();
    /// <summary>
    /// Non-bonus level balls of the loaded map, in hierarchy order. LoadEpisodeMap numbers them so
    /// that entry i is level (episode - 1) * 45 + i + 1. The list can be shorter than 45 when
    /// locked levels were skipped, which is why several callers check Count.
    /// </summary>
    List<UILevelBallButton> listLevelBallButton = new List<UILevelBallButton>();
    /// <summary>
    /// Icons to highlight in the icon test, in priority order. AddUXTestIconsOnPriority fills it on
    /// the first load, and RemoveUXTestIcon takes entries out.
    /// </summary>
    List<LobbyIcon> listUXTestTargetIcons = new List<LobbyIcon>();
    /// <summary>
    /// Pool for LobbyIconUXTest when no priority icon is active. One active icon from this pool is
    /// picked at random.
    /// </summary>
    public LobbyIconType[] RandomListWhenNoTarget = new LobbyIconType[] { LobbyIconType.CohortSale, LobbyIconType.OnecoinChallenge, LobbyIconType.Quest, LobbyIconType.League, LobbyIconType.SweetGarden, LobbyIconType.StepSpin, LobbyIconType.DailyBonusLevel };

	bool isOpenAllLevel;
    /// <summary>
    /// True until the first run of OnEnableCoroutine ends. The one-time popups and the automatic
    /// level-start popup run only while it is true.
    /// </summary>
    bool isFirstLoad = true;
    /// <summary>
    /// Set by LoadEpisodeMap when the player cancels the download popup. The bundle load is then
    /// skipped and the fallback map from Resources is used.
    /// </summary>
    bool IsCancelEpisodeDownloadBundle = false;
    /// <summary>
    /// False while OnEnableCoroutine loads the map. Update does nothing until it turns true.
    /// </summary>
    bool isInit = false;
    /// <summary>
    /// True from the start of LoadEpisodeMap until the map, its balls and the friend frames are
    /// built.
    /// </summary>
    public bool IsLoadingEpisode;
    [System.NonSerialized]
    public bool ShowDailyBonusLevelSeeYouAgainPopup;
	public Camera LobbyCamera;
    [UnityEngine.HideInInspector]
    public static bool WaitingLocalSpecTable = false;
    /// <summary>
    /// Lobby icons indexed by (int)LobbyIconType. Every icon method here indexes this array by the
    /// enum value, so the array order must follow the enum.
    /// </summary>
    public GameObject[] listLobbyIcons = new GameObject[9];
    /// <summary>
    /// Name of the bundle the current map came from, or empty when it came from Resources.
    /// LoadEpisodeMap unloads this bundle when a different bundle episode is loaded next.
    /// </summary>
    string loadedEpisodeBundleNames = string.Empty;
    /// <summary>
    /// Offset from a ball to the player marker, which sits 43 units above the ball.
    /// </summary>
    readonly Vector3 ProfileImageLocalOffset = new Vector3(0, 43, 0);

    public override void Awake()
    {        
        base.Awake();
    }  

	// Use this for initialization
    void Start()
    {
        SetStepSpinImage();
        // Start runs once, unlike the OnEnable flow. The first installed version is written only
        // when no value exists yet, so later updates keep the original value that the rating check
        // compares against.
        if (!PlayerPrefs.HasKey("FirstInstalledVersion"))
        {
            PlayerPrefs.SetString("FirstInstalledVersion", GlobalSetting.ConfigData.AppVersion);
        }
        // The handler is removed again in OnDestroy. It only records the orientation, which
        // MapScrolling uses to pick its clamp.
        MonoSingleton<UIManager>.Instance.eventOrientation += OrientationChange;
        // A screen wider than tall counts as landscape. The initial value is passed through the
        // same handler that orientation events use.
        currentScreenOrientation = (Screen.width > Screen.height) ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        OrientationChange(currentScreenOrientation);
    }

    ScreenOrientation currentScreenOrientation;

    void OrientationChange(ScreenOrientation orientation)
    {
        currentScreenOrientation = orientation;
    }

    void OnDisable()
    {
        // Destroying the map on disable means each later OnEnable builds the map again from the
        // player's progress.
        if (ObjEpisodeMap != null)
            DestroyImmediate(ObjEpisodeMap);
        ObjEpisodeMap = null;       
        IsNextStageMovingEvent = IsDoingStoryTelling = false;
    }

    void OnEnable()
    {       
        IsNextStageMovingEvent = IsDoingStoryTelling = false;
        // Stopping every coroutine first ends any earlier entry flow, stage-clear effect or map
        // scroll that is still running before the new entry starts.
        StopAllCoroutines();
        StartCoroutine(OnEnableCoroutine());
    }

    void OnDestroy()
    {
        MonoSingleton<UIManager>.Instance.eventOrientation -= OrientationChange;
    }

    /// <summary>
    /// Sets the viral message flag only for logged-in players: true when the viral count is below
    /// the server maximum and no wait time remains, false otherwise. For guests the flag keeps its
    /// previous value.
    /// </summary>
    void CheckViralCondition()
    {
        if (MonoSingleton<FacebookManager>.Instance.IsLogin)
        {
            if (MonoSingleton<PlayerDataManager>.Instance.viralCount < MonoSingleton<ServerDataTable>.Instance.maxViralCount)
            {
                int remainTimeCount = MonoSingleton<PlayerDataManager>.Instance.GetViralConditionRemainTimeSec();
                if (remainTimeCount > 0)
                {
                    UILobbyPanelMessage.showMessageViral = false;
                }
                else
                {
                    UILobbyPanelMessage.showMessageViral = true;
                }
            }
            else
            {
                UILobbyPanelMessage.showMessageViral = false;
            }
        }
    }

    /// <summary>
    /// Rolls the guest bonus once per lobby entry. Integer Random.Range returns 0 to 99, so with
    /// guestBonusChance 30 the values 0 to 29 give 1, a 30% chance. A chance of 0 never gives 1,
    /// and 100 or more always does.
    /// </summary>
    void RefreshRanValForGuestBonus()
    {
        int rndVal = UnityEngine.Random.Range(0, 100);
        if ((0 <= rndVal) && (rndVal < MonoSingleton<ServerDataTable>.Instance.guestBonusChance))
        {
            ViewLeagueList.ranValForGuestBonus = 1;
        }
        else
        {
            ViewLeagueList.ranValForGuestBonus = 0;
        }
    }
		
    /// <summary>
    /// Entry flow, run on every enable. It sets icons, loads the episode map and scrolls to the
    /// relevant ball while isInit is false. It may then leave for the garden scene. Otherwise it
    /// opens popups in a fixed order, starts the stage-clear effect if one waits, and one frame
    /// later handles the spec refresh or push popups. Popups opened earlier in the flow decide
    /// whether the level-start popup opens, so the order of the checks matters.
    /// </summary>
    IEnumerator OnEnableCoroutine()
    {
        RefreshRanValForGuestBonus();
        
        isInit = false;
        
        CheckViralCondition();

        CanISendLobbyUXAppEvent = true;
        PopupStepSpinReward.isAfterSpinAd = false;

        SetIconLocation();

        RefreshCrossPromotionIcon();

        // The daily bonus level icon shows once the player has reached the server's start level
        // and has not played that level on the current day.
        if (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo >= MonoSingleton<ServerDataTable>.Instance.DailyBonusLevelStartLevel && AppEventCommonParameters.IsDifferentDay(MonoSingleton<PlayerDataManager>.Instance.GetLastPlayedDailyBonusLevelDate()))
        {
            ShowLobbyIcon(LobbyIconType.DailyBonusLevel, true);
        } else {
            ShowLobbyIcon(LobbyIconType.DailyBonusLevel, false);
        }

        ShowLobbyIcon(LobbyIconType.SweetGarden, SceneGretelsTree.IsEnableContents());

        // A lastPlayedLevel of -1 means no level was just played, so the else branch picks the map
        // from the current level alone.
        if (MonoSingleton<PlayerDataManager>.Instance.lastPlayedLevel != -1)
        {
            bool needRatingCheck = false;
            bool needFacebookLoginCheck = false;

            int lastPlayedEpisodeNum;
            int lastPlayLevelBallIndex;

            // Chooses the map and ball to scroll to. Extra stages use their own episode. If the
            // current level is not an episode's first level, the last played level's map is shown:
            // lastPlayedLevel 50 gives episode 2, index 4. If it is the first level
            // (CurrentLevelNo 46, and 46 % 45 = 1), that new episode is shown at index 0 and the
            // login check is requested. Episodes are capped at LockedEpisodeNum.
            if (MonoSingleton<PlayerDataManager>.Instance.playingExtraStage)
            {
                lastPlayedEpisodeNum = EXTRA_STAGE_EPISODE;
                lastPlayLevelBallIndex = MonoSingleton<PlayerDataManager>.Instance.extraStageLevel;
            }
            else if ((MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo % LEVEL_COUNT_BY_EPISODE) != 1)  
            {
                 lastPlayedEpisodeNum = Mathf.Min(((MonoSingleton<PlayerDataManager>.Instance.lastPlayedLevel - 1) / LEVEL_COUNT_BY_EPISODE) + 1, ServerDataTable.LockedEpisodeNum);
                 lastPlayLevelBallIndex = (MonoSingleton<PlayerDataManager>.Instance.lastPlayedLevel - 1) % LEVEL_COUNT_BY_EPISODE;
            }
            else   
            {  
                lastPlayedEpisodeNum = Mathf.Min(((MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo - 1) / LEVEL_COUNT_BY_EPISODE) + 1, ServerDataTable.LockedEpisodeNum);
                lastPlayLevelBallIndex = (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo - 1) % LEVEL_COUNT_BY_EPISODE; 
                needRatingCheck = needFacebookLoginCheck = true;
            }
             
            // The map must be fully built before ball positions are read, so the load is awaited
            // and the canvases are forced to update. The ball's local x, negated, becomes the
            // content x, which brings that ball to the scroll origin.
            yield return StartCoroutine(LoadEpisodeMap(lastPlayedEpisodeNum));
            Canvas.ForceUpdateCanvases();
            
            // Extra-stage maps get 1520-wide scroll content; regular maps get 2990.
            if (lastPlayedEpisodeNum == EXTRA_STAGE_EPISODE)
            {
                mapScrollContent.sizeDelta = new Vector2(1520, mapScrollContent.sizeDelta.y);
            }
            else
            {
                mapScrollContent.sizeDelta = new Vector2(2990, mapScrollContent.sizeDelta.y);
            }

            Vector2 contentPosition = mapScrollContent.anchoredPosition;
            contentPosition.x = listLevelBallButton[lastPlayLevelBallIndex].transform.localPosition.x * -1;
            mapScrollContent.anchoredPosition = contentPosition;
            
            // Only on entry at an episode's first level: a guest with no known Facebook account
            // whose login request flag is set gets the login invitation once.
            if (needFacebookLoginCheck)
            {
                if (!MonoSingleton<FacebookManager>.Instance.IsLogin && onAskLoginPopup && AppEventManager.m_TempBox.isExistFacebookAcount == 0)
                {
                    onAskLoginPopup = false;

                    PopupFacebookLogin popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupInductFacebookLogin) as PopupFacebookLogin;
					popup.SetPopup(false, AppEventManager.FacebookLoginFromWhere.Auto_Popup__x__Cleared_Level_);
                }    
            }

            else if (needRatingCheck)
            {
            }
        }
        else
        {
            // No level was just played, so the flow shows the map that holds the player marker.
            // With CurrentLevelNo 50 and that level open, markerLevel 50 gives episode 2, index 4.
            int curPlayerLevel;
            int markerLevel = MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo;
            // If the current level is locked, the player marker stays on the previous level's ball,
            // which at an episode's start is the previous episode's last ball.
            if (ServerDataTable.IsLockedLevel(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo) == true)
                markerLevel -= 1;
            curPlayerLevel = (markerLevel - 1) % LEVEL_COUNT_BY_EPISODE;
            yield return StartCoroutine(LoadEpisodeMap((markerLevel - 1) / LEVEL_COUNT_BY_EPISODE + 1));
            Canvas.ForceUpdateCanvases();

            Vector2 contentPosition = mapScrollContent.anchoredPosition;
            contentPosition.x = listLevelBallButton[curPlayerLevel].transform.localPosition.x * -1;
            mapScrollContent.anchoredPosition = contentPosition;
        }
		// From here on, Update refreshes the event icons each frame.
		isInit = true;

        // At this exact garden state after its tutorial (tree code 1, depth 4, no fruit rewards
        // opened), the lobby sends an event and switches straight to the garden scene. Everything
        // below, including the popups, is then skipped.
        if (SceneGretelsTree.DidTutorial() && MonoSingleton<PlayerDataManager>.Instance.CurrentTreeCode == 1 && MonoSingleton<PlayerDataManager>.Instance.CurrentTreeDepth == 4 && MonoSingleton<PlayerDataManager>.Instance.OpenedTreeFruitsRewards.Count == 0)
        {
            MonoSingleton<AppEventManager>.Instance.SendAppEventMISCExceptionGretelsTreeTutorial();
            MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.GretelsTree, SceneChangeEffect.LoadingTip);
            yield break;
        }        
        
        // Automatic popups run only when the player has not skipped lobby popups and the app was
        // not opened through a home-screen shortcut, which is the case when ShortCutStartIndex is
        // 0.
        if (!MonoSingleton<PlayerDataManager>.Instance.SkippedLobbyPopup && UIManager.ShortCutStartIndex == 0)
        {
            if (MonoSingleton<FacebookManager>.Instance.IsLogin && onAskLoginResultPopup)
			{
                onAskLoginResultPopup = false;
                
                PopupFacebookLogin popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupInductFacebookLogin) as PopupFacebookLogin;
                popup.SetPopup(true, AppEventManager.FacebookLoginFromWhere.ETC);
			}
            // Out of lives: a free-life video opens when the player has not already checked for a
            // free life and the server enables life ads; otherwise the normal life popup opens.
            // The access source is recorded first for the app events.
            if (MonoSingleton<PlayerDataManager>.Instance.LifeCount == 0 && onAskLifePopup && !MonoSingleton<PlayerDataManager>.Instance.IsUnlimitLife())
            {
                onAskLifePopup = false;

                AppEventManager.m_TempBox.askLifeAccessedBy = AppEventManager.LifeAccessedBy.No_more_life_Automatic_Popup;
                AppEventManager.m_TempBox.adAccessedBy = AppEventManager.AdAccessedBy.No_more_life_Automatic_Popup;  

                if (!MonoSingleton<PlayerDataManager>.Instance.CheckedCanGetFreeLife && MonoSingleton<AdNetworkManager>.Instance.dicServerOptionData.ContainsKey(AdRewardType.Life) && MonoSingleton<AdNetworkManager>.Instance.dicServerOptionData[AdRewardType.Life].IsEnableAd())
                {
                     MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupVideoLife);
                }
                else
                {
                    MonoSingleton<UIManager>.Instance.OpenLifePopup();
                }
            }
            else if (afterFailed)
            {
                // After a failed level with no life popup: the help video opens when its ad is
                // enabled, the account is old enough, the ad count is 0 and it has not been shown
                // yet. Otherwise the package video opens under the same checks, minus the shown
                // flag.
                afterFailed = false;
                
                if (MonoSingleton<AdNetworkManager>.Instance.dicServerOptionData.ContainsKey(AdRewardType.Help) && MonoSingleton<AdNetworkManager>.Instance.dicServerOptionData[AdRewardType.Help].IsEnableAd() && AppEventCommonParameters.GetDurationAfterAccountCreated() >= MonoSingleton<ServerDataTable>.Instance.adRewardNeedDayHelp && MonoSingleton<PlayerDataManager>.Instance.adsCount == 0 && isVideoHelpOpened == false)
                {
                    isVideoHelpOpened = true;
                    AppEventManager.m_TempBox.adAccessedBy = AppEventManager.AdAccessedBy.AD_Help_Popup;
                    MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupVideoHelp);
                }
                else if (MonoSingleton<AdNetworkManager>.Instance.dicServerOptionData.ContainsKey(AdRewardType.Package) && MonoSingleton<AdNetworkManager>.Instance.dicServerOptionData[AdRewardType.Package].IsEnableAd() && AppEventCommonParameters.GetDurationAfterAccountCreated() >= MonoSingleton<ServerDataTable>.Instance.adRewardNeedDayPackage && MonoSingleton<PlayerDataManager>.Instance.adsCount == 0)
                {
                    AppEventManager.m_TempBox.adAccessedBy = AppEventManager.AdAccessedBy.AD_Package_Popup;
                    MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupVideoPackage);
                }
            }

            // A pending league result is requested once and the mark is cleared.
            if (MonoSingleton<PlayerDataManager>.Instance.isTitleMarked)
            {
                MonoSingleton<PlayerDataManager>.Instance.isTitleMarked = false;
                MonoSingleton<PlayerDataManager>.Instance.NetworkLeagueResult();
            }

            // One-time popups for the first entry since this object was created. Each check is
            // independent, so several popups can be opened in one entry, in this order.
            if (isFirstLoad)
            {
                // The icon test's priority list is built here, before LobbyIconUXTest uses it at
                // the end of the flow.
                if (IsLobbyIconUXTest())
                {
                    AddUXTestIconsOnPriority();
                }

                if (MonoSingleton<FacebookManager>.Instance.IsLogin && !MonoSingleton<FacebookManager>.Instance.Permission_User_Friends)
                {
                    PopupFriendPermission popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupFriendPermission) as PopupFriendPermission;
                    popup.SetPopup("Popup_Invite_Title", "Popup_FriendsPermission_Description", AppEventManager.GetPermissionAccessedBy.InvitePopup);
                }

                // If the server table says the player's episode is not playable, an update is
                // recommended.
                if (!MonoSingleton<ServerDataTable>.Instance.IsPlayableEpisode(MonoSingleton<PlayerDataManager>.Instance.CurrentEpisode))
                {
                    MonoSingleton<ServerDataTable>.Instance.RecommendUpdatePopupForPlayEpisode();
                }

                // The cohort sale opens automatically for players with exactly one payment, when
                // the sale is available.
                if (MonoSingleton<PlayerDataManager>.Instance.myInfo.pay_cnt == 1 && MonoSingleton<ContentsEventManager>.Instance.CanCohortSale())
                {
                    AppEventManager.m_TempBox.coinCategory = AppEventManager.CoinCategory.AutomaticPopup;
                    MonoSingleton<ContentsEventManager>.Instance.OnCohortSaleInLobby();
                }

                if (MonoSingleton<ContentsEventManager>.Instance.IsStartedOneCoinChallengeEvent())
                {
                    MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupOneCoinChallengeEntrance);
                }

                if (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo >= MonoSingleton<ServerDataTable>.Instance.DailyBonusLevelStartLevel && AppEventCommonParameters.IsDifferentDay(MonoSingleton<PlayerDataManager>.Instance.GetLastPlayedDailyBonusLevelDate()))
                {
                    MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupDailyBonusLevelStart);
                }
				// The starter pack opens when it is enabled, at least one day has passed since the
				// last login and the network check has passed.
				if(MonoSingleton<UIManager>.Instance.IsEnableStarterPack())
				{	
					if ((System.DateTime.Now - MonoSingleton<PlayerDataManager>.Instance.lastLoginDateTime).TotalDays >= 1 && MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.NetVerified)
					{
                        MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupStarterPack);
					}
                }

                // Allows the update banner. OpenUpdateBannerAfterDailySpin shows it later, either
                // from OpenStepSpinPopupAuto below when the network is not verified or from a
                // later call.
                canShowUpdateBanner = true;

                if (ShowQuestPopup)
                {
                    ShowQuestPopup = false;
                    MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupQuestList);
                }

                if (MonoSingleton<ContentsEventManager>.Instance.IsEnableCoinSale())
                {
                    MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupCoinSale);
                }

                if (MonoSingleton<AmazonMissionManager>.Instance.IsChallenging() && !MonoSingleton<AmazonMissionManager>.Instance.IsReceivedAllOfReward())
                {
                    MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupAmazonChallenge);
                }
            }

            if (CanIOpenPopupInvite && MonoSingleton<FacebookManager>.Instance.IsLogin)
			{
                CanIOpenPopupInvite = false;
            }

            // Offers the daily spin. Passing true lets an unverified network fall through to the
            // update banner.
            OpenStepSpinPopupAuto(true);
            
            // One-coin challenge follow-ups. Each popup is driven by its own flag, which is
            // cleared as the popup opens.
            if (MonoSingleton<ContentsEventManager>.Instance.IsOpeningPopupEventEnd && !MonoSingleton<ContentsEventManager>.Instance.DoesClearOneCoinChallenge())
            {
                MonoSingleton<ContentsEventManager>.Instance.IsOpeningPopupEventEnd = false;
                MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupOneCoinChallengeExit);
            }
            if (MonoSingleton<ContentsEventManager>.Instance.AlarmFinishGettingToken)
            {
                MonoSingleton<ContentsEventManager>.Instance.AlarmFinishGettingToken = false;
                MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupOneCoinChallengeEntrance);
            }
            if (MonoSingleton<ContentsEventManager>.Instance.IsOpeningPopupRewardFinal)
            {
                MonoSingleton<ContentsEventManager>.Instance.IsOpeningPopupRewardFinal = false;
                PopupOneCoinChallengeReward popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupOneCoinChallengeReward) as PopupOneCoinChallengeReward;
                popup.SetData(true);
            }
            if (MonoSingleton<PlayerDataManager>.Instance.CheckFortuneCondition())
            {
                MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupFortuneCookie, false, null, null, null, false, false, false, false, true);
            }

            // The level-start popup opens automatically only when no other popup was opened during
            // this first entry, and not on a stage-clear return, whose effect opens it.
            if ((MonoSingleton<PopupManager>.Instance.CurrentPopupType == PopupType.PopupNone) && isFirstLoad && !WaitStageClearLobbyEffect)
            {
                if (MonoSingleton<PlayerDataManager>.Instance.LifeCount > 0 || MonoSingleton<PlayerDataManager>.Instance.IsUnlimitLife())
                {
                    PopupGameStart popupGameStart = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupGameStart) as PopupGameStart;
                    AppEventManager.m_TempBox.adAccessedBy = AppEventManager.AdAccessedBy.Levelball_from_Lobby;
                    PopupGameStart.accessedBy = AppEventManager.AdAccessedBy.Levelball_from_Lobby;
                    if (popupGameStart)
                    {
                        popupGameStart.SetPopupLevelStart(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo, MapData.GetGoalTarget(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo), MonoSingleton<PlayerDataManager>.Instance.GetLevelStarPoint(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo), PopupGameStart.PoupGameStartType.GameStart, MapData.IsHardLevel(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo));
                    }
                }
            }
        }

        // Message badge: hidden for guests or when there are no messages. Counts of 99 or more
        // show as 99.
        if (!MonoSingleton<FacebookManager>.Instance.IsLogin || MonoSingleton<PlayerDataManager>.Instance.MessageCount == 0)
        {
            TextMessageAlarmCount.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            if (MonoSingleton<PlayerDataManager>.Instance.MessageCount >= 99)
            {
                TextMessageAlarmCount.transform.parent.gameObject.SetActive(true);
                TextMessageAlarmCount.text = 99.ToString();
            }
            else
            {
                TextMessageAlarmCount.transform.parent.gameObject.SetActive(true);
                TextMessageAlarmCount.text = MonoSingleton<PlayerDataManager>.Instance.MessageCount.ToString();
            }
        }

        // The stage-clear effect runs as a separate coroutine, so the rest of this flow continues
        // while it waits its first two frames.
        if (WaitStageClearLobbyEffect)
        {
            StartCoroutine(processStageClearEffect());
        }

        // Offline progress saved locally is sent to the server when syncing is allowed, with the
        // loading overlay shown. The player info refresh is passed as the completion callback.
        if (GameDataLoadManager.CanSyncLocalGameData && LocalDataManager.IsExistOfflineSyncFile)
        {
            MonoSingleton<UIManager>.Instance.ShowLoading();
            MonoSingleton<GameDataLoadManager>.Instance.ProcessNetworkSyncLocalGameData(MonoSingleton<PlayerDataManager>.Instance.RefreshServerPlayerInfoData);
        }

        // Prefetches the next episode's bundle. This happens when the next episode is a bundle
        // episode (above BASE_EPISODE_RES_DATA) and not past LockedEpisodeNum, and the player is
        // at position LEVEL_NORMAL_COUNT_PER_EPISODE - 5 or later in the current episode.
        if (MonoSingleton<PlayerDataManager>.Instance.CurrentEpisode + 1 > BASE_EPISODE_RES_DATA && MonoSingleton<PlayerDataManager>.Instance.CurrentEpisode + 1 <= ServerDataTable.LockedEpisodeNum)
        {
            // This takes the level's place in its episode (1 to 45); level 85 gives 40 and an
            // episode's last level 45, which are at least 40 and start the prefetch.
            int restStageAtCurrentEpisode = (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo - 1) % MapData.LEVEL_NORMAL_COUNT_PER_EPISODE + 1;
            if (restStageAtCurrentEpisode >= MapData.LEVEL_NORMAL_COUNT_PER_EPISODE - 5)
            {
                // The name follows the same "ep_" pattern that LoadEpisodeMap loads, so the map
                // can later come from this bundle.
                string bundleName = "ep_" + (MonoSingleton<PlayerDataManager>.Instance.CurrentEpisode + 1);
                BundleManager.instance.OnlyDownloadBundle(bundleName);
            }
        }

        // Help from a friend was received (gid not 0). The popup names the friend for logged-in
        // players or uses the guest text. The server is notified, the loading overlay stays until
        // OnCompleteNetworkHelpLevelFlag hides it, and the data is cleared so this runs once.
        if (MonoSingleton<PlayerDataManager>.Instance.recvFriendHelpLevel != null && MonoSingleton<PlayerDataManager>.Instance.recvFriendHelpLevel.gid != 0)
        {
            PopupRecvGetHelp popupGetHelp = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupRecvGetHelp) as PopupRecvGetHelp;
            if (popupGetHelp && MonoSingleton<PlayerDataManager>.Instance.recvFriendHelpLevel.f_uid != null)
            {
                popupGetHelp.TextMessage.font = MonoSingleton<UIManager>.Instance.GetLocalizeFont();
                if (MonoSingleton<FacebookManager>.Instance.IsLogin)
                {
                    string friendName = MonoSingleton<PlayerDataManager>.Instance.GetFacebookName(MonoSingleton<PlayerDataManager>.Instance.recvFriendHelpLevel.f_uid);
                    popupGetHelp.TextMessage.text = MonoSingleton<ServerDataTable>.Instance.GetLangValueParam("Popup_GetHelpClearFB_Description", 0, 0, 0, 0, 0, 0, friendName, null, null, null, 0, 0, 0);
                }
                else
                {
                    popupGetHelp.TextMessage.text = MonoSingleton<ServerDataTable>.Instance.GetLangValue("Popup_GetHelpClearGuest_Description");
                }
            }
            NetRequestHelpLevelFlag.Request(OnCompleteNetworkHelpLevelFlag);
            MonoSingleton<UIManager>.Instance.ShowLoading();
            MonoSingleton<PlayerDataManager>.Instance.recvFriendHelpLevel = null;
        }

        // The right submenu is closed unless a shortcut opened it; LoadEpisodeMap toggles a
        // submenu for some shortcuts.
        if (UIManager.ShortCutStartIndex == 0)
        {
            lobbyRightSubMenu.OnPressClose();
        }

        // The first time the garden is available on a normal entry, its icon shows, the tutorial
        // is marked and its blocker starts. On the stage-clear path, EndProcessStageClearEffect
        // does the same.
        if (!WaitStageClearLobbyEffect && SceneGretelsTree.IsEnableContents() && !SceneGretelsTree.DidTutorial())
        {
            ShowLobbyIcon(LobbyIconType.SweetGarden, true);
            SceneGretelsTree.SetTutorial();
            MonoSingleton<UIManager>.Instance.tutorialBlockerEvent.StartBlockerEvent(TutorialBlockerType.GretelsTreeFirst);
        }

        // The water effect popup opens only when no stage-clear effect is waiting and no tutorial
        // blocker is active.
        if (!WaitStageClearLobbyEffect && SceneGretelsTree.IsEnableContents() && MonoSingleton<UIManager>.Instance.tutorialBlockerEvent.currentBlockerType == TutorialBlockerType.NONE)
        {
            if (MonoSingleton<PlayerDataManager>.Instance.IsShowAutoGetWaterEffect)
            {
                ShowAutoGetWaterEffect(isFirstLoad);
            }
        }

        if (ShowDailyBonusLevelSeeYouAgainPopup)
        {
            ShowDailyBonusLevelSeeYouAgainPopup = false;
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupDailyBonusLevelSeeYouAgain);
        }

        // A server notice text closes all open popups and shows the notice popup with its reward
        // items.
        if (!string.IsNullOrEmpty(MonoSingleton<PlayerDataManager>.Instance.myInfo.notice.n_txt))
        {
            MonoSingleton<PopupManager>.Instance.CloseAllPopup();
            PopupCSReward popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupCSReward, false, null, null, null, false, false, false, false, true) as PopupCSReward;
            popup.SetPopup(MonoSingleton<PlayerDataManager>.Instance.myInfo.notice.n_txt, MonoSingleton<PlayerDataManager>.Instance.myInfo.notice.item_list);
        }

        // Ends the first-load state and consumes the shortcut, so later entries behave normally.
        isFirstLoad = false;
        UIManager.ShortCutStartIndex = 0;
        // One frame passes before the spec refresh check reads CurrentPopupType.
        yield return null;

        if (WaitingLocalSpecTable && MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.Lobby && !WaitStageClearLobbyEffect && MonoSingleton<PopupManager>.Instance.CurrentPopupType == PopupType.PopupNone)
        {
            WaitingLocalSpecTable = false;
            MonoSingleton<GameDataLoadManager>.Instance.RefreshSpecTable();
        } else
        {
            Singleton<PushCustomDataManager>.Instance.ProcessPopupByPush();
        }

        // The challenge popup requested for the lobby opens once per request flag, while the
        // challenge is running and rewards remain.
        if (MonoSingleton<AmazonMissionManager>.Instance.IsChallenging() && MonoSingleton<AmazonMissionManager>.Instance.onChallengePopupInLobby && !MonoSingleton<AmazonMissionManager>.Instance.IsReceivedAllOfReward())
        {
            MonoSingleton<AmazonMissionManager>.Instance.onChallengePopupInLobby = false;
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupAmazonChallenge);
        }

        // The quest icon shows only when quest data exists. After that, the icon test highlights
        // one icon.
        ShowLobbyIcon(LobbyIconType.Quest, MonoSingleton<QuestManager>.Instance.m_QuestUserData.Count > 0);
        LobbyIconUXTest();
    }

    /// <summary>
    /// While the challenge runs, its icon takes the cross-promotion slot: it moves to that icon's
    /// sibling index and the cross-promotion icon is hidden. Otherwise the challenge icon is
    /// hidden, and cross-promotion shows only when the server enables it and CM_main.instance
    /// reports success with a non-null CM_SmallIcon.
    /// </summary>
    public void RefreshCrossPromotionIcon()
    {
        if (MonoSingleton<AmazonMissionManager>.Instance.IsChallenging())
        {
            ShowLobbyIcon(LobbyIconType.CrossPromotion, false);
            AmazonChallengeIcon.SetActive(true);
            AmazonChallengeIcon.transform.SetSiblingIndex(listLobbyIcons[(int)LobbyIconType.CrossPromotion].transform.GetSiblingIndex());
        }
        else
        {
            AmazonChallengeIcon.SetActive(false);

            if (MonoSingleton<ServerDataTable>.Instance.EnableDorteriaCrossPromotion && CM_main.instance.isCrossPromotionSuceess && CM_main.instance.CM_SmallIcon != null)
            {
                ShowLobbyIcon(LobbyIconType.CrossPromotion, true);
                listLobbyIcons[(int)LobbyIconType.CrossPromotion].GetComponent<LobbyIconCrossPromotion>().RefreshCrossPromotionIcon();
            } else
            {
                ShowLobbyIcon(LobbyIconType.CrossPromotion, false);
            }
        }
    }

    public void ShowAutoGetWaterEffect(bool delay = false)
    {
        // The pending flag is cleared before the popup opens, so the water popup opens once per
        // pending flag.
        MonoSingleton<PlayerDataManager>.Instance.IsShowAutoGetWaterEffect = false;
        MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupGetWaterByTime);
    }

    void OnCompleteNetworkHelpLevelFlag(ResPacketBase res)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();
    }

    void UpdateCheck()
    {
        // The update banner shows, with the store version, only when a version checker exists and
        // reports the app as an old version.
        if (MonoSingleton<UIManager>.Instance.VersionChecker && MonoSingleton<UIManager>.Instance.VersionChecker.CurrentVersionState == MarketVersionChecker.VersionState.OldVersion)
        {
            BannerUpdateNotification bufferPopup = MonoSingleton<BannerManager>.Instance.Open(BannerType.BannerUpdate) as BannerUpdateNotification;
            bufferPopup.SetData(MonoSingleton<UIManager>.Instance.VersionChecker.GetStoreVersion());
        }
    }        

    public void AfterStepSpinClose()
    {
        listLobbyIcons[(int)LobbyIconType.StepSpin].GetComponent<LobbyIconStepSpin>().AfterStepSpinClose();
    }            
 
    /// <summary>
    /// Per-frame visibility for icons whose state can change while the lobby is open: the cohort
    /// sale, the buff, the step spin (enabled, past its start level, not ended), the league, and
    /// the one-coin challenge while it is running and not cleared.
    /// </summary>
    void Update()
    {
        if(isInit == false)
            return;

        ShowLobbyIcon(LobbyIconType.CohortSale, MonoSingleton<ContentsEventManager>.Instance.isOnCohortSale);
        ShowLobbyIcon(LobbyIconType.BuffItem, MonoSingleton<PlayerDataManager>.Instance.IsActiveGameBuff());

        if (MonoSingleton<ServerDataTable>.Instance.enableStepSpin == 1 && MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo > MonoSingleton<ServerDataTable>.Instance.stepSpinStartLevel && !MonoSingleton<PlayerDataManager>.Instance.isStepSpinEnded)
        {
            ShowLobbyIcon(LobbyIconType.StepSpin, true);
        }
        else
        {
            ShowLobbyIcon(LobbyIconType.StepSpin, false);
        }

        ShowLobbyIcon(LobbyIconType.League, MonoSingleton<PlayerDataManager>.Instance.IsEnableLeague());

        if (MonoSingleton<ContentsEventManager>.Instance.IsStartedOneCoinChallengeEvent() && !MonoSingleton<ContentsEventManager>.Instance.DoesClearOneCoinChallenge())
        {
            ShowLobbyIcon(LobbyIconType.OnecoinChallenge, true);
        }
        else
        {
            ShowLobbyIcon(LobbyIconType.OnecoinChallenge, false);
        }
    }

    /// <summary>
    /// Every icon toggle in this class goes through here, so type must be a valid index into
    /// listLobbyIcons.
    /// </summary>
    public void ShowLobbyIcon(LobbyIconType type, bool showValue)
    {
        if (listLobbyIcons[(int)type].activeSelf != showValue)
        {
            listLobbyIcons[(int)type].SetActive(showValue);
        }
    }

    public void SetStepSpinImage()
    {
        listLobbyIcons[(int)LobbyIconType.StepSpin].GetComponent<LobbyIconStepSpin>().SetStepSpinImage();
    }

    /// <summary>
    /// Stage-clear animation. If the next level is locked, it only opens Coming Soon. Otherwise it
    /// replays the earned stars on the cleared level's ball, slides the marker to the new ball
    /// while scrolling the map, and calls EndProcessStageClearEffect. At an episode's first ball
    /// (index 0), it opens the level-start popup instead of moving the marker. Finally the marker
    /// is placed on the new ball, and the buy-coin tutorial may start.
    /// </summary>
    IEnumerator processStageClearEffect()
    {
        // Two frames pass so the map and the popups from OnEnableCoroutine settle before the
        // effect starts; until then the entry's checks see the stage-clear return.
        yield return null;

        yield return null;

        WaitStageClearLobbyEffect = false;

        // MapData.main.gid + 1 is checked against the lock; when that level is locked, the effect
        // stops after the Coming Soon popup.
        if (ServerDataTable.IsLockedLevel(MapData.main.gid + 1))
        {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupComingSoon);
            
            yield break;
        }

        IsNextStageMovingEvent = true;

        int newLevelBallIndex = -1;

        // New ball index: CurrentLevelNo 50 gives 4, so the cleared level is ball 3.
        // CurrentLevelNo 46 gives 0, a new episode's first ball, where there is no earlier ball on
        // this map to animate.
        newLevelBallIndex = (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo - 1) % LEVEL_COUNT_BY_EPISODE;

        // The marker starts on the cleared ball, and that ball's stars are set to 0 so they can be
        // replayed.
        if (newLevelBallIndex > 0)
        {
            SetPlayerProfilePosition(newLevelBallIndex - 1);
            listLevelBallButton[newLevelBallIndex - 1].UpdateStar(0);
        }            

        if (newLevelBallIndex == 0)
        {
            if (MonoSingleton<PlayerDataManager>.Instance.LifeCount > 0 || MonoSingleton<PlayerDataManager>.Instance.IsUnlimitLife())
            {
                PopupGameStart popupGameStart = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupGameStart) as PopupGameStart;
                AppEventManager.m_TempBox.adAccessedBy = AppEventManager.AdAccessedBy.Levelball_from_Lobby;
                PopupGameStart.accessedBy = AppEventManager.AdAccessedBy.Levelball_from_Lobby;

                if (popupGameStart)
                {
                    popupGameStart.SetPopupLevelStart(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo, MapData.GetGoalTarget(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo), MonoSingleton<PlayerDataManager>.Instance.GetLevelStarPoint(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo), PopupGameStart.PoupGameStartType.GameStart, MapData.IsHardLevel(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo));
                }
            }
        }

        if (ObjCurrentLevelEffect)
        {
            ObjCurrentLevelEffect.SetActive(false);
        }

        // The clear effect appears on the new ball 0.4 s after the current-level effect is hidden,
        // and it is destroyed after 3 s.
        yield return new WaitForSeconds(0.4f);
        
        GameObject objEffect = Instantiate(PrefabClearLevelEffect);

        if (objEffect)
        {
            objEffect.transform.SetParent(listLevelBallButton[newLevelBallIndex].transform.parent.transform, false);
            objEffect.transform.localPosition = listLevelBallButton[newLevelBallIndex].transform.localPosition;
            Destroy(objEffect, 3.0f);
        }

        // Star replay: each star is set, made transparent, given a burst effect and a sound that
        // steps up with the star number, then shown again 0.4 s later. With 3 stars, this loop
        // takes 1.2 s.
        if (newLevelBallIndex > 0)
        {
            SceneLobby lobbyScene = MonoSingleton<SceneControlManager>.Instance.CurrentScene as SceneLobby;
            int starPoint = MonoSingleton<PlayerDataManager>.Instance.GetLevelStarPoint(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo - 1);

            Color colorAlpha0 = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            Color colorAlpha1 = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            for (int i = 0; i < starPoint; ++i)
            {
                listLevelBallButton[newLevelBallIndex - 1].UpdateStar(i + 1);

                listLevelBallButton[newLevelBallIndex - 1].ImageStarObjects[i].color = colorAlpha0;

                GameObject objGetStarEffect = Instantiate(PrefabEffectGetStar);
                Utils.SetLayers(objGetStarEffect, listLevelBallButton[newLevelBallIndex - 1].gameObject.layer);
                if (objGetStarEffect)
                {
                    objGetStarEffect.transform.SetParent(listLevelBallButton[newLevelBallIndex - 1].ImageStarObjects[i].gameObject.transform, false);
                    objGetStarEffect.transform.localPosition = new Vector3(0, 0, -2);
                    Destroy(objGetStarEffect, 1.0f);
                }
				SoundSFX.Play(SFXIndex.EarnStar1 + i);
                yield return new WaitForSeconds(0.4f);

                listLevelBallButton[newLevelBallIndex - 1].ImageStarObjects[i].color = colorAlpha1;

                // With the garden enabled, each star also sends a candy to the garden icon. The
                // candy's position is converted from the map camera's viewport to the lobby
                // camera's world space, then it grows, flies to the icon and is destroyed after
                // 1.2 s.
                if (lobbyScene && SceneGretelsTree.IsEnableContents() && objGetStarEffect)
                {
                    GameObject objGetCandyEffect = Instantiate(PrefabEffectGetStarCandy);
                    objGetCandyEffect.transform.position = objGetStarEffect.transform.position;

                    Vector2 uiPosition = (Vector2)lobbyScene.LobbyMapCamera.WorldToViewportPoint(objGetCandyEffect.transform.position);

                    objGetCandyEffect.transform.SetParent(listLobbyIcons[(int)LobbyIconType.SweetGarden].transform, false);
                    objGetCandyEffect.transform.position = lobbyScene.LobbyCamera.ViewportToWorldPoint(uiPosition);
                    objGetCandyEffect.transform.DOScale(3.0f, 0.5f);
                    objGetCandyEffect.transform.DOLocalMove(Vector3.zero, 0.6f).SetDelay(0.6f);
                    objGetCandyEffect.transform.DOScale(1.64f, 0.6f).SetDelay(0.6f);
                    Destroy(objGetCandyEffect, 1.2f);
			       	SoundSFX.Play(SFXIndex.DailyBonusGet, false, 1.1f);

                    StartCoroutine(listLobbyIcons[(int)LobbyIconType.SweetGarden].GetComponent<LobbyIconSweetGarden>().DelaySetGretelsTreeMenuHitEffect(1.0f));
                }
            }

            // The longer pause with the garden enabled lets the candy flights finish before the
            // marker moves.
            if (SceneGretelsTree.IsEnableContents())
            {
                yield return new WaitForSeconds(1.8f);
            } else
            {
                yield return new WaitForSeconds(0.6f);
            }
        }

        // Marker move: the bobbing tween stops, the marker slides to the new ball over 1 s while
        // the map scrolls for the same time, and then EndProcessStageClearEffect presses the new
        // ball.
        if (newLevelBallIndex > 0)
        {
            UpdateUserProfileTween(true);

            Vector3 targetPosition = listLevelBallButton[newLevelBallIndex].transform.localPosition + ProfileImageLocalOffset;

            if (ObjPlayerProfile)
            {
                float duration = 1.0f;

                ObjPlayerProfile.transform.DOLocalMove(targetPosition, duration);

				SoundSFX.Play( SFXIndex.NewLevelOpen );

                StartCoroutine(MapScrolling(duration, listLevelBallButton[newLevelBallIndex].transform.localPosition.x * -1));

                yield return new WaitForSeconds(duration);

                IsNextStageMovingEvent = false;

                EndProcessStageClearEffect(newLevelBallIndex);
            }            
        }

        // Also reached on the index-0 path. The final placement puts the marker exactly on the new
        // ball and restarts its bobbing.
        IsNextStageMovingEvent = false;

        SetPlayerProfilePosition(newLevelBallIndex);

        // Buy-coin tutorial: the player is past the tutorial level and not on level 2, has got no
        // coins yet, is logged into the game server, has a verified network and an initialized
        // store.
        if (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo != 2 && MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo >= MonoSingleton<ServerDataTable>.Instance.TutorialBuyCoinLevel + 1 && MonoSingleton<PlayerDataManager>.Instance.myInfo.get_coin == 0 
            && SceneTitle.IsGameServerLogined && MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.NetVerified && MonoSingleton<IAPManager>.Instance.IsStoreInitialized)
        {
            MonoSingleton<UIManager>.Instance.tutorialBlockerEvent.StartBlockerEvent(TutorialBlockerType.BuyCoin);
            MonoSingleton<AppEventManager>.Instance.SendAppEventInitialLaunchFunnel(AppEventManager.InitialLaunchFunnel.Purchase_Tutorial_Purchase_small_coin__started_, AppEventManager.InitialLaunchFunnelParameter.Null);
        }
    }

    /// <summary>
    /// Runs once the marker reaches the new ball. The ball is pressed only if its index exists,
    /// since skipped locked levels can leave the list short. Then come, in this order, the guest
    /// login invitation, the level-2 return handling, the rating check and the garden tutorial.
    /// </summary>
    public void EndProcessStageClearEffect(int newLevelBallIndex)
    {
        if (newLevelBallIndex < listLevelBallButton.Count)
        {
            listLevelBallButton[newLevelBallIndex].OnPressButton();
        }

        if (!MonoSingleton<FacebookManager>.Instance.IsLogin && onAskLoginPopup && AppEventManager.m_TempBox.isExistFacebookAcount == 0)
        {
            onAskLoginPopup = false;

            PopupFacebookLogin popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupInductFacebookLogin) as PopupFacebookLogin;
            popup.SetPopup(false, AppEventManager.FacebookLoginFromWhere.Auto_Popup__x__Cleared_Level_);
        }
       
        // At level 2 after lobby popups were skipped, the skip ends here and the login-result
        // popup is allowed.
        if (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo == 2 && MonoSingleton<PlayerDataManager>.Instance.SkippedLobbyPopup)
        {
            MonoSingleton<PlayerDataManager>.Instance.SkippedLobbyPopup = false;
            
            if (MonoSingleton<FacebookManager>.Instance.IsLogin && onAskLoginResultPopup)
			{
                onAskLoginResultPopup = false;
                PopupFacebookLogin popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupInductFacebookLogin) as PopupFacebookLogin;
                popup.SetPopup(true, AppEventManager.FacebookLoginFromWhere.ETC);
			}

            isDailyRewardPopupAutoOpen = false;
        }

        // Called with no callback, which clears any registered rating callback before the checks.
        CheckRatingPopupConditionAfterStageClear();

        if (SceneGretelsTree.IsEnableContents() && !SceneGretelsTree.DidTutorial())
        {
            ShowLobbyIcon(LobbyIconType.SweetGarden, true);
            SceneGretelsTree.SetTutorial();
            MonoSingleton<UIManager>.Instance.tutorialBlockerEvent.StartBlockerEvent(TutorialBlockerType.GretelsTreeFirst);
        }
    }

    /// <summary>
    /// Returns early unless the player is past the spin start level, the spin is enabled and not
    /// ended, its wait time has run out and the player closed it fewer times than the server limit.
    /// With a verified network, the spin popup opens at most once per day. Without one, the update
    /// banner may show instead when requested.
    /// </summary>
    public void OpenStepSpinPopupAuto(bool needUpdateBanner = false)
    {        
        if (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo <= MonoSingleton<ServerDataTable>.Instance.stepSpinStartLevel)
        {
            return;
        }

        if (MonoSingleton<ServerDataTable>.Instance.enableStepSpin == 0)
        {
            return;
        }

        if ( MonoSingleton<PlayerDataManager>.Instance.isStepSpinEnded)
        {
            return;
        }

        int nRemainTimeSec = (int)MonoSingleton<PlayerDataManager>.Instance.GetStepSpinRemainTimeSec();
        if (nRemainTimeSec > 0)
        {
            return;
        }

        if (MonoSingleton<PlayerDataManager>.Instance.stepSpinCloseCount >= MonoSingleton<ServerDataTable>.Instance.spinCloseLimitCount)
        {
            return;
        }
        AppEventManager.m_TempBox.AutoStepSpinPopup = true;

        if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.NetVerified)
        {
            if (AppEventCommonParameters.IsDifferentDay(MonoSingleton<PlayerDataManager>.Instance.GetStepSpinDate()))
            {
                 MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupEventStepSpinReward);
            }
        }
        else
        {
            if (needUpdateBanner)
            {
                OpenUpdateBannerAfterDailySpin();
            }
        }
        
    }

    public void OpenUpdateBannerAfterDailySpin()
    {
        // The flag makes the banner show at most once after each first load.
        if (canShowUpdateBanner)
        {
            canShowUpdateBanner = false;
            UpdateCheck();
        }
    }

    public void OnNavigationEpisodeButton(int episodeNo, int normalizedPos = 0)
    {
        // Choosing the episode already shown does nothing. Otherwise the map changes in a
        // coroutine, and normalizedPos is handed to the scroll rect at the end.
        if (CurrentEpisodeMapNo == episodeNo)
        {
            return;
        }
        StartCoroutine(ChangeEpisodeMap(episodeNo, normalizedPos));
    }

    /// <summary>
    /// Five frames pass with the loading overlay shown before the load. The content is then placed
    /// at x 1227 and sized, and one more frame passes before the overlay hides and the scroll rect
    /// is positioned.
    /// </summary>
    IEnumerator ChangeEpisodeMap(int episodeNo, int normalizedPos = 0)
    {
        MonoSingleton<UIManager>.Instance.ShowLoading();

        yield return null;

        yield return null;

        yield return null;
		
        yield return null;
		
        yield return null;

        yield return StartCoroutine(LoadEpisodeMap(episodeNo));

        Vector2 newPosition = mapScrollContent.anchoredPosition;        
        newPosition.x = 1227;
        mapScrollContent.anchoredPosition = newPosition;
        if (episodeNo == EXTRA_STAGE_EPISODE)
        {
            mapScrollContent.sizeDelta = new Vector2(1520, mapScrollContent.sizeDelta.y);
        }
        else
        {
            mapScrollContent.sizeDelta = new Vector2(2990, mapScrollContent.sizeDelta.y);
        }
        yield return null;

        MonoSingleton<UIManager>.Instance.HideLoading();
        lobbyRightSubMenu.OnPressClose();

        PositionMap.parent.GetComponent<LimitScrollRect>().SetScrollRectPos(normalizedPos);
    }

    void SetPlayerProfilePosition(int levelBallIndex)
    {
        // The marker shows only on the player's own episode map; other maps hide it. If the current
        // level is locked (it has no ball), the marker goes on the previous level's ball, which at an
        // episode's first ball is the previous map's last ball.
        bool isLockedLevel = ServerDataTable.IsLockedLevel(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo);
        if (isLockedLevel)
        {
            levelBallIndex = (levelBallIndex + LEVEL_COUNT_BY_EPISODE - 1) % LEVEL_COUNT_BY_EPISODE;
        }
        // Trace: if CurrentLevelNo 91 is locked, index 0 becomes 44 and the episode compared is
        // (91 - 2) / 45 + 1 = 2, so the marker sits on level 90's ball on map 2.
        if (CurrentEpisodeMapNo == (isLockedLevel ? (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo - 2) / LEVEL_COUNT_BY_EPISODE + 1 : MonoSingleton<PlayerDataManager>.Instance.CurrentEpisode))
        {
            // An index outside the list leaves the marker and the effect untouched.
            if ((levelBallIndex >= 0) && (levelBallIndex < listLevelBallButton.Count))
            {
                if (ObjPlayerProfile == null)
                {
                    // The new marker gets its own Canvas at the end of the frame (see
                    // waitProfileRefreshSortingOrder).
                    ObjPlayerProfile = Instantiate(PrefabProfileFrameUser);
                    StartCoroutine(waitProfileRefreshSortingOrder());
                }
                else
                {
                    ObjPlayerProfile.SetActive(true);
                }

                ObjPlayerProfile.transform.SetParent(PositionProfileParent, false);
                ObjPlayerProfile.transform.localPosition = listLevelBallButton[levelBallIndex].transform.localPosition + ProfileImageLocalOffset;
                ObjPlayerProfile.GetComponent<UILobbyProfileFrame>().SetData(MonoSingleton<PlayerDataManager>.Instance.FbID, MonoSingleton<FacebookManager>.Instance.GetPictureURL(MonoSingleton<PlayerDataManager>.Instance.FbID, 57, 57, null, true), 0);

                if (MapData.GetGoalTarget( MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo ) == GoalTarget.RescueVS)
				{
					if(ObjCurrentLevelEffect == null)
						ObjCurrentLevelEffect = Instantiate(MapData.IsHardLevel(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo) ? PrefabCurrentBossHardLevelEffect:PrefabCurrentBossLevelEffect);
				}
				else
				{
					if(ObjCurrentLevelEffect == null)
						ObjCurrentLevelEffect = Instantiate(MapData.IsHardLevel(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo) ? PrefabCurrentHardLevelEffect:PrefabCurrentLevelEffect);
				}
                ObjCurrentLevelEffect.SetActive(true);
                ObjCurrentLevelEffect.transform.SetParent( listLevelBallButton[ levelBallIndex ].transform.parent.transform, false );
                ObjCurrentLevelEffect.transform.localPosition = listLevelBallButton[ levelBallIndex ].transform.localPosition;
                // Restarts the bobbing from the marker's new position.
                UpdateUserProfileTween(false);
            }
        }
        else
        {
            if (ObjPlayerProfile)
            {
                ObjPlayerProfile.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Gives the marker its own canvas with sorting order 2 so it draws over the map. The Canvas is
    /// added only if the marker has none yet.
    /// </summary>
    IEnumerator waitProfileRefreshSortingOrder()
    {
        yield return new WaitForEndOfFrame();
    
        if (ObjPlayerProfile && ObjPlayerProfile.GetComponent<Canvas>() == null)
        {
            Canvas canvas = ObjPlayerProfile.AddComponent<Canvas>();
            Canvas.ForceUpdateCanvases();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 2;
        }
    }

    /// <summary>
    /// Updates the stars on every ball of the shown map, then places the marker. Ball i is level
    /// (CurrentEpisodeMapNo - 1) * 45 + i + 1. The current level's ball shows 0 stars even if stars
    /// are stored, unless the next level is locked; the last open level therefore keeps its stars.
    /// </summary>
    public void RefreshLobbyPlayerState()
    {
        int idx = 0;
        for (int i = 0; i < listLevelBallButton.Count; i++)
        {
            idx = ((CurrentEpisodeMapNo - 1) * LEVEL_COUNT_BY_EPISODE) + i + 1;
            // 레벨 진행 중
            int curStartScore = MonoSingleton<PlayerDataManager>.Instance.GetLevelStarPoint(idx);
            if (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo == idx && curStartScore > 0 && (ServerDataTable.IsLockedLevel(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo + 1) == false))
            {
                curStartScore = 0;
            }

            listLevelBallButton[i].UpdateStar(curStartScore);
        }

        bool processStageClear = false;
        // 스테이지 클리어 이펙트
        if (WaitStageClearLobbyEffect)
        {
            int newLevelBallIndex = -1;
            newLevelBallIndex = (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo - 1) % LEVEL_COUNT_BY_EPISODE;
            if (newLevelBallIndex > 0 && !ServerDataTable.IsLockedLevel(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo))
            {
                processStageClear = true;
            }
        }
        // While the clear effect is pending, the marker starts one ball back so it can be animated
        // forward. A locked next level gets no move (Coming Soon opens instead).
        if (processStageClear)
        {
            SetPlayerProfilePosition((MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo - 1) % LEVEL_COUNT_BY_EPISODE - 1);
        }
        else
        {
            SetPlayerProfilePosition((MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo - 1) % LEVEL_COUNT_BY_EPISODE);
        }
    }

    /// <summary>
    /// Builds the map for episodeNo and replaces the current one. Base and extra episodes come from
    /// Resources. Other episodes come from bundle "ep_N", after waiting for the cache and the
    /// manifest, and after a cancellable download popup if the bundle or any dependency is not
    /// cached. When no prefab was obtained, episode 2 from Resources is used, yet
    /// CurrentEpisodeMapNo still becomes episodeNo.
    /// </summary>
    public IEnumerator LoadEpisodeMap(int episodeNo)
    {
        IsCancelEpisodeDownloadBundle = false;

        GameObject objResEpisodeMap = null;

        string strLevelBallData = null;

        IsLoadingEpisode = true;
        if (episodeNo <= BASE_EPISODE_RES_DATA || episodeNo == EXTRA_STAGE_EPISODE)
        {
            objResEpisodeMap = Resources.Load("PrefabEpisodeMap/Episode_" + episodeNo) as GameObject;
            loadedEpisodeBundleNames = string.Empty;
            strLevelBallData = Utils.GetResourcesStringFile("LevelBallPoint/LevelBall_" + episodeNo);
        }
        else
        {
            // PopupDownload
            string bundleName = "ep_" + episodeNo;
            // Only a different bundle episode unloads the previous bundle; loading the same
            // episode again keeps it.
            if (!string.IsNullOrEmpty(loadedEpisodeBundleNames) && loadedEpisodeBundleNames != bundleName)
            {
                // 이전 번들 메모리 정리
                BundleManager.instance.UnloadAssetBundle(loadedEpisodeBundleNames);
            }

            // 1. 번들이 전부 캐싱 되어 있는지 체크
            while (!Caching.ready)
                yield return null;

            // The manifest is loaded when it is not ready yet. If it is still not ready
            // afterwards, the bundle path is skipped and the fallback map is used.
            if (!BundleManager.instance.isReady)
                yield return StartCoroutine(BundleManager.instance.LoadManifest());

            if (BundleManager.instance.isReady)
            {
                bool isAllCachingBundle = true;
                if (BundleManager.instance.Manifest != null)
                {
                       
                    // A bundle counts as cached only when the version matching its manifest hash
                    // is in the cache, for the bundle itself and for each dependency. Any miss
                    // shows the download popup.
                    if (!Caching.IsVersionCached(BundleManager.instance.GetBundleUrl() + bundleName, BundleManager.instance.Manifest.GetAssetBundleHash(bundleName)))    // AssetBundle needed first
                    {
                        isAllCachingBundle = false;
                    }
                    else
                    {
                        // AssetBundle needed second
                        string[] depends = BundleManager.instance.Manifest.GetAllDependencies(bundleName);
                        for (int i = 0, imax = depends.Length; i < imax; ++i)
                        {
                            if (!Caching.IsVersionCached(BundleManager.instance.GetBundleUrl() + depends[i], BundleManager.instance.Manifest.GetAssetBundleHash(depends[i])))
                            {
                                isAllCachingBundle = false;
                            }
                        }
                    }
                }

                // 2. 캐싱 되어 있지 않은 번들이 존재할 경우 다운로드 팝업 표시
                if (!isAllCachingBundle)
                {
                    GameObject objUI = Instantiate(PrefabUIDownloadEpisode);
                    UIDownloadEpisode uiScript = objUI.GetComponent<UIDownloadEpisode>();

                    // The loading overlay is hidden so the download popup can be used. The
                    // coroutine then polls isDone every frame.
                    MonoSingleton<UIManager>.Instance.HideLoading();

                    uiScript.SetData(episodeNo, bundleName, true);

                    // 다운로드 팝업 종료 대기

                    while(!uiScript.isDone)
                    {
                        yield return null;
                    }

                    if(uiScript.isCancel)
                    {
                        IsCancelEpisodeDownloadBundle = true;
                    }
                    else
                    {
                        IsCancelEpisodeDownloadBundle = false;
                    }
                }

                if (!IsCancelEpisodeDownloadBundle)
                {
                    yield return StartCoroutine(BundleManager.instance.LoadBundle(bundleName));
                    if ( BundleManager.instance.IsBundleLoaded(bundleName))
                    {
                        objResEpisodeMap = BundleManager.instance.GetAssetFromBundle(bundleName, "Episode_" + episodeNo) as GameObject;
                        loadedEpisodeBundleNames = bundleName;
                    
                        TextAsset textJSon = BundleManager.instance.GetAssetFromBundle(bundleName, "LevelBall_" + episodeNo) as TextAsset;
                        if (textJSon != null)
                        {                        
                            strLevelBallData = textJSon.text;
                        }                                            
                        else
                        {                        
                            // When the bundle holds no level-ball JSON, the layout of episode 2
                            // from Resources is used.
                            strLevelBallData = Utils.GetResourcesStringFile("LevelBallPoint/LevelBall_2");
                        }
                    }
                }
            }
        }


        // 3. BundleManager.instance.IsReady 상태가 false 일경우 (네트워크 연결 문제/에러) or IsCasncel번들 load 안 됐을 경우, 로컬에서 체크
        if (objResEpisodeMap == null)
        {
            int episode = 2;
            objResEpisodeMap = Resources.Load("PrefabEpisodeMap/Episode_" + episode) as GameObject;
            loadedEpisodeBundleNames = string.Empty;
            strLevelBallData = Utils.GetResourcesStringFile("LevelBallPoint/LevelBall_" + episode);
        }

        foreach (GameObject item in listFriendProfileFrames)
        {
            Destroy(item);
        }
        listFriendProfileFrames.Clear();

        if (ObjEpisodeMap != null)
            DestroyImmediate(ObjEpisodeMap);
        listLevelBallButton.Clear();

        ObjEpisodeMap = Instantiate(objResEpisodeMap);
        ObjEpisodeMap.transform.SetParent(PositionMap, false);

        if (episodeNo == EXTRA_STAGE_EPISODE)
        {
            // The extra-stage map is shifted 760 units right; both layouts are lowered by 26.
            ObjEpisodeMap.transform.localPosition = new Vector3(760, -26, 0);
        }
        else
        {
            ObjEpisodeMap.transform.localPosition = new Vector3(0, -26, 0);
        }

        CurrentEpisodeMapNo = episodeNo;

        UIEpisodeMap epMap = ObjEpisodeMap.GetComponent<UIEpisodeMap>();
        if (epMap == null)
        {
            DebugUtils.Log("epMap == null");
        }

        epMap.name = objResEpisodeMap.name;

        // Creates the normal balls from the JSON under the map's normal group, skipping locked
        // levels. The loop below then numbers them.
        ReadLevelBallJsonFile(epMap, strLevelBallData, episodeNo, true);

        int index = 1;
        int gid = 0;
        int bonusLevelIndex = 0;
        // Walks all balls, including inactive ones. Bonus balls are hidden and not counted; the
        // rest are numbered in order, so on episode 2 the third non-bonus ball is gid 48. A ball
        // is locked if it lies beyond the current level or the server locks it. Boss (RescueVS)
        // balls other than the current level get an extra effect.
        foreach (UILevelBallButton levelButton in ObjEpisodeMap.GetComponentsInChildren<UILevelBallButton>(true))
        {
            gid = ((episodeNo - 1) * LEVEL_COUNT_BY_EPISODE) + index;
            if (levelButton.m_LevelBallType == UILevelBallButton.LevelBallType.Bonus)
            {
               
                levelButton.gameObject.SetActive(false);
            }
            else
            {
                listLevelBallButton.Add(levelButton);

                bool isLocked;
                if (gid <= MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo && !ServerDataTable.IsLockedLevel(gid))
                {
                    isLocked = false;
                }
                else
                {
                    isLocked = true;
                }

                if (levelButton.m_LevelBallType == UILevelBallButton.LevelBallType.Normal)
                {
					levelButton.SetLevelBallNormal(gid, episodeNo, isLocked, MapData.GetGoalTarget(gid) == GoalTarget.RescueVS, MapData.IsHardLevel(gid));
					if (MapData.GetGoalTarget(gid) == GoalTarget.RescueVS && gid != MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo)
					{
						GameObject objBossEffect = Instantiate(PrefabLevelBallEffectBoss);
						objBossEffect.transform.SetParent(levelButton.transform, false);
						objBossEffect.transform.localPosition = new Vector2(-1.4f, -14.6f); 
					}
                }
                
                index++;
            }
        }

        LoadComingSoonCloud();

        Vector3 offset = new Vector3(59f, -56f, 0);

        // Friend frames appear only for friends whose level is in this episode and not locked, and
        // whose ball exists. A ball that already has a frame is skipped, so each ball shows at
        // most one frame, placed at the offset from the ball.
        foreach (PacketDataAppFriend info in MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo.Values)
        {    
            if (info.gid > (episodeNo - 1) * LEVEL_COUNT_BY_EPISODE && info.gid <= episodeNo * LEVEL_COUNT_BY_EPISODE)
            {
                if (ServerDataTable.IsLockedLevel(info.gid))
                {
                    continue;
                }

                int levelBallIndex = (info.gid - 1) % LEVEL_COUNT_BY_EPISODE;
                if (levelBallIndex >= listLevelBallButton.Count)
                {
                    continue;
                }
                if (listLevelBallButton[levelBallIndex].FriendCount >= 1)
                {
                    continue;
                }

                // 동일 레벨에 여러 명의 친구가 있을 수 있음으로 주의
                GameObject objFrame = Instantiate(PrefabProfileFrameFriend);
                objFrame.transform.SetParent(PositionProfileParent, false);
                objFrame.transform.localPosition = listLevelBallButton[levelBallIndex].transform.localPosition + offset;
                objFrame.transform.localPosition += new Vector3(41 * (listLevelBallButton[levelBallIndex].FriendCount % 2), -41 * (listLevelBallButton[levelBallIndex].FriendCount / 2), 0);
                objFrame.GetComponent<UILobbyProfileFrame>().SetData(info.uid, MonoSingleton<PlayerDataManager>.Instance.GetFriendProfileURL(info.uid), listLevelBallButton[levelBallIndex].FriendCount);
                listLevelBallButton[levelBallIndex].FriendCount++;
                listFriendProfileFrames.Add(objFrame);
            }
        }              

        IsLoadingEpisode = false;       
        
        // Stars and the marker can only be set after the balls exist.
        RefreshLobbyPlayerState();
       
        // A home-screen shortcut selects a submenu toggle or presses the current ball. Shortcuts
        // from EquipBoostItem upward also send an event. OnEnableCoroutine resets the shortcut
        // index at its end.
        if (!MonoSingleton<PlayerDataManager>.Instance.SkippedLobbyPopup)
        {
            switch (UIManager.ShortCutStartIndex)
            {
                case (int)IOSShortcutItemIndex.FriendHelpItem:
                    lobbyRightSubMenu.ToggleSubMenu[0].isOn = true;
                    break;

                case (int)IOSShortcutItemIndex.EquipBoostItem:
                    PressCurrentLevelball();
                    break;

                case (int)IOSShortcutItemIndex.FriendRank:
                    lobbyRightSubMenu.ToggleSubMenu[2].isOn = true;
                    break;

                default:
                    break;
            }
            if (UIManager.ShortCutStartIndex >= (int)IOSShortcutItemIndex.EquipBoostItem)
            {
                MonoSingleton<AppEventManager>.Instance.SendAppEventMISCUseIOSShortcutItemMenu(UIManager.ShortCutStartIndex);
            }
        }
    }

    public void PressCurrentLevelball()
    {
        // Uses the position within the episode, (CurrentLevelNo - 1) % 45, and presses that ball
        // only when the list is long enough.
        int curPlayerLevel = (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo - 1) % LEVEL_COUNT_BY_EPISODE;
        if (curPlayerLevel >= 0 && listLevelBallButton != null && listLevelBallButton.Count > curPlayerLevel)
            listLevelBallButton[curPlayerLevel].OnPressButton();
    }

    public void MapScrollToLevelBallPosition(float delay, int levelBallIndex)
    {
        // Scrolls until the ball's x sits at the scroll origin; delay is used as the tween time.
        StartCoroutine(MapScrolling(delay, listLevelBallButton[levelBallIndex].transform.localPosition.x * -1));
    }

    public void StartLobbyMapStoryTellingWitch()
    {
        // Needs at least 15 balls. The witch starts at ball 1, parented to ball 14's parent, and
        // flies right to x 1645 over 3 s after 0.5 s, then is destroyed. The map content moves to
        // x 600 over 1.6 s after 1.5 s; then the story popup opens and IsDoingStoryTelling is
        // cleared.
        GameObject objWitch = Instantiate(Resources.Load("LobbyMapWitchAnimation")) as GameObject;
        if (objWitch)
        {
            IsDoingStoryTelling = true;
            objWitch.transform.SetParent(listLevelBallButton[14].transform.parent, false);
            objWitch.transform.position = listLevelBallButton[1].transform.position;
            objWitch.transform.DOLocalMoveX(1645, 3.0f).SetEase(Ease.InQuart).SetDelay(0.5f).OnComplete(() =>
                {
                    Destroy(objWitch);
                });

            mapScrollContent.transform.DOLocalMoveX(600, 1.6f).SetDelay(1.5f).OnComplete(() =>
                {
                    MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupStoryTellingMessage);
                    IsDoingStoryTelling = false;
                });
        }
    }
 
    void UpdateUserProfileTween(bool stopTween = false)
    {
        // Needs ObjPlayerProfile and its TweenPosition. With false, the marker bobs between its
        // current position and 10 units above it.
        TweenPosition tw = ObjPlayerProfile.GetComponent<TweenPosition>();
        if (stopTween)
        {
            tw.enabled = false;
        }
        else
        {
            tw.enabled = true;
            tw.from = ObjPlayerProfile.transform.localPosition;
            tw.to = ObjPlayerProfile.transform.localPosition + new Vector3(0, 10, 0);
        }
    }

    void LoadComingSoonCloud()
    {
        // The clouds show on the last open episode, chosen by LockedStageNum 1–3. Other values
        // leave them unchanged. The button shows with the clouds again after another map hid it.
        if(ServerDataTable.LockedEpisodeNum == CurrentEpisodeMapNo)
        {
            switch(ServerDataTable.LockedStageNum)
            {
                case 1:
                ComingSoonCloud[0].SetActive(true);
                ComingSoonCloud[1].SetActive(true);
                ButtonComingSoon.SetActive(true);
                ButtonComingSoon.transform.localPosition = ComingSoonCloud[0].transform.localPosition;
                break;

                case 2:
                ComingSoonCloud[0].SetActive(false);
                ComingSoonCloud[1].SetActive(true);
                ButtonComingSoon.SetActive(true);
                ButtonComingSoon.transform.localPosition = ComingSoonCloud[1].transform.localPosition;
                break;

                case 3:
                ComingSoonCloud[0].SetActive(false);
                ComingSoonCloud[1].SetActive(false);
                ButtonComingSoon.SetActive(false);
                break;

                default:
                break;
            }
        }    
        else
        {
            ComingSoonCloud[0].SetActive(false);
            ComingSoonCloud[1].SetActive(false);
            ButtonComingSoon.SetActive(false);
        }
    }
    
    public void OnPressButtonComingSoon()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupComingSoon);
    }

    /// <summary>
    /// The JSON field normal is a flat x, y list: entries 2k and 2k + 1 place level k + 1, so [100,
    /// 20, 250, 40] makes two balls. With checkPlayable on a regular episode, locked levels are
    /// skipped, and later balls still use their own pair. Each ball starts as level k + 1 of
    /// episode 1, unlocked; LoadEpisodeMap's loop then sets its level and lock state. A null parse
    /// result creates nothing.
    /// </summary>
    public static void ReadLevelBallJsonFile(UIEpisodeMap epMap, string strLevelBall, int episodeNo = 0, bool checkPlayable = false)
    {
        LevelBallJSON levelBall = JsonUtility.FromJson<LevelBallJSON>(strLevelBall);

        if (levelBall != null)
        {
            for (int i = 0; i < levelBall.normal.Length; i += 2)
            {
                if ((checkPlayable == true) && (episodeNo != LobbyManager.EXTRA_STAGE_EPISODE))
                {
                    if (ServerDataTable.IsLockedLevel((episodeNo - 1) * MapData.LEVEL_NORMAL_COUNT_PER_EPISODE + (i / 2) + 1) == true)
                        continue;
                }
                GameObject obj = Instantiate(MonoSingleton<LobbyManager>.Instance.PrefabLevelBallButtonNormal);
                UILevelBallButton levelButton = obj.GetComponent<UILevelBallButton>();
                levelButton.SetLevelBallNormal((i / 2) + 1, 1, false, false, false);
                obj.transform.SetParent(epMap.ObjLevelBallGroupNormal.transform, false);
                obj.transform.localPosition = new Vector3(levelBall.normal[i], levelBall.normal[i + 1], 0);
            }
        }
    }

    /// <summary>
    /// Tweens the content x toward targetPositionX, but clamps the end to ±1241 in portrait or ±925
    /// in landscape; from 0 to 2000 in portrait, it stops at 1241. DOTween writes into a local
    /// variable, and the loop copies that value to the content each frame while the tween plays.
    /// </summary>
    IEnumerator MapScrolling(float tweenTime, float targetPositionX)
    {
        float startPositionX = mapScrollContent.anchoredPosition.x;
        float currentPositionX = startPositionX;
        float endPositionX = startPositionX;

        if (startPositionX < targetPositionX)
        {
            endPositionX = Mathf.Min(targetPositionX, currentScreenOrientation==ScreenOrientation.Portrait?1241:925);
        }
        else
        {
            endPositionX = Mathf.Max(targetPositionX, currentScreenOrientation==ScreenOrientation.Portrait?-1241:-925);           
        }
        Vector2 contentPosition = mapScrollContent.anchoredPosition;

        Tweener tweener = DOTween.To(x => { currentPositionX = x; }, startPositionX, endPositionX, tweenTime);
        do
        {
            contentPosition.x = currentPositionX;
            mapScrollContent.anchoredPosition = contentPosition;
            yield return null;

        } while(tweener.IsPlaying());
    }
    
    public delegate void RatingCallback();
    public event RatingCallback ratingCallback;

    /// <summary>
    /// Replaces, rather than adds to, the rating event with the argument and calls it at once. The
    /// popup then opens only when enough time has passed since the stored tick, the network is
    /// verified, the server enables new ratings, the player has not rated this app version and is
    /// past the rating start level. The type is NEW_POPUP when the first installed version is the
    /// current one, else UPDATE_POPUP.
    /// </summary>
    public void CheckRatingPopupConditionAfterStageClear(RatingCallback _ratingCallback = null)
    {
        ratingCallback = _ratingCallback; // null 들어오면 현재 등록된 ratingcallback 도 제거
        if (ratingCallback != null)
        {
            ratingCallback();
        }

        if (!PlayerPrefs.HasKey("FirstInstalledVersion"))
        {
            PlayerPrefs.SetString("FirstInstalledVersion", GlobalSetting.ConfigData.AppVersion);
        }
        string tmpVer = PlayerPrefs.GetString("FirstInstalledVersion");

        // compare lastRateTick
        int curTimeStamp = Utils.ConvertToTimestamp(DateTime.UtcNow);

        int lastRateTimeStamp = PlayerPrefs.GetInt(LAST_RATING_TICK, 0);
        int timeDiff = curTimeStamp - lastRateTimeStamp;
        // Both timestamps come from Utils.ConvertToTimestamp. With no stored tick, the gap is the
        // whole current timestamp.
        if (timeDiff < MonoSingleton<ServerDataTable>.Instance.minRatingTimeGap)
        {
            return;
        }

        if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus != InternetReachabilityVerifier.Status.NetVerified)
        {
            return;
        }

        if (MonoSingleton<ServerDataTable>.Instance.newRatingOn == 0)
        {            
            return;
        }

        if (tmpVer == GlobalSetting.ConfigData.AppVersion)
        {
            if (PlayerPrefs.GetInt("IS_RATING_OK" + GlobalSetting.ConfigData.AppVersion, 0) == 0)
            {
                if (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo > MonoSingleton<ServerDataTable>.Instance.ratingStartLevel)
                {                    
                    PopupRating.type = RatingType.NEW_POPUP;
                    MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupRating);
                }
            }
        }
        else
        {
            if (PlayerPrefs.GetInt("IS_RATING_OK" + GlobalSetting.ConfigData.AppVersion, 0) == 0)
            {
                if (MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo > MonoSingleton<ServerDataTable>.Instance.ratingStartLevel)
                {                    
                    PopupRating.type = RatingType.UPDATE_POPUP;
                    MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupRating);
                }
            }
        }
    }

    /// <summary>
    /// Icon i uses table key i + 1. Location 0 puts it under the side bar; any other value puts it
    /// under the bottom bar. All parents are set in a first pass, because reparenting makes an icon
    /// the last child. The second pass then sets each sibling index to priority - 1, so priority 1
    /// comes first.
    /// </summary>
    public void SetIconLocation()
    {
        for (int i = 0; i < listLobbyIcons.Length; i++)
        {           
            if (MonoSingleton<ServerDataTable>.Instance.m_dicTableIconLocation.ContainsKey(i + 1))
            {
                if(MonoSingleton<ServerDataTable>.Instance.m_dicTableIconLocation[i + 1].location == 0)
                {
                    listLobbyIcons[i].transform.SetParent(SideIconLocation);
                }
                else
                {
                    listLobbyIcons[i].transform.SetParent(BottomIconLocation);
                }
            }
        }

        for (int i = 0; i < listLobbyIcons.Length; i++)
        {
            if(MonoSingleton<ServerDataTable>.Instance.m_dicTableIconLocation.ContainsKey(i + 1))
            {
                listLobbyIcons[i].transform.SetSiblingIndex(MonoSingleton<ServerDataTable>.Instance.m_dicTableIconLocation[i + 1].priority - 1);
            }
        }
    }

    public bool IsLobbyIconUXTest()
    {
        // Returns the server's switch for the lobby icon test.
        if (MonoSingleton<ServerDataTable>.Instance.EnableLobbyIconUXTest)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Turns off every icon's notice, then highlights the first active icon in the priority list.
    /// If none is active, it draws from RandomListWhenNoTarget and redraws while the pick is
    /// hidden, up to a fixed count. It highlights nothing when the count runs out.
    /// </summary>
    public void LobbyIconUXTest()
    {
        if (!IsLobbyIconUXTest())
        {
            return;
        }

        foreach (GameObject iconobj in listLobbyIcons)
        {
            iconobj.GetComponent<LobbyIcon>().SetOffNoticeAndAnimation();
        }

        bool isShowingUXTestTarget = false;
        for (int i = 0; i < listUXTestTargetIcons.Count; i++)
        {
            if (!listUXTestTargetIcons[i].gameObject.activeSelf)
            {
                continue;
            }
            listUXTestTargetIcons[i].SetOnNoticeAndAnimation();
            isShowingUXTestTarget = true;
            break;
        }
        if (!isShowingUXTestTarget)
        {
            int index = UnityEngine.Random.Range(0, RandomListWhenNoTarget.Length);
            int indexUpCount = 50;
            while (indexUpCount-- > 0 && !listLobbyIcons[(int)RandomListWhenNoTarget[index]].gameObject.activeSelf)
            {
                index = UnityEngine.Random.Range(0, RandomListWhenNoTarget.Length);
            }
            if (indexUpCount > 0)
            {
                listLobbyIcons[(int)RandomListWhenNoTarget[index]].GetComponent<LobbyIcon>().SetOnNoticeAndAnimation();
            }
        }
    }

    /// <summary>
    /// Weekday order: GetPet, League, BuffItem, Challenge, DailyBonusLevel, SweetGarden, StepSpin.
    /// On Saturday or Sunday (UTC), DailyBonusLevel moves to second place.
    /// </summary>
    private void AddUXTestIconsOnPriority()
    {
        listUXTestTargetIcons.Clear();

        listUXTestTargetIcons.Add(listLobbyIcons[(int)LobbyIconType.GetPet].GetComponent<LobbyIcon>());
        listUXTestTargetIcons.Add(listLobbyIcons[(int)LobbyIconType.League].GetComponent<LobbyIcon>());
        listUXTestTargetIcons.Add(listLobbyIcons[(int)LobbyIconType.BuffItem].GetComponent<LobbyIcon>());

        listUXTestTargetIcons.Add(listLobbyIcons[(int)LobbyIconType.Challenge].GetComponent<LobbyIcon>());
        listUXTestTargetIcons.Add(listLobbyIcons[(int)LobbyIconType.SweetGarden].GetComponent<LobbyIcon>());
        listUXTestTargetIcons.Add(listLobbyIcons[(int)LobbyIconType.StepSpin].GetComponent<LobbyIcon>());

        if(DateTime.UtcNow.DayOfWeek == DayOfWeek.Saturday || DateTime.UtcNow.DayOfWeek == DayOfWeek.Sunday)
            listUXTestTargetIcons.Insert(1, listLobbyIcons[(int)LobbyIconType.DailyBonusLevel].GetComponent<LobbyIcon>());
        else
            listUXTestTargetIcons.Insert(4, listLobbyIcons[(int)LobbyIconType.DailyBonusLevel].GetComponent<LobbyIcon>());
    }

    public void RemoveUXTestIcon(LobbyIconType iconType)
    {
        // Removing an icon also turns its notice off. Icons that are not in the list are left
        // alone.
        LobbyIcon icon = listLobbyIcons[(int)iconType].GetComponent<LobbyIcon>();
        if (listUXTestTargetIcons.Contains(icon))
        {
            icon.SetOffNoticeAndAnimation();
            listUXTestTargetIcons.Remove(icon);
        }
    }

    public int GetLobbyIconLocation(LobbyIconType type)
    {
        // Returns the table's location value for the icon, where 0 means the side bar. With no
        // table entry, it returns the 1-based sibling index instead.
        if (MonoSingleton<ServerDataTable>.Instance.m_dicTableIconLocation.ContainsKey((int)type + 1))
        {
            return MonoSingleton<ServerDataTable>.Instance.m_dicTableIconLocation[(int)type + 1].location;
        }
        return listLobbyIcons[(int)type].transform.GetSiblingIndex() + 1;
    }

    public int GetIconLocationOrder(LobbyIconType type)
    {
        // Returns the icon's 1-based position among active siblings: an icon at sibling index 3
        // with one inactive icon before it returns 3.
        Transform parentTransform = listLobbyIcons[(int)type].transform.parent;
        int siblingIndex = listLobbyIcons[(int)type].transform.GetSiblingIndex();
        int orderUpCount = 0;
        for (int i = 0; i < siblingIndex; i++)
        {
            if (!parentTransform.GetChild(i).gameObject.activeSelf)
            {
                orderUpCount++;
            }
        }

        return siblingIndex - orderUpCount + 1;
    }
}

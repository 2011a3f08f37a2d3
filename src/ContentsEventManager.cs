/*
 * Runs three timed offers from one per-physics-step tick: a cohort sale, a one-coin challenge
 * event with a token-gated dungeon, and a coin sale. Server responses set UTC second timestamps,
 * and FixedUpdate compares them with the current time to end the cohort sale, the event or the
 * dungeon once time runs out. One-coin progress (tokens, current level, dungeon flags, per-level
 * clear and fail counts) is mirrored to PlayerPrefs so it survives restarts. That progress is
 * reloaded on each event response and wiped when the server reports a new event id. A cohort sale
 * cannot start while a coin sale is enabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ContentsEventManager : MonoSingleton<ContentsEventManager> {
	/// <summary>
	/// Set true only by StartCohortSale and false by OffCohortSale; FixedUpdate runs the cohort
	/// expiry check only while this is true.
	/// </summary>
	public bool isOnCohortSale { get; private set; }

	/// <summary>
	/// 코호트 관련 데이터.
	/// </summary>
	[Header("Cohort Sale")]
	public PacketDataCohortSale CohortData;

	/// <summary>
	/// 코호트 유효 시점 찍은 시간. UTC 기준.
	/// </summary>
	private int LastCohortValidTimeTick = Utils.ConvertToTimestamp(DateTime.UtcNow);
	/// <summary>
	/// Event id last saved in PlayerPrefs; when the server sends a different id, the stored
	/// one-coin progress is wiped.
	/// </summary>
	public int oid;

	/// <summary>
	/// Raised when a new event id arrives; OpenOCCEvent consumes it to reset level and local data,
	/// or, if the event cannot open, it makes the response handler call CloseOCCEvent.
	/// </summary>
	private bool IsChangedOCCID = false;

	/// <summary>
	/// 이벤트 이용권 수
	/// </summary>
	private int OCCToken = 0;

	/// <summary>
	/// 1코인 챌린지 최초입장시 셋팅.
	/// 1코인 챌린지 클리어하기 전까지 true.
	/// 다음 1코인 이벤트로 OID로 바뀔 때까지 true.
	/// </summary>
	private bool isClearOneCoinChallenge = false;

	/// <summary>
	/// 1코인 정복하기 수행중일 때
	/// </summary>
	private bool isOpeningDungeon = false;

	/// <summary>
	/// True once tokens have been spent to open the dungeon in the current cycle, so OpenDungeon
	/// does its one-time setup only on first entry; persisted and cleared by CloseDungeon and
	/// OCCResetLocalData.
	/// </summary>
	public bool EnterDungeon = false;
	public bool LastTimeStartedEvent;

	/// <summary>
	/// UTC seconds at which the event ends: the current time plus the server remain_time at the
	/// moment the event opened.
	/// </summary>
	public int OCCClosingTime { get; private set; }
	/// <summary>
	/// Stored last dungeon open time plus OCCDungeonDuration; with no stored time it is the current
	/// time plus the duration.
	/// </summary>
	public int OCCDungeonClosingTime { get; private set; }

	/// <summary>
	/// 1코인 정복하기 기간.
	/// </summary>
	private int OCCDungeonDuration = 0;

	/// <summary>
	/// One-shot flag; CheckDoesOpenStartPopupByForce returns it once and then clears it.
	/// </summary>
	private bool DoesOpenPopupByForce = false;

	// 1코인 챌린지
	private int[] OCCGids;
	[Header("One Coin Challenge")]
	public readonly static int MaxOCCLevelCount = 5;
	public readonly static int OCCGIDHeader = 450000;
	public readonly static int OCCStage = 10001;
	public readonly static int ExtraStage = 10010;
	public readonly static int DailyBonusEpisode = 45001;
	public readonly static int WorldDiggingFesEpsidoe = 45002;

	private bool OCCEventOnOff = false;

	public bool IsOpeningPopupEventEnd;
	public bool AlarmFinishGettingToken;
	public bool IsOpeningPopupRewardFinal;
	public bool IsOpeningPopupRewardMid;
	private int currentLevel = 1;
	public SceneOneCoinChallenge OCCScene;
	/// <summary>
	/// Tokens needed to enter the dungeon and also the token cap; the default 30 is replaced by the
	/// server max_token.
	/// </summary>
	public int EntranceFee = 30;
	/// <summary>
	/// Reward kind mapped to count; the final rewards are filled from up to four server slots.
	/// </summary>
	public Dictionary<int, int> listOCCRewards = new Dictionary<int, int>();
	public Dictionary<int, int> listOCCMidRewards = new Dictionary<int, int>();
	// 중간보상(중간보상 일시 숨김)
	public bool isThereMidReward = true;

	// 동전세일
	[Header("Coin Sale")]
	public List<int> ListCoinSalePrice = new List<int>();
	/// <summary>
	/// Filled in step with ListCoinSalePrice, five entries per successful response.
	/// </summary>
	public List<int> ListCoinSaleRate = new List<int>();
	public bool isOnCoinSale { get; private set; }
	public int CoinSaleEndTime { get; private set; }

	/// <summary>
	/// This flag and the next feed CheckConditionToRetryAd; both are persisted and cleared by
	/// OCCResetLocalData.
	/// </summary>
	private bool DidAnyBoosterUse = false;
	private bool DIdUseRetryChance = false;
	/// <summary>
	/// Each expiry check runs only while its feature is active, so idle features cost one flag test
	/// per step.
	/// </summary>
	private void FixedUpdate() {
		// 코호트 관련
		if (IsThereCohortData() == true && isOnCohortSale == true) {
			RefreshCohortValidTime();
		}

		if (IsStartedOneCoinChallengeEvent() == true) {
			RefreshOCCRemainTime();
		}

		if (IsOpeningOCCDungeon() == true) {
			RefreshOCCDungeonRemainTime();
		}
	}

	#region Cohort
	/// <summary>
	/// 코호트 정보가 셋팅되었으므로.
	/// </summary>
	public void SetCohortSaleInfo(PacketDataCohortSale cohortInfo) {
		// Assign before the check so a null or cid 0 packet also clears the held data.
		this.CohortData = cohortInfo;
		// A null packet or one with cid 0 counts as no data, so the sale is switched off.
		if (this.CohortData == null || this.IsThereCohortData() == false) {
			// 데이터가 없으니.
			this.OffCohortSale();
			return;
		}

		CohortData.set_flag = 1; // 보여지기 전까지 1로 강제한다.
		// Restarts the clock that GetCohortSaleRemainTimeSec and GetCohortSaleSetTimeSec count
		// from.
		this.LastCohortValidTimeTick = Utils.ConvertToTimestamp(DateTime.UtcNow);
	}

	/// <summary>
	/// 결제완료 후 코호트를 셋팅.
	/// </summary>
	public void OnCohortSaleFirstPurchase(PacketDataCohortSale data) {
		// data must be non-null, because set_flag is written on the next line without a check.
		this.CohortData = data;
		this.CohortData.set_flag = 1; // 보여지기 전까지 1로 강제한다.
		this.LastCohortValidTimeTick = Utils.ConvertToTimestamp(DateTime.UtcNow);
		StartCohortSale(); // 로비 진입시 자동으로 팝업이 열림.
	}

	/// <summary>
	/// 코호트 코인을 강제 차감했음.
	/// </summary>
	public void OnCohortSaleNeedCoinForSomething() {
		// Once the remaining time reaches 0, the sale is renewed for buy_time seconds counted from
		// now; for example, buy_time 3600 gives an hour from the new tick.
		if (this.GetCohortSaleRemainTimeSec() == 0) {
			this.CohortData.remain_time = this.CohortData.buy_time;
			this.CohortData.set_time = 0; // 쓸 때마다 0으로 초기화.
			this.CohortData.set_flag = 1; // 팝업이 뜰 수 있으므로.
			this.CohortData.is_type = 2; // 1이면 몇회 차감 0이면 시간 제한 2면 강제 차감이니까.
			this.LastCohortValidTimeTick = Utils.ConvertToTimestamp(DateTime.UtcNow);

			// 시간을 구매한 경우 서버 동기화.
			NetRequestControl.RequestSetCohortSaleTime(new ReqPacketControlSetCohortSaleTime() { cid = ContentsEventManager.Instance.CohortData.cid }, WaitNetworkSetCohortSaleTime);

			StartCohortSale(); // 시작.
		} else if (this.isOnCohortSale == true && this.GetCohortSaleRemainTimeSec() > 0) {
			// While the sale is already on and time remains, only the popup is shown again; the
			// clock is not reset.
			StartCohortSale(); // 시작.
		}
	}
	private void WaitNetworkSetCohortSaleTime(ResPacketControlCohortTime res) {
		
	}

	/// <summary>
	/// 로비 진입. 로비에서 코호트 세일을 이미 보여줬음.
	/// </summary>
	public void OnCohortSaleInLobby() {
		StartCohortSale(); // 시작.
	}

	/// <summary>
	/// Sets the sale on and shows its popup; it returns without doing either while a coin sale is
	/// enabled or no cohort data is held.
	/// </summary>
	private void StartCohortSale() {
		if (this.IsEnableCoinSale() == true) {
			return; // 코인세일이 진행 중이면 차단.
		}
		if (this.IsThereCohortData() == false) {
			return; // 데이터가 없으면 수행 안함.
		}

		this.isOnCohortSale = true;
		PopupCohortSale popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupCohortSale) as PopupCohortSale;
		popup.SetPopup(this.CohortData);
	}

	public void OffCohortSale() {
		this.isOnCohortSale = false;
	}

	/// <summary>
	/// sale_count is elapsed seconds divided by remain_time with integer division. With remain_time
	/// 600, 599 s gives 0 and 600 s gives 1, which ends the sale. The remain_time &gt; 0 guard
	/// prevents division by zero.
	/// </summary>
	private void RefreshCohortValidTime() {
		if (this.IsThereCohortData() == true && this.LastCohortValidTimeTick > 0 && CohortData.remain_time > 0) {
			int nowTimestamp = Utils.ConvertToTimestamp(DateTime.UtcNow);
			int sale_count = (nowTimestamp - LastCohortValidTimeTick) / CohortData.remain_time;
			if (sale_count > 0) {
				this.OffCohortSale();
			}
		}
	}

	/// <summary>
	/// remain_time minus the whole seconds since LastCohortValidTimeTick, floored at 0; with
	/// remain_time 600 and 250 s elapsed it returns 350, and it returns 0 with no data.
	/// </summary>
	public int GetCohortSaleRemainTimeSec() {
		if (this.IsThereCohortData() == false) {
			return 0;
		}
		var gap = (DateTime.UtcNow - Utils.UnixTimeStampToDateTime(this.LastCohortValidTimeTick));
		return Mathf.Max(0, CohortData.remain_time - (int)gap.TotalSeconds);
	}

	/// <summary>
	/// Same count as above but taken from set_time; CanCohortSale becomes true once this reaches 0.
	/// </summary>
	public int GetCohortSaleSetTimeSec() {
		if (this.IsThereCohortData() == false) {
			return 0;
		}
		var gap = (DateTime.UtcNow - Utils.UnixTimeStampToDateTime(this.LastCohortValidTimeTick));
		return Mathf.Max(0, CohortData.set_time - (int)gap.TotalSeconds);
	}

	public bool CanCohortSale() {
		if (this.IsThereCohortData() == true && this.GetCohortSaleSetTimeSec() == 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// A cid of 0 is treated the same as a missing packet.
	/// </summary>
	public bool IsThereCohortData() {
		if (this.CohortData == null || this.CohortData.cid == 0) {
			return false; // 코호트 데이터 없음.
		}
		return true; // 데이터 있음.
	}

	/// <summary>
	/// Clears set_flag, which the set, purchase and forced-deduction paths force to 1.
	/// </summary>
	public void CheckFirstPopup() {
		if (this.IsThereCohortData() == false) {
			return;
		}
		this.CohortData.set_flag = 0;
	}
	#endregion

	#region OCC
	/// <summary>
	/// Requests event info only once the player level reaches the server minimum for the challenge.
	/// </summary>
	public void NetworkOCCInfo() {
		if (ServerDataTable.Instance.OCCPlayableMinLevel <= PlayerDataManager.Instance.CurrentLevelNo) {
			NetRequestOneCoinChallenge.Request(WaitNetworkOneCoinChallengeInfo);
		}
	}

	/// <summary>
	/// On success it compares event ids, loads the server config, restores persisted progress, then
	/// opens or closes the event; an error or null response changes nothing.
	/// </summary>
	private void WaitNetworkOneCoinChallengeInfo(ResPacketOneCoinChallenge res) {
		if (res != null && !res.IsError()) {

			// Defaults to 0 when nothing is stored, so the first response with a non-zero oid
			// counts as a new event.
			oid = PlayerPrefs.GetInt(LocalDataString.GetString(StringIndex.OCCID), 0);
			if (oid != res.m_ONECOIN_INFO.oid) {
				oid = res.m_ONECOIN_INFO.oid;
				PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCID), oid);
				// A new event clears the clear flag, the dungeon-open flag and the last open time
				// before they are reloaded below, so the reload starts fresh.
				PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCIsClearOneCoinChallenge), 0);
				PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCIsOpeningDungeon), 0);
				PlayerPrefs.DeleteKey(LocalDataString.GetString(StringIndex.OCCLastDungeonOpenTime));
				IsChangedOCCID = true;
			}

			int remainTime = res.m_ONECOIN_INFO.remain_time;

			// 입장권 갯수
			EntranceFee = res.m_ONECOIN_INFO.max_token;

			// 1코인 챌린지 정복하기 기간
			OCCDungeonDuration = res.m_ONECOIN_INFO.dungeon_period;

			// 1코인 챌린지 스테이지 gid 목록
			ParseOCCGids(res.m_ONECOIN_INFO.gids);

			// 1코인 챌린지 최종보상
			listOCCRewards.Clear();
			// Both maps are cleared before refilling, so a repeated response does not hit
			// duplicate keys in Dictionary.Add.
			listOCCMidRewards.Clear();
			AddOCCRewardList(listOCCRewards, res.m_ONECOIN_INFO.reward_kind_1, res.m_ONECOIN_INFO.reward_count_1);
			AddOCCRewardList(listOCCRewards, res.m_ONECOIN_INFO.reward_kind_2, res.m_ONECOIN_INFO.reward_count_2);
			AddOCCRewardList(listOCCRewards, res.m_ONECOIN_INFO.reward_kind_3, res.m_ONECOIN_INFO.reward_count_3);
			AddOCCRewardList(listOCCRewards, res.m_ONECOIN_INFO.reward_kind_4, res.m_ONECOIN_INFO.reward_count_4);
			AddOCCRewardList(listOCCMidRewards, res.m_ONECOIN_INFO.middle_reward_kind, res.m_ONECOIN_INFO.middle_reward_count);
			// 중간보상(중간보상 일시 숨김)
			if (res.m_ONECOIN_INFO.middle_reward_count == 0) {
				// Nothing in this class sets it back to true, so a later response that has a mid
				// reward does not turn mid rewards back on.
				isThereMidReward = false;
			}

			// Current level defaults to 1 and the token count to 0 when nothing is stored.
			currentLevel = PlayerPrefs.GetInt(LocalDataString.GetString(StringIndex.OCCCurrentLevel), 1);
			OCCToken = PlayerPrefs.GetInt(LocalDataString.GetString(StringIndex.OCCTokenCount), 0);
			EnterDungeon = PlayerPrefs.GetInt(LocalDataString.GetString(StringIndex.OCCEnterDungeon), 0) == 1 ? true : false;
			// For example, a stored open time of 1000 with a duration of 86400 gives a closing
			// time of 87400.
			OCCDungeonClosingTime = PlayerPrefs.GetInt(LocalDataString.GetString(StringIndex.OCCLastDungeonOpenTime), Utils.ConvertToTimestamp(DateTime.UtcNow)) + OCCDungeonDuration;
			// 1코인 관련 팝업예외처리
			DidAnyBoosterUse = PlayerPrefs.GetInt(LocalDataString.GetString(StringIndex.OCCDidAnyBoosterUse), 0) == 1 ? true : false;
			DIdUseRetryChance = PlayerPrefs.GetInt(LocalDataString.GetString(StringIndex.OCCDidUseRetryChance), 0) == 1 ? true : false;
			// TempBox
			AppEventManager.m_TempBox.ClearCountPerLevel = ParsePlayCountPerLevel(PlayerPrefs.GetString(LocalDataString.GetString(StringIndex.OCCClearCountPerDungeonLevel), "0,0,0,0,0"));
			AppEventManager.m_TempBox.FailCountPerLevel = ParsePlayCountPerLevel(PlayerPrefs.GetString(LocalDataString.GetString(StringIndex.OCCFailCountPerDungeonLevel), "0,0,0,0,0"));
			isClearOneCoinChallenge = PlayerPrefs.GetInt(LocalDataString.GetString(StringIndex.OCCIsClearOneCoinChallenge), 0) == 1 ? true : false;
			isOpeningDungeon = PlayerPrefs.GetInt(LocalDataString.GetString(StringIndex.OCCIsOpeningDungeon), 0) == 1 ? true : false;

			// The event opens only while server time remains and the player has not cleared it.
			// Otherwise it is closed only when the id changed, and an ended, unchanged event is
			// left as it is.
			if (remainTime > 0 && !isClearOneCoinChallenge) {		// 끝났다면 1코인 이벤트로 들어온 것.
				// This runs before OCCClosingTime is set, so an open dungeon that has already run
				// out can close before the event state is rebuilt.
				if (IsOpeningOCCDungeon() == true) {
					RefreshOCCDungeonRemainTime();
				}
				// Closing time is now plus the server remain_time; for example, 3600 left means
				// one hour from this response.
				OCCClosingTime = Utils.ConvertToTimestamp(DateTime.UtcNow) + remainTime;
				OpenOCCEvent();
			} else if (IsChangedOCCID) {
				CloseOCCEvent();
			}
		}
	}

	/// <summary>
	/// Splits on commas; an entry that does not parse becomes 0 because int.TryParse writes 0 on
	/// failure. For example, "a,7" gives [0,7].
	/// </summary>
	private void ParseOCCGids(string data) {
		String[] tmp = data.Split(',');

		this.OCCGids = new int[tmp.Length];
		for (int i = 0; i < tmp.Length; ++i) {
			int.TryParse(tmp[i], out OCCGids[i]);
		}
	}

	private void AddOCCRewardList(Dictionary<int, int> list, int kind, int count) {
		if (count > 0) {
			// Only positive counts are added; a kind already present in the map makes Add throw
			// ArgumentException.
			list.Add(kind, count);
		}
	}

	private void RefreshOCCRemainTime() {
		// When time runs out while the dungeon is open, the event stays on until the dungeon
		// itself closes.
		if (OCCClosingTime - Utils.ConvertToTimestamp(DateTime.UtcNow) <= 0 && !isOpeningDungeon) {
			CloseOCCEvent();
		}
	}

	private void RefreshOCCDungeonRemainTime() {
		// 1코인 챌린지가 진행중일때는 던전 종료시간을 넘어가면 실패처리
		// 진행중은 아닌데 던전 종료시간을 넘어가면 던전닫기
		if (OCCDungeonClosingTime - Utils.ConvertToTimestamp(DateTime.UtcNow) <= 0) {
			if (MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.OneCoinChallenge) {
				// 현재 1코인 챌린지에서 플레이 중인데 시간이 초과됨.
				// 플레이가 끝날 때 팝업이 뜰벼.
			} else {
				if ((MonoSingleton<SceneControlManager>.Instance.CurrentSceneType != SceneType.Game || !IsOCCLevel(MapData.main.gid))) {
					CloseDungeon();
				}
			}
		}
	}

	/// <summary>
	/// Resetting only on an id change lets a restart keep the player's token count and level within
	/// the same event.
	/// </summary>
	public void OpenOCCEvent() {
		OCCEventOnOff = true;

		if (IsChangedOCCID) {
			IsChangedOCCID = false;
			OCCResetLocalData();
			OCCResetLevel();
		}
	}

	/// <summary>
	/// The end popup is flagged only if the event was running and not cleared. The local data is
	/// reset, but the current level and the dungeon-open flag are not.
	/// </summary>
	public void CloseOCCEvent() {
		if (!isClearOneCoinChallenge && OCCEventOnOff) {
			IsOpeningPopupEventEnd = true;
		}
		OCCEventOnOff = false;
		OCCResetLocalData();
	}

	/// <summary>
	/// First entry fixes the dungeon closing time, stores the open time, shows the caution popup,
	/// zeros the dungeon counters and sends the open app event. Every call marks the dungeon open.
	/// </summary>
	public void OpenDungeon() {
		if (!EnterDungeon) {
			EnterDungeon = true;
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCEnterDungeon), EnterDungeon ? 1 : 0);

			OCCDungeonClosingTime = Utils.ConvertToTimestamp(DateTime.UtcNow) + OCCDungeonDuration;
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCLastDungeonOpenTime), Utils.ConvertToTimestamp(DateTime.UtcNow));

			MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupOneCoinChallengeCaution, true);	// 처음입장시 안내문 띄우기.
			// The pre-increment stores the new open count, so the first dungeon of an event saves
			// 1 after the reset to 0.
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCDungeonOpenCount),
				++AppEventManager.m_TempBox.DungeonOpenCount);
			AppEventManager.m_TempBox.DungeonLevelPlayCount = 0;
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCDungeonLevelPlayCount), AppEventManager.m_TempBox.DungeonLevelPlayCount);
			AppEventManager.m_TempBox.DungeonLevelFailCount = 0;
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCDungeonLevelFailCount), AppEventManager.m_TempBox.DungeonLevelFailCount);
			AppEventManager.m_TempBox.MidRewardCountInDungeon = 0;
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCMidRewardCountInDungeon), AppEventManager.m_TempBox.MidRewardCountInDungeon);
			AppEventManager.m_TempBox.MidRewardFailedCount = 0;
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCMidRewardFailedCount), AppEventManager.m_TempBox.MidRewardFailedCount);

			MonoSingleton<AppEventManager>.Instance.SendAppEventOneCoinWhenDungeonOpens();
		}

		isOpeningDungeon = true;
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCIsOpeningDungeon), isOpeningDungeon ? 1 : 0);
	}

	/// <summary>
	/// Closing the dungeon spends all tokens, clears entry and sends the player back to level 1;
	/// the end popup is flagged only if it was open.
	/// </summary>
	private void CloseDungeon() {
		if (isOpeningDungeon) {
			IsOpeningPopupEventEnd = true;
		}
		isOpeningDungeon = false;
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCIsOpeningDungeon), isOpeningDungeon ? 1 : 0);

		OCCToken = 0;
		EnterDungeon = false;
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCTokenCount), OCCToken);
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCEnterDungeon), EnterDungeon ? 1 : 0);
		
		OCCResetLevel();
	}

	public bool IsStartedOneCoinChallengeEvent() {
		return OCCEventOnOff;
	}
	public bool IsOpeningOCCDungeon() {
		return isOpeningDungeon;
	}

	public bool DoesClearOneCoinChallenge() {
		return isClearOneCoinChallenge;
	}
	/// <summary>
	/// 레벨은 1부터 MaxOCCLevelCount까지.
	/// </summary>
	public int GetOCCGid(int index) {
		// index is 1-based: 1 reads OCCGids[0]. Index 0 or one past the array length throws.
		return OCCGids[index - 1];
	}

	/// <summary>
	/// Inverse of GetOCCGid: it returns the 1-based level of a gid, or -1 when the gids are not
	/// loaded or the gid is not listed.
	/// </summary>
	public int GetOCCLevel(int gid) {
		if (OCCGids == null) {
			return -1;
		}

		for (int i = 0; i < OCCGids.Length; i++) {
			if (OCCGids[i] == gid) {
				return i + 1;
			}
		}

		return -1;
	}

	public int OCCGetCurrentLevel() {
		return this.currentLevel;
	}

	public void OCCIncreaseCurrentLevel() {
		this.currentLevel++;
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCCurrentLevel), this.currentLevel);
	}

	public void OCCResetLevel() {
		this.currentLevel = 1;
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCCurrentLevel), this.currentLevel);
	}

	/// <summary>
	/// Leaves currentLevel, isClearOneCoinChallenge and isOpeningDungeon untouched; callers reset
	/// those separately.
	/// </summary>
	private void OCCResetLocalData() {
		OCCToken = 0;
		EnterDungeon = false;
		AppEventManager.m_TempBox.DungeonOpenCount = 0;

		DidAnyBoosterUse = false;
		DIdUseRetryChance = false;
		AppEventManager.m_TempBox.ClearCountPerLevel = ParsePlayCountPerLevel("0,0,0,0,0");
		AppEventManager.m_TempBox.FailCountPerLevel = ParsePlayCountPerLevel("0,0,0,0,0");
		AppEventManager.m_TempBox.MidRewardCountInEvent = 0;

		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCTokenCount), OCCToken);
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCEnterDungeon), EnterDungeon ? 1 : 0);
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCDungeonOpenCount), AppEventManager.m_TempBox.DungeonOpenCount);

		// 1코인 관련 팝업예외처리
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCDidAnyBoosterUse), DidAnyBoosterUse ? 1 : 0);
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCDidUseRetryChance), DIdUseRetryChance ? 1 : 0);
		PlayerPrefs.SetString(LocalDataString.GetString(StringIndex.OCCClearCountPerDungeonLevel), MakeStringPlayCountPerLevel(AppEventManager.m_TempBox.ClearCountPerLevel));
		PlayerPrefs.SetString(LocalDataString.GetString(StringIndex.OCCFailCountPerDungeonLevel), MakeStringPlayCountPerLevel(AppEventManager.m_TempBox.FailCountPerLevel));
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCMidRewardCountInEvent), AppEventManager.m_TempBox.MidRewardCountInEvent);
	}

	public bool CanICollectToken() {
		if (!IsStartedOneCoinChallengeEvent()) {		// 이벤트기간 아니면 입장권 획득 불가능
			return false;
		}

		if (DoesClearOneCoinChallenge()) {				// 1코인 끝나면 불가능
			return false;
		}

		if (OCCToken >= EntranceFee) {					// 이미 입장권 만개면 불가능
			return false;
		}

		// Unity's bool conversion of GameMain.main is false for a missing or destroyed object, so
		// the result check only applies during a game.
		if (GameMain.main && GameMain.main.isGameResult) {// 리절트 띄우고 나서 token 올 수 있지
			return false;
		}

		return true;
	}

	public bool CanIEnterDungoen() {
		// Entry needs a full set of tokens, a running event and an uncleared challenge.
		return (OCCToken >= EntranceFee && IsStartedOneCoinChallengeEvent() && !DoesClearOneCoinChallenge()) ? true : false;
	}

	public void IncreaseOCCToken() {
		if(CanICollectToken() == false) {
			return;
		}
		var oldToken = OCCToken;
		// The cap is a second guard, since CanICollectToken already refuses at the fee.
		OCCToken = Mathf.Min(OCCToken + 1, EntranceFee);
		if (OCCToken == 1) {
			AppEventManager.m_TempBox.FirstGetTokenTime = Utils.ConvertToTimestamp(DateTime.UtcNow);
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCFirstGetTokenTime), AppEventManager.m_TempBox.FirstGetTokenTime);
			AppEventManager.m_TempBox.TokenCountSwitch = true;
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCTokenCountSwitch), AppEventManager.m_TempBox.TokenCountSwitch ? 1 : 0);
		}

		// Checking the old value makes the full alarm fire once: with a fee of 30, going from 29
		// to 30 sets it, and later calls are refused earlier.
		if (oldToken < EntranceFee && OCCToken == EntranceFee) {
			AlarmFinishGettingToken = true;
			AppEventManager.m_TempBox.CompleteToGetToken = true;
			AppEventManager.m_TempBox.TokenCountSwitch = false;
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCTokenCountSwitch), AppEventManager.m_TempBox.TokenCountSwitch ? 1 : 0);
		}

		// The banner is shown and the per-level count rises for every accepted token.
		BannerGettingToken bannerGettingToken = MonoSingleton<BannerManager>.Instance.Open(BannerType.GettingToken) as BannerGettingToken;
		bannerGettingToken.SetData(OCCToken);
		AppEventManager.m_TempBox.GetTokenCountInLevel++;
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCTokenCount), OCCToken);
	}

	public void CheatOCCToken() {
	}

	public int GetOCCTokenCount() {
		return OCCToken;
	}

	/// <summary>
	/// Levels above the current one are locked: with currentLevel 2, index 2 is open and index 3 is
	/// locked.
	/// </summary>
	public bool IsLockedLevel(int index) {
		if (this.currentLevel >= index) {
			return false;
		} else {
			return true;
		}
	}

	/// <summary>
	/// forceQuit only records the failure and resets the level, with no popup. Otherwise an
	/// eligible player is offered a retry ad, and the fail popup appears unless the ad completed.
	/// The static completion flag is cleared afterwards.
	/// </summary>
	public void OCCFailProcess(int level, bool forceQuit = false) {
		if (forceQuit) {
			ResetLevelAndFailCount(level);
			return;
		}
		if (CheckConditionToRetryAd()) {
			MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupVideoOneCoin, true, () => {
				if (!PopupVideoOneCoin.isAdCompleted) {
					OpenOCCFailPopup(level);
				}
				PopupVideoOneCoin.isAdCompleted = false;
			});


		} else {
			OpenOCCFailPopup(level);
		}
	}

	private void OpenOCCFailPopup(int level) {
		bool isCloseDungeon = false;
		// An expired dungeon is closed before the popup opens, and the popup is told about it.
		if (OCCDungeonClosingTime - Utils.ConvertToTimestamp(DateTime.UtcNow) <= 0) {
			isCloseDungeon = true;
			CloseDungeon();
		}

		PopupOneCoinChallengeFail popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupOneCoinChallengeFail) as PopupOneCoinChallengeFail;
		if (popup) {
			popup.SetPopup(isCloseDungeon);
		}
		ResetLevelAndFailCount(level);
	}

	/// <summary>
	/// level is a gid; its 1-based position picks the count slot. The mid-reward fail count rises
	/// for levels up to the server mid-reward level, and the player always returns to level 1.
	/// </summary>
	private void ResetLevelAndFailCount(int level) {
		if (GetOCCLevel(level) != -1) {
			AppEventManager.m_TempBox.FailCountPerLevel[GetOCCLevel(level) - 1]++;
			PlayerPrefs.SetString(LocalDataString.GetString(StringIndex.OCCFailCountPerDungeonLevel),
				MakeStringPlayCountPerLevel(AppEventManager.m_TempBox.FailCountPerLevel));
		}
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCDungeonLevelFailCount),
			++AppEventManager.m_TempBox.DungeonLevelFailCount);
		if (isThereMidReward && GetOCCLevel(level) <= ServerDataTable.Instance.OCCMidRewardLevel) {
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCMidRewardFailedCount),
				++AppEventManager.m_TempBox.MidRewardFailedCount);
		}

		// 실패하면 1단계로 초기화
		OCCResetLevel();
	}

	public void OCCSuccessProcess(int level) {
		if (GetOCCLevel(level) != -1) {
			AppEventManager.m_TempBox.ClearCountPerLevel[GetOCCLevel(level) - 1]++;
			PlayerPrefs.SetString(LocalDataString.GetString(StringIndex.OCCClearCountPerDungeonLevel),
				MakeStringPlayCountPerLevel(AppEventManager.m_TempBox.ClearCountPerLevel));
		}

		// The check uses the level just cleared, before OCCIncreaseCurrentLevel, so clearing the
		// mid-reward level itself grants the mid reward.
		if (isThereMidReward && OCCGetCurrentLevel() == ServerDataTable.Instance.OCCMidRewardLevel) {
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCMidRewardCountInDungeon),
				++AppEventManager.m_TempBox.MidRewardCountInDungeon);
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCMidRewardCountInEvent),
				++AppEventManager.m_TempBox.MidRewardCountInEvent);
			MonoSingleton<AppEventManager>.Instance.SendAppEventOneCoinGetMidReward();
			AppEventManager.m_TempBox.MidRewardFailedCount = 0;
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCMidRewardFailedCount), AppEventManager.m_TempBox.MidRewardFailedCount);
			IsOpeningPopupRewardMid = true;
			OCCRewardItems(listOCCMidRewards);
		}

		// 최종스테이지일 때 보상
		if (OCCGetCurrentLevel() == MaxOCCLevelCount) {
			OCCRewardItems(listOCCRewards);
			// The clear flag is set before CloseOCCEvent so that call does not raise the event-end
			// popup.
			isClearOneCoinChallenge = true;
			PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCIsClearOneCoinChallenge), isClearOneCoinChallenge ? 1 : 0);
			CloseOCCEvent();
			IsOpeningPopupRewardFinal = true;
			MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.Lobby,
				SceneChangeEffect.Color, default(Color));
		} else {
			// Otherwise the next level is unlocked and the challenge scene is reloaded.
			OCCIncreaseCurrentLevel();
			MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.OneCoinChallenge,
				SceneChangeEffect.LoadingTip, default(Color));
		}
	}

	/// <summary>
	/// Takes a map gid and checks its game type, not its position in OCCGids.
	/// </summary>
	public bool IsOCCLevel(int level) {
		return MapData.GetMapGameTypeByGid(level) == MapGameType.OneCoinClear;
	}

	public bool CheckDoesOpenStartPopupByForce() {
		if (DoesOpenPopupByForce) {
			DoesOpenPopupByForce = false;
			return true;
		}
		return false;
	}

	public void SetOpenPopupByForce() {
		DoesOpenPopupByForce = true;
	}

	/// <summary>
	/// Floored at 0, so expired times read as 0 rather than negative; the next method works the
	/// same way.
	/// </summary>
	public int GetOCCRemainTime() {
		return Mathf.Max(0, OCCClosingTime - Utils.ConvertToTimestamp(DateTime.UtcNow));
	}

	public int GetOCCDungeonRemainTime() {
		return Mathf.Max(0, OCCDungeonClosingTime - Utils.ConvertToTimestamp(DateTime.UtcNow));
	}

	/// <summary>
	/// Each reward kind key is cast to a server item index and granted with its count.
	/// </summary>
	public void OCCRewardItems(Dictionary<int, int> list) {
		foreach (var e in list.Keys) {
			MonoSingleton<PlayerDataManager>.Instance.RewardServerItem((ServerItemIndex)e, list[e], AppEventManager.ItemEarnedBy.OneCoin, -1);
		}
	}
	/// <summary>
	/// The retry ad is offered only from level 4 up, to a paying user who used a booster and has
	/// not yet used the retry.
	/// </summary>
	public bool CheckConditionToRetryAd() {
		if (currentLevel >= 4 && MonoSingleton<PlayerDataManager>.Instance.IsPayUser()
			&& DidAnyBoosterUse && !DIdUseRetryChance) {
			return true;
		}
		return false;
	}

	public void CheckUsingBooster() {
		DidAnyBoosterUse = true;
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCDidAnyBoosterUse), DidAnyBoosterUse ? 1 : 0);
	}

	public void MarkUsedRetryChance() {
		DIdUseRetryChance = true;
		PlayerPrefs.SetInt(LocalDataString.GetString(StringIndex.OCCDidUseRetryChance), DIdUseRetryChance ? 1 : 0);
	}

	/// <summary>
	/// For example, "2,0,1" gives [2,0,1]; entries that do not parse become 0.
	/// </summary>
	public int[] ParsePlayCountPerLevel(string str) {
		string[] tmp = str.Split(',');
		int[] datas = new int[tmp.Length];

		for (int i = 0; i < tmp.Length; ++i) {
			int.TryParse(tmp[i], out datas[i]);
		}
		return datas;
	}

	/// <summary>
	/// Inverse of ParsePlayCountPerLevel: [2,0,1] gives "2,0,1", and an empty array gives an empty
	/// string.
	/// </summary>
	public string MakeStringPlayCountPerLevel(int[] datas) {
		StringBuilder data = new StringBuilder();
		for (int i = 0; i < datas.Length; ++i) {
			data.Append(datas[i]);
			if (i < datas.Length - 1) {
				data.Append(",");
			}
		}
		return data.ToString();
	}
	#endregion

	#region CoinSale
	public void NetworkCoinSaleInfo() {
		// No request is sent once a sale has been flagged; nothing in this class clears the flag.
		if (!isOnCoinSale) {
			NetRequestCoinSale.Request(WaitNetworkCoinSaleInfo);
		}
	}

	private void WaitNetworkCoinSaleInfo(ResPacketCoinSale res) {
		if (res != null && !res.IsError() && res.m_COIN_SALE != null) {
			int remainTime = res.m_COIN_SALE.remain_time;
			if (remainTime > 0) {
				PacketDataCoinSale data = res.m_COIN_SALE;
				// The lists are appended to without clearing, so each accepted response adds five
				// entries to each.
				ListCoinSalePrice.Add(data.coin_1);
				ListCoinSalePrice.Add(data.coin_2);
				ListCoinSalePrice.Add(data.coin_3);
				ListCoinSalePrice.Add(data.coin_4);
				ListCoinSalePrice.Add(data.coin_5);

				ListCoinSaleRate.Add(data.rate_1);
				ListCoinSaleRate.Add(data.rate_2);
				ListCoinSaleRate.Add(data.rate_3);
				ListCoinSaleRate.Add(data.rate_4);
				ListCoinSaleRate.Add(data.rate_5);

				isOnCoinSale = true;
				CoinSaleEndTime = Utils.ConvertToTimestamp(DateTime.UtcNow) + remainTime;
			}
		}
		// The shop tag is refreshed even when the response failed or carried no sale.
		MonoSingleton<UIManager>.Instance.UpdateCoinShopTag();
	}

	public bool IsEnableCoinSale() {
		// The sale counts as enabled only while it is flagged, unexpired, and the player has at
		// least one payment.
		return isOnCoinSale &&
			CoinSaleEndTime > Utils.ConvertToTimestamp(DateTime.UtcNow) &&
			MonoSingleton<PlayerDataManager>.Instance.myInfo.pay_cnt > 0;
	}

	/// <summary>
	/// Returns the largest rate, or 0 when the list is empty or no rate is positive.
	/// </summary>
	public int GetTheHighestRate() {
		int max = 0;
		foreach (int i in ListCoinSaleRate) {
			if (max < i) {
				max = i;
			}
		}
		return max;
	}
	#endregion
}

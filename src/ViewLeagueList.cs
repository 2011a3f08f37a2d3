/*
 * Shows a per-level leaderboard, plus one side panel chosen by the player's state, inside a popup.
 * SetLevel runs first. It stores the level that every later lookup uses and picks the
 * level-rating, friend-permission, guest-ad or guest-login panel. Ranking data arrives through
 * recvRankingData, or through CreateItemsWhenDoNotWorkNetwork when there is none. Both clear
 * listItem, add three fixed dummy friends, sort by score and call CreateItems. CreateItems fills
 * at most 12 row objects and hands the total count to the scroll rect, which refills recycled rows
 * through GetReplaceObject.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Dorteria.UnityEngine.UI.Ext;

public class ViewLeagueList : MonoBehaviour, IEventDynamicScrollRect
{
	/// <summary>
	/// Rebuilt on every ranking load and always kept sorted by descending score; the scroll rect's
	/// row index is the position in this list.
	/// </summary>
	private readonly List<PacketDataRankInfo> listItem = new List<PacketDataRankInfo>();
	public DynamicScrollRect dynamicScrollRect;
	public float ItemSize;
	public float ItemSpacing;
	public GameObject PrefabItemsLeagueName;
	public GameObject friendPermissionUI;
	public GameObject guestLoginUI;		// 게스트일 경우
	public GameObject guestAdsUI;		// 게스트 보상 광고 있을 경우
	public Image guestAdsImage;			// 보상 이미지
	public Text guestAdsCountText;		// 보상 갯수
	public Text guestAdsDescText;		// 보상 설명
	public GameObject levelRatingUI;
	public GameObject levelRatingSubResultUI;
	public GameObject levelRatingSubMainUI;
	public GameObject hardLevelFrame;
	public Text textLevelRatingResult;		// 평가 감사합니다 라는 문구 셋팅하려고..
	private GameObject objLoading;
	/// <summary>
	/// Set only by SetLevel and read by every lookup that follows, so SetLevel must be called
	/// before the list is built.
	/// </summary>
	int level;
	public PopupGameStart popupGameStart;
	/// <summary>
	/// Static, so it is shared by all instances; only the value 1 lets the guest ad panel appear.
	/// </summary>
	public static int ranValForGuestBonus = 0; // 게스트 광고 확인값
	public static bool isVideoGuestBonusOpened = false;	// 게스트 보상 광고 열렸는지
	/// <summary>
	/// Set to true by an answer, so OnDisable can report whether the open rating panel was
	/// answered.
	/// </summary>
	bool isAnsweredLevelRating = false;
	/// <summary>
	/// CreateItems casts the player's list index into this field's type, so it holds -1 when the
	/// player is absent. Indexes of 7 or more fall outside the named values.
	/// </summary>
	public enum LeagueNameType
	{
		Rookie = 0,
		Bronze,
		Silver,
		Gold,
		Sapphire,
		Emerald,
		Diamond,
		MAX,
	}	
	public LeagueNameType curLeagueNameType;
	public static ServerItemIndex guestBonusType;

	// For DynamicScrollRectController Delegate
	public GameObject GetReplaceObject(GameObject replaceObj, int index)
	{
		// A recycled row may still be waiting on a profile picture for its previous entry;
		// cancelling keeps that image off the row's new entry.
		RawImage img = replaceObj.GetComponentInChildren<RawImage>();
		if(img)
		{
			MonoSingleton<FacebookManager>.Instance.CancelReserveDownloadProfileImage(img);
		}

		string name = null;
		// Rows with no Facebook name, such as the dummy friends with null uid, are named by score
		// through FindNameDummyFriends.
		if(MonoSingleton<PlayerDataManager>.Instance.GetFacebookName(listItem[index].uid) != null)
		{
			name = MonoSingleton<PlayerDataManager>.Instance.GetFacebookName(listItem[index].uid);
		}
		else
		{
			name = this.FindNameDummyFriends(listItem[index].score);
		}

		// curLeagueNameType holds the player's index, so this labels the player's own row; with -1
		// no row matches.
		if (index == (int)curLeagueNameType)
		{
			name = "HERE";
		}
		// Ranks shown to the user start at 1, so list index 0 becomes rank 1.
		replaceObj.GetComponent<ItemsLeagueName>().SetItem(index + 1, listItem[index].uid, name, listItem[index].score);

		return replaceObj;
	}

	void OnEnable() {
	}
	void OnDisable() {
		// Logs only when the rating panel is still visible as the popup closes, reporting whether
		// it was answered.
		if (levelRatingUI != null && levelRatingUI.activeSelf) {
			// 랭킹 팝업 닫을때 레벨 평가하기 팝업 열려 있었다면(질문에 대답한 유저들만) 답변 여부 로그 쏜다.
			MonoSingleton<AppEventManager>.Instance.SendAppEventLevelRatingConversionRate(level, isAnsweredLevelRating, MonoSingleton<PlayerDataManager>.Instance.GetLevelStarPoint(level));
		}
	}
	/// <summary>
	/// Clears every side panel so SetLevel can turn on exactly one, or none when a logged-in user
	/// already has the friends permission.
	/// </summary>
	private void DeactiveAllUI() {
		if (levelRatingUI != null) {
			levelRatingUI.SetActive(false);
		}
		friendPermissionUI.SetActive(false);
		guestLoginUI.SetActive(false);
		if(guestAdsUI != null) {
			guestAdsUI.SetActive(false);
		}
	}
	public void SetLevel(int gid, bool isClear = false)
	{
		this.level = gid;
		this.hardLevelFrame.SetActive(MapData.IsHardLevel(this.level));

		DeactiveAllUI();

		// The rating panel has top priority. It needs a clear, the next level to be CurrentLevelNo
		// (so the newest level was just beaten) and the server option for this level; otherwise
		// the Facebook and guest checks run.
		if (levelRatingUI != null && MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo == level + 1
			&& isClear && MonoSingleton<ServerDataTable>.Instance.m_RealTimeOptionData.AskLevelRating(level)) {
			// 레벨 평가하기 팝업 오픈.
			isAnsweredLevelRating = false;
			levelRatingUI.SetActive(true);
			levelRatingSubMainUI.SetActive(true);
			levelRatingSubResultUI.SetActive(false);
		}
		else if (MonoSingleton<FacebookManager>.Instance.IsLogin && !MonoSingleton<FacebookManager>.Instance.Permission_User_Friends)
		{
			friendPermissionUI.SetActive(true);
		}
		else if (! MonoSingleton<FacebookManager>.Instance.IsLogin)
		{
			// 게스트 일때 보상 광고 있으면 광고 UI 틀어주고 없으면 로그인 UI 틀어줌.
			if (MonoSingleton<AdNetworkManager>.Instance.dicServerOptionData.ContainsKey(AdRewardType.GuestBonus) &&
				MonoSingleton<AdNetworkManager>.Instance.dicServerOptionData[AdRewardType.GuestBonus].IsEnableAd()
				&& !ViewLeagueList.isVideoGuestBonusOpened
				&& guestAdsUI != null && ViewLeagueList.ranValForGuestBonus == 1	// 광고 상태이면서 유저값이 광고 대상이면 
				&& MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo > MonoSingleton<ServerDataTable>.Instance.guestBonusStartLevel) {	// 도전하는 레벨이 광고 가능 레벨 이상이어야 한다.
				guestBonusType = ServerItemIndex.BuffRainbowBomb;
				// 보상 이미지
				if (guestAdsImage != null) {
					guestAdsImage.sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite(guestBonusType);
				}
				// 수량
				int guestBonusRewardMins = MonoSingleton<ServerDataTable>.Instance.guestBonusRewardMins;
				if (guestAdsCountText != null) {
					// The server value is a number of minutes, so 30 shows as "30:00".
					guestAdsCountText.text = guestBonusRewardMins + ":00";
				}
				// 설명받아와서 셋팅.
				if(guestAdsDescText != null) {
					guestAdsDescText.text = MonoSingleton<ServerDataTable>.Instance.GetLangValueParam("UI_LvStartPopup_GuestAdsDesc", 0, 0, 0, 0, 0, 0, null, null, null, guestBonusRewardMins.ToString(), 0, 0, 0);
				}
				if (guestAdsUI != null) {
					guestAdsUI.SetActive(true);
				}
			}
			else {
				guestLoginUI.SetActive(true);
			}
		}
	}
	public void StartLoadingAnimation(bool isListHorizontal)
	{
		// The spinner is created once and then only re-shown; the list's orientation sets its
		// one-time placement.
		if (objLoading == null)
		{
			objLoading = Instantiate(MonoSingleton<UIManager>.Instance.PrefabLoadingAnimation);
			objLoading.transform.SetParent(transform, false);

			if (isListHorizontal)
			{
				objLoading.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
				objLoading.transform.localPosition = new Vector3(-66f, 61f, 0f);
			}
			else
			{
				objLoading.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
				objLoading.transform.localPosition = new Vector3(340f, 22f, 0f);
			}
		}
		else
			objLoading.SetActive(true);
	}
	/// <summary>
	/// The extra inner block has no effect on scope here.
	/// </summary>
	public void recvRankingData(ResPacketGameRank res) {
		{
			// Clear Previous ListItem
			listItem.Clear ();

			// Loading Animation Deactivate
			if (objLoading) {
				objLoading.SetActive (false);
			}

			if (res != null && res.m_GAME_RANK != null && res.m_GAME_RANK.rank != null) {
				for (int i = 0; i < res.m_GAME_RANK.rank.Count; i++) {
					// Entries with a score of zero or less are dropped, so players without a
					// result don't appear.
					if (res.m_GAME_RANK.rank [i].score > 0) {
						PacketDataRankInfo data = new PacketDataRankInfo ();
						data.uid = res.m_GAME_RANK.rank [i].uid;
						data.score = res.m_GAME_RANK.rank [i].score;
						listItem.Add (data);
					}
				}

				AddListDummyFriends ();

				//	Sort by score
				listItem.Sort (this.CompareScore);

				CreateItems ();
			} else {
				// A null response or a missing rank list falls back to the local list, as if the
				// network were down.
				CreateItemsWhenDoNotWorkNetwork ();
			}
		}
	}
	public void CreateItemsWhenDoNotWorkNetwork()
	{
		// Clear Previous ListItem
		this.listItem.Clear ();

		// Loading Animation Deactivate
		if (objLoading) {
			objLoading.SetActive(false);
		}

		// Only a level the player has actually played adds the player's own best score. Otherwise
		// only the three dummy friends are listed.
		if (MonoSingleton<PlayerDataManager>.Instance.dicPlayedLevelInfo.ContainsKey(level)) {
			PacketDataRankInfo data = new PacketDataRankInfo();
			data.uid = MonoSingleton<PlayerDataManager>.Instance.FbID;
			data.score = MonoSingleton<PlayerDataManager>.Instance.dicPlayedLevelInfo[level].best_score;
			this.listItem.Add(data);
		}

		AddListDummyFriends ();

		//	Sort by score
		listItem.Sort (this.CompareScore);

		CreateItems ();
	}
	private void CreateItems()
	{
		RemoveItemList();

		// FbID may be null or empty for a guest. The uid null check stops dummy friends from
		// matching in that case.
		curLeagueNameType = (LeagueNameType)listItem.FindIndex(x => x.uid != null && x.uid == MonoSingleton<PlayerDataManager>.Instance.FbID);

		List<GameObject> listObject = new List<GameObject>();
		// At most 12 row objects are built up front. Init still gets the full count, and rows
		// beyond the first are filled through GetReplaceObject as they are reused.
		for (int i = 0; i < Mathf.Min(12, listItem.Count); i++)
		{
			GameObject itemObj = Instantiate(PrefabItemsLeagueName);
			itemObj.transform.SetParent(this.dynamicScrollRect.content.transform, false);
			listObject.Add(GetReplaceObject(itemObj, i));
		}
		this.dynamicScrollRect.Init(this, listObject, listItem.Count, this.ItemSize, this.ItemSpacing);
	}
	public void OnPressButtonGetFriendPermission()
	{
		SoundSFX.Play(SFXIndex.ButtonClick);
		
		// Each button handler stops here when offline and shows the connection-lost popup instead
		// of calling Facebook.
		if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.Offline)
		{
			MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
			return;
		}
		
		popupGameStart.OnEventClose();
		MonoSingleton<UIManager>.Instance.ShowLoading();

		// 페북 유저 친구 친구 권한 요청
		
		AppEventManager.GetPermissionAccessedBy accessFrom = AppEventManager.GetPermissionAccessedBy.ETC;
		
		// The popup's current mode decides which source is logged; any other mode stays ETC.
		if (popupGameStart.m_Type == PopupGameStart.PoupGameStartType.GameStart)
		{
			// 게임 시작전
			accessFrom = AppEventManager.GetPermissionAccessedBy.LeaderBoard_GameStart;
		}
		else if (popupGameStart.m_Type == PopupGameStart.PoupGameStartType.GameRetry || popupGameStart.m_Type == PopupGameStart.PoupGameStartType.GameResult)
		{
			// 게임 결과 창
			accessFrom = AppEventManager.GetPermissionAccessedBy.LeaderBoard_GameEnd;
		}
		
		MonoSingleton<FacebookManager>.Instance.GetPermission_UserFriends(accessFrom);
	}
	public void OnPressButtonLogin()
	{
		SoundSFX.Play(SFXIndex.ButtonClick);
		
		if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.Offline)
		{
			MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
			return;
		}
		
		// 게임시작 팝업 핸들러에서 닫아준다.
		MonoSingleton<UIManager>.Instance.ShowLoading();
		// 게임시작 팝업에서 페북로그인 한다.
		// SelectStageManager에서 침입가능 구역에서 실행여부 체크
		
		AppEventManager.FacebookLoginFromWhere accessFrom = AppEventManager.FacebookLoginFromWhere.ETC;
		
		if (popupGameStart.m_Type == PopupGameStart.PoupGameStartType.GameStart)
		{
			// 게임 시작전
			accessFrom = AppEventManager.FacebookLoginFromWhere.Leader_Board__x__Game_Start_Popup;
		}
		else if (popupGameStart.m_Type == PopupGameStart.PoupGameStartType.GameRetry || popupGameStart.m_Type == PopupGameStart.PoupGameStartType.GameResult)
		{
			// 게임 결과 창
			accessFrom = AppEventManager.FacebookLoginFromWhere.Leader_Board__x__Game_Result_Popup;
		}
		
		MonoSingleton<PlayerDataManager>.Instance.lastPlayedLevel = -1; // 레벨 다시 체크하도록 강제로 셋팅해준다.
		MonoSingleton<FacebookManager>.Instance.CallFBLogin (accessFrom);
	}
	public void OnPressButtonInvite() {
		SoundSFX.Play(SFXIndex.ButtonClick);
		
		if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.Offline)
		{
			MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
			return;
		}
		
		// Guest Mode Exception
		if (MonoSingleton<PopupManager>.Instance.CurrentPopupType == PopupType.PopupInviteFriends)
		{
			return;
		}
		MonoSingleton<FacebookManager>.Instance.OpenAPIInvitableFriendsList(AppEventManager.InvitePopupAccessedBy.Ranking_UI);
	}
	private void AddListDummyFriends ()
	{
		// Indexes 0 to 2 always return an entry, so every load adds exactly three dummy friends.
		for (int i = 0; i < 3; i++)
		{
			if (this.GetInfoDummyFriends(i) != null)
			{
				this.listItem.Add(this.GetInfoDummyFriends(i));
			}
		}
	}
	/// <summary>
	/// Returns a new entry with a null uid and a fixed score for index 0, 1 or 2, and null for any
	/// other index.
	/// </summary>
	private PacketDataRankInfo GetInfoDummyFriends(int dummyFriendsIndex)
	{
		PacketDataRankInfo dummyFriends = new PacketDataRankInfo();

		switch (dummyFriendsIndex)
		{
			case 0:
				dummyFriends.uid = null;
				dummyFriends.score = 10000;
				return dummyFriends;
			case 1:
				dummyFriends.uid = null;
				dummyFriends.score = 5000;
				return dummyFriends;
			case 2:
				dummyFriends.uid = null;
				dummyFriends.score = 1000;
				return dummyFriends;
		}

		return null;
	}
	private string FindNameDummyFriends (int score)
	{
		// Matches the scores set in GetInfoDummyFriends, so a row with no Facebook name is named
		// by its score.
		switch (score)
		{
			case 10000:
				return "Pete";
			case 5000:
				return "Andrew";
			case 1000:
				return "Oris";	
		}
		return null;
	}
	public void RemoveItemList()
	{
		this.dynamicScrollRect.RemoveAllListObjects();
	}
	/// <summary>
	/// Merges the player's stored best score into the current list and rebuilds the rows. It
	/// returns early when the level was never played or there is no FbID.
	/// </summary>
	public void SortRankingIncludePlayer()
	{
		if (!MonoSingleton<PlayerDataManager>.Instance.dicPlayedLevelInfo.ContainsKey(level))
		{
			return;
		}
		
		if (MonoSingleton<PlayerDataManager>.Instance.FbID == string.Empty || MonoSingleton<PlayerDataManager>.Instance.FbID == null)
		{
			return;
		}
		
		PacketDataRankInfo playerTempRankInfo = new PacketDataRankInfo();		
		playerTempRankInfo.uid = MonoSingleton<PlayerDataManager>.Instance.FbID;
		playerTempRankInfo.score = MonoSingleton<PlayerDataManager>.Instance.dicPlayedLevelInfo[level].best_score;
		
		bool isFindedPlayer = false;
		for (int i = 0; i < listItem.Count; i++)
		{
			// Every entry with the player's uid is raised to the best score if lower; lowering
			// never happens.
			if (listItem[i].uid == playerTempRankInfo.uid)
			{
				isFindedPlayer = true;
				
				if (listItem[i].score < playerTempRankInfo.score)
				{
					listItem[i].score = playerTempRankInfo.score;
				}
			}
		}
		
		if (!isFindedPlayer)
		{
			listItem.Add(playerTempRankInfo);
		}
		
		if (this.listItem.Count > 0)
		{
			this.listItem.Sort(this.CompareScore);
		}
		
		// The rows are rebuilt directly here, and curLeagueNameType is left as CreateItems last
		// set it.
		RemoveItemList();
		
		List<GameObject> listObject = new List<GameObject>();
		for (int i = 0; i < Mathf.Min(12, listItem.Count); i++)
		{
			GameObject itemObj = Instantiate(PrefabItemsLeagueName);
			itemObj.transform.SetParent(this.dynamicScrollRect.content.transform, false);

			string name = null;
			if(MonoSingleton<PlayerDataManager>.Instance.GetFacebookName(listItem[i].uid) != null)
			{
				name = MonoSingleton<PlayerDataManager>.Instance.GetFacebookName(listItem[i].uid);
			}
			else
			{
				name = this.FindNameDummyFriends(listItem[i].score);
			}
			
			itemObj.GetComponent<ItemsLeagueName>().SetItem(i + 1, listItem[i].uid, name, listItem[i].score);
			
			listObject.Add(itemObj);
		}
		
		this.dynamicScrollRect.Init(this, listObject, this.listItem.Count, this.ItemSize, this.ItemSpacing);
	}

	public string IsRankUpInCurrentLevel()	// 현재 레벨에서 랭킹업 하게 되는지 체크, 한사람이라도 업하게 되면 리턴하자 스코어 동률이 존재할 수 있으니 그렇게 고려하자, 리턴하는 uid는 rankup한 사람
	{
		if (!MonoSingleton<PlayerDataManager>.Instance.dicPlayedLevelInfo.ContainsKey(level))
		{
			return null;
		}
		
		if (MonoSingleton<PlayerDataManager>.Instance.FbID == string.Empty || MonoSingleton<PlayerDataManager>.Instance.FbID == null)
		{
			return null;
		}
		
		PacketDataRankInfo playerTempRankInfo = new PacketDataRankInfo();		
		playerTempRankInfo.uid = MonoSingleton<PlayerDataManager>.Instance.FbID;
		playerTempRankInfo.score = MonoSingleton<PlayerDataManager>.Instance.dicPlayedLevelInfo[level].best_score;
		
		int playPlayerIndex = -1;
		// Records the player's position before sorting. The loop stops early only once a score is
		// raised, otherwise it keeps the last match.
		for (int i = 0; i < listItem.Count; i++)
		{	
			if (listItem[i].uid == playerTempRankInfo.uid)
			{
				playPlayerIndex = i;
				
				if (listItem[i].score < playerTempRankInfo.score)
				{
					listItem[i].score = playerTempRankInfo.score;
					break;
				}
			}
		}

		if(playPlayerIndex == -1)
		{
			return null;
		}
		// Leaves listItem changed in score and order but does not rebuild the rows.
		if (this.listItem.Count > 0)
		{
			// List.Sort is not stable, so entries with equal scores may end up in any order.
			this.listItem.Sort(this.CompareScore);
		}
		for (int i = 0; i < listItem.Count; i++)
		{	
			if (listItem[i].uid == playerTempRankInfo.uid)
			{
				// A smaller index after sorting means the player moved up. Since i is below the
				// old index, i+1 is always a valid index and names the entry just overtaken.
				// Example: [A 900, P 500, B 300] with a best score of 950 becomes [P 950, A 900, B
				// 300], which returns A. A dummy friend returns its null uid.
				if(playPlayerIndex > i)
				{
					return listItem[i+1].uid;
				}
				else
				{
					return null;
				}
			}
		}
		return null;
	}
	private int CompareScore(PacketDataRankInfo x, PacketDataRankInfo y)
	{
		// Negating the ascending comparison sorts highest scores first; for example, 900 is placed
		// before 300.
		return -x.score.CompareTo(y.score);
	}
	public void OnPressLevelRatingYesOrNo(bool yes) {
		// Marks the question answered before anything else, so the close log in OnDisable reports
		// an answer.
		isAnsweredLevelRating = true;
		levelRatingSubMainUI.SetActive(false);
		levelRatingSubResultUI.SetActive(true);
		// An empty Facebook name is treated as a guest and gets the message without a name.
		if (string.IsNullOrEmpty(FacebookManager.FBName)) {
			// 게스트이면 이자식.
			textLevelRatingResult.text = MonoSingleton<ServerDataTable>.Instance.GetLangValue("Popup_LevelRating_ThanksGuest");
		}
		else {
			textLevelRatingResult.text = MonoSingleton<ServerDataTable>.Instance.GetLangValueParam("Popup_LevelRating_ThanksLogIn", 0, 0, 0, 0, 0, 0, FacebookManager.FBName, null, null);
		}

		MonoSingleton<AppEventManager>.Instance.SendAppEventLevelRatingAnswer(level, yes, MonoSingleton<PlayerDataManager>.Instance.GetLevelStarPoint(level));
	}
}

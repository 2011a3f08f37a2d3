/*
 * Fills one row of the lobby friend ranking and handles sending a life to that user. SetItem
 * resets the row, picks the rank frame and marks friends who already received a life. It also
 * queues a profile picture download. OnPressSendLifeButton issues the gift request, and its
 * callback updates both the row and the cached friend info.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemsLobbyRanking : MonoBehaviour {
	public GameObject buttonSend;
	private Texture defaultProfile;
	public RawImage imageProfile;
	public GameObject Img_Check;
	[HideInInspector]
	public int ranking;
	public Text starPoint;
	public Text TextName;
	public Text TextRankNo;
	[HideInInspector]
	public string uid;
	public GameObject[] ObjsUserProfileFrame = new GameObject[4];

	private void Awake() {
		// The texture assigned in the editor is kept as the fallback that every SetItem restores.
		defaultProfile = imageProfile.texture;
	}

	public void SetItem(int rank, string userID, string name, int star_point) {
		ranking = rank;

		// Reset first because SetItem can fill the same row again for another user.
		imageProfile.texture = defaultProfile;
		buttonSend.SetActive(true);
		Img_Check.SetActive(false);

		uid = userID;
		TextRankNo.text = rank.ToString();

		// Ranks 1 to 3 show the frame at their own index, and every other rank shows frame 0; rank
		// 2, for example, activates only ObjsUserProfileFrame[2].
		if (rank <= 3) {
			ObjsUserProfileFrame[0].SetActive(false);
			for (int i = 1; i < ObjsUserProfileFrame.Length; i++) {
				if (rank == i)
					ObjsUserProfileFrame[i].SetActive(true);
				else
					ObjsUserProfileFrame[i].SetActive(false);
			}
		} else {
			ObjsUserProfileFrame[0].SetActive(true);
			for (int i = 1; i < ObjsUserProfileFrame.Length; i++) {
				ObjsUserProfileFrame[i].SetActive(false);
			}
		}

		TextName.text = name;
		starPoint.text = star_point.ToString();

		if (MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo.ContainsKey(uid)) {
			// A positive rlife_send_time marks a friend who already got a life, so the send button
			// gives way to the check mark.
			if (MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo[uid].rlife_send_time > 0) {
				buttonSend.SetActive(false);
				Img_Check.SetActive(true);
			}
		}

		// The player's own row never offers sending and loads its picture from the id at 46 by 46.
		// Friends load a picture only when a profile URL is known; otherwise the default texture
		// stays.
		if (string.Equals(userID, MonoSingleton<PlayerDataManager>.Instance.FbID))
		{
			buttonSend.SetActive(false);
			MonoSingleton<FacebookManager>.Instance.ReserveDownloadProfileImage(userID, MonoSingleton<FacebookManager>.Instance.GetPictureURL(userID, 46, 46, null, true), imageProfile);
		}
		else if (MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo.ContainsKey(userID) && !string.IsNullOrEmpty(MonoSingleton<PlayerDataManager>.Instance.GetFriendProfileURL(userID)))
		{
			MonoSingleton<FacebookManager>.Instance.ReserveDownloadProfileImage(userID, MonoSingleton<PlayerDataManager>.Instance.GetFriendProfileURL(userID), imageProfile);
		}
	}

	public void OnPressSendLifeButton() {
		AppEventManager.m_TempBox.sendLifeAccessedBy = AppEventManager.LifeAccessedBy.Friends_Ranking_UI;
		MonoSingleton<UIManager>.Instance.ShowLoading();
		NetRequestGiftSend.Request(uid, "send", "rlife", OnNetworkCompleteSendLife);

		// Blocks repeat taps until the response callback re-enables the button.
		buttonSend.GetComponent<Button>().interactable = false;
	}

	private void OnNetworkCompleteSendLife(ResPacketGiftSend res) {
		MonoSingleton<UIManager>.Instance.HideLoading();
		buttonSend.GetComponent<Button>().interactable = true;

		// On an error or a fail result the send button stays visible and usable.
		if (res.IsError() || res.m_GIFT_SEND.result == "fail") {
			return;
		}

		buttonSend.SetActive(false);
		Img_Check.SetActive(true);

		if (MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo.ContainsKey(uid)) {
			// Marks the friend locally so a later SetItem shows the check without another request.
			MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo[uid].rlife_send_time = 1;
		}

		MonoSingleton<AppEventManager>.Instance.SendAppEventLifeSendSent(1, 1, -1);
	}
}

/*
 * Builds the lobby's episode map. It sizes the scroll content for the number of episodes, places
 * one button per episode with a marker on the current one, and scrolls to the player's episode. It
 * then puts up to ten profile icons, for friends and the player, on each unlocked episode by
 * level. Init gathers the users, sorts them by gid from high to low, groups them per episode and
 * places icons through SetUserIcon, which reads a fixed position table. When logged in to Facebook
 * the map is built once and kept until the panel is destroyed; otherwise it is rebuilt each time
 * the panel is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UILobbyPanelMap : MonoBehaviour
{
	private class UserInfoInMap
	{
		public int gid;

		public string uid;
	}

	private readonly int MaxUserIconPerEpisode = 10;

    /// <summary>
    /// Thirty x,y pairs: ten slots for each of three episodes in a row. SetUserIcon reads a slot's
    /// pair and raises the y by 820 for each further group of three episodes.
    /// </summary>
    private readonly float[] userIconOffsetXY = new float[] {
        -38f, -6f, -16f, 17f, -12f, 47f, 6.4f, 71f, 1.8f, 100f,
        12.3f, 125f, -2f, 154f, 4f, 180f, -29f, 207f, -24f, 234f,
        -55f, 273f, -46f, 296f, -62f, 326f, -46f, 350f, -56f, 379f,
        -29f, 404f, -28f, 433f, 1f, 459f, -8f, 486f, 14f, 513f,
        -6.8f, 546f, 9f, 569f, -10f, 599f, -13f, 623f, -36f, 652f,
        -39f, 677f, -63f, 706f, -56f, 732f, -67f, 759f, -47.5f, 786f};
    private readonly List<UserInfoInMap> allUsers = new List<UserInfoInMap>();
    private readonly Dictionary<int, List<UserInfoInMap>> dicUsersOnMap = new Dictionary<int, List<UserInfoInMap>>();
    /// <summary>
    /// Static, so the built-once state is shared by every instance until OnDestroy clears it.
    /// </summary>
    public static bool IsInitialize;

	public RectTransform AutoResizeContentView;

	public RectTransform AutoResizeImageRoad;

	public Transform PositionUserIcon;

	public Transform PostionEpisodeButton;

	public GameObject PrefabItemsEpisodeButton;

	public GameObject PrefabItemsEpisodeMyPosition;

	public GameObject PrefabItemsUserIconL;

	public GameObject PrefabItemsUserIconR;

    public ScrollRect scrollRect;

    private void Start()
	{
        // Height grows by 273.33 for each episode beyond two, with 950 as the floor: 5 episodes
        // give 820 + 820 = 1640, and 2 episodes give 950.
        float h = Mathf.Max(950, 820 + 273.33334f * (ServerDataTable.LockedEpisodeNum - 2));
        Vector2 sizeDelta = AutoResizeContentView.sizeDelta;
		sizeDelta.y = h;
		AutoResizeContentView.sizeDelta = sizeDelta;
		sizeDelta = AutoResizeImageRoad.sizeDelta;
		sizeDelta.y = h;
		AutoResizeImageRoad.sizeDelta = sizeDelta;
	}

	private void Init()
	{
		allUsers.Clear();
        dicUsersOnMap.Clear();


        // Destroy takes effect at the end of the frame, so the children stay in place while these
        // loops walk over them by index.
        for (int k = 0; k < PostionEpisodeButton.childCount; k++)
		{
			Object.Destroy(PostionEpisodeButton.GetChild(k).gameObject);
		}
		for (int k = 0; k < PositionUserIcon.childCount; k++)
		{
			Object.Destroy(PositionUserIcon.GetChild(k).gameObject);
		}
		foreach (PacketDataAppFriend value in MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo.Values)
		{
			UserInfoInMap userInfoInMap = new UserInfoInMap();
			userInfoInMap.uid = value.uid;
			userInfoInMap.gid = value.gid;
            allUsers.Add(userInfoInMap);
        }
        // The player joins the list with their current level as gid, so their icon is placed like
        // a friend's.
        UserInfoInMap myUserInfo = new UserInfoInMap();
        myUserInfo.uid = MonoSingleton<PlayerDataManager>.Instance.FbID;
        myUserInfo.gid = MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo;
        allUsers.Add(myUserInfo);

        if (allUsers.Count > 0)
			allUsers.Sort(CompareGid);

		for (int i = 0; i < ServerDataTable.LockedEpisodeNum; i++)
		{
            // Locked episodes get no icons, and an unlocked episode with no users gets no entry in
            // dicUsersOnMap.
            if (ServerDataTable.IsLockedEpisode(i + 1)) continue;

            List<UserInfoInMap> list = new List<UserInfoInMap>();
            int remainIconCount = MaxUserIconPerEpisode;

            // Users are sorted by gid from high to low, so each episode takes its ten highest
            // players. Episode i+1 covers gids above i*L and up to (i+1)*L, where L is the normal
            // levels per episode; with L = 20, episode 2 takes gids 21 to 40.
            for (int j = 0; j < allUsers.Count; j++)
			{
				if (remainIconCount <= 0)
				{
					remainIconCount = MaxUserIconPerEpisode;
					break;
				}
				if (allUsers[j].gid <= (i + 1) * MapData.LEVEL_NORMAL_COUNT_PER_EPISODE && allUsers[j].gid > i * MapData.LEVEL_NORMAL_COUNT_PER_EPISODE)
				{
					list.Add(allUsers[j]);
					remainIconCount--;
				}
			}
			if (list.Count > 0)
			{
                dicUsersOnMap.Add(i+1, list);
			}
		}
		for (int k = 0; k < ServerDataTable.LockedEpisodeNum; k++)
		{
			GameObject button = Object.Instantiate(PrefabItemsEpisodeButton);
			if (button)
			{
				button.transform.SetParent(PostionEpisodeButton, false);
                // Buttons are stacked 280 apart starting at y 160, one for every episode, locked
                // ones included.
                button.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(115, 160 + k * 280);
                button.GetComponent<ItemsLobbyNavigationEpisodeButton>().SetData(k + 1);
                if (LobbyManager.Instance.CurrentEpisodeMapNo == k + 1)
                {
                    GameObject current = Object.Instantiate(PrefabItemsEpisodeMyPosition);
                    current.transform.SetParent(button.transform, false);
                }
            }
        }

        // Content y for the player's episode, capped at -30: episode 1 gives 160, which is capped
        // to -30, and episode 3 gives -400.
        float scrollViewPos = 160 - (MonoSingleton<PlayerDataManager>.Instance.CurrentEpisode - 1) * 280;

        Vector2 newPos = scrollRect.content.anchoredPosition;
        float scrollMaxHeight = -30f;
        newPos.y = scrollViewPos > scrollMaxHeight ? scrollMaxHeight : scrollViewPos;
        scrollRect.content.anchoredPosition = newPos;

        for (int i = 1; i <= ServerDataTable.LockedEpisodeNum; i++)
        {
            if (ServerDataTable.IsLockedEpisode(i) == true) continue;
            if (!dicUsersOnMap.ContainsKey(i)) continue;
            
            // Order j is 1 for the highest gid in the episode.
            for (int j = 1; j <= dicUsersOnMap[i].Count; j++)
            {
                SetUserIcon(i, j, dicUsersOnMap[i][j - 1].uid);
            }
        }
	}

	/// <summary>
	/// The negated comparison sorts by gid in descending order.
	/// </summary>
	private int CompareGid(UserInfoInMap x, UserInfoInMap y)
	{
		return -x.gid.CompareTo(y.gid);
	}

	private void OnEnable()
	{
        if (FacebookManager.Instance.IsLogin)
        {
            if (IsInitialize == false)
            {
                Init();
                IsInitialize = true;
            }
        }
        else
            Init();
    }

	private void OnDestroy()
	{
		// A new lobby's panel builds its map again.
		IsInitialize = false;
	}

	private void SetUserIcon(int episode, int order, string uid)
	{
        // Order 1 takes the last of the episode's ten slots and order 10 takes the first. For
        // example, episode 4 with order 1 gives slot (3 % 3) * 10 + 9 = 9, which reads table
        // entries 18 and 19, with y raised by 820 for the second group of three.
        int slotIndex = ((episode - 1)%3 ) * MaxUserIconPerEpisode + (MaxUserIconPerEpisode - order);
        int offsetIndex = slotIndex * 2;
        Vector2 position = new Vector2(userIconOffsetXY[offsetIndex], userIconOffsetXY[offsetIndex + 1] + 820f * ((episode - 1) / 3) );

        
        // Even slots use PrefabItemsUserIconL and odd slots use PrefabItemsUserIconR.
        GameObject prefabUserIcon = ((slotIndex % 2 == 0) ? PrefabItemsUserIconL : PrefabItemsUserIconR);
        GameObject userIcon = Object.Instantiate(prefabUserIcon);
        userIcon.transform.SetParent(PositionUserIcon, false);
        userIcon.transform.localPosition = position;

        RawImage imageUserProfile = userIcon.transform.Find("UserProfile").GetComponentInChildren<RawImage>();
        // The player's picture comes from the Facebook picture URL at 46 by 46. A friend's picture
        // loads only when a profile URL is stored; other icons get no downloaded picture.
        if (!string.IsNullOrEmpty(uid))
        {
            if (string.Equals(uid, MonoSingleton<PlayerDataManager>.Instance.FbID))
            {
                MonoSingleton<FacebookManager>.Instance.ReserveDownloadProfileImage(uid, MonoSingleton<FacebookManager>.Instance.GetPictureURL(uid, 46, 46), imageUserProfile);
            }
            else if (MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo.ContainsKey(uid) && !string.IsNullOrEmpty(MonoSingleton<PlayerDataManager>.Instance.GetFriendProfileURL(uid)))
            {
                MonoSingleton<FacebookManager>.Instance.ReserveDownloadProfileImage(uid, MonoSingleton<PlayerDataManager>.Instance.GetFriendProfileURL(uid), imageUserProfile);
            }
        }
	}
}

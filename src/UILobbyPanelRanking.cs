/*
 * Shows a star-point leaderboard of the player and the player's app friends. InitWhenLogin sends
 * every known friend uid as one comma-separated request. InitItems merges the reply into the
 * shared friend dictionary, adds the player, sorts by stars and builds up to eighteen rows, which
 * dynamicScrollRect reuses through GetReplaceObject. myRankingItems follows the live row that
 * shows the player, and Update uses it to show or hide MyBottomRankingInfo, a pinned row with the
 * player's own rank.
 */
using System.Collections.Generic;
using UnityEngine;
using Dorteria.UnityEngine.UI.Ext;
using System.Text;

public class UILobbyPanelRanking : MonoBehaviour, IEventDynamicScrollRect
{
    public DynamicScrollRect dynamicScrollRect = null;
    public GameObject guestLoginUI = null;
    public float ItemSpacing = 0f;
    public float ItemSize = 0f;
    public GameObject PrefabItemsFriendRanking = null;
    /// <summary>
    /// Pinned row with the player's rank, filled in InitItems.
    /// </summary>
    public ItemsLobbyRanking MyBottomRankingInfo = null;

    /// <summary>
    /// The live row currently showing the player, or null.
    /// </summary>
    private ItemsLobbyRanking myRankingItems = null;
    private GameObject objLoading = null;

    class RankingInfo
    {
        public string uid;
        public string name;
        public int starPoint;
    }

    /// <summary>
    /// Sorted highest star points first, so index + 1 is the rank.
    /// </summary>
    private readonly List<RankingInfo> allUsers = new List<RankingInfo>();

    /// <summary>
    /// The player's 1-based rank in allUsers, set by InitItems.
    /// </summary>
    private int myRanking = 1;

    /// <summary>
    /// Refills a reused row with allUsers[index] and rank index + 1. If this row was showing the
    /// player, myRankingItems is cleared first; it is set to this row again only when the new index
    /// is the player.
    /// </summary>
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        ItemsLobbyRanking itemInfo = replaceObj.GetComponent<ItemsLobbyRanking>();
        if (itemInfo.uid == MonoSingleton<PlayerDataManager>.Instance.FbID)
        {
            myRankingItems = null;
        }
            
        itemInfo.SetItem(index + 1, allUsers[index].uid, allUsers[index].name, allUsers[index].starPoint);

        if (allUsers[index].uid == MonoSingleton<PlayerDataManager>.Instance.FbID)
        {
            myRankingItems = itemInfo;
        }

        return replaceObj;
    }

    /// <summary>
    /// Keeps the pinned row in step with scrolling. When no live row shows the player, the pinned
    /// row is turned on once myRanking is at or below the first listed row's rank. Otherwise it is
    /// hidden while the player's row sits at or above the pinned row's world height, and shown when
    /// the player's row is lower.
    /// </summary>
    void Update()
    {
        if (0 < allUsers.Count)
        {
            if (null == myRankingItems)
            {
                if (!MyBottomRankingInfo.gameObject.activeSelf)
                {
                    GameObject obj=dynamicScrollRect.GetFirstListItem();
                    if (obj && myRanking >= obj.GetComponent<ItemsLobbyRanking>().ranking)
                    {
                        MyBottomRankingInfo.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                if (myRankingItems.uid == MonoSingleton<PlayerDataManager>.Instance.FbID
                    && myRankingItems.transform.position.y >= MyBottomRankingInfo.transform.position.y)
                {
                    if (MyBottomRankingInfo.gameObject.activeSelf)
                    {
                        MyBottomRankingInfo.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (!MyBottomRankingInfo.gameObject.activeSelf)
                    {
                        MyBottomRankingInfo.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private void InitItems(ResPacketUsersInfo res)
    {
        // Needs a non-error response with game info and a user; any other reply only hides the
        // spinner and keeps the old list.
        if (null != res && null != res.m_GAME_INFO && null != res.m_GAME_INFO.User && !res.IsError())
        {
            allUsers.Clear();

            foreach (PacketDataAppFriend friend in res.m_GAME_INFO.User.App_Friends)
            {
                // Only friends already in dicFriendsInfo are listed, and their dictionary entries
                // are replaced with the fresh data; null entries and unknown uids are dropped.
                if (null != friend && MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo.ContainsKey(friend.uid))
                {
                    // 기존 데이터에 갱신
                    MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo[friend.uid] = friend;

                    RankingInfo info = new RankingInfo();
                    info.uid = friend.uid;
                    info.name = MonoSingleton<PlayerDataManager>.Instance.GetFacebookName(friend.uid);
                    info.starPoint = friend.star_point;
                    allUsers.Add(info);
                }
            }

            // 나의 정보 더해 주기
            RankingInfo myInfo = new RankingInfo();
            // The player's own entry uses the local TotalStarPoint instead of server data.
            myInfo.uid = MonoSingleton<PlayerDataManager>.Instance.FbID;
            myInfo.name = MonoSingleton<PlayerDataManager>.Instance.GetFacebookName(myInfo.uid);
            myInfo.starPoint = MonoSingleton<PlayerDataManager>.Instance.TotalStarPoint;
            allUsers.Add(myInfo);

            if (0 < allUsers.Count)
            {
                // CompareStarPoint negates CompareTo, so 5, 30 and 12 sort as 30, 12, 5. List.Sort
                // is not stable, so equal scores have no fixed order.
                allUsers.Sort(CompareStarPoint);
            }

            // The first entry matching FbID gives the player's rank; for the sort example above, a
            // player with 12 stars gets rank 2.
            for (int i = 0; i < allUsers.Count; ++i)
            {
                if (allUsers[i].uid == MonoSingleton<PlayerDataManager>.Instance.FbID)
                {
                    myRanking = i + 1;
                    break;
                }
            }
                
            // Cleared because the rows are rebuilt below; it is set again if the player falls
            // within the first rows.
            myRankingItems = null;
            MyBottomRankingInfo.SetItem(myRanking, myInfo.uid, myInfo.name, myInfo.starPoint);

            List<GameObject> listTemp = new List<GameObject>();
            // At most 18 rows are created; Init receives the full count and reuses them for later
            // ranks.
            int maxCount = Mathf.Min(18,allUsers.Count);

            for (int i = 0; i < maxCount; i++)
            {
                GameObject objItem = Instantiate(PrefabItemsFriendRanking);
                objItem.transform.SetParent(dynamicScrollRect.content.transform, false);

                objItem.GetComponent<ItemsLobbyRanking>().SetItem(i + 1, allUsers[i].uid, allUsers[i].name, allUsers[i].starPoint);

                listTemp.Add(objItem);

                if (allUsers[i].uid == myInfo.uid)
                {
                    myRankingItems = objItem.GetComponent<ItemsLobbyRanking>();
                }
            }

            dynamicScrollRect.Init(this, listTemp, allUsers.Count,ItemSize, ItemSpacing);
            
            if (objLoading)
            {
                objLoading.SetActive(false);
            }
        }
        else
        {
            if (objLoading)
            {
                objLoading.SetActive(false);
            }
        }
    }

    int CompareStarPoint(RankingInfo x, RankingInfo y)
    {
        return -x.starPoint.CompareTo(y.starPoint);
    }

    /// <summary>
    /// Resets the view, shows the spinner and asks for data on every friend in dicFriendsInfo.
    /// </summary>
    public void InitWhenLogin()
    {
        MyBottomRankingInfo.gameObject.SetActive(false);

        guestLoginUI.SetActive(false);
        // Old rows are removed and content returns to its local origin before new rows arrive.
        dynamicScrollRect.RemoveAllListObjects();

        dynamicScrollRect.content.transform.localPosition = Vector3.zero;

        if(null == objLoading)
        {
            objLoading = Instantiate(MonoSingleton<UIManager>.Instance.PrefabLoadingAnimation);

            objLoading.transform.SetParent(transform, false);
            objLoading.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            objLoading.transform.localPosition = new Vector3(12f, -7f, 0f);
        }
        else
        {
            objLoading.SetActive(true);
        }

        StringBuilder uids = new StringBuilder();

        ReqPacketUsersInfo reqPacketUsersInfo = new ReqPacketUsersInfo();
        int i = 0;
        // A comma goes before every uid except the first, giving "a,b,c"; an empty dictionary
        // gives an empty string.
        foreach (PacketDataAppFriend friend in MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo.Values)
        {
            if(0<i)
            {
                uids.Append(",");
            }

            uids.Append(friend.uid);
            i++;
        }

        reqPacketUsersInfo.app_users = uids.ToString();

        // When offline no request is sent; only the spinner is hidden.
        if (InternetReachabilityVerifier.Status.Offline == MonoSingleton<IRVManager>.Instance.CurrentNetStatus)
        {
            if (objLoading)
            {
                objLoading.SetActive(false);
            }
        }
        else
        {
            NetRequestUsersInfo.Request(reqPacketUsersInfo, InitItems);
        }
    }

    public void InitWhenLogout()
    {
        MyBottomRankingInfo.gameObject.SetActive(false);
        guestLoginUI.SetActive(true);
    }

    /// <summary>
    /// The no-permission view hides both the pinned row and the guest view and requests nothing.
    /// </summary>
    public void InitWithoutPermission()
    {
        MyBottomRankingInfo.gameObject.SetActive(false);
        guestLoginUI.SetActive(false);
    }

    /// <summary>
    /// Rows are removed each time the panel hides; allUsers is kept.
    /// </summary>
    void OnDisable()
    {
        dynamicScrollRect.RemoveAllListObjects();
    }

    #region Button Event
    /// <summary>
    /// Same flow as the message panel's login button, tagged with the leaderboard source.
    /// </summary>
    public void OnPressButtonLogin()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);

        if (InternetReachabilityVerifier.Status.Offline == MonoSingleton<IRVManager>.Instance.CurrentNetStatus)
        {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.ShowLoading();
            MonoSingleton<FacebookManager>.Instance.CallFBLogin(AppEventManager.FacebookLoginFromWhere.Leader_Board__x__Lobby_Popup);
        }
    }
    #endregion
}

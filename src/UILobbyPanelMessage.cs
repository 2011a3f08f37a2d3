/*
 * Builds and shows the lobby message list. On login, InitWhenLogin shows a spinner and, when
 * online, requests the message center. OnNetworkCompleteLoadMessage turns the response into
 * listItem, one ordered list of entries: rewards, lucky letter, viral, server messages split into
 * groups of five senders, help requests, then invite and life-request entries. MakeListItem turns
 * that list into rows. Only the first twelve entries get their own row objects; dynamicScrollRect
 * reuses them and calls GetReplaceObject with an index into listItem. The logged-out state shows
 * guestLoginUI, and the no-permission state adds a single permission row.
 */
using System.Collections.Generic;
using UnityEngine;
using Dorteria.UnityEngine.UI.Ext;
using DG.Tweening;

public class UILobbyPanelMessage : MonoSingleton<UILobbyPanelMessage>, IEventDynamicScrollRect
{
    /// <summary>
    /// These flags are static, so every instance shares them, and they are read each time a
    /// response is turned into the list. The first two gate their fixed local entries; the last two
    /// gate the calls that start the lucky letter and viral messages, and viral is off by default.
    /// </summary>
    public static bool showMessageInviteFriends = true;
    public static bool showMessageRequestLifeFriends = true;
    public static bool showMessageLuckyLetter = true;
    public static bool showMessageViral = false;

    public DynamicScrollRect dynamicScrollRect = null;
    public GameObject content = null;
    public GameObject guestLoginUI = null;
    /// <summary>
    /// Row size and gap are passed to dynamicScrollRect.Init to lay out the reused rows.
    /// </summary>
    public float ItemSpacing = 0f;
    public float ItemSize = 0f;
    /// <summary>
    /// The same prefab is used for every message row, including the single permission row.
    /// </summary>
    public GameObject PrefabItemsFriendRanking =null;

    /// <summary>
    /// Spinner created on the first login and reused after that.
    /// </summary>
    private GameObject objLoading = null;

    /// <summary>
    /// Full entry list in display order; GetReplaceObject indexes into it. It is replaced on each
    /// usable response and kept when the panel is disabled.
    /// </summary>
    private readonly List<PacketDataMessage> listItem = new List<PacketDataMessage>();
    /// <summary>
    /// Row objects currently placed under content.
    /// </summary>
    private readonly List<GameObject> listObj = new List<GameObject>();

    /// <summary>
    /// Called by dynamicScrollRect when a reused row moves to a new index; it refills the row from
    /// listItem[index] and returns it. If help is missing, gid and expire are 0. If cs is missing,
    /// idx is -1, value is 0 and mid is -1. An empty sender list gives an empty first sender.
    /// Returns null while listItem is empty.
    /// </summary>
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        if (listItem.Count != 0)
        {
            replaceObj.GetComponent<ItemsLobbyMessage>().SetItem(listItem[index].send_uid, listItem[index].action
                                                                 , listItem[index].type, (0 < listItem[index].send_uid.Count) ? listItem[index].send_uid[0] : string.Empty
                                                                 , (null != listItem[index].help) ? listItem[index].help.gid : 0, (null != listItem[index].help) ? listItem[index].help.expire : 0, (null != listItem[index].cs) ? listItem[index].cs.idx : -1
                                                                 , (null != listItem[index].cs) ? listItem[index].cs.value : 0, (null != listItem[index].cs) ? listItem[index].cs.mid : -1);
            return replaceObj;
        }
        else
        {
            return null;
        }
    }

    public void InitWhenLogin()
    {
        guestLoginUI.SetActive(false);

        // The spinner is parented with worldPositionStays false, so the scale and position below
        // are applied relative to this panel.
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

        // When offline no request is sent and the list is not rebuilt; only the spinner is hidden.
        if (InternetReachabilityVerifier.Status.Offline == MonoSingleton<IRVManager>.Instance.CurrentNetStatus)
        {
            if (objLoading)
            {
                objLoading.SetActive(false);
            }
        }
        else
        {
            // The callback hides the spinner whether or not the response can be used.
            NetRequestMessageCenter.Request(OnNetworkCompleteLoadMessage);
        }
    }

    public void InitWhenLogout()
    {
        guestLoginUI.SetActive(true);
    }

    /// <summary>
    /// Used when logged in without the friends permission: adds one permission row straight under
    /// content, without listItem or dynamicScrollRect.
    /// </summary>
    public void InitWithoutPermission()
    {
        guestLoginUI.SetActive(false);

        GameObject objItem = Instantiate(PrefabItemsFriendRanking);
        objItem.transform.SetParent(content.transform, false);

        objItem.GetComponent<ItemsLobbyMessage>().SetItemFriendPermission();

        listObj.Add(objItem);
    }

    /// <summary>
    /// Rows are torn down each time the panel is hidden; listItem is left as it is.
    /// </summary>
    void OnDisable()
    {
        RemoveAllItem();
    }

    /// <summary>
    /// childCount is read once before the loop. Destroy only takes effect at the end of the frame,
    /// so GetChild(i) still reaches each original child while the loop runs.
    /// </summary>
    void RemoveAllItem()
    {
        listObj.Clear();

        int childrenCount = content.transform.childCount;
        for (int i = 0; i < childrenCount; i++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Rebuilds listItem from a message center response. A null response, block or msg list only
    /// hides the spinner and leaves the previous list and rows in place. Otherwise listItem is
    /// cleared and refilled in the order the rows appear, and then MakeListItem rebuilds the rows.
    /// </summary>
    void OnNetworkCompleteLoadMessage(ResPacketMessageCenter res)
    {
        if (null == res || null == res.m_MESSAGE_CENTER || null == res.m_MESSAGE_CENTER.msg)
        {
            if (objLoading)
            {
                objLoading.SetActive(false);
            }

            return;
        }

        PlayerDataManager.existRecievingHeart = false;

        if (0 < listItem.Count)
        {
            listItem.Clear();
        }
            
        PacketDataMessage item=null;

        // Collects valid messages from every msg group before they are filtered and split.
        List<PacketDataMessage> listTemp = new List<PacketDataMessage>();

        // 보상
        if (null != res.m_MESSAGE_CENTER.cs && null != res.m_MESSAGE_CENTER.cs.rwd && 0 < res.m_MESSAGE_CENTER.cs.rwd.Count)
        {
            // Reward records without a reward payload are skipped. Each kept record becomes a
            // single-sender entry with a new help object and its cs copied from the payload.
            for (int i = 0; i < res.m_MESSAGE_CENTER.cs.rwd.Count; i++)
            {
                if (null != res.m_MESSAGE_CENTER.cs.rwd[i].reward)
                {
                    PacketDataMessage reward = new PacketDataMessage();

                    reward.send_uid = new List<string>();
                    reward.send_uid.Add(res.m_MESSAGE_CENTER.cs.rwd[i].send_uid);

                    reward.action = res.m_MESSAGE_CENTER.cs.rwd[i].action;
                    reward.type = res.m_MESSAGE_CENTER.cs.rwd[i].type;

                    reward.help = new PacketDataHelpMessage();

                    reward.cs = new PacketDataMessageCenterCSReward();
                    reward.cs.idx = res.m_MESSAGE_CENTER.cs.rwd[i].reward.idx;
                    reward.cs.value = res.m_MESSAGE_CENTER.cs.rwd[i].reward.value;
                    reward.cs.mid = res.m_MESSAGE_CENTER.cs.rwd[i].reward.mid;

                    listItem.Add(reward);
                }
            }
        }

        // 럭키레터 임시 표시
        if(showMessageLuckyLetter && !MonoSingleton<PlayerDataManager>.Instance.isLuckyLetterMessageOn && !CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("LuckyLetterEnd", false))
        {
            // Runs only when the flag is on, the message is not already on, and the stored
            // LuckyLetterEnd value is false (false when unset). The block below reads
            // isLuckyLetterMessageOn again, so the entry appears whenever it is on after this
            // point.
            MonoSingleton<PlayerDataManager>.Instance.StartLuckyLetter();
        }

        // 럭키레터 활성화시 출력
        if (MonoSingleton<PlayerDataManager>.Instance.isLuckyLetterMessageOn)
        {
            // Local entries carry one empty sender and new help and cs objects; only the type
            // string tells the row what to show.
            item = new PacketDataMessage();

            item.send_uid = new List<string>();
            item.send_uid.Add(string.Empty);

            item.help = new PacketDataHelpMessage();
            item.cs = new PacketDataMessageCenterCSReward();
            item.type = "luckyLetter";

            listItem.Add(item);
        }

        // 새로운 바이럴 레몬 띄우기
        if (showMessageViral & !MonoSingleton<PlayerDataManager>.Instance.isViralMessageOn)
        {
            MonoSingleton<PlayerDataManager>.Instance.StartNewViralRemain();
        }

        if (MonoSingleton<PlayerDataManager>.Instance.isViralMessageOn)
        {
            item = new PacketDataMessage();

            item.send_uid = new List<string>();
            item.send_uid.Add(string.Empty);
            item.help = new PacketDataHelpMessage();
            item.cs = new PacketDataMessageCenterCSReward();
            item.type = "viral";

            listItem.Add(item);
        }

        for (int i = 0; i < res.m_MESSAGE_CENTER.msg.Count; i++)
        {
            // A null or empty valid list from a group adds nothing.
            List<PacketDataMessage> list=res.m_MESSAGE_CENTER.msg[i].GetValidItemList();
            if (null!=list&&0<list.Count)
            {
                for (int j = 0; j < list.Count; j++)
                {
                    listTemp.Add(list[j]);
                }
            }
        }

        for (int i=0; i<listTemp.Count ;i++)
        {
            item = listTemp[i];

            if (null == item)
            {
                continue;
            }

            if ("key" == item.type)
            {
                continue;
            }

            // 도움요청은 아직 도달하지 않은 레벨이면 PASS
            if (null != item.help && item.help.gid > MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo)
            {
                // Filtered entries of type "key" and help requests for a level above
                // CurrentLevelNo never reach listItem.
                continue;
            }

            // Each message is split into entries of at most five senders: repeatCount is the
            // number of full groups and lastCount is the remainder. With 12 senders, repeatCount
            // is 2 and lastCount is 12 % 10 = 2, giving entries of 5, 5 and 2. With 10 senders the
            // tail is empty. With 3 senders there is only the tail.
            int maxCount = 5;

            int repeatCount = item.send_uid.Count / maxCount;
            int lastCount=0;

            if (repeatCount == 0)
            {
                lastCount = item.send_uid.Count;
            }
            else
            {
                // For a count of five or more, Count % (5 * repeatCount) equals Count - 5 *
                // repeatCount, because that difference is below five.
                lastCount = (item.send_uid.Count % (maxCount * (repeatCount)));
            }

            PacketDataMessage temp;

            for (int j = 0; j < repeatCount; j++)
            {
                // Split entries copy only action and type; help and cs are not carried over from
                // the source item.
                temp = new PacketDataMessage();

                temp.send_uid = new List<string>();

                temp.action = item.action;
                temp.type = item.type;

                for (int k = 0; k < maxCount; k++)
                {
                    temp.send_uid.Add(item.send_uid[(maxCount * j) + k]);
                }

                if (0 < temp.send_uid.Count)
                {
                    listItem.Add(temp);
                }
            }

            temp = new PacketDataMessage();

            temp.send_uid = new List<string>();

            temp.action = item.action;
            temp.type = item.type;

            for (int k = 0; k < lastCount; k++)
            {
                temp.send_uid.Add(item.send_uid[(maxCount * (repeatCount)) + k]);
            }

            // With an exact multiple of five, or with no senders, the tail is empty and is not
            // added.
            if (0 < temp.send_uid.Count)
            {
                listItem.Add(temp);
            }
        }

        // 도움요청 추가
        if (null != res.m_MESSAGE_CENTER.help && null != res.m_MESSAGE_CENTER.help.level)
        {
            // Help-block requests are appended after server messages, each keeping its own help
            // object; this loop does not compare them with CurrentLevelNo.
            for (int i = 0; i < res.m_MESSAGE_CENTER.help.level.Count; i++)
            {
                PacketDataMessage help = new PacketDataMessage();

                help.send_uid = new List<string>();
                help.send_uid.Add(res.m_MESSAGE_CENTER.help.level[i].send_uid);

                help.action = res.m_MESSAGE_CENTER.help.level[i].action;
                help.type = res.m_MESSAGE_CENTER.help.level[i].type;

                help.help = res.m_MESSAGE_CENTER.help.level[i].help;

                listItem.Add(help);
            }
        }

        // 럭키레터가 없을 때 친구초대 표시
        if (!MonoSingleton<PlayerDataManager>.Instance.isLuckyLetterMessageOn && showMessageInviteFriends)
        {
            PacketDataMessage inviteFriends = new PacketDataMessage();

            inviteFriends.send_uid = new List<string>();
            inviteFriends.send_uid.Add(string.Empty);

            inviteFriends.help = new PacketDataHelpMessage();
            inviteFriends.cs = new PacketDataMessageCenterCSReward();
            inviteFriends.type = "inviteFriends";

            listItem.Add(inviteFriends);
        }
            
        // Temp. 친구 생명 요청
        if (showMessageRequestLifeFriends)
        {
            PacketDataMessage requestLifeFriends = new PacketDataMessage();

            requestLifeFriends.send_uid = new List<string>();
            requestLifeFriends.send_uid.Add(string.Empty);

            requestLifeFriends.help = new PacketDataHelpMessage();
            requestLifeFriends.cs = new PacketDataMessageCenterCSReward();
            requestLifeFriends.type = "requestLifeFriends";

            listItem.Add(requestLifeFriends);
        }
        
        // The spinner is hidden only after the whole list has been assembled.
        if (objLoading)
        {
            objLoading.SetActive(false);
        }

        MakeListItem();
    }

    /// <summary>
    /// Destroys the old rows, then creates rows for at most the first 12 entries. They are handed
    /// to dynamicScrollRect along with the full count, so scrolling reuses them for later indexes.
    /// With 20 entries, 12 rows are made and Init receives 20.
    /// </summary>
    void MakeListItem()
    {
        RemoveAllItem();

        int maxCount = Mathf.Min(12, listItem.Count);

        for (int i = 0; i < maxCount; i++)
        {
            GameObject objItem = Instantiate(PrefabItemsFriendRanking);
            objItem.transform.SetParent(content.transform, false);

            objItem.GetComponent<ItemsLobbyMessage>().SetItem(listItem[i].send_uid, listItem[i].action
                                                              , listItem[i].type, (0<listItem[i].send_uid.Count) ? listItem[i].send_uid[0] : string.Empty
                                                              , (null != listItem[i].help ) ? listItem[i].help.gid : 0, (null != listItem[i].help) ? listItem[i].help.expire : 0, (null != listItem[i].cs) ? listItem[i].cs.idx : -1
                                                              , (null != listItem[i].cs) ? listItem[i].cs.value : 0, (null != listItem[i].cs) ? listItem[i].cs.mid : -1
            );
            // Normal message rows hide the friendPermissionUI part of the shared prefab.
            objItem.GetComponent<ItemsLobbyMessage>().friendPermissionUI.SetActive(false);

            listObj.Add(objItem);
        }
        dynamicScrollRect.Init(this, listObj, listItem.Count, ItemSize, ItemSpacing);

        // MessageCount gets the total entry count, local entries included, not the number of rows
        // made.
        MonoSingleton<PlayerDataManager>.Instance.MessageCount = listItem.Count;
    }

    #region Button Event : Login
    /// <summary>
    /// Guest-view login button. When offline it opens the connection-lost popup; otherwise it shows
    /// the loading screen and starts Facebook login tagged as coming from the message center.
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
            MonoSingleton<FacebookManager>.Instance.CallFBLogin(AppEventManager.FacebookLoginFromWhere.Message_Center);
        }
    }
    #endregion
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One inbox row: the message kind and its senders, or a reward. Accept takes it from the server's
/// inbox; each life received adds a life, a reward row gives its item.
/// </summary>
public class ItemsLobbyMessage : MonoBehaviour
{
    public Text TextMessage;
    public Image ImageReward;
    public GameObject buttonAccept;
    public GameObject Img_Check;
    public GameObject friendPermissionUI;

    List<string> sendUids;
    string type;
    int csIdx;
    int csValue;
    int csMid;
    int pending;
    int accepted;

    public void SetItem(List<string> sendUids, string action, string type, string uid, int helpGid, int helpExpire, int csIdx, int csValue, int csMid)
    {
        this.sendUids = sendUids;
        this.type = type;
        this.csIdx = csIdx;
        this.csValue = csValue;
        this.csMid = csMid;

        Img_Check.SetActive(false);
        // Rows the client adds itself (lucky letter, invite, ...) have no sender to answer.
        buttonAccept.SetActive(!string.IsNullOrEmpty(uid));
        ImageReward.gameObject.SetActive(csIdx > 0);

        List<string> names = new List<string>();
        foreach (string sender in sendUids)
        {
            if (!string.IsNullOrEmpty(sender))
                names.Add(MonoSingleton<PlayerDataManager>.Instance.GetFacebookName(sender) ?? sender);
        }
        string text = MonoSingleton<ServerDataTable>.Instance.GetLangValue("Message_" + type) + " " + string.Join(", ", names);
        if (helpGid > 0)
            text += " (" + helpGid + ")";
        if (csIdx > 0)
        {
            ImageReward.sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite((ServerItemIndex)csIdx);
            text += " " + PlayerDataManager.GetRewardCountValue((ServerItemIndex)csIdx, csValue);
        }
        TextMessage.text = text;
    }

    public void SetItemFriendPermission()
    {
        friendPermissionUI.SetActive(true);
        buttonAccept.SetActive(false);
        Img_Check.SetActive(false);
        ImageReward.gameObject.SetActive(false);
        TextMessage.text = MonoSingleton<ServerDataTable>.Instance.GetLangValue("Popup_FriendsPermission_Description");
    }

    public void OnPressButtonPermission()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        MonoSingleton<FacebookManager>.Instance.GetPermission_UserFriends(AppEventManager.GetPermissionAccessedBy.ETC);
    }

    public void OnPressButtonAccept()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        buttonAccept.GetComponent<Button>().interactable = false;
        // A reward is accepted by its message id, anything else once per sender.
        List<string> ids = csIdx > 0 ? new List<string> { csMid.ToString() } : sendUids;
        pending = ids.Count;
        accepted = 0;
        MonoSingleton<UIManager>.Instance.ShowLoading();
        foreach (string id in ids)
        {
            NetRequestGiftSend.Request(id, "recv", type, OnNetworkCompleteAccept);
        }
    }

    void OnNetworkCompleteAccept(ResPacketGiftSend res)
    {
        if (!res.IsError() && res.m_GIFT_SEND.result != "fail")
        {
            accepted++;
            if (csIdx > 0)
                MonoSingleton<PlayerDataManager>.Instance.RewardServerItem((ServerItemIndex)csIdx, csValue, AppEventManager.ItemEarnedBy.CS_Reward);
            else if (type == "rlife")
                MonoSingleton<PlayerDataManager>.Instance.IncreaseLife(1, AppEventManager.ItemEarnedBy.Friend_Gift);
        }
        if (--pending > 0)
            return;

        MonoSingleton<UIManager>.Instance.HideLoading();
        buttonAccept.GetComponent<Button>().interactable = true;
        // Senders whose message was already gone leave the row open to try again.
        if (accepted == (csIdx > 0 ? 1 : sendUids.Count))
        {
            buttonAccept.SetActive(false);
            Img_Check.SetActive(true);
        }
    }
}

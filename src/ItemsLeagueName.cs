using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One league row: rank, name, score, and the friend's picture when the player has that friend.
/// </summary>
public class ItemsLeagueName : MonoBehaviour
{
    public Text TextRankNo;
    public Text TextName;
    public Text TextScore;
    public RawImage imageProfile;

    public void SetItem(int rank, string uid, string name, int score)
    {
        TextRankNo.text = rank.ToString();
        TextName.text = name;
        TextScore.text = score.ToString();
        if (uid != null && MonoSingleton<PlayerDataManager>.Instance.dicFriendsInfo.ContainsKey(uid))
        {
            MonoSingleton<FacebookManager>.Instance.ReserveDownloadProfileImage(uid, MonoSingleton<PlayerDataManager>.Instance.GetFriendProfileURL(uid), imageProfile);
        }
    }
}

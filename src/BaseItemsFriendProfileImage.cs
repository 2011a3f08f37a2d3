/*
 * Shows a profile picture in imageProfile. SetItem first restores the texture captured in Start.
 * Then, only while Facebook is logged in, it queues a download of the player's own picture (null
 * or empty uid) or of the friend's picture.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A profile picture: a friend's, or with an empty uid the player's own, while logged in.
/// </summary>
public class BaseItemsFriendProfileImage : MonoBehaviour
{
    public RawImage imageProfile;

    Texture defaultProfile;

    public virtual void Start()
    {
        defaultProfile = imageProfile.texture;
    }

    public void SetItem(string uid)
    {
        // Before Start has run, defaultProfile is null, and the current texture is left as it is.
        if (defaultProfile != null)
            imageProfile.texture = defaultProfile;
        FacebookManager facebook = MonoSingleton<FacebookManager>.Instance;
        if (!facebook.IsLogin)
            return;
        if (string.IsNullOrEmpty(uid))
        {
            string myId = MonoSingleton<PlayerDataManager>.Instance.FbID;
            facebook.ReserveDownloadProfileImage(myId, facebook.GetPictureURL(myId, 46, 46, null, true), imageProfile);
        }
        else
        {
            facebook.ReserveDownloadProfileImage(uid, MonoSingleton<PlayerDataManager>.Instance.GetFriendProfileURL(uid), imageProfile);
        }
    }
}

/*
 * Stores a slot index and, only while logged in to Facebook, queues this user's profile picture to
 * load into ImageProfile.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILobbyProfileFrame : MonoBehaviour
{
    public RawImage ImageProfile = null;

    [HideInInspector]
    public int PositionIndex;

    public void SetData(string uid,string url, int positionIndex)
    {
        PositionIndex = positionIndex;

        if (MonoSingleton<FacebookManager>.Instance.IsLogin)
        {
            MonoSingleton<FacebookManager>.Instance.ReserveDownloadProfileImage(uid, url,ImageProfile);
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells that the store has a newer version; it goes away after ShowTime seconds.
/// </summary>
public class BannerUpdateNotification : MonoBehaviour
{
    public Text TextMessage;
    public float ShowTime = 2f;

    public void SetData(string storeVersion)
    {
        TextMessage.text = storeVersion;
        Destroy(gameObject, ShowTime);
    }
}

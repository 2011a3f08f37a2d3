using System;
using UnityEngine;

/// <summary>
/// A push notification that opened the app leaves its custom data (a PopupType name) in
/// PlayerPrefs "PushCustomData"; the lobby opens that popup once.
/// </summary>
public class PushCustomDataManager
{
    public void ProcessPopupByPush()
    {
        string data = PlayerPrefs.GetString("PushCustomData", "");
        PlayerPrefs.DeleteKey("PushCustomData");
        PopupType type;
        if (Enum.TryParse(data, out type) && type != PopupType.PopupNone)
        {
            MonoSingleton<PopupManager>.Instance.Open(type);
        }
    }
}

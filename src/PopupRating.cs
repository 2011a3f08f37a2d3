using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks for a store rating. Rating marks this app version as rated; either answer restarts the
/// gap LobbyManager waits before asking again.
/// </summary>
public class PopupRating : Popup
{
    public static RatingType type;

    public Text TextMessage;

    public override void Start()
    {
        base.Start();
        MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextMessage, type == RatingType.NEW_POPUP ? "Popup_Rating_New" : "Popup_Rating_Update");
    }

    public override void OnEventOK()
    {
        PlayerPrefs.SetInt("IS_RATING_OK" + GlobalSetting.ConfigData.AppVersion, 1);
        OnEventClose();
    }

    public override void OnEventClose()
    {
        PlayerPrefs.SetInt(LobbyManager.LAST_RATING_TICK, Utils.ConvertToTimestamp(DateTime.UtcNow));
        base.OnEventClose();
    }
}

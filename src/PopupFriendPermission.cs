/*
 * Asks the player for the Facebook friends permission. SetPopup fills the title and explanation
 * from language keys and records who asked. When online, OK runs the base handler, shows loading
 * and requests the user_friends permission with that origin. When offline, it opens the
 * connection-lost popup instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupFriendPermission : Popup
{
    public Text textExplanation;
    public Text textTitle;
    /// <summary>
    /// Stays ETC unless SetPopup supplies the caller.
    /// </summary>
    private AppEventManager.GetPermissionAccessedBy PermissionAccessedBy = AppEventManager.GetPermissionAccessedBy.ETC;

    public override void OnEventOK()
    {
        if(MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.Offline)
        {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
            return;
        }

        base.OnEventOK();
        MonoSingleton<UIManager>.Instance.ShowLoading();
        MonoSingleton<FacebookManager>.Instance.GetPermission_UserFriends(PermissionAccessedBy);
    }

    public void SetPopup(string titleKey, string explanationKey, AppEventManager.GetPermissionAccessedBy accessedBy)
    {
        MonoSingleton<ServerDataTable>.Instance.SetLangValue(textTitle, titleKey);
        MonoSingleton<ServerDataTable>.Instance.SetLangValue(textExplanation, explanationKey);
        PermissionAccessedBy = accessedBy;
    }
}

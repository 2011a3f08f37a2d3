/*
 * A login asks only for public_profile. OnLogin hides the loading UI and, unless the login was
 * cancelled or failed, fetches the name, stores the player's FbID and raises the lobby's
 * login-popup flag. Profile pictures are reserved per RawImage in a queue, and Update sends one
 * Graph request for the oldest reservation each frame. The texture that comes back is put on the
 * image only if that image still exists.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.UI;

/// <summary>
/// Facebook sign-in, friends permission and profile pictures. A login sets the player's FbID and
/// re-enters the lobby, which then shows the login result popup.
/// </summary>
public class FacebookManager : MonoSingleton<FacebookManager>
{
    /// <summary>
    /// Null until a FetchName answer arrives; it is filled asynchronously.
    /// </summary>
    public static string FBName;

    class ReservedImage
    {
        public string uid;
        public string url;
        public RawImage image;
    }

    readonly List<ReservedImage> reservedImages = new List<ReservedImage>();

    public bool IsLogin
    {
        get { return FB.IsLoggedIn; }
    }

    public bool Permission_User_Friends
    {
        // The IsLoggedIn check comes first, so the access token is read only while logged in.
        get { return FB.IsLoggedIn && AccessToken.CurrentAccessToken.Permissions.Contains("user_friends"); }
    }

    public override void Awake()
    {
        base.Awake();
        // A sign-in kept from an earlier run has no name yet.
        if (FB.IsLoggedIn)
            FetchName();
    }

    static void FetchName()
    {
        FB.API("/me?fields=name", HttpMethod.GET, me => FBName = me.ResultDictionary["name"] as string);
    }

    public void CallFBLogin(AppEventManager.FacebookLoginFromWhere fromWhere)
    {
        FB.LogInWithReadPermissions(new[] { "public_profile" }, OnLogin);
    }

    void OnLogin(LoginResult result)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            return;

        FetchName();
        MonoSingleton<PlayerDataManager>.Instance.FbID = result.AccessToken.UserId;
        LobbyManager.onAskLoginResultPopup = true;
        // In other scenes only the flag is set, and the popup waits for the next lobby visit.
        if (MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.Lobby)
        {
            MonoSingleton<PopupManager>.Instance.CloseAllPopup();
            MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.Lobby);
        }
    }

    public void GetPermission_UserFriends(AppEventManager.GetPermissionAccessedBy accessedBy)
    {
        // The callback only hides the loading UI, and the granted permission is later read through
        // Permission_User_Friends.
        FB.LogInWithReadPermissions(new[] { "user_friends" }, result => MonoSingleton<UIManager>.Instance.HideLoading());
    }

    public string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null, bool https = true)
    {
        // The query parts are joined with "&" in the order width, height, type, and the "?" is
        // added only when one of them is present. Width 50 with type "square" gives
        // "width=50&type=square".
        string url = (https ? "https" : "http") + "://graph.facebook.com/" + facebookID + "/picture";
        List<string> query = new List<string>();
        if (width != null)
            query.Add("width=" + width);
        if (height != null)
            query.Add("height=" + height);
        if (type != null)
            query.Add("type=" + type);
        return query.Count == 0 ? url : url + "?" + string.Join("&", query);
    }

    public void ReserveDownloadProfileImage(string uid, string url, RawImage image)
    {
        // Each RawImage has at most one reservation, and a new one replaces the old one.
        CancelReserveDownloadProfileImage(image);
        reservedImages.Add(new ReservedImage { uid = uid, url = url, image = image });
    }

    public void CancelReserveDownloadProfileImage(RawImage image)
    {
        reservedImages.RemoveAll(r => r.image == image);
    }

    void Update()
    {
        if (reservedImages.Count == 0)
            return;

        // The oldest reservation leaves the queue before its request, so it is sent only once.
        ReservedImage reserved = reservedImages[0];
        reservedImages.RemoveAt(0);
        FB.API(reserved.url, HttpMethod.GET, result =>
        {
            // An image destroyed in the meantime compares to null, and the texture is then left
            // unused.
            if (result.Texture != null && reserved.image != null)
            {
                result.Texture.name = "Profile_" + reserved.uid;
                reserved.image.texture = result.Texture;
            }
        });
    }

    public void OpenAPIInvitableFriendsList(AppEventManager.InvitePopupAccessedBy accessedBy)
    {
        // Only opens the invite popup; no Facebook request is made here.
        MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupInviteFriends);
    }
}

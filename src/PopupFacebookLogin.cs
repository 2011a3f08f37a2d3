/*
 * Facebook account-link popup with two modes chosen by SetPopup. Before linking, it shows a login
 * button that starts the Facebook login. As the result view, it hides the close button and shows a
 * claim button instead. Claiming plays a coin effect under ObjReward for two seconds while UI
 * input is blocked, then closes the popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopupFacebookLogin : PopupCombination
{
    public GameObject buttonLogin;
    public GameObject buttonClaim;
    bool isResultPopup = false;

    public GameObject ObjReward;
    public GameObject PrefabGetCoinEffect;

    private AppEventManager.FacebookLoginFromWhere fromWhere = AppEventManager.FacebookLoginFromWhere.ETC;

    /// <summary>
    /// popup 세팅
    /// </summary>
    /// <param name="isResult">true = result ui, false = before ui</param>
    ///        result ui - 계정연동 결과 ui
    ///        before ui - 계정연동 전 ui
    public void SetPopup(bool isResult, AppEventManager.FacebookLoginFromWhere fbLoginWhere = AppEventManager.FacebookLoginFromWhere.ETC)
    {
        // Both buttons are hidden first, so exactly one is active after either branch.
        buttonLogin.SetActive(false);
        buttonClaim.SetActive(false);
        isResultPopup = isResult;

        if (isResultPopup)
        {
            showCloseButton = false;
            buttonClaim.SetActive(true);
        }
        else
        {
            showCloseButton = true;
            buttonLogin.SetActive(true);
            // Only the before mode records the origin, and OnPressButtonLogin later passes it to
            // CallFBLogin; in result mode fromWhere keeps its earlier value.
            fromWhere = fbLoginWhere;
        }
    }

    override public void OnEventClose()
    {
        base.OnEventClose();
    }

    public void OnPressButtonLogin()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);

        // When offline, the connection-lost popup opens instead and no loading indicator is shown.
        if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.Offline)
        {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
            return;
        }

        MonoSingleton<UIManager>.Instance.ShowLoading();
        MonoSingleton<FacebookManager>.Instance.CallFBLogin(fromWhere);
    }

    public void OnPressButtonClaim()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);

        StartCoroutine(ShowGetCoinEffect());
    }

    private IEnumerator ShowGetCoinEffect()
    {
        var _eventSystem = UnityEngine.EventSystems.EventSystem.current;
        if (_eventSystem)
        {
            // Disabling the current EventSystem stops UI input during the effect, so Claim cannot
            // be pressed again; it is re-enabled just before the popup closes.
            _eventSystem.enabled = false;
        }

        var _obj = Instantiate(PrefabGetCoinEffect);
        _obj.transform.SetParent(ObjReward.transform, false);
        _obj.transform.localPosition = Vector3.zero;

        SoundSFX.Play(SFXIndex.GetCoin);

        yield return new WaitForSeconds(2f);

        Destroy(_obj);

        if (_eventSystem)
        {
            _eventSystem.enabled = true;
        }

        OnEventClose();
    }
}

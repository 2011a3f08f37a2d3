/*
 * Entrance popup for the one-coin challenge. On start it asks ContentsEventManager whether entry
 * is allowed and shows either the full-token view or a progress view with the collected count and
 * a gauge. The OK button repeats the same check: it loads the OneCoinChallenge scene when entry is
 * allowed, and otherwise presses the lobby's current level ball and closes.
 */
using UnityEngine;

using UnityEngine.UI;

public class PopupOneCoinChallengeEntrance : Popup
{

    public GameObject ObjTokenFull;
    public GameObject ObjTokenNotFull;
    public Text TextToken;              // 10개수집 형태
    public Slider tokenGage;            // 게이지

    public override void Start()
    {
        base.Start();

        int OccTokenCount = MonoSingleton<ContentsEventManager>.Instance.GetOCCTokenCount();
        int OccEntrance = MonoSingleton<ContentsEventManager>.Instance.EntranceFee;               

        if (MonoSingleton<ContentsEventManager>.Instance.CanIEnterDungoen())
        {
            ObjTokenFull.SetActive(true);
            ObjTokenNotFull.SetActive(false);
        }
        else
        {
            ObjTokenFull.SetActive(false);
            ObjTokenNotFull.SetActive(true);

            TextToken.text = OccTokenCount + " / " + OccEntrance;
            // The float casts stop the fraction from truncating to 0: 4 tokens against a fee of 10
            // shows 4 / 10 and a gauge of 0.4.
            tokenGage.value = (float)OccTokenCount / (float)OccEntrance;
        }     
    }

    private void Update()
    {

    }

    public void OnPressButtonOK()
    {
        if (MonoSingleton<ContentsEventManager>.Instance.CanIEnterDungoen())
        {
            SoundSFX.Play(SFXIndex.ButtonClick);
            MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.OneCoinChallenge);
        }
        else
        {
            MonoSingleton<LobbyManager>.Instance.PressCurrentLevelball();
            OnEventClose();
        }
    }
}

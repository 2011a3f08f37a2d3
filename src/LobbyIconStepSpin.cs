/*
 * Refreshes the step spin icon every frame from the stored spin time. While time remains, it shows
 * the wait sprite and a countdown. At zero it shows the ready sprite and hides the text. Pressing
 * the icon clears the automatic popup flag. It then opens the tutorial popup while the obscured
 * StepSpinTutorial pref is 0, and the reward popup otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step spin icon: the ready image, or the waiting image with the time left until the next spin.
/// </summary>
public class LobbyIconStepSpin : LobbyIcon
{
    public Image ImageStepSpin;
    public Sprite SpriteSpinReady;
    public Sprite SpriteSpinWait;
    public Text TextRemainTime;

    void Update()
    {
        SetStepSpinImage();
    }

    public void SetStepSpinImage()
    {
        // Truncated to whole seconds, so at exactly 0 the icon already reads ready.
        int remainSec = (int)MonoSingleton<PlayerDataManager>.Instance.GetStepSpinRemainTimeSec();
        ImageStepSpin.sprite = remainSec > 0 ? SpriteSpinWait : SpriteSpinReady;
        TextRemainTime.gameObject.SetActive(remainSec > 0);
        TextRemainTime.text = Utils.GetTimeFormat(remainSec);
    }

    public void AfterStepSpinClose()
    {
        SetStepSpinImage();
    }

    public void OnPressButtonStepSpin()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        AppEventManager.m_TempBox.AutoStepSpinPopup = false;
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("StepSpinTutorial", 0) == 0)
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupCoinSpinTutorial);
        else
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupEventStepSpinReward);
    }
}

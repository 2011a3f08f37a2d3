/*
 * Coin spin tutorial. Each time it is enabled, a coroutine hides every part, then reveals them in
 * sequence. Clicking closes all popups, opens the step spin reward popup in tutorial mode at step
 * 2, and stores a flag marking the tutorial as done.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 코인 스핀 튜토리얼.
/// </summary>
public class PopupCoinSpinTutorial : Popup
{
	public GameObject arrow1, arrow2, arrow3;
	public GameObject gameplay1, gameplay2, gameplay3; 
	public GameObject desc, buttonOk, effect;

	public override void OnEnable()
	{
		base.OnEnable();
		StartCoroutine(processTutorialEffect());
	}

	/// <summary>
	/// Each gameplay image appears 0.5 s after the previous step, and its arrow follows 0.35 s
	/// later. Then the description and button appear, and finally the effect, about 3.4 s after
	/// enabling.
	/// </summary>
	private IEnumerator processTutorialEffect()
	{
		arrow1.SetActive(false);
		arrow2.SetActive(false);
		arrow3.SetActive(false);
		gameplay1.SetActive(false);
		gameplay2.SetActive(false);
		gameplay3.SetActive(false);
		desc.SetActive(false);
		buttonOk.SetActive(false);
		effect.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		gameplay1.SetActive(true);
		yield return new WaitForSeconds(0.35f);
		arrow1.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		gameplay2.SetActive(true);
		yield return new WaitForSeconds(0.35f);
		arrow2.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		gameplay3.SetActive(true);
		yield return new WaitForSeconds(0.35f);
		arrow3.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		desc.SetActive(true);
		buttonOk.SetActive(true);
		yield return new WaitForSeconds(0.35f);
		effect.SetActive(true);
	}

	public void OnClick()
	{
		// 팝업 전부 닫고 시퀀스 팝업 호출.
		MonoSingleton<PopupManager>.Instance.CloseAllPopup(false);
		MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupEventStepSpinReward);
		PopupStepSpinReward.isTutorial = true;
		PopupStepSpinReward.tutorialStep = 2;

		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("StepSpinTutorial", 1);
	}

}

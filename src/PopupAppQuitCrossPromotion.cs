/*
 * Quit-time cross-promotion popup. If promotion data or the large banner isn't ready, it destroys
 * itself and quits the app. Otherwise it shows the banner, reports whether the player dismissed it
 * or pressed download, and on download opens the target app's URL.
 */
using UnityEngine.UI;

public class PopupAppQuitCrossPromotion : Popup
{
	public RawImage ImageBanner;

	private bool isPressDownloadButton;

	public override void Start()
	{
		if (!CM_main.instance.isCrossPromotionSuceess || !CM_main.instance.CM_LageBanner)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			UnityEngine.Application.Quit();
		}
		else
		{
			ImageBanner.texture = CM_main.instance.CM_LageBanner;
			base.Start();
		}
	}

	public override void OnEventClose()
	{
		if (!isPressDownloadButton)
		{
			MonoSingleton<AppEventManager>.Instance.SendAppEventDorteriaCrossPromotionConversionRate(true, "App Quit");
		}
		base.OnEventClose();
	}

	public override void OnEventOK()
	{
		isPressDownloadButton = true;
		MonoSingleton<AppEventManager>.Instance.SendAppEventDorteriaCrossPromotionConversionRate(false, "App Quit");
		base.OnEventOK();
		UnityEngine.Application.OpenURL(CM_main.instance.TargetAppUrl);
	}

	public void OnEventExit()
	{
		// Calls the base close directly, so this class's close analytics event is skipped, then
		// quits.
		base.OnEventClose();
		UnityEngine.Application.Quit();
	}
}

/*
 * Shows the cookie button only while the league is enabled. While it is shown, LateUpdate writes
 * the live cookie count, or the temporary reward value while a cookie effect is pending.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateCookieCurrency : MonoBehaviour
{
	public Text cookieCurrencyText=null;
	public GameObject cookieCurrencyButton=null;
		
	void LateUpdate ()
	{
		if(MonoSingleton<PlayerDataManager>.Instance.IsEnableLeague())
		{
			cookieCurrencyButton.SetActive(true);
			
			if (cookieCurrencyText)
			{
				if (!MonoSingleton<UIManager>.Instance.isWaitingToUpdateForCookieEffect)
				{
					cookieCurrencyText.text = Utils.GetCurrencyNumberString(MonoSingleton<PlayerDataManager>.Instance.Cookie);
				}
				else
				{
					cookieCurrencyText.text = Utils.GetCurrencyNumberString(MonoSingleton<PlayerDataManager>.Instance.tempCookieForReward);
				}
			}
		}
		else
		{
			// With the league disabled, the text is left as it is and only the button is hidden.
			cookieCurrencyButton.SetActive(false);
		}
		
	}
}

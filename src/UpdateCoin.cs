/*
 * Each frame after updates, copies the player's coin count into the attached Text unless a coin
 * effect is pending.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateCoin : MonoBehaviour 
{
	Text text;

	void Start () 
	{
		text = GetComponent<Text>();
	}
	
	void LateUpdate () 
	{
		if( text )
		{
			if (!MonoSingleton<UIManager>.Instance.isWaitingToUpdateForEffect)
			{
				text.text = Utils.GetCurrencyNumberString(MonoSingleton<PlayerDataManager>.Instance.Coin);
			}
		}
	}
}

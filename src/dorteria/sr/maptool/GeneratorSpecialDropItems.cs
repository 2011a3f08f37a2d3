/*
 * Forwards edited text and this object's name to the GeneratorSpecialDropList on its grandparent.
 */
namespace dorteria.sr.maptool
{
	using UnityEngine.UI;
	using UnityEngine;

	public class GeneratorSpecialDropItems : MonoBehaviour
	{
		public void OnEndEdit(string text)
		{
			transform.parent.parent.GetComponent<GeneratorSpecialDropList>().OnChangeItemsProb(gameObject.name, text);
		}
	}
}

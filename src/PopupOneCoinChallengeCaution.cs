/*
 * Empty Popup subclass; it adds no members to the base Popup.
 */
using UnityEngine;



public class PopupOneCoinChallengeCaution : Popup
{
}

/*
 * A popup holding only a message Text, closed through Popup's handlers.
 */
using UnityEngine.UI;

public class PopupRecvGetHelp : Popup
{
    public Text TextMessage;
}

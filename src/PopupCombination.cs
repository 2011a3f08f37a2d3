using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup made of a title, a description and an optional close button, filled in Start.
/// </summary>
public class PopupCombination : Popup
{
    public string strTitle;
    public Text TextTitle;
    public Text TextDesc;
    public GameObject ObjCloseButton;
    public bool showCloseButton = true;

    public override void Start()
    {
        base.Start();
        if (!string.IsNullOrEmpty(strTitle))
            TextTitle.text = strTitle;
        ObjCloseButton.SetActive(showCloseButton);
    }
}

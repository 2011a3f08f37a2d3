using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells that a quest is complete, with its progress; it goes away after ShowTime seconds.
/// </summary>
public class BannerCompleteQuest : MonoBehaviour
{
    public Text TextMessage;
    public float ShowTime = 2f;

    public void SetData(QuestUserData quest)
    {
        TextMessage.text = quest.GetProgressSliderValueText();
        Destroy(gameObject, ShowTime);
    }
}

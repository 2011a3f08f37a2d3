using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One quest row: icon, title, description and progress (text and slider) of the player's quest at listIndex.
/// </summary>
public class ItemsQuestList : MonoBehaviour
{
    public Image ImageIcon;
    public Text TextTitle;
    public Text TextDesc;
    public Text TextProgress;
    public Slider SliderProgress;

    public void SetItem(int listIndex, int questIndex)
    {
        QuestUserData data = MonoSingleton<QuestManager>.Instance.m_QuestUserData[listIndex];
        ImageIcon.sprite = QuestManager.GetSprite(data.questType);
        QuestManager.SetQuestTitleText(TextTitle, questIndex);
        QuestManager.SetQuestDescText(TextDesc, questIndex);
        TextProgress.text = data.GetProgressSliderValueText();
        SliderProgress.value = data.GetProgressSliderValue();
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The quest list (lobby quest icon): one ItemsQuestList row per quest, the total progress, claim of the completed
/// quests, the all-clear reward while it is due, and a reset (a new draw, counted per week).
/// </summary>
public class PopupQuestList : PopupCombination
{
    public RectTransform Rows;
    public Slider TotalProgress;
    public Button ButtonAllClear;

    public override void OnEnable()
    {
        base.OnEnable();
        Refresh();
    }

    void Refresh()
    {
        QuestManager quests = MonoSingleton<QuestManager>.Instance;
        foreach (Transform row in Rows)
            Destroy(row.gameObject);
        for (int i = 0; i < quests.m_QuestUserData.Count; i++)
            Instantiate(Resources.Load<GameObject>("Items/ItemsQuestList"), Rows).GetComponent<ItemsQuestList>().SetItem(i, quests.m_QuestUserData[i].index);
        TotalProgress.value = quests.GetTotalProgressSliderValue();
        ButtonAllClear.interactable = quests.IsAllClear() && !quests.IsRecvAllClearReward;
    }

    public void Claim()
    {
        foreach (QuestUserData quest in MonoSingleton<QuestManager>.Instance.m_QuestUserData)
            quest.OnPressClaim(true);
        Refresh();
    }

    public void AllClear()
    {
        MonoSingleton<QuestManager>.Instance.RecvAllClearReward();
        Refresh();
    }

    public void ResetQuests()
    {
        MonoSingleton<QuestManager>.Instance.ResetQuest();
        Refresh();
    }
}

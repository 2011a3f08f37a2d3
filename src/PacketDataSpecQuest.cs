/// <summary>
/// Serializable quest spec row. Its quest type is not stored: each read derives it from category
/// and clear type through QuestManager.ConvertToQuestType.
/// </summary>
[System.Serializable]
public class PacketDataSpecQuest
{
    public int id;
    public int is_use;
    public int restriction;
    public int category;
    public int clear_type;
    public int clear_num;
    public int reward_1;
    public int reward_value_1;
    public int reward_2;
    public int reward_value_2;

    public QuestType questType
    {
        get { return QuestManager.ConvertToQuestType(category, clear_type); }
    }
}

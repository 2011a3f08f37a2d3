/// <summary>
/// One-coin challenge info under m_ONECOIN_INFO: timing and token limits, a gids string, four
/// numbered reward kind and count pairs, and one middle reward pair.
/// </summary>
public class ResPacketOneCoinChallenge : ResPacketBase
{
    public Data m_ONECOIN_INFO;

    public class Data
    {
        public int oid;
        public int remain_time;
        public int max_token;
        public int dungeon_period;
        public string gids;
        public int reward_kind_1, reward_count_1, reward_kind_2, reward_count_2;
        public int reward_kind_3, reward_count_3, reward_kind_4, reward_count_4;
        public int middle_reward_kind, middle_reward_count;
    }
}

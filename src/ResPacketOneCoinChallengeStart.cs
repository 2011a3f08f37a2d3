/// <summary>
/// Challenge start response, where m_ONECOIN_START carries only the play count.
/// </summary>
public class ResPacketOneCoinChallengeStart : ResPacketBase
{
    public Data m_ONECOIN_START;

    public class Data
    {
        public int play_count;
    }
}

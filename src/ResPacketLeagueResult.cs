/// <summary>
/// League result response: a rank number, player info and league data, under m_LEAGUE_RESULT.
/// </summary>
public class ResPacketLeagueResult : ResPacketBase
{
    public Data m_LEAGUE_RESULT;

    public class Data
    {
        public int rank;
        public PacketDataMyInfo myinfo;
        public PacketDataLeague league;
    }
}

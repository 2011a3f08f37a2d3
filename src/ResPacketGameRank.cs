/*
 * Game rank response, with the rank entries as a list under m_GAME_RANK.rank.
 */
using System.Collections.Generic;

public class ResPacketGameRank : ResPacketBase
{
    public Data m_GAME_RANK;

    public class Data
    {
        public List<PacketDataRankInfo> rank;
    }
}

/*
 * Login response whose fields sit at top level rather than under a wrapper: player info, friends,
 * string-keyed ad options and ad rewards, league, cohort sale and help level data.
 */
using System.Collections.Generic;

public class ResPacketLogin : ResPacketBase
{
    public PacketDataMyInfo myinfo;
    public List<PacketDataAppFriend> friends;
    public Dictionary<string, int> ad_option;
    public Dictionary<string, int> ad_reward;
    public PacketDataLeague league;
    public PacketDataCohortSale cohort;
    public PacketDataHelpLevel help;
}

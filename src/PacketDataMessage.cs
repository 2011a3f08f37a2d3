/*
 * An inbox message: its senders, action, type, and optional help or reward parts.
 */
using System.Collections.Generic;

public class PacketDataMessage
{
    public List<string> send_uid;
    public string action;
    public string type;
    public PacketDataHelpMessage help;
    public PacketDataMessageCenterCSReward cs;
}

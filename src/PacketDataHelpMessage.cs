/// <summary>
/// Level gid and expire value of a help message in the inbox.
/// </summary>
public class PacketDataHelpMessage
{
    public int gid;
    public int expire;
}

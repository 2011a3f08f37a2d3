/// <summary>
/// A friend's uid and level gid, kept as recvFriendHelpLevel after login.
/// </summary>
public class PacketDataHelpLevel
{
    public string f_uid;
    public int gid;
}

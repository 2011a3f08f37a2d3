/// <summary>
/// A friend from the login answer, stored by uid in dicFriendsInfo.
/// </summary>
public class PacketDataAppFriend
{
    public string uid;
    public string name;
    public int gid;
    public int star_point;
    public string profile_url;
    public int rlife_send_time;
}

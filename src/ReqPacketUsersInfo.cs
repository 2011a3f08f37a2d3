/// <summary>
/// Users info request, where app_users travels as a single string.
/// </summary>
public class ReqPacketUsersInfo
{
    public string app_users;
}

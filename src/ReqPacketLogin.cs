public class ReqPacketLogin
{
    public string uid;
    public string fb_id;
}

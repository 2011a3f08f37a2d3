public class ReqPacketLogin
{
    public string uid;
    public string fb_id;
    // The offline sync's grants the server has not had yet.
    public PacketDataItemList[] items;
}

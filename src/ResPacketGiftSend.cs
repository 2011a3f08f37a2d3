/// <summary>
/// Gift send response: a result string and player info under m_GIFT_SEND.
/// </summary>
public class ResPacketGiftSend : ResPacketBase
{
    public Data m_GIFT_SEND;

    public class Data
    {
        public string result;
        public PacketDataMyInfo myinfo;
    }
}

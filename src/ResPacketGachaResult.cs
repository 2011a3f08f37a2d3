/// <summary>
/// Gacha result response whose m_GIFT_BOX_RESULT holds only player info.
/// </summary>
public class ResPacketGachaResult : ResPacketBase
{
    public Data m_GIFT_BOX_RESULT;

    public class Data
    {
        public PacketDataMyInfo myinfo;
    }
}

/// <summary>
/// Buy-item response, with the player info at m_EXCHANGE_ITEM.myinfo.
/// </summary>
public class ResPacketBuyItem : ResPacketBase
{
    public Data m_EXCHANGE_ITEM;

    public class Data
    {
        public PacketDataMyInfo myinfo;
    }
}

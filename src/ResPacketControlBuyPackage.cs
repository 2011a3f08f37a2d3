/// <summary>
/// Package purchase response: player info, cohort sale data and an item list, all under
/// m_BUY_PACKAGE.
/// </summary>
public class ResPacketControlBuyPackage : ResPacketBase
{
    public Data m_BUY_PACKAGE;

    public class Data
    {
        public PacketDataMyInfo myinfo;
        public PacketDataCohortSale cs;
        public PacketDataItemList[] item;
    }
}

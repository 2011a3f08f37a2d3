/// <summary>
/// Response whose player info arrives under m_NOTICE_CHECK.myinfo.
/// </summary>
public class ResPacketCSRewarded : ResPacketBase
{
    public Data m_NOTICE_CHECK;

    public class Data
    {
        public PacketDataMyInfo myinfo;
    }
}

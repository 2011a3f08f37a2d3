/// <summary>
/// Response carrying cohort sale data in m_COHORT_TIME beside the error code.
/// </summary>
public class ResPacketControlCohortTime : ResPacketBase
{
    public PacketDataCohortSale m_COHORT_TIME;
}

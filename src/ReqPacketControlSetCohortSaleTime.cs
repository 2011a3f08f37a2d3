/// <summary>
/// Request carrying only the integer cid for setting the cohort sale time.
/// </summary>
public class ReqPacketControlSetCohortSaleTime
{
    public int cid;
}

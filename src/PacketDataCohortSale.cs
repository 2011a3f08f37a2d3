/// <summary>
/// Server fields for a cohort sale: id, times, flag and type.
/// </summary>
public class PacketDataCohortSale
{
    public int cid;
    public int buy_time;
    public int remain_time;
    public int set_time;
    public int set_flag;
    public int is_type;
}

/// <summary>
/// League state; SetLeague turns remain_time into an absolute end timestamp.
/// </summary>
public class PacketDataLeague
{
    public int lid;
    public int rank;
    public int remain_time;
    public int cookie;
}

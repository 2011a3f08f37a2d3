/// <summary>
/// Request for buying an item, made of three plain integer fields.
/// </summary>
public class ReqPacketBuyItem
{
    public int gid;
    public int target_id;
    public int target_type;
}

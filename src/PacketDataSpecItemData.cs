/// <summary>
/// Serializable item spec: id, name, type, normal count, price and use value.
/// </summary>
[System.Serializable]
public class PacketDataSpecItemData
{
    public int iid;
    public string item_name;
    public int item_type;
    public int normal_cnt;
    public int normal_price;
    public int use;
}

/// <summary>
/// Serializable package spec: index, price and reward counts, empty unless filled.
/// </summary>
[System.Serializable]
public class PacketDataSpecPackage
{
    [System.Serializable]
    public class Reward
    {
        public int r_cnt;
    }

    public int sp_idx;
    public float price;
    public Reward[] list = new Reward[0];
}

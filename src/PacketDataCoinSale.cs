/// <summary>
/// Coin sale fields: the remaining time plus five coin and rate pairs.
/// </summary>
public class PacketDataCoinSale
{
    public int remain_time;
    public int coin_1, coin_2, coin_3, coin_4, coin_5;
    public int rate_1, rate_2, rate_3, rate_4, rate_5;
}

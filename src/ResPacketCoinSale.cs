/// <summary>
/// Coin sale response: the base error code plus sale data in m_COIN_SALE.
/// </summary>
public class ResPacketCoinSale : ResPacketBase
{
    public PacketDataCoinSale m_COIN_SALE;
}

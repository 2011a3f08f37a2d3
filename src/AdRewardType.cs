/// <summary>
/// Reward kinds whose enum names serve as ad placement ids and server option keys.
/// </summary>
public enum AdRewardType
{
    Life,
    Help,
    Package,
    Coin,
    GuestBonus,
    OneCoinRetry
}

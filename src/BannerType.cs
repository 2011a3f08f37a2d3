/// <summary>
/// Members number from zero in declaration order; reordering changes their int values.
/// </summary>
public enum BannerType
{
    GettingToken,
    BannerUpdate,
    CompleteQuest
}

/// <summary>
/// One member per step list in TutorialList.
/// </summary>
public enum TutorialBlockerType
{
    NONE,
    Buy5Move,
    BuyCoin,
    BuyLife,
    GretelsTreeFirst,
    InGameItemStoreCandyCranes,
    InGameItemStoreCandyPack,
    InGameItemStoreHammer,
    InGameItemStoreShuffle,
    PreBooster,
    StepSpin,
}

public enum TutorialBlockerType
{
    NONE,
    BuyCoin,
    BuyLife,
    GretelsTreeFirst,
}

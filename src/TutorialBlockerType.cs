/// <summary>
/// Tutorials that TutorialBlockerEvent can run; NONE, the default, means it is idle.
/// </summary>
public enum TutorialBlockerType
{
    NONE,
    BuyCoin,
    GretelsTreeFirst,
}

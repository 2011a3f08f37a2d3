public class PopupDailyBonusLevelReward
{
    /// <summary>
    /// Reward boxes a day's daily bonus level can give; DailyBonusLevelHistory counts up to it.
    /// </summary>
    public const int MaxRewardBox = 3;
}

using System;

/// <summary>
/// Context kept between analytics events: where the player came from and the one-coin challenge
/// counters that the events report.
/// </summary>
public class AppEventTempBox
{
    public AppEventManager.AdAccessedBy adAccessedBy;
    public AppEventManager.LifeAccessedBy askLifeAccessedBy;
    public AppEventManager.LifeAccessedBy sendLifeAccessedBy;
    public AppEventManager.CoinCategory coinCategory = AppEventManager.CoinCategory.Null;
    public AppEventManager.CoinPurchasedProductType coinProductType;
    public int isExistFacebookAcount;
    public bool AutoStepSpinPopup;
    public DateTime PurchaseFunnelStepElapsedTime = DateTime.Now;

    public int DungeonOpenCount;
    public int DungeonLevelPlayCount;
    public int DungeonLevelFailCount;
    public int MidRewardCountInDungeon;
    public int MidRewardCountInEvent;
    public int MidRewardFailedCount;
    public int[] ClearCountPerLevel;
    public int[] FailCountPerLevel;
    public int FirstGetTokenTime;
    public int GetTokenCountInLevel;
    public bool TokenCountSwitch;
    public bool CompleteToGetToken;
}

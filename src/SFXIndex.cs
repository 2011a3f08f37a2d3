public enum SFXIndex
{
    ButtonClick,
    EarnStar1,
    DailyBonusGet,
    NewLevelOpen,
    Scroll,
    GetCoin,
    BlockSwap,
    FortuneCookie,
    RandomBoxPopupOpen,
    RandomBoxReward,
    RandomBoxOpenRestBox,
    OCCLevelFailEffect,
    OCCFinalPopupGingle,
    OCCLevelClearEffect,
    PopupShowAfterClick
}

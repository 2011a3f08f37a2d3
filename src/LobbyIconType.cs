/// <summary>
/// Index of each icon in LobbyManager.listLobbyIcons (nine icons); the icon location table keys
/// them as value + 1. GetPet and Challenge are older names of the Quest and OnecoinChallenge icons.
/// </summary>
public enum LobbyIconType
{
    BuffItem,
    CohortSale,
    CrossPromotion,
    DailyBonusLevel,
    League,
    OnecoinChallenge,
    Quest,
    StepSpin,
    SweetGarden,
    GetPet = Quest,
    Challenge = OnecoinChallenge,
}

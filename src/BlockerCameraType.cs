/// <summary>
/// Six camera kinds, numbered from 0 in the order listed.
/// </summary>
public enum BlockerCameraType
{
    Popup,
    CoinCurrency,
    Lobby,
    GretelsTree,
    GameUI,
    Game,
}

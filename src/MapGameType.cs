/// <summary>
/// Kind of play a level uses: normal or one-coin clear.
/// </summary>
public enum MapGameType
{
    Normal,
    OneCoinClear,
}

/// <summary>
/// Item kinds numbered from 1, so no kind has the default value 0.
/// </summary>
public enum ServerItemIndex
{
    Currency = 1,
    Life = 2,
    RandomBox = 3,
    Mileage = 4,
    BuffRainbowBomb = 5,
}

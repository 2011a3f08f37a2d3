/// <summary>
/// Two chip kinds, and Chip.IsMatchable accepts only Normal.
/// </summary>
public enum ChipType
{
    Normal,
    BringDown,
}

/// <summary>
/// The eight neighbour directions of a board cell; Null, the default, means no side.
/// </summary>
public enum Side
{
    Null,
    Top,
    Bottom,
    Left,
    Right,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
}

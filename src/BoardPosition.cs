/// <summary>
/// A board cell; (-1, -1) is no cell.
/// </summary>
public class BoardPosition
{
    public int x;
    public int y;

    public BoardPosition(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

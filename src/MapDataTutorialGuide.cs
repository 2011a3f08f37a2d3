using System.Collections.Generic;

/// <summary>
/// One in-game tutorial step: the cells it highlights and the two cells of the swap it asks for.
/// </summary>
public class MapDataTutorialGuide
{
    public BoardPosition TutoControl1 = new BoardPosition(-1, -1);
    public BoardPosition TutoControl2 = new BoardPosition(-1, -1);
    public List<BoardPosition> TutoHighlight = new List<BoardPosition>();
}

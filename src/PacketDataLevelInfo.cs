/// <summary>
/// A level's stars and best score, merged with local records as maxima.
/// </summary>
public class PacketDataLevelInfo
{
    public int gid;
    public int star_point;
    public int best_score;
}

/// <summary>
/// One ranking entry: a user's uid and score.
/// </summary>
public class PacketDataRankInfo
{
    public string uid;
    public int score;
}

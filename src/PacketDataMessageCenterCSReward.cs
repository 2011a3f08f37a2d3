/// <summary>
/// A reward message's item index, count and message id, used on accept.
/// </summary>
public class PacketDataMessageCenterCSReward
{
    public int idx;
    public int value;
    public int mid;
}

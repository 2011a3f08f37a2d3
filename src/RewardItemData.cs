/// <summary>
/// An item index and count pair, in the form PopupRewardItems.SetData takes.
/// </summary>
public class RewardItemData
{
    public ServerItemIndex itemIndex;
    public int count;

    public RewardItemData(ServerItemIndex itemIndex, int count)
    {
        this.itemIndex = itemIndex;
        this.count = count;
    }
}

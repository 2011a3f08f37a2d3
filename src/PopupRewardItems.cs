/*
 * Both SetData overloads reduce each item to an index and count pair and hand it to AddRow. AddRow
 * clones the template under the template's own parent, fills the clone, and activates it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists received items, one row per item cloned from ItemTemplate (an Image and a Text).
/// </summary>
public class PopupRewardItems : Popup
{
    public GameObject ItemTemplate;

    public void SetData(PacketDataItemList[] items)
    {
        foreach (PacketDataItemList item in items)
        {
            // The packet's integer item_idx is cast to ServerItemIndex.
            AddRow((ServerItemIndex)item.item_idx, item.item_count);
        }
    }

    public void SetData(RewardItemData[] items)
    {
        foreach (RewardItemData item in items)
        {
            AddRow(item.itemIndex, item.count);
        }
    }

    void AddRow(ServerItemIndex index, int count)
    {
        // The template itself is left untouched, and each clone is activated separately. Calling
        // SetData again appends rows after the existing ones.
        GameObject row = Instantiate(ItemTemplate, ItemTemplate.transform.parent);
        row.SetActive(true);
        row.GetComponentInChildren<Image>().sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite(index);
        row.GetComponentInChildren<Text>().text = PlayerDataManager.GetRewardCountValue(index, count);
    }
}

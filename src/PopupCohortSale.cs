using UnityEngine.UI;

public class PopupCohortSale : Popup
{
    public Text TextRemainTime;

    public void SetPopup(PacketDataCohortSale data)
    {
        // ContentsEventManager holds set_flag at 1 until the sale has been shown.
        MonoSingleton<ContentsEventManager>.Instance.CheckFirstPopup();
        Update();
    }

    void Update()
    {
        TextRemainTime.text = Utils.GetTimeFormat(MonoSingleton<ContentsEventManager>.Instance.GetCohortSaleRemainTimeSec());
    }
}

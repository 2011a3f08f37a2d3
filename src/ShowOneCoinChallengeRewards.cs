using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Same reward listing as PopupOneCoinChallengeReward, without the sound, mission check or claim.
/// </summary>
public class ShowOneCoinChallengeRewards : MonoBehaviour
{
    public GameObject[] ObjsRewardItems;

    public bool isFinalReward = true;

    void Start()
    {
        for (int i = 0; i < ObjsRewardItems.Length; i++)
        {
            ObjsRewardItems[i].SetActive(false);
        }

        int i1 = 0;
        int num = 0;

        if (isFinalReward)
        {
            // Needs at least as many slots as there are reward types.
            foreach (int nTypeNum in MonoSingleton<ContentsEventManager>.Instance.listOCCRewards.Keys)
            {
                num = MonoSingleton<ContentsEventManager>.Instance.listOCCRewards[nTypeNum];


                ObjsRewardItems[i1].SetActive(true);
                Image rewardIcon = ObjsRewardItems[i1].GetComponentInChildren<Image>();
                if (rewardIcon)
                {
                    rewardIcon.sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite((ServerItemIndex)nTypeNum);
                }
                Text rewardText = ObjsRewardItems[i1].GetComponentInChildren<Text>();
                if (rewardText)
                {
                    rewardText.text = num.ToString();
                }


                i1++;
            }
        }
        else
        {
            foreach (int nTypeNum in MonoSingleton<ContentsEventManager>.Instance.listOCCMidRewards.Keys)
            {
                num = MonoSingleton<ContentsEventManager>.Instance.listOCCMidRewards[nTypeNum];


                ObjsRewardItems[i1].SetActive(true);
                Image rewardIcon = ObjsRewardItems[i1].GetComponentInChildren<Image>();
                if (rewardIcon)
                {
                    rewardIcon.sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite((ServerItemIndex)nTypeNum);
                }
                Text rewardText = ObjsRewardItems[i1].GetComponentInChildren<Text>();
                if (rewardText)
                {
                    rewardText.text = num.ToString();
                }


                i1++;
            }
        }

    }
}

/*
 * Fills reward slots with one-coin challenge rewards on Start. Every slot is hidden first; then
 * each reward type from listOCCRewards, or from listOCCMidRewards when isFinalReward is false,
 * activates the next slot with its sprite and count. It shows the same rewards as the reward
 * popup, without its sound or mission steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowOneCoinChallengeRewards : MonoBehaviour
{
    public GameObject[] ObjsRewardItems;

    /// <summary>
    /// Public, so it can be set in the Inspector. It must be set before Start, which reads it only
    /// once.
    /// </summary>
    public bool isFinalReward = true;

    void Start()
    {
        for (int i = 0; i < ObjsRewardItems.Length; i++)
        {
            ObjsRewardItems[i].SetActive(false);
        }

        int slotIndex = 0;
        int rewardCount = 0;

        if (isFinalReward)
        {
            // Slots fill in dictionary key order, so the first type enumerated lands in slot 0
            // with its count as text. ObjsRewardItems needs a slot for each reward type.
            foreach (int nTypeNum in MonoSingleton<ContentsEventManager>.Instance.listOCCRewards.Keys)
            {
                rewardCount = MonoSingleton<ContentsEventManager>.Instance.listOCCRewards[nTypeNum];


                ObjsRewardItems[slotIndex].SetActive(true);
                Image rewardIcon = ObjsRewardItems[slotIndex].GetComponentInChildren<Image>();
                if (rewardIcon)
                {
                    rewardIcon.sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite((ServerItemIndex)nTypeNum);
                }
                Text rewardText = ObjsRewardItems[slotIndex].GetComponentInChildren<Text>();
                if (rewardText)
                {
                    rewardText.text = rewardCount.ToString();
                }


                slotIndex++;
            }
        }
        else
        {
            foreach (int nTypeNum in MonoSingleton<ContentsEventManager>.Instance.listOCCMidRewards.Keys)
            {
                rewardCount = MonoSingleton<ContentsEventManager>.Instance.listOCCMidRewards[nTypeNum];


                ObjsRewardItems[slotIndex].SetActive(true);
                Image rewardIcon = ObjsRewardItems[slotIndex].GetComponentInChildren<Image>();
                if (rewardIcon)
                {
                    rewardIcon.sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite((ServerItemIndex)nTypeNum);
                }
                Text rewardText = ObjsRewardItems[slotIndex].GetComponentInChildren<Text>();
                if (rewardText)
                {
                    rewardText.text = rewardCount.ToString();
                }


                slotIndex++;
            }
        }

    }
}

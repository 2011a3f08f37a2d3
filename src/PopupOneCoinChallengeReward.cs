/*
 * Reward popup for the one-coin challenge. Start hides every slot, then fills one slot per reward
 * type from either the final or the mid-run reward dictionary, choosing by isFinalReward. Final
 * rewards also swap the music for a jingle and may complete the OneCoin mission. Claiming sends
 * the clear-dungeon event for final rewards only, then closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopupOneCoinChallengeReward : Popup
{
    public GameObject[] ObjsRewardItems;    

    /// <summary>
    /// SetData must run before Start to take effect; if it is never called, the final rewards are
    /// shown.
    /// </summary>
    private bool isFinalReward = true;

    public void SetData(bool isFinal)
    {
        isFinalReward = isFinal;
    }

    public override void Start()
    {
        base.Start();

        for (int i = 0; i < ObjsRewardItems.Length; i++)
        {
            ObjsRewardItems[i].SetActive(false);
        }

        int slotIndex = 0;
        int rewardCount = 0;

        if (isFinalReward)
        {
            // The jingle coroutine runs on UIManager, so closing this popup does not stop the
            // delayed return of lobby music.
            MonoSingleton<UIManager>.Instance.StartCoroutine(SetSound());
            // Each reward type fills the next slot in dictionary order with its icon and count.
            // ObjsRewardItems must hold at least as many slots as there are reward types.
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

            // The OneCoin mission is completed, and its popup opened, only while a challenge runs
            // and not all of its rewards have been received.
            if (MonoSingleton<AmazonMissionManager>.Instance.IsChallenging() &&
                !MonoSingleton<AmazonMissionManager>.Instance.IsReceivedAllOfReward())
            {
                MonoSingleton<AmazonMissionManager>.Instance.SetMissionComplete(MomentType.OneCoin);
                MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupAmazonChallenge);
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

    IEnumerator SetSound()
    {
        SoundManager.StopSFX();
        SoundManager.StopMusicImmediately();

        SoundSFX.PlayCap(SFXIndex.OCCFinalPopupGingle, null);

        // Lobby music resumes after a fixed 3.529-second wait, because all sound was stopped
        // above.
        yield return new WaitForSeconds(3.529f);
        SoundManager.PlayConnection(MusicKind.Lobby.ToString());
    }

    public void OnPressButtonClaim()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);
        // Only claiming the final reward sends the clear-dungeon event.
        if (isFinalReward)
        {
            MonoSingleton<AppEventManager>.Instance.SendAppEventOneCoinClearDungeon();
        }
        OnEventClose();
    }
}

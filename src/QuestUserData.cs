/*
 * Holds one quest's state as serializable fields, which QuestManager stores as a JSON list.
 * Progress counts up toward clearNum, completion means progressNum reaching clearNum, and
 * OnPressClaim grants the table rewards once and saves through QuestManager.
 */
using UnityEngine;

[System.Serializable]
public class QuestUserData {
    public int index;
    public QuestType questType;
    public int clearNum;
    public int progressNum;
    /// <summary>
    /// Set once in OnPressClaim; QuestManager.CheckRefreshQuest needs it true on every quest.
    /// </summary>
    public bool isRecvReward = false;

    public QuestUserData()
    {

    }

    /// <summary>
    /// Copies id, type and target from a table row and starts progress at 0; the claim flag stays
    /// false.
    /// </summary>
    public QuestUserData(PacketDataSpecQuest data)
    {
        index = data.id;
        questType = data.questType;
        clearNum = data.clear_num;
        progressNum = 0;
    }

    /// <summary>
    /// Progress past clearNum still counts, and with clearNum 0 a new quest is complete at once.
    /// </summary>
    public bool IsComplete()
    {
		if (this.progressNum >= this.clearNum)
		{
			return true;
		}
		return false;
    }

    /// <summary>
    /// Not capped here; QuestManager.Process stops calling it once the quest is complete.
    /// </summary>
    public void Progress(bool isFail = false)
    {
        if (isFail)
            progressNum = 0;
        else
            progressNum++;
    }

    public float GetProgressSliderValue()
    {
        // e.g. 1 of 4 gives 0.25; with clearNum 0 the float division gives infinity, or NaN when
        // progress is also 0.
        return (float)progressNum / (float)clearNum;
    }

    public string GetProgressSliderValueText()
    {
        return progressNum + " / " + clearNum;
    }

    //퀘스트 보상 받기
    //바로 사용으로 타입으로 2종 지원
    public bool OnPressClaim(bool showPopup)
    {
        // Claims only once and only when complete; the flag is set and saved before rewards are
        // granted, so a second press does nothing.
        if (!isRecvReward && IsComplete())
        {
            isRecvReward = true;
            MonoSingleton<QuestManager>.Instance.SaveData();

            PacketDataSpecQuest qd;
            // If the quest id is missing from the table, the flag stays set and nothing is
            // granted.
            qd = MonoSingleton<ServerDataTable>.Instance.m_dicTableQuest.ContainsKey(index) ? MonoSingleton<ServerDataTable>.Instance.m_dicTableQuest[index] : null;

            if (qd != null)
            {
                MonoSingleton<PlayerDataManager>.Instance.RewardServerItem((ServerItemIndex)qd.reward_1, qd.reward_value_1, AppEventManager.ItemEarnedBy.Quest_Reward, -1);

                // The second reward is granted only when both its item code and amount are
                // positive.
                if (qd.reward_2 > 0 && qd.reward_value_2 > 0)
                {
                    MonoSingleton<PlayerDataManager>.Instance.RewardServerItem((ServerItemIndex)qd.reward_2, qd.reward_value_2, AppEventManager.ItemEarnedBy.Quest_Reward, -1);
                }


                // Returns true only when a popup was requested; a claim without a popup still
                // grants the rewards but returns false.
                if (showPopup)
                {
                    PopupRewardItems popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupRewardItems) as PopupRewardItems;
                    if (popup)
                    {
                        System.Collections.Generic.List<RewardItemData> rewardDatas = new System.Collections.Generic.List<RewardItemData>();
                        rewardDatas.Add(new RewardItemData((ServerItemIndex)qd.reward_1, qd.reward_value_1));
                        if (qd.reward_2 > 0 && qd.reward_value_2 > 0)
                        {
                            rewardDatas.Add(new RewardItemData((ServerItemIndex)qd.reward_2, qd.reward_value_2));
                        }
                        popup.SetData(rewardDatas.ToArray());
                    }
                    return true;
                }

            }
            return false;
        }
        return false;
    }
}

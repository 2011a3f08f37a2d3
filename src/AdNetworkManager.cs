using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video ads. Which rewards offer an ad, and their cool times, come from the server's
/// ad options in the login answer; with none set, no ad is offered.
/// </summary>
public class AdNetworkManager : MonoSingleton<AdNetworkManager>
{
    public class ServerOptionData
    {
        public int coolTimeSec;
        public int rewardCount;
        public DateTime lastShowTime = DateTime.MinValue;

        public bool IsEnableAd()
        {
            return coolTimeSec >= 0;
        }

        public bool CheckCoolTimeOver()
        {
            return (DateTime.Now - lastShowTime).TotalSeconds >= coolTimeSec;
        }
    }

    public Dictionary<AdRewardType, ServerOptionData> dicServerOptionData = new Dictionary<AdRewardType, ServerOptionData>();

    /// <summary>
    /// Takes the login answer's ad options (reward type name → cool time in seconds; a missing or
    /// negative one is off) and reward counts (reward type name → count).
    /// </summary>
    public void SetServerOptionData(Dictionary<string, int> adOptions, Dictionary<string, int> adRewards)
    {
        dicServerOptionData.Clear();
        foreach (KeyValuePair<string, int> option in adOptions)
        {
            AdRewardType type;
            int rewardCount;
            if (Enum.TryParse(option.Key, out type))
            {
                dicServerOptionData[type] = new ServerOptionData
                {
                    coolTimeSec = option.Value,
                    rewardCount = adRewards != null && adRewards.TryGetValue(option.Key, out rewardCount) ? rewardCount : 0
                };
            }
        }
    }

    /// <summary>
    /// Shows a rewarded video for the reward type; onComplete gets true only when the ad was watched
    /// to the end, false when no ad is offered or it did not finish.
    /// </summary>
    public void ShowRewardVideo(AdRewardType type, Action<bool> onComplete)
    {
        string placementId = type.ToString();
        ServerOptionData option;
        if (!dicServerOptionData.TryGetValue(type, out option) || !option.IsEnableAd() || !Advertisement.IsReady(placementId))
        {
            onComplete(false);
            return;
        }

        Advertisement.Show(placementId, new ShowOptions
        {
            resultCallback = result =>
            {
                if (result == ShowResult.Finished)
                {
                    option.lastShowTime = DateTime.Now;
                }
                onComplete(result == ShowResult.Finished);
            }
        });
    }
}

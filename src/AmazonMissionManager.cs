using System;
using UnityEngine;

/// <summary>
/// The store's mission challenge: joined when "AmazonMissionChallenging" is 1 in PlayerPrefs, one
/// reward per MomentType, each kept in PlayerPrefs once completed.
/// </summary>
public class AmazonMissionManager : MonoSingleton<AmazonMissionManager>
{
    public bool onChallengePopupInLobby = true;

    public bool IsChallenging()
    {
        return PlayerPrefs.GetInt("AmazonMissionChallenging", 0) == 1;
    }

    public bool IsReceivedAllOfReward()
    {
        foreach (MomentType type in Enum.GetValues(typeof(MomentType)))
        {
            if (PlayerPrefs.GetInt("AmazonMission_" + type, 0) == 0)
                return false;
        }
        return true;
    }

    public void SetMissionComplete(MomentType type)
    {
        PlayerPrefs.SetInt("AmazonMission_" + type, 1);
        PlayerPrefs.Save();
    }
}

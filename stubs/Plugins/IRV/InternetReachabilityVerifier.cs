// Stand-in for the Internet Reachability Verifier asset, written for this project from its callers:
// the status is the "NetStatus" setting of Resources/GameSetting.json (missing or unknown: NetVerified).
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
    public enum Status
    {
        Offline,
        NetVerified
    }

    private static InternetReachabilityVerifier instance;

    public static InternetReachabilityVerifier Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<InternetReachabilityVerifier>();
            }
            if (instance == null)
            {
                GameObject go = new GameObject("InternetReachabilityVerifier");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<InternetReachabilityVerifier>();
            }
            return instance;
        }
    }

    public Status status { get; set; }

    private void Awake()
    {
        instance = this;
        // The status is read once and never changes afterward, while the asset keeps checking the
        // connection and updates status.
        status = ReadSetting();
    }

    private static Status ReadSetting()
    {
        TextAsset setting = Resources.Load<TextAsset>("GameSetting");
        string value = setting == null ? null : (string)JObject.Parse(setting.text)["NetStatus"];
        Status result;
        return Enum.TryParse(value, out result) && Enum.IsDefined(typeof(Status), result) ? result : Status.NetVerified;
    }
}

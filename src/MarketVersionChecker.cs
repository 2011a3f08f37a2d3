using System;
using UnityEngine;

/// <summary>
/// Compares the app's version with the store's (the "StoreVersion" setting); an unknown store
/// version leaves the state Unknown.
/// </summary>
public class MarketVersionChecker : MonoBehaviour
{
    public enum VersionState
    {
        Unknown,
        LatestVersion,
        OldVersion
    }

    public VersionState CurrentVersionState = VersionState.Unknown;

    void Awake()
    {
        Version store, app;
        if (Version.TryParse(GetStoreVersion(), out store) && Version.TryParse(GlobalSetting.ConfigData.AppVersion, out app))
        {
            CurrentVersionState = store > app ? VersionState.OldVersion : VersionState.LatestVersion;
        }
    }

    public string GetStoreVersion()
    {
        return GlobalSetting.ConfigData.StoreVersion;
    }
}

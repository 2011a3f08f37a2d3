/*
 * Sets the state to OldVersion on Awake when both version strings parse and the store's is the
 * greater.
 */
using System;
using UnityEngine;

/// <summary>
/// Compares the app's version with the store's (the "StoreVersion" setting).
/// </summary>
public class MarketVersionChecker : MonoBehaviour
{
    public enum VersionState
    {
        LatestVersion,
        OldVersion
    }

    public VersionState CurrentVersionState;

    void Awake()
    {
        Version store, app;
        // If either version string fails to parse, the state stays at its default, LatestVersion.
        if (Version.TryParse(GetStoreVersion(), out store) && Version.TryParse(GlobalSetting.ConfigData.AppVersion, out app) && store > app)
            CurrentVersionState = VersionState.OldVersion;
    }

    public string GetStoreVersion()
    {
        return GlobalSetting.ConfigData.StoreVersion;
    }
}

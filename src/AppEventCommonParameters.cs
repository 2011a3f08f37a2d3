using System;
using UnityEngine;

/// <summary>
/// Values shared by the analytics events and the lobby's day-based checks.
/// </summary>
public static class AppEventCommonParameters
{
    const string AccountCreatedKey = "AccountCreatedTime";

    public static bool IsDifferentDay(DateTime date)
    {
        return date.Date != DateTime.Now.Date;
    }

    /// <summary>
    /// Whole days since the account was first seen on this device (stored the first time asked).
    /// </summary>
    public static int GetDurationAfterAccountCreated()
    {
        if (!PlayerPrefs.HasKey(AccountCreatedKey))
            PlayerPrefs.SetString(AccountCreatedKey, DateTime.Now.ToBinary().ToString());
        DateTime created = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(AccountCreatedKey)));
        return (int)(DateTime.Now - created).TotalDays;
    }
}

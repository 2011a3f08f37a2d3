/*
 * Static helpers for Unix timestamps, clock and number text, Resources text files, layers, UI hit
 * tests and screen orientation.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Utils
{
    static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static int ConvertToTimestamp(DateTime value)
    {
        // Seconds since 1970 UTC, cut to whole seconds by the cast; the result must fit in an int.
        return (int)(value - Epoch).TotalSeconds;
    }

    public static DateTime UnixTimeStampToDateTime(int timestamp)
    {
        return Epoch.AddSeconds(timestamp);
    }

    public static string GetTimeFormat(int seconds)
    {
        seconds = Mathf.Max(0, seconds);
        // Negative input shows as 00:00:00. Example: 3725 gives 01:02:05. Hours are not capped at
        // 24, so 360000 gives 100:00:00.
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    public static string GetCurrencyNumberString(int value)
    {
        // Invariant culture puts commas between groups on every device: 1234567 gives 1,234,567.
        return value.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
    }

    public static string GetResourcesStringFile(string path)
    {
        TextAsset file = Resources.Load<TextAsset>(path);
        // Null when no TextAsset exists at the path.
        return file != null ? file.text : null;
    }

    public static void SetLayers(GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach (Transform child in obj.transform)
            SetLayers(child.gameObject, layer);
    }

    public static bool IsUGUIHit(Vector3 position)
    {
        // Asks the current EventSystem whether the pointer is over a UI object; false when there
        // is no EventSystem.
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    public static void DeviceOrientationLock(bool isLock)
    {
        // Unlocking allows auto rotation; locking fixes the screen to the orientation UIManager
        // reports.
        Screen.orientation = isLock ? MonoSingleton<UIManager>.Instance.CurrentOrientationLandscapeOrPortrait : ScreenOrientation.AutoRotation;
    }
}

// Stand-in for the Unity engine (Debug, Application, Screen, Input, Gizmos, attributes, enums), written for this project.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public enum LogType { Error, Warning, Log, Exception }

public static class Debug
{
    /// <summary>Host API: where log lines go ("log: ...", "warning: ...", "error: ...", "exception: ..."); null = silent.</summary>
    public static TextWriter Output { get; set; } = Console.Out;
    /// <summary>Host API: every log line since the last EngineLoop.Reset (last 2000).</summary>
    public static readonly List<string> History = new List<string>();

    public static void Log(object message) => Write(LogType.Log, message);
    public static void LogWarning(object message) => Write(LogType.Warning, message);
    public static void LogError(object message) => Write(LogType.Error, message);
    public static void LogException(Exception exception)
    {
        string at = exception.StackTrace?.Split('\n')[0].Trim() ?? "";
        Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + (at.Length > 0 ? " (" + at + ")" : ""));
    }

    static void Write(LogType type, object message)
    {
        string text = message?.ToString() ?? "Null";
        string line = (type == LogType.Log ? "log: " : type == LogType.Warning ? "warning: " : type == LogType.Exception ? "exception: " : "error: ") + text;
        lock (History)
        {
            History.Add(line);
            if (History.Count > 2000)
                History.RemoveAt(0);
        }
        Output?.WriteLine(line);
    }
}

public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, AutoRotation = 5 }
public enum SystemLanguage { English = 10, Korean = 23, ChineseSimplified = 40 }

public class Application
{
    public static bool isPlaying => true;
    public static int targetFrameRate { get; set; } = -1;
    /// <summary>
    /// Always English in this stub. Unity reports the device's language.
    /// </summary>
    public static SystemLanguage systemLanguage => SystemLanguage.English;
    /// <summary>Env GAME_DATA_DIR, else &lt;current dir&gt;/.data (created on use).</summary>
    public static string persistentDataPath =>
        Directory.CreateDirectory(Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string d && d.Length > 0 ? d : Path.Combine(Directory.GetCurrentDirectory(), ".data")).FullName;

    /// <summary>Host API: set by Quit(); the player stops on it.</summary>
    public static bool QuitRequested { get; set; }
    /// <summary>
    /// Only logs the address here. Unity opens it in the system browser.
    /// </summary>
    public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

    /// <summary>
    /// Only sets QuitRequested here. Unity's Quit ends the player.
    /// </summary>
    public static void Quit() => QuitRequested = true;

    internal static void Reset() => QuitRequested = false;
}

public class Screen
{
    /// <summary>
    /// Fixed at 1080 by 1920 here. Unity reports the actual screen or window size.
    /// </summary>
    public static int width => 1080;
    public static int height => 1920;
    public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
}

public class Input
{
    static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>(), s_Frame = new HashSet<KeyCode>();
    /// <summary>Settable by the host (the player sets it to a tapped object's position).</summary>
    public static Vector3 mousePosition { get; set; }

    /// <summary>Host API: the key reads as down and up during the next frame.</summary>
    public static void PressKey(KeyCode key) => s_Queued.Add(key);
    public static bool GetKeyDown(KeyCode key) => s_Frame.Contains(key);
    /// <summary>
    /// A queued key reads as both down and up in the same frame here. Unity reports the release in
    /// a later frame than the press.
    /// </summary>
    public static bool GetKeyUp(KeyCode key) => s_Frame.Contains(key);

    internal static void BeginFrame()
    {
        s_Frame.Clear();
        s_Frame.UnionWith(s_Queued);
        s_Queued.Clear();
    }
    internal static void EndFrame() => s_Frame.Clear();
    internal static void Reset() { s_Queued.Clear(); s_Frame.Clear(); mousePosition = Vector3.zero; }
}

public enum KeyCode { Escape = 27, Alpha1 = 49, Alpha2 = 50 }

public class Gizmos
{
    public static Color color { get; set; } = Color.white;
    /// <summary>
    /// Draws nothing in this stub.
    /// </summary>
    public static void DrawLine(Vector3 from, Vector3 to) { }
}

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
/// <summary>
/// The arguments are ignored here. Unity's RangeAttribute keeps min and max in fields.
/// </summary>
public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
public sealed class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    public Type m_Type0;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
}
public sealed class ExecuteInEditMode : Attribute { }

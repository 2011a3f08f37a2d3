// Stand-in for the Unity engine (Debug, Application, Screen, Input, Gizmos, attributes, enums), written for this project.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public enum LogType { Error, Assert, Warning, Log, Exception }

public static class Debug
{
    /// <summary>Host API: where log lines go ("log: ...", "warning: ...", "error: ...", "exception: ..."); null = silent.</summary>
    public static TextWriter Output { get; set; } = Console.Out;
    /// <summary>Host API: every log line since the last EngineLoop.Reset (last 2000).</summary>
    public static readonly List<string> History = new List<string>();

    public static void Log(object message) => Write(LogType.Log, message);
    public static void Log(object message, Object context) => Write(LogType.Log, message);
    public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
    public static void LogWarning(object message) => Write(LogType.Warning, message);
    public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
    public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
    public static void LogError(object message) => Write(LogType.Error, message);
    public static void LogError(object message, Object context) => Write(LogType.Error, message);
    public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
    public static void LogException(Exception exception) => LogException(exception, null);
    public static void LogException(Exception exception, Object context)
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

public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
public enum SystemLanguage
{
    Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
    Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian,
    Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
    Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hugarian = 18
}
public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

public class Application
{
    public static bool isPlaying => true;
    public static int targetFrameRate { get; set; } = -1;
    public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
    public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    public static string version { get; set; } = "1.0.0";
    /// <summary>Env GAME_DATA_DIR, else &lt;current dir&gt;/.data (created on use).</summary>
    public static string persistentDataPath =>
        Directory.CreateDirectory(Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string d && d.Length > 0 ? d : Path.Combine(Directory.GetCurrentDirectory(), ".data")).FullName;

    /// <summary>Host API: set by Quit(); the player stops on it.</summary>
    public static bool QuitRequested { get; set; }
    /// <summary>Host API: every URL passed to OpenURL.</summary>
    public static readonly List<string> OpenedURLs = new List<string>();

    public static void OpenURL(string url)
    {
        OpenedURLs.Add(url);
        Debug.Log("OpenURL " + url);
    }

    public static void Quit() => QuitRequested = true;

    internal static void Reset()
    {
        QuitRequested = false;
        OpenedURLs.Clear();
        platform = RuntimePlatform.Android;
        systemLanguage = SystemLanguage.English;
        internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }
}

public class Screen
{
    public static int width { get; set; } = 1080;
    public static int height { get; set; } = 1920;
    public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    public static int sleepTimeout { get; set; } = -2;
}

public class Input
{
    static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>(), s_Frame = new HashSet<KeyCode>();
    /// <summary>Settable by the host (the player sets it to a tapped object's position).</summary>
    public static Vector3 mousePosition { get; set; }

    /// <summary>Host API: the key reads as down, held and up during the next frame.</summary>
    public static void PressKey(KeyCode key) => s_Queued.Add(key);
    public static bool GetKey(KeyCode key) => s_Frame.Contains(key);
    public static bool GetKeyDown(KeyCode key) => s_Frame.Contains(key);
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

public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, Mouse0 = 323
}

public class Gizmos
{
    public static Color color { get; set; } = Color.white;
    public static void DrawLine(Vector3 from, Vector3 to) { }
}

public abstract class PropertyAttribute : Attribute { }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8) { } }
public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute(int minLines = 3, int maxLines = 3) { } }
public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute(int lines = 3) { } }
public sealed class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    public Type m_Type0, m_Type1, m_Type2;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
}
public sealed class ExecuteInEditMode : Attribute { }
public sealed class DisallowMultipleComponent : Attribute { }

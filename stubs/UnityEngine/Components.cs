// Stand-in for the Unity engine (Camera, Canvas, CanvasGroup, Animator, colliders, AudioSource), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>Nothing is drawn: world and screen coordinates are the same; viewport = screen / Screen size.</summary>
public sealed class Camera : Behaviour
{
    public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    public Vector3 WorldToScreenPoint(Vector3 position) => position;
    public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    public Vector3 WorldToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
    public Vector3 ViewportToWorldPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
}

public sealed class Canvas : Behaviour
{
    public bool overrideSorting;
    public int sortingOrder;
    public Camera worldCamera;
    public float scaleFactor = 1;
    public static void ForceUpdateCanvases() { }
}

public sealed class CanvasGroup : Behaviour
{
    public float alpha = 1;
    public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
}

public class Motion : Object { }

public class AnimationClip : Motion
{
    public float length { get; set; } = 1f;
}

public class RuntimeAnimatorController : Object
{
    public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
}

public struct AnimatorStateInfo
{
    internal int m_Hash;
    internal float m_Time, m_Length;
    public int fullPathHash => m_Hash;
    public int shortNameHash => m_Hash;
    public float normalizedTime => m_Time;
    public float length => m_Length;
    public bool IsName(string name) => Animator.StringToHash(name) == m_Hash;
}

public struct AnimatorClipInfo
{
    internal AnimationClip m_Clip;
    public AnimationClip clip => m_Clip;
    public float weight => 1f;
}

/// <summary>Keeps parameters and the current state (no animation). A state's clip is the controller's clip of that
/// name, else its first clip, else a blank clip of length Animator.DefaultClipLength.</summary>
public class Animator : Behaviour
{
    /// <summary>Host API: length of a state with no clip in the controller.</summary>
    public static float DefaultClipLength { get; set; } = 1f;
    static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
    public RuntimeAnimatorController runtimeAnimatorController;
    public float speed = 1;
    [NonSerialized] readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
    [NonSerialized] string m_State = "Default";
    [NonSerialized] double m_Start;

    /// <summary>Host API: the current state's name (the last Play, else "Default").</summary>
    public string StateName => m_State;

    public static int StringToHash(string name)
    {
        int h = name.GetHashCode(StringComparison.Ordinal) & 0x7fffffff;
        lock (s_Names)
            s_Names[h] = name;
        return h;
    }

    public void SetBool(string name, bool value) => m_Params[StringToHash(name)] = value;
    public bool GetBool(string name) => m_Params.TryGetValue(StringToHash(name), out object v) && v is bool b && b;
    public void SetInteger(string name, int value) => m_Params[StringToHash(name)] = value;
    public int GetInteger(string name) => m_Params.TryGetValue(StringToHash(name), out object v) && v is int i ? i : 0;
    public void SetFloat(string name, float value) => m_Params[StringToHash(name)] = value;
    public void SetTrigger(string name) => m_Params[StringToHash(name)] = true;
    public void ResetTrigger(string name) => m_Params[StringToHash(name)] = false;

    public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
    public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
    {
        lock (s_Names)
            m_State = s_Names.TryGetValue(stateNameHash, out string n) ? n : stateNameHash.ToString();
        m_Start = EngineLoop.s_Time - (float.IsInfinity(normalizedTime) ? 0 : normalizedTime * Clip().length);
    }

    AnimationClip Clip()
    {
        AnimationClip[] clips = runtimeAnimatorController?.animationClips ?? new AnimationClip[0];
        return clips.FirstOrDefault(c => c != null && c.name == m_State) ?? clips.FirstOrDefault(c => c != null)
            ?? new AnimationClip { name = m_State, length = DefaultClipLength };
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
    {
        float length = Clip().length;
        return new AnimatorStateInfo { m_Hash = StringToHash(m_State), m_Length = length, m_Time = length > 0 ? (float)((EngineLoop.s_Time - m_Start) * speed / length) : 1f };
    }
    public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo { m_Clip = Clip() } };
}

public class Collider2D : Behaviour
{
    public bool isTrigger;
    public Vector2 offset;
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = Vector2.one;
}

/// <summary>Nothing is heard: a clip "plays" for its length on the stand-in clock.</summary>
public sealed class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1;
    public bool loop, mute, playOnAwake = true;
    [NonSerialized] bool m_Playing;
    [NonSerialized] double m_Start;
    public bool isPlaying => m_Playing && clip != null && (loop || EngineLoop.s_Time - m_Start < clip.length);
    public void Play() { m_Playing = true; m_Start = EngineLoop.s_Time; }
    public void PlayDelayed(float delay) { Play(); m_Start += delay; }
    public void Stop() => m_Playing = false;
}

// Stand-in for the Unity engine (Camera, Canvas, Animator, colliders, AudioSource), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>Nothing is drawn: world and screen coordinates are the same; viewport = screen / Screen size.</summary>
public sealed class Camera : Behaviour
{
    public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    public Vector3 WorldToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
    public Vector3 ViewportToWorldPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
}

public sealed class Canvas : Behaviour
{
    public bool overrideSorting;
    public int sortingOrder;
    public Camera worldCamera;
    public static void ForceUpdateCanvases() { }
}

public class AnimationClip : Object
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
    public int fullPathHash => m_Hash;
}

public struct AnimatorClipInfo
{
    internal AnimationClip m_Clip;
    public AnimationClip clip => m_Clip;
}

/// <summary>Keeps the current state (no animation, no state machine: parameters change nothing). A state's clip is
/// the controller's clip of that name, else its first clip, else a blank clip of length 1.</summary>
public class Animator : Behaviour
{
    static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
    public RuntimeAnimatorController runtimeAnimatorController;
    [NonSerialized] string m_State = "Default";

    /// <summary>Host API: the current state's name (the last Play, else "Default").</summary>
    public string StateName => m_State;

    public static int StringToHash(string name)
    {
        int h = name.GetHashCode(StringComparison.Ordinal) & 0x7fffffff;
        lock (s_Names)
            s_Names[h] = name;
        return h;
    }

    public void SetBool(string name, bool value) { }

    public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
    public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
    {
        lock (s_Names)
            m_State = s_Names.TryGetValue(stateNameHash, out string n) ? n : stateNameHash.ToString();
    }

    AnimationClip Clip()
    {
        AnimationClip[] clips = runtimeAnimatorController?.animationClips ?? new AnimationClip[0];
        return clips.FirstOrDefault(c => c != null && c.name == m_State) ?? clips.FirstOrDefault(c => c != null)
            ?? new AnimationClip { name = m_State };
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Hash = StringToHash(m_State) };
    public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo { m_Clip = Clip() } };
}

public class Collider2D : Behaviour { }

public class BoxCollider2D : Collider2D { }

/// <summary>Nothing is heard: a clip "plays" for its length on the stand-in clock.</summary>
public sealed class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop;
    [NonSerialized] bool m_Playing;
    [NonSerialized] double m_Start;
    public bool isPlaying => m_Playing && clip != null && (loop || EngineLoop.s_Time - m_Start < clip.length);
    public void Play() { m_Playing = true; m_Start = EngineLoop.s_Time; }
    public void PlayDelayed(float delay) { Play(); m_Start += delay; }
    public void Stop() => m_Playing = false;
}

using System;
using UnityEngine;

/// <summary>
/// Sound effects by SFXIndex; each one's clip is the resource "Sound/SFX/&lt;SFXIndex&gt;".
/// </summary>
public static class SoundSFX
{
    const string Folder = "Sound/SFX/";

    public static void Play(SFXIndex index, bool loop = false, float delay = 0f)
    {
        AudioClip clip = Resources.Load<AudioClip>(Folder + index);
        if (clip != null)
            SoundManager.PlaySFX(clip, loop, delay);
    }

    /// <summary>
    /// Plays the effect and runs onComplete when its clip has played to the end.
    /// </summary>
    public static void PlayCap(SFXIndex index, Action onComplete)
    {
        AudioClip clip = Resources.Load<AudioClip>(Folder + index);
        if (clip != null)
            SoundManager.PlaySFX(clip, false, 0f, onComplete);
    }

    public static void CheckMissingAudioFile()
    {
        foreach (SFXIndex index in Enum.GetValues(typeof(SFXIndex)))
        {
            if (Resources.Load<AudioClip>(Folder + index) == null)
                Debug.LogWarning("Missing audio file: " + Folder + index);
        }
    }
}

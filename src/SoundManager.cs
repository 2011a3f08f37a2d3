/*
 * Plays music on one looping AudioSource and effects on a pool of AudioSources that grows as
 * needed, all added to this singleton's GameObject. PlayConnection creates the music source on
 * first use. PlaySFX reuses the first effect source that is not playing, or adds a new one.
 * SoundSFX loads the effect clips and passes them here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the music on one looping source and each sound effect on a free effect source.
/// </summary>
public class SoundManager : MonoSingleton<SoundManager>
{
    AudioSource music;
    readonly List<AudioSource> sfxSources = new List<AudioSource>();

    /// <summary>
    /// Switches the music to the clip "Sound/Music/&lt;musicName&gt;"; the same music keeps playing.
    /// </summary>
    public static void PlayConnection(string musicName)
    {
        SoundManager manager = Instance;
        // Created on first use, so StopMusicImmediately before any music does nothing.
        if (manager.music == null)
        {
            manager.music = manager.gameObject.AddComponent<AudioSource>();
            manager.music.loop = true;
        }
        AudioClip clip = Resources.Load<AudioClip>("Sound/Music/" + musicName);
        // A clip that fails to load leaves the current music playing, and asking for the track
        // that is already playing does not restart it.
        if (clip == null || (manager.music.isPlaying && manager.music.clip == clip))
            return;
        manager.music.clip = clip;
        manager.music.Play();
    }

    public static void StopMusicImmediately()
    {
        if (Instance.music != null)
            Instance.music.Stop();
    }

    public static void StopSFX()
    {
        foreach (AudioSource source in Instance.sfxSources)
            source.Stop();
    }

    public static void PlaySFX(AudioClip clip, bool loop, float delay, Action onComplete = null)
    {
        SoundManager manager = Instance;
        // A looping effect never stops on its own, so its source stays taken until StopSFX, and a
        // new source is added whenever all are busy.
        AudioSource source = manager.sfxSources.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = manager.gameObject.AddComponent<AudioSource>();
            manager.sfxSources.Add(source);
        }
        source.clip = clip;
        source.loop = loop;
        source.PlayDelayed(delay);
        if (onComplete != null)
            manager.StartCoroutine(WaitAndRun(delay + clip.length, onComplete));
    }

    static IEnumerator WaitAndRun(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}

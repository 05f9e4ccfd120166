/*
 * Plays effects and music through three AudioSources, finding clips by string key in two
 * inspector-filled dictionaries, and exposes a static instance set in Awake, which also loads the
 * on/off flags from PlayerPrefs. Effects are skipped while soundsOn is false; music still switches
 * track but is muted when musicOn is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.Audio;
using System;
using Sirenix.Serialization;

public class AudioHandler : SerializedMonoBehaviour
{
    public static AudioHandler instance;
    public AudioMixer master;
    public static bool soundsOn;
    static bool _musicOn;
    public static bool musicOn { get => _musicOn; set => _musicOn = value; }
    public AudioSource musicSource;
    public AudioSource soundSource;
    public AudioSource soundLoopSource;
    public Dictionary<string, AudioClip> music;
    public Dictionary<string, AudioClip> clips;

    private Coroutine rapidVar;



    private void Awake()
    {
        instance = this;

        LoadAudioSettings();
    }

    public void PlayClip(string clipKey)
    {
        if(soundsOn)
            soundSource.PlayOneShot(clips[clipKey]);
    }

    /// <summary>
    /// Volume and pitch stay set on soundSource, so later one-argument PlayClip calls also use
    /// them.
    /// </summary>
    public void PlayClip(string clipKey, float volume, float pitch = 1f)
    {
        if (soundsOn)
        {
            soundSource.volume = volume;
            soundSource.pitch = pitch;
            soundSource.PlayOneShot(clips[clipKey]);
        }

    }

    public void LoadMusic(String musicKey)
    {
        if (music.Count < 1)
            return;

        // Restarts only on a different clip, so asking for the track already loaded keeps its
        // playback position.
        if(musicSource.clip != music[musicKey])
        {
            musicSource.clip = music[musicKey];
            musicSource.Play();
        }

        if(!musicOn)
            musicSource.volume = 0;
    }

    public void PlayClipLoop(string clipKey)
    {
        if (soundsOn)
        {
            soundLoopSource.clip = clips[clipKey];
            soundLoopSource.Play();
        }
    }

    public void PlayRapid(string clipKey, float delay)
    {
        var clip = clips[clipKey];
        StopRapidPlay();
        rapidVar = StartCoroutine(RapidCoroutine(clip, delay));
    }

    /// <summary>
    /// Each pass looks the clip up again by its asset name and waits its length plus delay, e.g. a
    /// 0.4 s clip with delay 0.1 plays every 0.5 s.
    /// </summary>
    private IEnumerator RapidCoroutine(AudioClip clip, float delay)
    {
        while(true)
        {
            PlayClip(clip.name);
            yield return new WaitForSeconds(clip.length + delay);
        }
    }

    public void StopRapidPlay()
    {
        // PlayRapid stops the earlier loop before it starts one, so the latest handle is the only loop.
        if (rapidVar != null)
            StopCoroutine(rapidVar);
    }

    public void SaveAudioSettings()
    {
        PlayerPrefs.SetInt("music", musicOn ? 1 : 0);
        PlayerPrefs.SetInt("sounds", soundsOn ? 1 : 0);

        PlayerPrefs.Save();
    }

    public void LoadAudioSettings()
    {
        // GetInt returns 0 for a missing key, so both flags start false before anything is saved.
        musicOn = (PlayerPrefs.GetInt("music") == 1);
        soundsOn = (PlayerPrefs.GetInt("sounds") == 1);
    }
}

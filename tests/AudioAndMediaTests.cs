using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AudioAndMediaTests
{
    public AudioAndMediaTests() { EngineLoop.Reset(); }

    static AudioHandler MakeAudioHandler(AudioClip clip)
    {
        var handler = Scene.Add<AudioHandler>("audio");
        handler.soundSource = handler.gameObject.AddComponent<AudioSource>();
        handler.clips = new Dictionary<string, AudioClip> { [clip.name] = clip };
        handler.gameObject.SetActive(true);
        return handler;
    }

    [Fact]
    public void PlayRapidRepeatsTheClipOnGameTimeUntilStopped()
    {
        var handler = MakeAudioHandler(AudioClip.Create("hit", 44100, 1, 44100, false));
        AudioHandler.soundsOn = true;
        var played = handler.soundSource.PlayedOneShots;
        var times = new List<float>();

        handler.PlayRapid("hit", 0.5f);
        times.Add(Time.time);
        while (Time.time < 3.3f)
        {
            EngineLoop.Step();
            if (played.Count > times.Count) times.Add(Time.time);
        }
        handler.StopRapidPlay();
        EngineLoop.Run(3f);

        Assert.Equal(3, played.Count);
        Assert.Equal(new[] { 0f, 1.5f, 3f }, times, (a, b) => Mathf.Abs(a - b) < 0.02f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AudioSettingsRoundTripThroughTheSavedStore()
    {
        var handler = MakeAudioHandler(AudioClip.Create("hit", 100, 1, 100, false));
        Assert.False(AudioHandler.musicOn);
        Assert.False(AudioHandler.soundsOn);

        AudioHandler.musicOn = true;
        AudioHandler.soundsOn = false;
        handler.SaveAudioSettings();
        AudioHandler.musicOn = false;
        AudioHandler.soundsOn = true;
        PlayerPrefs.ReloadFromDisk();
        handler.LoadAudioSettings();

        Assert.True(AudioHandler.musicOn);
        Assert.False(AudioHandler.soundsOn);
    }

    [Fact]
    public void GaussianBlurSpreadsOneWhitePixelSymmetrically()
    {
        var tex = new Texture2D(9, 9);
        for (int y = 0; y < 9; y++)
            for (int x = 0; x < 9; x++)
                tex.SetPixel(x, y, Color.black);
        tex.SetPixel(4, 4, Color.white);
        tex.Apply();

        ParallelGaussianBlur.GaussianBlur(ref tex, 1);

        Color32 Px(int x, int y) => tex.GetPixel(x, y);
        int centre = Px(4, 4).r, sum = 0;
        for (int y = 0; y < 9; y++)
            for (int x = 0; x < 9; x++)
            {
                Color32 p = Px(x, y);
                sum += p.r;
                Assert.Equal(p, Px(8 - x, y));
                Assert.Equal(p, Px(x, 8 - y));
                Assert.Equal(p.r, Px(y, x).r);
                Assert.True(p.r <= centre);
            }
        Assert.True(Px(3, 4).r > 0 && Px(4, 3).r > 0 && Px(3, 3).r > 0);
        Assert.True(centre < 255);
        Assert.InRange(sum, 255 - 81, 255 + 81);
    }
}

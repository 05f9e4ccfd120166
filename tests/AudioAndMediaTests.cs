/*
 * Tests audio playback and saved settings, a parallel Gaussian blur, the one-shot effect player,
 * the sprite flip-book player, bone equipping and camera capture helpers against the simulated
 * engine. Each test starts from EngineLoop.Reset, game time moves only through EngineLoop.Step and
 * Run, and Dispose fails the test if the loop swallowed an exception from a message, coroutine or
 * tween.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Playables;
using UnityEngine;
using Xunit;

public class AudioAndMediaTests : System.IDisposable
{
    public AudioAndMediaTests() { EngineLoop.Reset(); }

    /// <summary>
    /// xUnit calls Dispose after each test method, so this check runs after the test body and its
    /// own assertions.
    /// </summary>
    public void Dispose() => Assert.Empty(EngineLoop.Exceptions);

    /// <summary>
    /// Registers only the given clip, under its name; the music source is set for LoadMusic even in
    /// tests that never play music.
    /// </summary>
    static AudioHandler MakeAudioHandler(AudioClip clip)
    {
        var handler = Scene.Add<AudioHandler>("audio");
        handler.soundSource = handler.gameObject.AddComponent<AudioSource>();
        handler.soundLoopSource = handler.gameObject.AddComponent<AudioSource>();
        handler.musicSource = handler.gameObject.AddComponent<AudioSource>();
        handler.clips = new Dictionary<string, AudioClip> { [clip.name] = clip };
        handler.gameObject.SetActive(true);
        return handler;
    }

    [Fact]
    public void PlayRapidRepeatsTheClipOnGameTimeUntilStopped()
    {
        var handler = MakeAudioHandler(Clip("hit"));
        AudioHandler.soundsOn = true;
        var played = handler.soundSource.PlayedOneShots;
        var times = new List<float>();

        // A 0.5 argument must give plays at 0, 1.5 and 3 s of game time; each new one-shot's time
        // is recorded as it appears.
        handler.PlayRapid("hit", 0.5f);
        times.Add(Time.time);
        while (Time.time < 3.3f)
        {
            EngineLoop.Step();
            if (played.Count > times.Count) times.Add(Time.time);
        }
        handler.StopRapidPlay();
        // Three more seconds after stopping must add no play, so the count stays 3.
        EngineLoop.Run(3f);

        Assert.Equal(3, played.Count);
        Assert.Equal(new[] { 0f, 1.5f, 3f }, times, (a, b) => Mathf.Abs(a - b) < 0.02f);
    }

    [Fact]
    public void AudioSettingsRoundTripThroughTheSavedStore()
    {
        var handler = MakeAudioHandler(Clip("hit"));
        // With nothing saved, music and sounds both start off.
        Assert.False(AudioHandler.musicOn || AudioHandler.soundsOn);

        AudioHandler.musicOn = true;
        AudioHandler.soundsOn = false;
        handler.SaveAudioSettings();
        AudioHandler.musicOn = false;
        AudioHandler.soundsOn = true;
        // Reloading from disk makes LoadAudioSettings read the saved values rather than the
        // in-memory ones.
        PlayerPrefs.ReloadFromDisk();
        handler.LoadAudioSettings();

        Assert.True(AudioHandler.musicOn && !AudioHandler.soundsOn);
    }

    [Fact]
    public void GaussianBlurSpreadsOneWhitePixelSymmetrically()
    {
        // A 9x9 black image with one white centre pixel; a radius-1 blur must spread it evenly.
        var tex = new Texture2D(9, 9);
        for (int y = 0; y < 9; y++)
            for (int x = 0; x < 9; x++)
                tex.SetPixel(x, y, Color.black);
        tex.SetPixel(4, 4, Color.white);
        tex.Apply();

        ParallelGaussianBlur.GaussianBlur(ref tex, 1);

        // Color to Color32 converts each channel to a byte.
        Color32 Px(int x, int y) => tex.GetPixel(x, y);
        int centre = Px(4, 4).r, sum = 0;
        for (int y = 0; y < 9; y++)
            for (int x = 0; x < 9; x++)
            {
                Color32 p = Px(x, y);
                sum += p.r;
                // Each pixel must equal its mirror across both axes and its transpose, and none
                // may outshine the centre.
                Assert.Equal(p, Px(8 - x, y));
                Assert.Equal(p, Px(x, 8 - y));
                Assert.Equal(p.r, Px(y, x).r);
                Assert.True(p.r <= centre);
            }
        Assert.True(Px(3, 4).r > 0 && Px(4, 3).r > 0 && Px(3, 3).r > 0 && centre < 255);
        // The red channel's total stays 255 within 81, one unit of rounding for each of the 81
        // pixels.
        Assert.InRange(sum, 255 - 81, 255 + 81);
    }

    /// <summary>
    /// Samples are seconds*100 at 100 Hz, so the clip lasts the given seconds; one channel, not
    /// streamed.
    /// </summary>
    static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(seconds * 100), 1, 100, false);

    [Fact]
    public void PlayClipPlaysOneShotsOnlyWhileSoundsAreOn()
    {
        var handler = MakeAudioHandler(Clip("hit"));
        var played = handler.soundSource.PlayedOneShots;

        AudioHandler.soundsOn = false;
        handler.PlayClip("hit");
        // With sounds off neither call plays anything.
        handler.PlayClip("hit", 0.5f, 1.2f);

        AudioHandler.soundsOn = true;
        handler.PlayClip("hit", 0.5f, 1.2f);
        handler.PlayClip("hit");
        Assert.Equal(new[] { "hit", "hit" }, played.ConvertAll(c => c.name));
        // The later call with default arguments must leave volume and pitch as the earlier call
        // set them.
        Assert.Equal((0.5f, 1.2f), (handler.soundSource.volume, handler.soundSource.pitch));
    }

    [Fact]
    public void PlayClipLoopLoopsTheClipOnlyWhileSoundsAreOn()
    {
        var handler = MakeAudioHandler(Clip("drill"));
        AudioHandler.soundsOn = false;
        handler.PlayClipLoop("drill");
        Assert.False(handler.soundLoopSource.isPlaying);

        AudioHandler.soundsOn = true;
        handler.PlayClipLoop("drill");
        Assert.Equal(("drill", true), (handler.soundLoopSource.clip.name, handler.soundLoopSource.isPlaying));
    }

    [Fact]
    public void LoadMusicSwitchesClipsWithoutRestartingTheSameOneAndIsSilentWhenMusicIsOff()
    {
        var handler = MakeAudioHandler(Clip("hit"));
        handler.music = new Dictionary<string, AudioClip> { ["menu"] = Clip("menu", 10f), ["salon"] = Clip("salon", 10f) };
        var source = handler.musicSource;
        // With music off the clip still plays, only at volume 0, so time runs on.
        AudioHandler.musicOn = false;

        handler.LoadMusic("menu");
        EngineLoop.Run(0.5f);
        handler.LoadMusic("menu");
        Assert.Equal(("menu", 0f), (source.clip.name, source.volume));
        // Loading the clip already playing keeps its position near 0.5 s instead of restarting.
        Assert.InRange(source.time, 0.45f, 0.55f);

        handler.LoadMusic("salon");
        // A different clip starts playing from 0.
        Assert.Equal(("salon", true, 0f), (source.clip.name, source.isPlaying, source.time));
    }

    [Fact]
    public void SimplePlaySpawnsTheEffectPlaysTheSoundAndTheAnimation()
    {
        var sound = Clip("pop");
        MakeAudioHandler(sound);
        AudioHandler.soundsOn = true;
        var play = Scene.Add<SimplePlay>("simplePlay");
        play.sound = sound;
        play.clip = new AnimationClip { name = "wave" };
        // The effect prefab is instantiated as "sparkle(Clone)", which the assertions look up by
        // name.
        play.effect = EngineLoop.MakePrefab(new GameObject("sparkle"));
        play.gameObject.SetActive(true);
        EngineLoop.Step();

        play.Play();

        // The private playable graph is read by reflection; once the object is destroyed, after
        // the deferred step, the graph must be invalid.
        var graph = (PlayableGraph)typeof(SimplePlay).GetField("graph", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(play);
        Assert.Equal(new[] { play.clip }, graph.Clips);
        Assert.True(graph.IsPlaying() && GameObject.Find("sparkle(Clone)"));
        Assert.Equal(new[] { sound }, AudioHandler.instance.soundSource.PlayedOneShots);
        Object.Destroy(play.gameObject);
        EngineLoop.Step();
        Assert.False(graph.IsValid());
    }

    static SpritePlayer MakeSpritePlayer(bool loop, Sprite[] sprites)
    {
        var player = Scene.Add<SpritePlayer>("sprites");
        player.render = player.gameObject.AddComponent<SpriteRenderer>();
        player.sprites = sprites;
        player.fps = 10;
        player.loop = loop;
        player.gameObject.SetActive(true);
        return player;
    }

    [Fact]
    public void SpritePlayerShowsASpriteEveryFrameTimeThenLoopsOrStays()
    {
        var tex = new Texture2D(4, 4);
        // Three one-pixel sprites cut from one texture.
        var sprites = new[] { 0, 1, 2 }.Select(i => Sprite.Create(tex, new Rect(i, 0, 1, 1), Vector2.zero)).ToArray();
        var once = MakeSpritePlayer(false, sprites);
        var looping = MakeSpritePlayer(true, sprites);
        // Time scale 2 makes each step cover more game time; the checks use Time.time, which is
        // scaled.
        Time.timeScale = 2f;

        var seen = new List<(float, Sprite)>();
        while (Time.time < 0.55f)
        {
            EngineLoop.Step();
            // Records the game time of each sprite change on the looping player.
            if (seen.Count == 0 || seen[^1].Item2 != looping.render.sprite) seen.Add((Time.time, looping.render.sprite));
        }

        Assert.Equal(new[] { null, sprites[0], sprites[1], sprites[2], sprites[0], sprites[1] }, seen.Select(s => s.Item2));
        // At 10 fps a new sprite appears every 0.1 s, and the looping player wraps to the first
        // sprite at 0.4 s; the 0.035 tolerance allows one step of lag.
        Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.4f, 0.5f }, seen.Skip(1).Select(s => s.Item1), (a, b) => Mathf.Abs(a - b) < 0.035f);
        // The non-looping player stays on the last sprite.
        Assert.Same(sprites[2], once.render.sprite);
    }

    [Fact]
    public void SpritePlayerTurnsAwayFromTheStillCamera()
    {
        var cam = Scene.Add<Camera>("camera");
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(3f, 0f, -4f);
        cam.gameObject.SetActive(true);
        var player = MakeSpritePlayer(true, new Sprite[0]);
        player.lookAtCamera = true;
        player.transform.position = new Vector3(0f, 0f, 0f);

        EngineLoop.Run(0.1f);

        // The camera lies at (3,0,-4) from the player, direction (0.6,0,-0.8) after dividing by 5;
        // the player's forward must point the opposite way, (-0.6,0,0.8).
        Assert.True((player.transform.forward - new Vector3(-0.6f, 0f, 0.8f)).magnitude < 1e-4f);
    }

    [Fact]
    public void EquipCopiesEachBonesWorldAnglesToTheTargetsSameNamedBone()
    {
        var root = Scene.Inactive("rig");
        var target = Scene.Inactive("body").AddComponent<SkinnedMeshRenderer>();
        // The target lists only Spine as a bone; the matching Arm is its sibling under rig, so the
        // match must be found beyond the listed bones.
        target.bones = new[] { Scene.Inactive("Spine", root.transform).transform };
        var rigArm = Scene.Inactive("Arm", root.transform).transform;

        var gear = Scene.Add<Equipmentizer>("gear");
        gear.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        var arm = Scene.Inactive("Arm", gear.transform);
        arm.transform.localRotation = Quaternion.Euler(10f, 20f, 30f);
        // Tail has no counterpart in the rig and must be skipped without an error.
        Scene.Inactive("Tail", gear.transform);
        gear.autoEquip = true;
        gear.autoTarget = target;
        root.SetActive(true);
        target.gameObject.SetActive(true);
        gear.gameObject.SetActive(true);
        EngineLoop.Step();

        // The rig's Arm must get, as local angles, the world angles of the gear's Arm, which
        // include the gear's 90 degree turn.
        Assert.True((rigArm.localEulerAngles - arm.transform.eulerAngles).magnitude < 1e-3f);
    }

    [Fact]
    public void CaptureTextureGivesTheAskedSizeFromTheCameraAtThePose()
    {
        var capture = Scene.Add<RealtimeCapture>("capture");
        capture.captureCamera = Scene.Inactive("captureCamera").AddComponent<Camera>();
        capture.gameObject.SetActive(true);
        var pose = (new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 180f, 0f));

        Texture2D tex = RealtimeCapture.instance.CaptureTexture(pose.Item1, pose.Item2);

        Assert.Equal((512, 512), (tex.width, tex.height));
        // Every sampled pixel of the 512x512 result is opaque green.
        Assert.All(new[] { tex.GetPixel(0, 0), tex.GetPixel(511, 511), tex.GetPixel(100, 400) }, c => Assert.Equal(new Color(0f, 1f, 0f, 1f), c));
        Assert.Equal(pose, (capture.captureCamera.transform.position, capture.captureCamera.transform.rotation));
        // The camera is moved to the pose and afterwards no longer renders into a texture.
        Assert.Null(capture.captureCamera.targetTexture);
    }

    [Fact]
    public void RenderTextureToTexture2DCopiesTheRenderTexturesPixels()
    {
        // A 6x3 render texture cleared to red; the copy must match its size and every pixel.
        var rt = new RenderTexture(6, 3, 24);
        var cam = Scene.Inactive("camera").AddComponent<Camera>();
        cam.targetTexture = rt;
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = Color.red;
        cam.Render();

        Texture2D tex = CaptureTool.RenderTextureToTexture2D(rt);

        Assert.Equal((6, 3), (tex.width, tex.height));
        Assert.All(tex.GetPixels(), c => Assert.Equal(Color.red, c));
    }
}

/*
 * Builds small scenes for the game's screens, HUD, effects, camera and follow components, then
 * checks them by running the loop for set spans of time. Each fixture adds components with
 * Scene.Add and assigns only the fields that component reads. Live then switches the component on,
 * and the test asserts on text, alpha, scale and saved preferences. Helpers such as Hud, Sounds,
 * FlyCoin and Upgrades set up singletons (UIManager.instance, DataManager.instance,
 * UISave.instance) that later asserts read through statics. The timing values in each test are
 * chosen to fall between animation phases, so changing a duration can move a check across a phase
 * boundary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using HyperCasual.Runner;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ScreensTests
{
    /// <summary>
    /// xUnit makes a new instance for every [Fact], so this reset runs before each test and keeps
    /// what EngineLoop holds from one test out of the next.
    /// </summary>
    public ScreensTests() { EngineLoop.Reset(); }

    /// <summary>
    /// Makes a named GameObject, parents it with worldPositionStays false so it takes the parent's
    /// local space, and returns the requested component. GetComponent is tried first because every
    /// GameObject already has a Transform, which cannot be added a second time.
    /// </summary>
    static T Ui<T>(string name = "ui", Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static TextMeshProUGUI Tmp() => Ui<TextMeshProUGUI>("text");

    /// <summary>
    /// Switches the object on only after the caller has wired its fields. Whatever the component
    /// does when it activates then sees those references. The component is returned so setup can
    /// chain.
    /// </summary>
    static T Live<T>(T c) where T : Component
    {
        c.gameObject.SetActive(true);
        return c;
    }

    /// <summary>
    /// A 2×2 sprite on a new texture, named so a test can identify it by name.
    /// </summary>
    static Sprite Blank(string name = "sprite")
    {
        var sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// Animated positions land near their targets rather than exactly on them, so vectors are
    /// compared by distance. The failure message shows both values.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
    }

    /// <summary>
    /// LevelManager and DataManager go live before the UIManager, so both exist when it activates
    /// and both are reachable through their instance fields. The canvas, money group, coin label,
    /// icon and fade image are all fresh objects.
    /// </summary>
    static UIManager Hud(int money = 0)
    {
        Live(Scene.Add<LevelManager>("level"));
        Live(Scene.Add<DataManager>("data")).money = money;
        var ui = Scene.Add<UIManager>("ui");
        ui.mainCanvas = Ui<Canvas>();
        ui.moneyText = Ui<CanvasGroup>();
        ui.coinsText = Tmp();
        (ui.coinsIcon, ui.cameraBlackFade) = (Ui<Image>(), Ui<Image>());
        return Live(ui);
    }

    /// <summary>
    /// The clip has 100 samples at 100 Hz, one second of audio, stored under the given key. The
    /// static soundsOn flag is set after activation, and the one-shot source is returned so a test
    /// can read what it played.
    /// </summary>
    static AudioSource Sounds(string clip)
    {
        var handler = Scene.Add<AudioHandler>("audio");
        handler.soundSource = handler.gameObject.AddComponent<AudioSource>();
        handler.soundLoopSource = handler.gameObject.AddComponent<AudioSource>();
        handler.master = new UnityEngine.Audio.AudioMixer();
        handler.clips = new Dictionary<string, AudioClip> { [clip] = AudioClip.Create(clip, 100, 1, 100, false) };
        Live(handler);
        AudioHandler.soundsOn = true;
        return handler.soundSource;
    }

    [Fact]
    public void FadesRunOnUnscaledTimeAndTheHoldOnGameTime()
    {
        Image fade = Hud().cameraBlackFade;
        // The time scale is zero, yet the fade still runs, so it runs on unscaled time. At 0.29 s
        // the screen is fully black and blocks raycasts; 0.45 s later it is clear and lets clicks
        // through.
        Time.timeScale = 0;
        UIManager.instance.FadeOnStart();
        EngineLoop.Run(0.29f);
        Assert.True(fade.color.a > 0.999f && fade.raycastTarget);
        EngineLoop.Run(0.45f);
        Assert.Equal((0f, false), (fade.color.a, fade.raycastTarget));

        Time.timeScale = 0.5f;
        // At half speed with 0.2 s fades and a 0.4 s hold, the hold counts game time and so lasts
        // 0.8 s of real time. The screen is black from 0.2 s to 1.0 s and clear by 1.2 s, and the
        // checks at 0.95 s and 1.25 s fall inside those windows.
        UIManager.instance.FadeInAndOut(0.2f, 0.4f);
        EngineLoop.Run(0.95f);
        Assert.Equal((1f, true), (fade.color.a, fade.raycastTarget));
        EngineLoop.Run(0.3f);
        Assert.Equal((0f, false), (fade.color.a, fade.raycastTarget));
    }

    [Fact]
    public void UpdateMoneyTextShowsCountsAndPunches()
    {
        var ui = Hud(1500);

        ui.UpdateMoneyText();
        // 1500 coins display as 1.5K, so the label shortens thousands.
        Assert.Equal("1.5K", ui.coinsText.text);
        EngineLoop.Run(0.15f);
        // At 0.15 s the money group is mid-fade and the icon is mid-punch; neither is at rest.
        Assert.InRange(ui.moneyText.alpha, 0.1f, 0.9f);
        Assert.NotEqual(Vector3.one, ui.coinsIcon.transform.localScale);

        // A count to 100 over 0.1 s has finished before the second call, so the 1 s count to 250
        // starts from 100. Halfway through it should read about 100 + 150 × 0.5 = 175, hence the
        // range 170 to 180, and it ends on exactly 250.
        ui.UpdateMoneyText(true, false, 100, 0.1f);
        EngineLoop.Run(0.2f);
        ui.UpdateMoneyText(true, false, 250, 1f);
        EngineLoop.Run(0.5f);
        Assert.InRange(int.Parse(ui.coinsText.text), 170, 180);
        EngineLoop.Run(0.6f);
        Assert.Equal("250", ui.coinsText.text);

        // With levelWin set, the same call shows 0 at once instead of starting a count toward 900.
        LevelManager.instance.levelWin = true;
        ui.UpdateMoneyText(true, false, 900);
        Assert.Equal("0", ui.coinsText.text);
    }

    static UIStart StartScreen()
    {
        var start = Scene.Add<UIStart>("start");
        start.startButton = Ui<Button>("start button");
        // The no-ads group sits under the start screen. The timer group starts transparent, so the
        // last check can see RunTimer make it visible.
        start.noAdsbuttonCanvas = Ui<CanvasGroup>("no ads", start.transform);
        (start.textDay, start.timer) = (Tmp(), Tmp());
        start.timerCanvas = Ui<CanvasGroup>();
        start.timerCanvas.alpha = 0;
        return Live(start);
    }

    [Fact]
    public void StartScreenNoAdsButtonUsernameButtonAnimationAndTimer()
    {
        // The noAds preference decides the button. With 1 it is hidden after one Step; with 0 it
        // stays shown. The asserts come after the Step, so the check may wait for the first tick.
        PlayerPrefs.SetInt("noAds", 1);
        var bought = StartScreen();
        EngineLoop.Step();
        Assert.False(bought.noAdsbuttonCanvas.gameObject.activeSelf);
        PlayerPrefs.SetInt("noAds", 0);
        var start = StartScreen();
        EngineLoop.Step();
        GameObject noAds = start.noAdsbuttonCanvas.gameObject;
        Assert.True(noAds.activeSelf);

        // Hide followed by Show, and Show followed by Hide at zero alpha, both leave the object
        // active, so neither immediate call switches it off.
        start.HideNoAdsButton();
        start.ShowNoAdsButton();
        Assert.True(noAds.activeSelf);
        start.noAdsbuttonCanvas.alpha = 0;
        start.ShowNoAdsButton();
        start.HideNoAdsButton();
        Assert.True(noAds.activeSelf);

        start.SetUsername("Mia");
        Assert.Equal("Mia", start.textDay.text);

        // A live UICustomization exists before the button animation starts. The button is above
        // 1.01 scale after 0.25 s and back at exactly one 0.25 s after stopping.
        Live(Scene.Add<UICustomization>("customization"));
        start.RunButtonAnimation();
        EngineLoop.Run(0.25f);
        Assert.True(start.startButton.transform.localScale.x > 1.01f);
        start.StopButtonAnimation();
        EngineLoop.Run(0.25f);
        Assert.Equal(Vector3.one, start.startButton.transform.localScale);

        int ended = 0;
        // At time scale 5, 125 s formats as 02:05. Running 25.1 real seconds is 125.5 game
        // seconds, and the label reads 00:01 with no callback yet, so the timer counts game time.
        // Another 0.14 real seconds (0.7 game seconds) reaches 00:00, runs the callback exactly
        // once and leaves the timer group at alpha 1.
        Time.timeScale = 5;
        start.RunTimer(125, () => ended++);
        Assert.Equal("02:05", start.timer.text);
        EngineLoop.Run(125.5f / 5);
        Assert.Equal((0, "00:01"), (ended, start.timer.text));
        EngineLoop.Run(0.7f / 5);
        Assert.Equal((1, "00:00", 1f), (ended, start.timer.text, start.timerCanvas.alpha));
    }

    [Fact]
    public void RateUsStarsRatingHideAndTheCooldownFromTheAttempts()
    {
        // The last rate-us level of 3 and the player level of 10 are saved progress that RateUs
        // and the cooldown read.
        Live(Scene.Add<UISave>("save")).progress.profile.lastRateUsLevel = 3;
        Live(Scene.Add<PlayerMovement>("player")).progress.level = 10;
        var rate = Scene.Add<UIRateUs>("rate us");
        rate.RateUsLink = "https://store.example/app";
        rate.rateUsButton = Ui<Button>("rate", rate.transform);
        rate.stars = Enumerable.Range(0, 5).Select(i => Ui<RectTransform>("star", rate.transform)).ToList();
        Live(rate);
        // lastRateUsTime is private, so reflection reads it. Hours gives how far ahead of now it
        // lies, in hours.
        var lastRateUsTime = typeof(UIRateUs).GetField("lastRateUsTime", BindingFlags.NonPublic | BindingFlags.Instance);
        float Hours() => ((float)lastRateUsTime.GetValue(rate) - Utils.CurrentUnixTime) / 3600f;
        rate.Show();
        // Show keeps the rate button hidden until a star is picked.
        Assert.False(rate.rateUsButton.gameObject.activeSelf);

        // SetStar takes a zero-based index. Index 2 enlarges the first three stars to 1.3 and
        // leaves the rest at 1. Three stars show the button without allowing a rating; index 4,
        // five stars, allows it.
        rate.SetStar(2);
        Assert.Equal(new[] { 1.3f, 1.3f, 1.3f, 1f, 1f }, rate.stars.Select(s => s.localScale.x), (a, b) => Mathf.Abs(a - b) < 1e-4f);
        Assert.True(rate.rateUsButton.gameObject.activeSelf && !rate.RateUsAvaialble());
        rate.SetStar(4);
        Assert.True(rate.RateUsAvaialble());

        // RateUs opens the link, stamps rateUsDate with the current Unix time (the 5 s window
        // allows for the clock moving on), hides the screen and counts one attempt. The checks
        // after ReloadFromDisk show that the date and the player level 10 were written to prefs.
        rate.RateUs();
        Assert.Equal(rate.RateUsLink, Application.lastOpenedURL);
        long rated = UISave.instance.progress.profile.rateUsDate;
        Assert.InRange(rated, Utils.CurrentUnixTime - 5, Utils.CurrentUnixTime);
        Assert.False(rate.gameObject.activeSelf || rate.RateUsAvaialble());
        Assert.Equal(1, PlayerPrefs.GetInt("RateUsAttempts"));
        PlayerPrefs.ReloadFromDisk();
        Assert.Equal((rated.ToString(), 10), (PlayerPrefs.GetString("RateUsDate"), PlayerPrefs.GetInt("LastRateUsLevel")));

        rate.Show();
        // With one attempt on record, Show puts the next chance 2 hours ahead. With attempts reset
        // to 0 the expected gap is 10^0.65 / 3 ≈ 4.47 / 3 ≈ 1.49 hours, using 10, the player level
        // set above.
        Assert.Equal(2f, Hours(), 0.05f);
        PlayerPrefs.SetInt("RateUsAttempts", 0);
        rate.Show();
        Assert.Equal(Mathf.Pow(10, 0.65f) / 3, Hours(), 0.05f);
    }

    [Fact]
    public void XPCarriesOverflowIntoTheNextRankAndSavesIt()
    {
        Live(Scene.Add<UISave>("save"));
        var xp = Scene.Add<UIXP>("xp");
        xp.slider = Ui<Slider>();
        (xp.currentLevelText, xp.nextLevelText, xp.rankXPText) = (Tmp(), Tmp(), Tmp());

        // Rank 3 holding 80 of 100 XP shows 3, 4 and 80/100. Adding 50 makes 130, so after 0.6 s
        // the bar has rolled into rank 4 with 30 left over, the slider reads 30 and rank 4 is
        // saved in xpBoost.
        xp.Initialize(80, 3);
        Assert.Equal(new[] { "3", "4", "80/100" }, new[] { xp.currentLevelText.text, xp.nextLevelText.text, xp.rankXPText.text });
        xp.SetXP(50, 0);
        EngineLoop.Run(0.6f);

        Assert.Equal(("4", "5", 4, "30/100"), (xp.currentLevelText.text, xp.nextLevelText.text, UISave.instance.progress.xpBoost, xp.rankXPText.text));
        Assert.Equal(30f, xp.slider.value, 3);
    }

    [Fact]
    public void DebugCameraPresetAndSkinSwitch()
    {
        var camera = Scene.Add<GameplayCamera>("camera");
        camera.cam = camera.gameObject.AddComponent<Camera>();
        Live(camera);
        var player = Scene.Add<PlayerMovement>("player");
        player.skinHolder = Ui<Transform>("holder");
        Live(player);
        Live(Scene.Add<Database>("database")).operatorSkins = new List<GameObject> { EngineLoop.MakePrefab(new GameObject("skin A")), EngineLoop.MakePrefab(new GameObject("skin B")) };
        var debug = Live(Scene.Add<UIDebug>("debug"));
        // Starting from preset 2, each ChangeCameraDev call advances the preset. The two calls are
        // expected to give field of view 42 with aim and rotation off, then 11 with both on.
        debug.devCameraPreset = 2;

        debug.ChangeCameraDev();
        Assert.Equal((42f, false, false), (camera.cam.fieldOfView, camera.supportAim, camera.startRotating));
        debug.ChangeCameraDev();
        Assert.Equal((11f, true, true), (camera.cam.fieldOfView, camera.supportAim, camera.startRotating));

        // The first call picks skin B, index 1, and the second wraps to skin A. After one Step the
        // holder has a single child, so the earlier skin instance is gone by then.
        debug.ChangeSkinDebug();
        Assert.Equal("skin B", player.currentSkin.name);
        debug.ChangeSkinDebug();
        EngineLoop.Step();
        Assert.Equal(("skin A", 1), (player.currentSkin.name, player.skinHolder.childCount));
    }

    static UIFlyCoin FlyCoin()
    {
        var fly = Scene.Add<UIFlyCoin>("fly coin");
        // The template coin sits inactive inside a coins container, so tests can count the copies
        // added beside it through its parent.
        fly.image = Ui<Image>("coin", Ui<RectTransform>("coins").transform);
        fly.image.gameObject.SetActive(false);
        return Live(fly);
    }

    [Fact]
    public void OfflineEarningsPayThePendingCoinsOnceForAVideoWithoutAndOnInitialize()
    {
        // The level controller's _UI is a HUD holding 100 coins, and UIFlyingText gets a label so
        // the reward text can be read.
        Live(Scene.Add<LevelController>("level controller"))._UI = Hud(100);
        Live(Scene.Add<UIFlyingText>("flying text")).text = Tmp();
        var offline = Scene.Add<UIOfflineEarnings>("offline");
        CanvasGroup group = offline.offlineEarningsGroup = Ui<CanvasGroup>();
        (offline.earningsText, offline.earningsForVideoText) = (Tmp(), Tmp());
        offline.rays = Ui<RectTransform>();
        offline.flyCoin = FlyCoin();
        Live(offline);
        Transform coins = offline.flyCoin.image.transform.parent;

        // OfflineEarnings(250) shows 250, shows double that (500) for a video and makes the group
        // visible.
        offline.OfflineEarnings(250);
        Assert.Equal(("250", "500", 1f), (offline.earningsText.text, offline.earningsForVideoText.text, group.alpha));
        // Give(true) pays the doubled 500 and flashes +500. The second call pays nothing more, so
        // after 1.1 s money is 100 + 500 = 600, the HUD agrees, and the group has faded out and
        // stopped blocking clicks.
        offline.Give(true);
        Assert.Equal("+500", UIFlyingText.instance.text.text);
        offline.Give(true);
        EngineLoop.Run(1.1f);
        Assert.Equal((600, "600", 0f, false), (DataManager.instance.money, UIManager.instance.coinsText.text, group.alpha, group.blocksRaycasts));

        // Without the video, 4 coins are paid once despite two calls: 600 + 4 = 604, in memory and
        // in prefs at once. At 0.45 s four coin copies are active; by 1.45 s only the template
        // remains and the HUD reads 604.
        offline.OfflineEarnings(4);
        offline.Give(false);
        offline.Give(false);
        Assert.Equal((604, 604), (DataManager.instance.money, PlayerPrefs.GetInt("money")));
        EngineLoop.Run(0.45f);
        Assert.Equal(4, coins.Cast<Transform>().Count(c => c.gameObject.activeSelf));
        EngineLoop.Run(1f);
        Assert.Equal((1, "604"), (coins.childCount, UIManager.instance.coinsText.text));

        // Two Initialize calls pay 40 pending coins only once (604 + 40 = 644) and have coins
        // flying by 0.15 s.
        offline.OfflineEarnings(40);
        offline.Initialize();
        offline.Initialize();
        Assert.Equal(644, DataManager.instance.money);
        EngineLoop.Run(0.15f);
        Assert.True(coins.childCount > 1);
    }

    [Fact]
    public void FlyCoinsCreditsAndPingsWhenTheCopyLands()
    {
        Hud(10);
        var ping = Sounds("CoinPing");
        var fly = FlyCoin();
        Transform coins = fly.image.transform.parent;

        // The first copy is child 1 because the template is child 0. At 0.5 s it is still
        // travelling toward the lower left and nothing is credited. By 1.05 s it has landed: 10 +
        // 7 = 17 coins, also in prefs, one CoinPing played and only the template left.
        fly.FlyCoins(7);
        var copy = (RectTransform)coins.GetChild(1);
        EngineLoop.Run(0.5f);
        Assert.Equal(10, DataManager.instance.money);
        Assert.True(copy.anchoredPosition.x < -100 && copy.anchoredPosition.y < -100);
        EngineLoop.Run(0.55f);

        Assert.Equal((17, 17, "CoinPing", fly.image.transform), (DataManager.instance.money, PlayerPrefs.GetInt("money"), ping.PlayedOneShots.Single().name, coins.Cast<Transform>().Single()));
    }

    static UIEffects Effects(out RectTransform layer)
    {
        Hud();
        layer = Ui<RectTransform>("layer");
        // The effects object is created inactive as the layer's first child, so its coin prefab is
        // set before it activates.
        var effects = Scene.Inactive("effects", layer).AddComponent<UIEffects>();
        effects.UICoin = EngineLoop.MakePrefab(Ui<Image>("coin").gameObject);
        return Live(effects);
    }

    [Fact]
    public void EffectsFlyCoinsLaunchesThemApartAndDestroysEachAfterItsShrinkAndTextCounterEndsOnTheTarget()
    {
        var effects = Effects(out RectTransform layer);
        Sprite sprite = Blank();
        // The layer's first two children are the effects object and the end marker, so coins are
        // counted past them.
        int Coins() => layer.childCount - 2;
        var (up, down) = (Tmp(), Tmp());

        // Two counters run beside the coins: 0→100 over 0.5 s with a suffix, and a countdown 90→7
        // over 0.25 s.
        effects.TextCounter(up, 0, 100, 0.5f, " coins");
        effects.TextCounter(down, 90, 7, 0.25f);
        // Four coins fly over 1 s with the given sprite. Two exist at 0.2 s, so launches are
        // spread in time. At 1.05 s three remain, so the first has shrunk and been destroyed, and
        // both counters sit exactly on their targets. All are gone by 1.45 s.
        effects.FlyCoins(Ui<RectTransform>("start"), Ui<RectTransform>("end", layer), 4, 1f, sprite);
        Assert.Equal(sprite, layer.GetChild(2).GetComponent<Image>().sprite);
        EngineLoop.Run(0.2f);
        Assert.Equal(2, Coins());
        EngineLoop.Run(0.85f);
        Assert.Equal((3, "100 coins", "7"), (Coins(), up.text, down.text));
        EngineLoop.Run(0.4f);
        Assert.Equal(0, Coins());
        Time.timeScale = 2;
        // With the time scale doubled, a count using the default duration must reach 60 within 0.6
        // s.
        effects.TextCounter(up, 0, 60);
        EngineLoop.Run(0.6f);
        Assert.Equal("60", up.text);
    }

    [Fact]
    public void EffectsFlyObjectTakesSevenSixthsOfItsDurationInThreePhases()
    {
        var effects = Effects(out RectTransform layer);
        var end = Ui<RectTransform>("end", layer);
        end.position = new Vector3(2, 3, 0);
        // The end marker is at world (2, 3) and the canvas scale factor is 2, which sets where the
        // flight ends in anchored units.
        UIManager.instance.mainCanvas.scaleFactor = 2;

        // With a 3 s duration the flight holds at the (40, 60) start at 1.05 s and reaches (600,
        // 200) by 3.05 s. It is still there at 3.45 s and is destroyed by 3.65 s, which brackets
        // 7/6 × 3 = 3.5 s in total.
        effects.FlyObject(end, 3f, null, new Vector2(40, 60));
        var flown = (RectTransform)layer.GetChild(2);
        EngineLoop.Run(1.05f);
        Near(new Vector2(40, 60), flown.anchoredPosition);
        EngineLoop.Run(2f);
        Near(new Vector2(600, 200), flown.anchoredPosition);
        EngineLoop.Run(0.4f);
        Assert.Equal(3, layer.childCount);
        EngineLoop.Run(0.2f);

        Assert.Equal(2, layer.childCount);
    }

    [Fact]
    public void PerfectButtonBlinksInLoopsAndKeepsItsScaleWhenStoppedAndUnlocked()
    {
        var perfect = Scene.Add<UIPerfectButton>("perfect");
        perfect.button = perfect.gameObject.AddComponent<Button>();
        perfect.gameObject.AddComponent<Image>();
        perfect.normalButton = Blank();
        perfect.playOnAwake = true;
        (perfect.flare, perfect.flash) = (Ui<Image>(), Ui<Image>());
        perfect.flare.color = perfect.flash.color = Color.clear;
        (perfect.blinkDuration, perfect.flashStartTime, perfect.flashDuration, perfect.flashFade) = (0.6f, 0.1f, 0.2f, 0.8f);
        (perfect.scaleStartTime, perfect.scaleDuration, perfect.scale, perfect.delay) = (0.1f, 0.2f, 1.2f, 0.5f);
        // Formats scale, flash alpha and flare alpha to one decimal so a whole blink state
        // compares as one string.
        string Blink() => $"{perfect.transform.localScale.x:0.0} {perfect.flash.color.a:0.0} {perfect.flare.color.a:0.0}";
        perfect.button.interactable = false;
        Live(perfect);

        // Stop while playing keeps the current 1.3 scale. Restart while not playing resets the
        // scale to exactly one.
        perfect.transform.localScale = Vector3.one * 1.3f;
        perfect.isPlaying = true;
        perfect.Stop();
        Assert.Equal(1.3f, perfect.transform.localScale.x, 4);
        perfect.isPlaying = false;
        perfect.Restart();
        Assert.Equal(Vector3.one, perfect.transform.localScale);

        // Unlock makes the button interactable with the normal sprite and, with playOnAwake,
        // starts the blink. At 0.3 s the scale-up (start 0.1 + length 0.2) has peaked at 1.2, with
        // the flash and flare up. The loop repeats every blinkDuration + delay = 0.6 + 0.5 = 1.1
        // s, so 1.4 s reads like 0.3 s, and 0.8 s falls between blinks.
        perfect.Unlock();
        Assert.Equal((true, perfect.normalButton), (perfect.button.interactable, perfect.GetComponent<Image>().sprite));
        EngineLoop.Run(0.3f);
        Assert.Equal("1.2 0.8 1.0", Blink());
        EngineLoop.Run(0.5f);
        Assert.Equal("1.0 0.0 0.0", Blink());
        EngineLoop.Run(0.6f);
        Assert.Equal("1.2 0.8 1.0", Blink());

        // A perfect button on an object that also has a PerfectScreen switches its own object off
        // when made live.
        var screen = Scene.Add<UIPerfectButton>("screen button");
        screen.gameObject.AddComponent<PerfectScreen>();
        Assert.False(Live(screen).gameObject.activeSelf);
    }

    [Fact]
    public void SwitchToggleFlipsThePairsAndReportsTheIndex()
    {
        var toggles = Scene.Add<UIToggles>("toggles");
        toggles.activeToggle = new[] { new GameObject("on"), Scene.Inactive("on"), Scene.Inactive("on") };
        toggles.notActiveToggle = new[] { Scene.Inactive("off"), new GameObject("off"), new GameObject("off") };
        toggles.OnSwitch = new UIToggles.OnSwitchCallback();
        var switched = new List<int>();
        toggles.OnSwitch.AddListener(switched.Add);
        Live(toggles);

        // Index 2 ends with only its active object shown and the inactive objects shown elsewhere,
        // and OnSwitch reports 2 exactly once.
        toggles.SwitchToggle(2);

        Assert.Equal(new[] { false, false, true }, toggles.activeToggle.Select(g => g.activeSelf));
        Assert.Equal(new[] { true, true, false }, toggles.notActiveToggle.Select(g => g.activeSelf));
        Assert.Equal(new[] { 2 }, switched);
    }

    // Pages every 10 units toward lower x.
    static UIScrollSwipe Swipe(int pages, int startPage)
    {
        var swipe = Scene.Add<UIScrollSwipe>("swipe");
        swipe.pagesRect = Ui<RectTransform>("pages");
        swipe.pages = Enumerable.Range(0, pages).Select(i => new UIScrollSwipe.ScrollPage { pagePosition = -10 * i, toggle = Ui<Toggle>("dot") }).ToList();
        swipe.currentPage = startPage;
        swipe.pages[startPage].toggle.isOn = true;
        // isRunning is set before activation and one Step lets the swipe settle. The next test
        // shows that enabling resets to page 0 whatever startPage was.
        swipe.isRunning = true;
        Live(swipe);
        EngineLoop.Step();
        return swipe;
    }

    static bool[] Dots(UIScrollSwipe swipe) => swipe.pages.Select(p => p.toggle.isOn).ToArray();

    [Fact]
    public void ScrollSwipeResetsOnEnableAndTurnsPagesWithTheWheelDuringADrag()
    {
        var swipe = Swipe(2, 1);
        var wheelUp = new PointerEventData(null) { scrollDelta = new Vector2(0, 1) };
        Assert.Equal(new[] { true, false }, Dots(swipe));

        // Wheel input turns pages only between OnBeginDrag and the end of the drag. Before it the
        // page stays 0; during it, scrolling up moves to page 1 and scrolling down back to 0.
        swipe.OnDrag(wheelUp);
        Assert.Equal(0, swipe.currentPage);
        swipe.OnBeginDrag(new PointerEventData(null));
        swipe.OnDrag(wheelUp);
        Assert.Equal(1, swipe.currentPage);
        swipe.OnDrag(new PointerEventData(null) { scrollDelta = new Vector2(0, -1) });
        Assert.Equal(0, swipe.currentPage);

        // An index past the end is clamped: 7 with two pages lands on the last page, 1.
        swipe.SwipePage(7);
        Assert.Equal(1, swipe.currentPage);
    }

    [Fact]
    public void ScrollSwipeEndDragTurnsOnePageEachWay()
    {
        var swipe = Swipe(3, 0);
        // Clears the current dot, jumps to a page, then moves the transform from fromX to toX
        // between the start and end of a drag.
        void Drag(int page, float fromX, float toX)
        {
            swipe.pages[swipe.currentPage].toggle.isOn = false;
            swipe.SwipePage(page);
            swipe.transform.localPosition = new Vector3(fromX, 0, 0);
            swipe.OnBeginDrag(new PointerEventData(null));
            swipe.transform.localPosition = new Vector3(toX, 0, 0);
            swipe.OnEndDrag(new PointerEventData(null));
        }

        Drag(1, 0, -5);
        Assert.Equal(new[] { true, false, false }, Dots(swipe));
        Drag(0, -10, -5);
        Assert.Equal(new[] { false, true, false }, Dots(swipe));
        Drag(2, -15, -20);
        Assert.Equal(2, swipe.currentPage);
        // A fresh ten-page swipe lets the last drag start from page 8, away from either end; it is
        // expected to finish on page 9.
        swipe = Swipe(10, 0);
        Drag(8, -20, -15);
        Assert.Equal(9, swipe.currentPage);
    }

    /// <summary>
    /// Gives a point as its sprite name (or - when it has none) followed by its alpha, or hidden
    /// when its object is off.
    /// </summary>
    static string Look(UIProgress.ProgressPoint p) => p.progressPoint.gameObject.activeSelf ? (p.progressPoint.sprite?.name ?? "-") + p.progressPoint.color.a.ToString("0.##") : "hidden";

    [Fact]
    public void ProgressInitializeMarksThePointsAndProgressToNextMovesOn()
    {
        var progress = Scene.Add<UIProgress>("progress");
        (progress.currentSprite, progress.completeSprite) = (Blank("current"), Blank("complete"));
        progress.points = Enumerable.Range(0, 7).Select(i => new UIProgress.ProgressPoint { progressPoint = Ui<Image>("point", progress.transform) }).ToList();
        (progress.progressSlider, progress.progressText) = (Ui<Slider>(), Tmp());
        Live(progress);

        // Initialize(3, 5) on seven points marks three complete, makes the fourth current at alpha
        // 0, leaves the fifth and sixth blank at full alpha and hides the seventh. Progress is 3/5
        // = 0.6, and the slider has reached it by 0.35 s.
        progress.Initialize(3, 5);
        Assert.Equal(new[] { "complete1", "complete1", "complete1", "current0", "-1", "-1", "hidden" }, progress.points.Select(Look));
        Assert.Equal(0.6f, progress.CurrentProgress, 4);
        EngineLoop.Run(0.35f);
        Assert.Equal(0.6f, progress.progressSlider.value, 4);

        // With the fade on, ProgressToNext completes the fourth point and makes the fifth current
        // and visible. It moves to 4/5 = 0.8, shown as 80%. One more call reaches 5/5 and the text
        // changes to UPGRADES COMPLETE.
        progress.currentPointFadeAnimation = true;
        progress.ProgressToNext(true);
        EngineLoop.Run(1f);
        Assert.Equal(new[] { "complete1", "current1" }, progress.points.Skip(3).Take(2).Select(Look));
        Assert.Equal("80% TO NEXT UPGRADE", progress.progressText.text);
        Assert.Equal(0.8f, progress.progressSlider.value, 4);
        Assert.Equal(0.8f, progress.CurrentProgress, 4);
        progress.ProgressToNext(true);
        EngineLoop.Run(0.6f);
        Assert.Equal("UPGRADES COMPLETE", progress.progressText.text);
    }

    // The upgrades panel inside its menu; level 5 is the max.
    static UpgradesUI Upgrades(List<(Upgrade, int, bool)> bought)
    {
        // Per-slot levels for the five slots; slot 2 is already at the max.
        Game.data.upgradesValue = new[] { 0, 3, 5, 1, 4 };
        var menu = Scene.Add<UIMenu>("menu");
        menu.buyUpgradeADButton = new GameObject("upgrade for a video");
        // The panel is made under the still-inactive menu, so its slots and purchase callback are
        // set before the menu goes live and a Step runs.
        var upgrades = Live(Scene.Inactive("upgrades", menu.transform).AddComponent<UpgradesUI>());
        upgrades.slots = Enumerable.Range(0, 5).Select(i =>
        {
            var slot = Ui<UIUpgradeSlot>("slot", upgrades.transform);
            (slot.priceText, slot.videoPriceText, slot.videoNameText, slot.nameText, slot.levelText) = (Tmp(), Tmp(), Tmp(), Tmp(), Tmp());
            slot.image = Ui<Image>();
            slot.completeSlot = new GameObject("complete");
            return slot;
        }).ToArray();
        // Each purchase is recorded as (upgrade, slot index, bought with a video).
        upgrades.onUpgradePurchase = (u, i, video) => bought.Add((u, i, video));
        Live(menu);
        EngineLoop.Step();
        return upgrades;
    }

    [Fact]
    public void UpgradesBindStaggerPriceOfferAndPurchase()
    {
        var bought = new List<(Upgrade, int, bool)>();
        var upgrades = Upgrades(bought);
        // Show staggers the slots. Slot 3 is still at full scale at 0.25 s and has started its
        // animation, below 0.9, by 0.35 s.
        upgrades.Show();
        EngineLoop.Run(0.25f);
        Assert.Equal(Vector3.one, upgrades.slots[3].transform.localScale);
        EngineLoop.Run(0.1f);
        Assert.True(upgrades.slots[3].transform.localScale.x < 0.9f);

        // Refreshes slot i, then joins its level, price, video price, image alpha and complete
        // flag.
        string Row(int i)
        {
            var s = upgrades.slots[i];
            upgrades.UpdateUpgradeAvailability(i);
            return string.Join(" ", s.levelText.text, s.priceText.text, s.videoPriceText.text, s.image.color.a, s.completeSlot.activeSelf);
        }

        // Slot 4 at level 4 costs 2,500 both ways and is available. Maxed slot 2 shows MAX, no
        // price, a half-transparent image and its complete marker. Four of the five slots can
        // still be upgraded.
        Assert.Equal("4 2,500 2,500 1 False", Row(4));
        Assert.Equal("MAX -  0.5 True", Row(2));
        Assert.Equal(4, upgrades.GetAvailableUpgradesCount());

        // Five random picks choose only the four non-maxed slots, each once. A slot on video offer
        // shows dashes, a half-transparent image and its complete marker.
        for (int n = 0; n < 5; n++) upgrades.AddRandomVideoUpgrade();
        Assert.Equal(new[] { 0, 1, 3, 4 }, upgrades.randomVideoUpgrades.OrderBy(i => i));
        Assert.Equal("- -  0.5 True", Row(3));
        // With the offers cleared and 10,000 coins, buying slot 3 works and buying maxed slot 2
        // records nothing. 10,000 − 800 = 9,200 is saved, and slot 3 moves to level 2 priced at
        // 1,200.
        upgrades.randomVideoUpgrades.Clear();
        Hud(10000);
        upgrades.PurchaseUpgrade(3);
        upgrades.PurchaseUpgrade(2);
        Assert.Equal(new[] { ((Upgrade)null, 3, false) }, bought);
        Assert.Equal((9200, 9200, "2 1,200"), (Game.data.coins, PlayerPrefs.GetInt("money"), upgrades.slots[3].levelText.text + " " + upgrades.slots[3].priceText.text));
    }

    [Fact]
    public void UpgradeForAVideoGrantsTheUpgradeThroughTheRewardedAd()
    {
        // The rewarded-ad path needs these singletons live and rewarded ads initialized before any
        // upgrade is requested.
        Live(Scene.Add<OpenGameData>("open game data"));
        Live(Scene.Add<Loading>("loading"));
        Sounds("click");
        Live(Scene.Add<AudioManager>("audio manager"));
        Live(Scene.Add<GameData>("game data"));
        Live(Scene.Add<ADManager>("ads")).InitializeRewardedAds();
        var bought = new List<(Upgrade, int, bool)>();
        var upgrades = Upgrades(bought);
        // Every slot but 1 is at the max, so the single random video offer can only be slot 1.
        Game.data.upgradesValue = new[] { 5, 3, 5, 5, 5 };
        upgrades.AddRandomVideoUpgrade();

        // Asking for an ad on slot 0, which is not on offer, must not show a rewarded ad. Asking
        // on slot 1 grants it as a video purchase within 0.1 s, raising slot 1 from 3 to 4 at a
        // 1,000 price, hiding the video button, clearing the offers and raising no exception in
        // the loop.
        upgrades.GetUpgradeAD(0);
        EngineLoop.Run(0.1f);
        Assert.DoesNotContain(MaxSdk.Calls, c => c.StartsWith("MaxSdk.ShowRewardedAd"));
        upgrades.GetUpgradeAD(1);
        EngineLoop.Run(0.1f);

        Assert.Equal(new[] { ((Upgrade)null, 1, true) }, bought);
        Assert.Equal("4 1,000", upgrades.slots[1].levelText.text + " " + upgrades.slots[1].priceText.text);
        Assert.False(upgrades.GetComponentInParent<UIMenu>().buyUpgradeADButton.activeSelf || upgrades.randomVideoUpgrades.Any());
        Assert.Empty(EngineLoop.Exceptions);
    }

    static Follow Follower(Transform target, Follow.PositionMode position, Follow.RotationMode rotation, Transform parent = null)
    {
        // Built inactive, optionally under a parent, with position smoothing 0.1, rotation
        // smoothing 5 and an offset of one unit up.
        var follow = Scene.Inactive("follower", parent).AddComponent<Follow>();
        (follow.target, follow.positionMode, follow.rotationMode) = (target, position, rotation);
        (follow.positionSmoothDamp, follow.rotationSmoothDamp) = (0.1f, 5f);
        follow.positionOffset = new Vector3(0, 1, 0);
        return Live(follow);
    }

    [Fact]
    public void FollowMovesAndTurnsTowardTheTargetInEachMode()
    {
        var target = Ui<Transform>("target");
        target.position = new Vector3(10, 0, 0);
        target.rotation = Quaternion.Euler(0, 90, 0);
        var parent = Ui<Transform>("parent");
        parent.position = new Vector3(0, 0, 5);
        // The parent at z 5 with scale 2 makes the local-mode follower express the target in that
        // parent's space.
        parent.localScale = Vector3.one * 2;
        var world = Follower(target, Follow.PositionMode.worldMode, Follow.RotationMode.None);
        var local = Follower(target, Follow.PositionMode.localMode, Follow.RotationMode.None, parent);
        var inherit = Follower(target, Follow.PositionMode.None, Follow.RotationMode.inheritMode);
        var manual = Follower(target, Follow.PositionMode.None, Follow.RotationMode.manualMode);
        (manual.rotationSmoothDamp, manual.eulerOffset) = (0.1f, new Vector3(0, 10, 0));
        var look = Follower(target, Follow.PositionMode.None, Follow.RotationMode.lookAtMode);

        // After 0.05 s the world follower is partway along x and the inherit follower partway
        // through its 90° turn, so both are smoothed rather than snapped.
        EngineLoop.Run(0.05f);
        Assert.InRange(world.transform.position.x, 0.5f, 9f);
        Assert.InRange(Quaternion.Angle(inherit.transform.rotation, target.rotation), 10f, 89f);
        // After 3 s more everything has settled. World mode sits at the target plus the offset,
        // (10, 1, 0). Local mode sits at ((10, 0, 0) − (0, 0, 5)) / 2 + (0, 1, 0) = (5, 1, −2.5).
        // Inherit matches 90°, and manual adds its 10° for 100°.
        EngineLoop.Run(3f);

        Near(new Vector3(10, 1, 0), world.transform.position);
        Near(new Vector3(5, 1, -2.5f), local.transform.localPosition);
        Assert.True(Quaternion.Angle(inherit.transform.rotation, target.rotation) < 0.5f && Quaternion.Angle(manual.transform.rotation, Quaternion.Euler(0, 100, 0)) < 0.5f);
        Assert.True(Vector3.Angle(look.transform.forward, new Vector3(10, -15, 0)) < 0.5f);

        // With smoothing at zero, ForceUpdate applies the offset of 3 straight away, moving the
        // follower to z 3 without waiting for a frame.
        world.ChangeOffset(3);
        world.positionSmoothDamp = 0;
        world.ForceUpdate();
        Near(new Vector3(10, 1, 3), world.transform.position);
    }

    [Fact]
    public void CameraManShakesAndZoomsTheVirtualCamera()
    {
        var man = Scene.Add<CameraMan>("camera man");
        // The virtual camera is read from the camera man's own object, and a noise channel is
        // added so shakes have something to drive.
        var cam = man.GetComponent<CinemachineVirtualCamera>();
        var noise = man.gameObject.AddComponent<CinemachineBasicMultiChannelPerlin>();
        Live(man);

        // By 0.52 s the shake has set frequency gain to 3. The zoom with the default flag sets
        // orthographic size to 20, and the one passed false sets field of view to 60.
        man.ShakeCamera(3, 1);
        man.ZoomCamera(10, 1, 20);
        man.ZoomCamera(40, 1, 60, false);
        EngineLoop.Run(0.52f);
        Assert.Equal((3f, 20f, 60f), (noise.m_FrequencyGain, cam.m_Lens.OrthographicSize, cam.m_Lens.FieldOfView));
        // ResetZoom takes size back to 8 and field of view to 35, and by 1.57 s the shake has
        // ended with gain 0.
        man.ResetZoom(8);
        man.ResetZoom(35, false);
        EngineLoop.Run(1.05f);

        Assert.Equal((0f, 8f, 35f), (noise.m_FrequencyGain, cam.m_Lens.OrthographicSize, cam.m_Lens.FieldOfView));
    }
}

/*
 * Tests the run flow of a level: restart behind a fade, coins flying to the wallet, haptic pulses,
 * result popups, the revive screen, pickups, keys and stages, ragdolls and distance-triggered
 * spawns. All objects are built under one inactive root and wired first, so nothing wakes until
 * root.SetActive(true) activates the whole tree at once. EngineLoop is imported statically, so
 * Step and Run advance game time directly, and timings in the assertions are simulated seconds.
 * Builders fill the shared fields, which stay null in tests that skip them, and Dispose fails a
 * test whose messages, coroutines or tweens threw.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Lofelt.NiceVibrations;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Point = DynamicObjectsEditor.DynamicPoint;
using static UnityEngine.EngineLoop;

public class LevelFlowTests : IDisposable
{
    readonly GameObject root;
    UIManager ui;
    LevelManager lm;
    PlayerController player;
    DataManager data;
    AudioHandler audio;
    UIPopups popups;
    UIReviveScreen revive;
    LevelController levelController;

    /// <summary>
    /// The root is created inactive.
    /// </summary>
    public LevelFlowTests() { EngineLoop.Reset(); root = Scene.Inactive("scene"); }

    // The jobs run through messages, coroutines and tweens, whose exceptions the engine swallows.
    public void Dispose() => Assert.Empty(EngineLoop.Exceptions);

    /// <summary>
    /// Makes a child under the given component's object, or under the root; SetParent with false
    /// keeps a zero local pose, and the component is added after parenting so it joins an inactive
    /// tree while the root is off.
    /// </summary>
    T Add<T>(Component parent = null, string name = "object") where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent ? parent.transform : root.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Adds to the component's own object instead of making a child.
    /// </summary>
    static T On<T>(Component c) where T : Component => c.gameObject.AddComponent<T>();

    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) => Assert.True(Vector3.Distance(expected, actual) < within, $"{expected} != {actual}");

    static bool Shown(Component c) => c.gameObject.activeSelf;

    /// <summary>
    /// Counts one-shots of the named clip on the sound source.
    /// </summary>
    int Played(string clip) => audio.soundSource.PlayedOneShots.FindAll(x => x.name == clip).Count;

    /// <summary>
    /// Steps about seconds*60 frames, 42 for 0.7 s, and returns the largest x scale seen, which
    /// catches the overshoot of a punch.
    /// </summary>
    static float MaxScale(Transform t, float seconds)
    {
        float max = 0;
        for (float time = 0; time < seconds; time += 1f / 60f)
        {
            Step();
            max = Mathf.Max(max, t.localScale.x);
        }
        return max;
    }

    void BuildLevel(bool belt = false)
    {
        // Saving sounds as 1 makes the audio handler start with sounds on.
        PlayerPrefs.SetInt("sounds", 1);
        audio = Add<AudioHandler>();
        audio.soundSource = On<AudioSource>(audio);
        audio.soundLoopSource = Add<AudioSource>();
        audio.clips = new Dictionary<string, AudioClip>();
        // Only these three clips exist, enough for the coin, explosion and victory sounds the
        // tests count.
        foreach (string clip in new[] { AudioManager.ParticleExplosion, AudioManager.CoinsPop, "Victory" })
            audio.clips[clip] = AudioClip.Create(clip, 100, 1, 100, false);

        ui = Add<UIManager>();
        ui.cameraBlackFade = Add<Image>(ui);
        ui.coinsIcon = Add<Image>(ui);
        ui.rubyIcon = Add<Image>(ui);
        ui.coinsText = Add<TextMeshProUGUI>(ui);
        ui.rubiesText = Add<TextMeshProUGUI>(ui);
        ui.moneyText = Add<CanvasGroup>(ui);
        ui.userCamera = Add<Follow>();
        ui.worldCurveController = Add<Follow>();
        ui.gameModule = Add<UIGame>(ui);
        var pig = ui.pigModule = Add<UIPig>(ui);
        pig.group = On<CanvasGroup>(pig);
        pig.giftAnimator = On<Animator>(pig);
        var finish = ui.finishModule = Add<UIFinish>(ui);
        finish.confetti = Add<Transform>(finish).gameObject;
        finish.collectButtonGroup = On<CanvasGroup>(finish);
        finish.collectButton = Add<Button>(finish);
        On<MonkeyWrench>(finish.collectButton);
        Add<TextMeshProUGUI>(finish.collectButton);
        ui.tutorial = Add<UITutorial>(ui);
        Add<TextMeshProUGUI>(ui.tutorial);

        lm = Add<LevelManager>();
        player = lm.playerController = Add<PlayerController>();
        player.rg = On<Rigidbody>(player);
        player.anim = On<Animator>(player);
        player.ragdoll = Add<Ragdoll>(player);
        player.ragdoll.ragdoll = Add<Transform>(player.ragdoll);
        // The restart test expects speed 1.4 from this base of 1 at level 2.
        var speed = player.upgradesController.speedUpgrade = ScriptableObject.CreateInstance<Upgrade>();
        speed.baseValue = 1f;
        speed.currentLevel = 2;
        for (int i = 0; i < 4; i++)
        {
            var part = Add<PlayerPart>(player);
            On<Health>(part);
            part.belt = belt;
            player.meshController.currentPlayerParts.Add(part);
        }
        (lm.playerFollow = Add<Follow>()).target = player.transform;
        (lm.dogFollow = Add<Follow>()).target = Add<Transform>();
        lm.pigTransform = Add<Transform>();
        lm.dog = Add<DogController>();
        lm.dog.pen = Add<Transform>();
        // Two levels and two targets let ChangeTarget and the restart switch between them.
        for (int i = 0; i < 2; i++)
        {
            lm.levels.Add(new GameObject());
            lm.targets.Add(new GameObject());
        }

        data = Add<DataManager>();
        Add<ColorsManager>();
        Add<EffectsManager>().uiTransform = Add<RectTransform>(ui);
        var burst = Scene.Add<ParticlePool>("burst");
        Add<ParticleSystem>(burst);
        // The pool prefab made from burst is what the flying coins spawn; its colour is checked in
        // Fly.
        Add<VFXManager>().prefabs.Add(MakePrefab(burst.gameObject).GetComponent<ParticlePool>());
        // Activating the root wakes everything at once, and the step runs Start.
        root.SetActive(true);
        Step();
    }

    [Fact]
    public void RestartResetsTheRunBehindTheFade()
    {
        BuildLevel();
        audio.PlayClipLoop("Victory");
        var coin = Pickup(Interactable.InteractableType.Coin);
        var trap = Add<Transform>(Add<DynamicObjectsEditor>());
        LevelManager.level = 3;
        LevelManager.levelProgress = 0.7f;
        player.transform.position = new Vector3(4, 0, 40);
        player.transform.localScale = Vector3.one * 2;
        player.meshController.currentPlayerParts[3].gameObject.SetActive(false);
        player.dead = true;
        player.ragdoll.ragdoll.gameObject.SetActive(true);
        lm.pigTransform.localPosition = lm.dog.transform.position = new Vector3(9, 0, 9);
        lm.ChangeTarget(1);
        int starts = 0;
        lm.OnLevelStart += () => starts++;
        var finish = ui.finishModule;
        var label = finish.collectButton.GetComponentInChildren<TMP_Text>();

        ui.Restart(0.5f);
        // At 0.68 s the reset has not happened yet; 0.05 s later it has, so it runs behind the
        // fully dark fade.
        Run(0.68f);
        Assert.Equal(3, LevelManager.level);
        Run(0.05f);

        Assert.False(audio.soundLoopSource.isPlaying || coin || trap);
        // The level goes from 3 to 2 and is saved, and saved progress is reset to 0.
        Assert.Equal((Color.black, 2, 2, 0f), (ui.cameraBlackFade.color, LevelManager.level, PlayerPrefs.GetInt("level"), PlayerPrefs.GetFloat("levelProgress", -1)));
        Near(Vector3.zero, player.transform.position);
        Near(Vector3.one, player.transform.localScale);
        Assert.Equal((4, false, false), (player.meshController.currentPlayerParts.FindAll(Shown).Count, Shown(player.ragdoll.ragdoll), player.dead));
        Assert.Equal(1.4f, player.speed, 3);
        Assert.True(ui.userCamera.target == player.transform && ui.worldCurveController.target == player.transform);
        Near(new Vector3(0, 0.9f, 5), lm.pigTransform.localPosition);
        Near(lm.dog.pen.position, lm.dog.transform.position);
        Near(new Vector3(0, 0.7f, 4), lm.dogFollow.target.localPosition);
        Assert.Equal((true, false, true, false), (lm.levels[0].activeSelf, lm.levels[1].activeSelf, lm.targets[0].activeSelf, lm.targets[1].activeSelf));
        var group = finish.collectButtonGroup;
        // Before a win the finish button reads REVIVE, and OnLevelStart fires once.
        Assert.Equal((false, false, false, 0f, false, false, 1, "REVIVE"), (Shown(ui.pigModule), Shown(finish), finish.confetti.activeSelf, group.alpha, group.interactable, group.blocksRaycasts, starts, label.text));

        lm.levelWin = true;
        // After a win the same restart labels it CONTINUE.
        ui.Restart(0f);
        Run(1f);
        Assert.Equal("CONTINUE", label.text);
    }

    /// <summary>
    /// Shared check for flying money: ten coins appear after the spawn delay with nothing credited
    /// yet, the wallet icon punches above the given scale, then the coins hide on their landing
    /// point, with one coin-pop and ten explosion sounds.
    /// </summary>
    void Fly(Action fly, float spawn, Image icon, float punch, Color burst, Vector3 landing)
    {
        fly();
        Run(spawn + 0.15f);
        var coins = EffectsManager.instance.uiTransform.GetComponentsInChildren<Image>();
        Assert.Equal((10, 0), (coins.Length, data.money + data.ruby));
        Run(0.1f);
        Assert.True(MaxScale(icon.transform, 0.7f) > punch);
        Run(0.5f);
        Assert.False(Array.Exists(coins, Shown));
        Assert.Equal((1, 10), (Played(AudioManager.CoinsPop), Played(AudioManager.ParticleExplosion)));
        Assert.All(VFXManager.instance.GetComponentsInChildren<ParticlePool>(true), x => Assert.Equal(burst, x.Settings.InitialColor));
        Assert.All(coins, x => Near(landing, x.transform.position));
    }

    [Fact]
    public void FlyMoneysFromATextLandsTenCoinsOnItAndCreditsOnce()
    {
        BuildLevel(belt: true);
        var from = Add<TextMeshProUGUI>(ui);
        from.transform.position = new Vector3(100, 200, 0);

        // With belt parts the bursts take demonHorn; 25 is credited once and saved.
        Fly(() => ui.FlyMoneys(from, 25), 0.2f, ui.coinsIcon, 1.05f, ColorsManager.instance.demonHorn, from.transform.position);
        Assert.Equal((25, 25), (data.money, PlayerPrefs.GetInt("money")));
    }

    [Fact]
    public void FlyMoneysFromARectLandsRubiesOnTheWallet()
    {
        BuildLevel();
        ui.rubyIcon.transform.position = new Vector3(-300, 800, 0);

        // The true flag sends rubies instead of coins, landing on the ruby icon with coinColor
        // bursts.
        Fly(() => ui.FlyMoneys(Add<RectTransform>(ui), 1, true), 0f, ui.rubyIcon, 1.3f, ColorsManager.instance.coinColor, ui.rubyIcon.transform.position);
        Assert.Equal((0, 1, 1), (data.money, data.ruby, PlayerPrefs.GetInt("ruby")));
    }

    [Fact]
    public void ContinuousTapticPulsesFourTimes()
    {
        BuildLevel();
        var pulses = new List<int>();

        UIManager.ContinuousTaptic();
        // Counts are sampled at 0.05, 0.15 and so on to 0.45 s; they must rise to 4 and stay
        // there.
        for (Run(0.05f); pulses.Count < 5; Run(0.1f)) pulses.Add(HapticPatterns.Calls.Count);

        Assert.Equal(new[] { 1, 2, 3, 4, 4 }, pulses);
    }

    /// <summary>
    /// Reads a private UIPopups field by name.
    /// </summary>
    T Field<T>(string name) => (T)typeof(UIPopups).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popups);

    void BuildPopups()
    {
        BuildLevel();
        popups = Add<UIPopups>();
        // Every private Component field except UIOfflineEarnings gets a fresh child named after
        // the field and carrying that type.
        foreach (FieldInfo field in typeof(UIPopups).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType != typeof(UIOfflineEarnings))
                field.SetValue(popups, Add<RectTransform>(popups, field.Name).gameObject.AddComponent(field.FieldType));
        // These four start hidden.
        foreach (string hidden in new[] { "confetti", "smiles", "popupButton", "feverModePopup" })
            Field<Component>(hidden).gameObject.SetActive(false);
    }

    [Fact]
    public void PopupButtonRunsItsClickThenBringsTheNextFinishPopup()
    {
        BuildPopups();
        var button = Field<Button>("popupButton");
        var next = ui.finishModule.collectButtonGroup;
        next.interactable = next.blocksRaycasts = false;
        next.alpha = 0;
        int clicks = 0, ignored = 0;

        popups.PopupButton(() => clicks++);
        // A second request while one is pending is dropped, so ignored stays 0.
        popups.PopupButton(() => ignored++);
        Run(0.5f);
        Assert.True(Shown(button));
        button.onClick.Invoke();
        // Clicking runs the callback, locks the button and triggers the pig's gift animation.
        Assert.Equal((1, 0, false, true), (clicks, ignored, button.interactable, ui.pigModule.giftAnimator.IsTriggerSet("PlayWithBall")));
        Run(0.6f);
        Assert.False(next.interactable);
        Run(0.1f);
        // The next finish button becomes clickable between 0.6 and 0.7 s after the click, and is
        // fully shown later.
        Assert.True(next.interactable);
        Run(0.3f);
        Assert.True(!Shown(button) && button.interactable && next.blocksRaycasts && next.alpha == 1);

        next.interactable = false;
        popups.PopupButton(() => clicks++);
        Run(0.5f);
        button.onClick.Invoke();
        Run(0.1f);
        // Hiding the button mid-way leaves the next finish button locked.
        popups.HidePopupButton();
        Run(1f);
        Assert.Equal((2, false, false), (clicks, Shown(button), next.interactable));
        popups.PopupButton(null);
        // A null callback still re-enables the button.
        Assert.True(button.interactable);
    }

    [Fact]
    public void FeverModeFollowsKillsAndTheSlider()
    {
        BuildPopups();
        var banner = Field<Image>("feverModePopup");
        var group = Field<CanvasGroup>("feverModeGroup");
        var slider = Field<Slider>("feverModeSlider");

        LevelManager.currentKillOnRun = 9;
        popups.FeverModePopupBehaviour();
        Assert.False(Shown(banner));
        LevelManager.currentKillOnRun = 10;
        // The banner appears at 10 kills and not at 9.
        popups.FeverModePopupBehaviour();
        Assert.True(Shown(banner));
        Run(0.3f);
        Assert.True(player.feverMode && group.alpha == 1f);
        popups.FeverModePopupBehaviour();
        // Calling again with fever running hides the banner, and the group fades out within 2 s.
        Assert.False(Shown(banner));
        Run(2f);
        Assert.Equal(0f, group.alpha);

        slider.value = 0.99f;
        // A slider near full is reset and ends fever mode.
        popups.FeverModePopupBehaviour();
        Assert.False(slider.value > 0 || slider.enabled || player.feverMode);

        player.feverMode = true;
        slider.value = 0.5f;
        LevelManager.currentKillOnRun = 40;
        // At 40 kills with fever already on, the slider is reset as well.
        popups.FeverModePopupBehaviour();
        Assert.False(slider.value > 0 || player.feverMode);
    }

    [Fact]
    public void ConfettiAndSmilesBurstAfterTheirDelay()
    {
        BuildPopups();
        var confetti = Field<ParticleSystem>("confetti");
        var smiles = Field<ParticleSystem>("smiles");

        // Confetti waits its 0.5 s delay, while smiles burst at once.
        popups.ExplodeConfetti(0.5f);
        popups.ExplodeSmiles();
        Run(0.1f);
        Assert.True(Shown(smiles) && smiles.isPlaying && !confetti.isPlaying);
        Run(0.5f);
        Assert.True(Shown(confetti) && confetti.isPlaying);
    }

    [Fact]
    public void ScaleTransitionThrowsThePartsAndKeepsThreeStars()
    {
        BuildPopups();
        var rig = Add<MoveTowardTarget>();
        rig.enabled = false;
        Add<Camera>(rig).tag = "MainCamera";
        var effects = EffectsManager.instance;
        effects.effects = new[] { MakePrefab(new GameObject("explosion", typeof(ParticleSystem))).GetComponent<ParticleSystem>() };
        effects.lineRenderer.line = Add<LineRenderer>(effects);
        effects.lineRenderer.line.gameObject.SetActive(false);
        data.money = 7;
        // ScaleTransition must restore time scale 1 from 0.2.
        Time.timeScale = 0.2f;
        var parts = new List<PlayerPart>(player.meshController.currentPlayerParts);

        popups.ScaleTransition();
        // One haptic pulse, money saved as 7, player id -1 and the tutorial prompt.
        Assert.Equal((1f, 1, 7, -1, "HIT THE TARGET!"), (Time.timeScale, HapticPatterns.Calls.Count, PlayerPrefs.GetInt("money"), player.playerLenght.PlayerID, ui.tutorial.GetComponentInChildren<TMP_Text>().text));
        Assert.True(rig.enabled && rig.target == Field<RectTransform>("scaleTransition") && !ui.worldCurveController.enabled);
        Run(0.1f);
        Near(new Vector3(0, 1, 0), effects.GetComponentInChildren<ParticleSystem>().transform.position);
        Run(0.8f);
        Assert.Equal(2, effects.GetComponentsInChildren<ParticleSystem>().Length);
        Run(1.25f);

        Assert.Equal(new[] { true, true, true, false }, parts.ConvertAll(Shown));
        // The first part lands near z = 18 + 1.2*4 = 22.8; three parts stay shown and the fourth
        // stays hidden.
        Near(new Vector3(0, 0.5f, 18 + 1.2f * 4), parts[0].transform.position, 0.2f);
        var line = Assert.Single(effects.GetComponentsInChildren<LineRenderer>());
        Run(3f);
        Near(new Vector3(10.3f, 1, -0.5f), line.GetPosition(1));
    }

    [Fact]
    public void CoinPickupAndCountRubyFlyTheirCounterToTheWalletThenTheCoins()
    {
        BuildPopups();
        var group = Field<CanvasGroup>("coinsPickup");
        ui.coinsIcon.transform.position = new Vector3(-300, 800, 0);

        popups.CoinPickup(30);
        Run(0.5f);
        Assert.Equal(1f, group.alpha);
        Run(0.47f);
        Near(ui.coinsIcon.transform.position, group.transform.position, 5f);
        Run(0.1f);
        // After reaching the coin icon at about 0.97 s the counter snaps back to (0,-55,0) and
        // fades, and the 30 coins are credited only later.
        Near(new Vector3(0, -55, 0), group.transform.localPosition);
        Assert.Equal((0f, 0), (group.alpha, data.money));
        Run(1f);
        Assert.Equal(30, data.money);

        LevelManager.currentKillOnRun = 1;
        popups.CountRuby();
        LevelManager.currentKillOnRun = 2;
        // Two calls at one and two kills leave one ruby, and the keys group fades to 0.
        popups.CountRuby();
        Run(2f);
        Assert.Equal((1, 0f), (data.ruby, Field<CanvasGroup>("keysGroup").alpha));
    }

    [Fact]
    public void SizeUpPopsShakesWigglesAndShrinks()
    {
        BuildPopups();
        var text = Field<TextMeshProUGUI>("sizeUpText").transform;

        popups.SizeUp();
        Assert.Equal(Vector3.zero, text.localScale);
        Run(0.1f);
        // Within 0.2 s the scale must stray more than 0.05 from 1, over- or undershooting.
        Assert.True(Mathf.Abs(MaxScale(text, 0.2f) - 1f) > 0.05f);
        Run(0.15f);
        Near(Vector3.one, text.localScale);
        Assert.NotEqual(0f, text.localEulerAngles.z);
        Run(2f);
        // DeltaAngle maps 360 to 0, so a full turn counts as upright.
        Assert.Equal(0f, Mathf.DeltaAngle(0f, text.localEulerAngles.z), 2);
        Near(Vector3.zero, text.localScale);
    }

    [Fact]
    public void AddComboShowsThePointsAndTheComboLabel()
    {
        BuildPopups();
        var points = Field<TextMeshProUGUI>("addPointsText");
        var combo = Field<TextMeshProUGUI>("ComboText");
        combo.alpha = 0f;

        popups.AddCombo(3);
        // The points text and combo label both carry the count.
        Assert.Equal(("+ 3", "COMBO x3"), (points.text, combo.text));
        Run(0.6f);
        Assert.Equal(1f, combo.alpha);
        Run(1.3f);
        Assert.Equal(0f, combo.alpha);

        popups.AddCombo(2);
        Run(0.1f);
        popups.AddCombo(1);
        Run(2f);
        // A quicker later call updates the points only; the label keeps x2 and is caught mid-fade.
        Assert.Equal(("+ 1", "COMBO x2"), (points.text, combo.text));
        Assert.InRange(combo.alpha, 0.2f, 0.8f);
    }

    void BuildRevive()
    {
        BuildLevel();
        levelController = Add<LevelController>();
        levelController.music = On<AudioSource>(levelController);
        levelController._UI = ui;
        revive = Add<UIReviveScreen>(ui);
        // Each public Component field gets its own object under its own parent, so fields such as
        // heart have a distinct parent that the tests move.
        foreach (FieldInfo field in typeof(UIReviveScreen).GetFields())
            if (typeof(Component).IsAssignableFrom(field.FieldType))
                field.SetValue(revive, Add<RectTransform>(Add<RectTransform>(revive), field.Name).gameObject.AddComponent(field.FieldType));
        revive.reviveButton.button = On<Button>(revive.reviveButton);
        revive.reviveButton.flare = revive.reviveButton.flash = Add<Image>(revive.reviveButton);
        On<Image>(revive.reviveButton);
        var skin = On<Skin>(player);
        (skin.regionHeart, skin.regionHeartShield) = (new GameObject(), new GameObject());
        LevelManager.level = 3;
    }

    [Fact]
    public void ReviveScreenShowsThePriceHoldsNoThanksWhileWatchingAndRestartsOnFailure()
    {
        BuildRevive();
        Skins.Price = 50;
        Inventory.Coins = 80;
        revive.reviveButton.button.interactable = false;
        revive.group.alpha = 0;

        revive.ShowReviveScreen();
        // Coins of 80 show as 80 of 150, and coins of 300 later show as 150, capped.
        Assert.Equal("MIN 80 / 150", revive.progressText.text);
        Assert.True(revive.group.alpha == 1f && revive.reviveButton.button.interactable && !Shown(revive.noThanks));
        Run(4.4f);
        // No-thanks appears by 4.4 s.
        Assert.True(Shown(revive.noThanks) && revive.noThanks.alpha == 1f);
        revive.CloseReviveScreen(true);
        Run(0.5f);
        // Closing after failure drops the level from 3 to 2.
        Assert.Equal((0f, 2), (revive.group.alpha, LevelManager.level));

        Inventory.Coins = 300;
        revive.ShowReviveScreen();
        Assert.Equal("MIN 150 / 150", revive.progressText.text);
        revive.Revive_Watch();
        Run(5f);
        // Watching mutes the level music and keeps no-thanks hidden.
        Assert.Equal((0f, false), (levelController.music.volume, Shown(revive.noThanks)));

        Time.timeScale = 0.1f;
        revive.Revive_Callback(false);
        Run(1.4f);
        Near(Vector3.zero, revive.heart.localScale);
        // A failed watch shrinks the heart, hides the screen, restores time scale 1 and drops the
        // level again, to 1.
        Assert.Equal((0f, 1f, 1), (revive.group.alpha, Time.timeScale, LevelManager.level));
    }

    [Fact]
    public void ReviveSuccessRaisesTheShieldAndPutsThePlayerBack()
    {
        BuildRevive();
        revive.heart.localScale = Vector3.zero;
        revive.counterProgressLine.gameObject.SetActive(false);
        // Reset puts the heart's parent at (0,-900,0), both turned 180 degrees, and empties and
        // shows the progress.
        revive.Reset();
        Step();
        Near(new Vector3(0, -900, 0), revive.heart.parent.localPosition);
        Assert.All(new[] { revive.heart, revive.heart.parent }, x => Near(new Vector3(0, 0, 180), x.localEulerAngles));
        Assert.True(revive.counterProgressCenter.fillAmount == 0 && Shown(revive.counterProgressLine));
        Time.timeScale = 0.1f;
        levelController.music.volume = 0f;
        player.dead = true;

        revive.Revive_Callback(true);
        // Success swaps the heart for the shield and hides the progress.
        Assert.True(Skins.PlayerSkin.regionHeartShield.activeSelf && !Skins.PlayerSkin.regionHeart.activeSelf && !Shown(revive.counterProgressLine) && !Shown(revive.counterProgressCenter));
        Run(1f);
        Assert.Equal(1f, revive.group.alpha);
        Run(0.2f);

        // After it the screen is hidden and inert, time scale and music are back to 1, the level
        // is kept and the player lives.
        Assert.Equal((1f, 1f, 3, 0f, false, false, false), (Time.timeScale, levelController.music.volume, LevelManager.level, revive.group.alpha, revive.group.interactable, revive.group.blocksRaycasts, player.dead));
        Near(new Vector3(0, 400, 0), revive.heart.parent.localPosition);
        Near(Vector3.one, revive.heart.localScale);
    }

    Interactable Pickup(Interactable.InteractableType type)
    {
        var item = Add<Interactable>();
        item.myType = type;
        // Only layer 8 triggers the item; Runner defaults to layer 8.
        item.triggerMask = 1 << 8;
        item.mesh = Add<MeshRenderer>(item);
        item.effect = Add<ParticleSystem>(item);
        On<BoxCollider>(item);
        return item;
    }

    // As physics does, a disabled collider sends no trigger messages.
    static void Enter(Interactable item, Collider other)
    {
        if (item.GetComponent<Collider>().enabled) item.OnTriggerEnter(other);
    }

    Collider Runner(int layer = 8)
    {
        var runner = Add<BoxCollider>();
        runner.gameObject.layer = layer;
        return runner;
    }

    [Fact]
    public void FinishOnceOpensTheFinishAndForcesTheButtonOn()
    {
        BuildLevel();
        var games = Add<GamesController>();
        games.tester = true;
        var tile = Pickup(Interactable.InteractableType.Finish);
        var finish = On<Finish>(tile);
        int entered = 0;
        tile.onTriggerEnter.AddListener(() => entered++);
        var button = ui.finishModule.collectButton;
        button.interactable = false;

        // A layer-0 runner still triggers the finish, and in tester mode the price 4 is kept in
        // memory while both saved values read -1.
        tile.OnTriggerStay(Runner(0));
        Assert.False(tile.GetComponent<Collider>().enabled || Shown(ui.gameModule));
        Assert.Equal((1, 4, true, 1, -1, -1), (entered, games.finishPrice, games.showFinishWindow, Played("Victory"), PlayerPrefs.GetInt("finishPrice"), PlayerPrefs.GetInt("phase")));
        Run(3.9f);
        Assert.False(button.interactable);
        Run(0.2f);
        // The button is forced clickable between 3.9 and 4.1 s.
        Assert.True(button.interactable);

        games.finishPrice = 0;
        // With a price of 0, Interact returns false and the price stays 0.
        Assert.Equal((false, 0), (finish.Interact(), games.finishPrice));
    }

    [Fact]
    public void CoinsTurnAndArePickedOnceByTheMaskedLayer()
    {
        root.SetActive(true);
        var coin = Pickup(Interactable.InteractableType.Coin);
        int picked = 0;
        coin.onTriggerEnter.AddListener(() => picked++);
        Run(0.5f);
        // Before pickup the coin bobs and turns.
        Assert.True(coin.mesh.transform.localPosition.y != 0 && coin.mesh.transform.localEulerAngles.y != 0);

        Enter(coin, Runner(0));
        Assert.True(coin.mesh.enabled && picked == 0);
        Enter(coin, Runner());
        // The second entry is skipped by Enter because the first pickup disabled the collider, so
        // the listener fires once.
        Enter(coin, Runner());
        Assert.True(picked == 1 && !coin.mesh.enabled && coin.effect.isPlaying);
        Run(0.6f);
        // The coin is destroyed within 0.6 s.
        Assert.False(coin);
    }

    [Fact]
    public void InstantiateStageLoadsTheStagesSceneAndItsKeyOpensItsPrison()
    {
        root.SetActive(true);
        var games = Add<GamesController>();
        var door = Add<Transform>();
        var stages = Add<StageManager>();
        stages.stages = new List<Stage> { new Stage(), new Stage { targetScene = 2, prison = new Stage.Prison { door = door.gameObject } } };
        SceneManager.scenesInBuild = new[] { "Menu", "Forest", "Cave" };

        // Stage 1's targetScene 2 picks "Cave" from the build list.
        StageManager.Instance.InstantiateStage(1, "");
        Assert.Equal("Cave", SceneManager.LastLoadedScene);

        var item = Pickup(Interactable.InteractableType.Key);
        item.transform.position = new Vector3(2, 0, 30);
        var key = On<Key>(item);
        key.keySfx = Add<Transform>(item);
        key.pickupSfx = On<ParticleSystem>(key.keySfx);
        Run(0.5f);
        Assert.NotEqual(0f, item.mesh.transform.localEulerAngles.y);

        Enter(item, Runner());
        Run(0.6f);

        // The key hides the prison door, raises it to (0,3,0), destroys the item and detaches its
        // effect where it was picked up.
        Assert.False(Shown(door) || item || key.keySfx.parent);
        Near(new Vector3(0, 3, 0), door.localPosition);
        Near(item.transform.position, key.keySfx.position);
        Assert.True(key.pickupSfx.isPlaying && games.finishPrice == 4);
    }

    [Fact]
    public void RagdollTakesTheColourThePoseAndTheMomentumAndIsPushedFromThePlayersVelocity()
    {
        root.SetActive(true);
        var ragdoll = Add<Ragdoll>();
        ragdoll.character = Add<Transform>(ragdoll);
        ragdoll.ragdoll = Add<Transform>(ragdoll);
        // ComponentsUtils pairs the character's bones with the ragdoll's by name.
        foreach (Transform body in new[] { ragdoll.character, ragdoll.ragdoll })
        {
            // Each side gets a Hip body with a capsule and a Hand body under it with a box.
            On<CapsuleCollider>(Add<Rigidbody>(body, "Hip"));
            On<BoxCollider>(Add<Rigidbody>(body.GetChild(0), "Hand"));
        }
        var hip = ragdoll.originalHip = ragdoll.character.GetChild(0);
        ragdoll.ragdollHip = ragdoll.ragdoll.GetChild(0).GetComponent<Rigidbody>();
        var runner = Add<Player>();
        runner.rg = On<Rigidbody>(runner);
        runner.anim = On<Animator>(runner);
        var empty = Add<SkinnedMeshRenderer>(ragdoll.character);
        var meshedBody = Add<SkinnedMeshRenderer>(ragdoll.character);
        meshedBody.sharedMesh = new Mesh();
        var limb = Add<SkinnedMeshRenderer>(ragdoll.ragdoll);

        ragdoll.ColorPlayer(Color.red);

        // Of the character's renderers, the one with a mesh becomes graphicRender; the renderer
        // without a mesh gets no property block.
        Assert.Same(meshedBody, ragdoll.graphicRender);
        Assert.All(new[] { meshedBody, limb }, x =>
        {
            var block = new MaterialPropertyBlock();
            x.GetPropertyBlock(block);
            Assert.Equal(Color.red, block.GetColor("_BaseColor"));
        });
        Assert.False(empty.HasPropertyBlock());

        hip.GetComponent<Rigidbody>().linearVelocity = new Vector3(1, 2, 3);
        hip.position = new Vector3(0, 1, 5);
        hip.rotation = Quaternion.Euler(0, 90, 0);
        ragdoll.ragdoll.gameObject.SetActive(false);

        ragdoll.EnableRagdoll(runner);

        // Enabling copies the hip's velocity, position and heading to the ragdoll hip, and freezes
        // the runner.
        Assert.Equal(new Vector3(1, 2, 3), ragdoll.ragdollHip.linearVelocity);
        Near(hip.position, ragdoll.ragdollHip.transform.position);
        Assert.Equal(90f, ragdoll.ragdollHip.transform.eulerAngles.y, 2);
        Assert.True(Shown(ragdoll.ragdoll) && runner.rg.isKinematic && !runner.anim.enabled && !runner.rg.detectCollisions);

        // Foot is added after EnableRagdoll, and the epic pushes below leave it still.
        Add<Rigidbody>(ragdoll.ragdoll, "Foot");
        var bodies = ragdoll.ragdoll.GetComponentsInChildren<Rigidbody>();
        runner.moveDirection = Vector3.forward;
        Vector3[] Push(bool epic, Vector3 velocity, Vector3? extra = null)
        {
            foreach (var body in bodies) body.linearVelocity = Vector3.zero;
            runner.rg.linearVelocity = velocity;
            ragdoll.EpicRagdoll(runner, epic, extra);
            return Array.ConvertAll(bodies, x => x.linearVelocity);
        }

        Vector3 fall = new Vector3(0, 15, -6), jump = new Vector3(1, 375, -70), hit = new Vector3(-1, 0, -2);
        // An epic push gives velocity -1.5 times the runner's (0,-10,4); with an extra direction
        // it gives (1,375,-70) and the runner stays shown.
        Assert.Equal(new[] { fall, fall, Vector3.zero }, Push(true, new Vector3(0, -10, 4)));
        Assert.Equal(new[] { jump, jump, Vector3.zero }, Push(true, new Vector3(0, 2, 0), Vector3.right));
        Assert.True(Shown(runner));
        // A plain push gives -0.25 times (4,0,8) to every body, Foot included, and hides the
        // runner.
        Assert.Equal(new[] { hit, hit, hit }, Push(false, new Vector3(4, 0, 8)));
        Assert.False(Shown(runner));
    }

    [Fact]
    public void ProceduralRagdollTogglesItsBodies()
    {
        var ragdoll = Add<ProceduralRagdoll>();
        ragdoll.hip = Add<Rigidbody>(ragdoll);
        ragdoll.ragdollHip = Add<Transform>(ragdoll);
        ragdoll.ragdollHip.rotation = Quaternion.Euler(0, 45, 0);
        ragdoll.balance = true;
        var bodies = new[] { Add<Rigidbody>(ragdoll), Add<Rigidbody>(ragdoll) };
        ragdoll.partsForBalance.Add(new ProceduralRagdoll.BodyPart { rg = bodies[0] });
        ragdoll.legs.Add(new ProceduralRagdoll.BodyPart { rg = bodies[1] });

        ragdoll.DisableRagdoll();
        // Disabling turns balance off, makes every listed body kinematic and zeroes the ragdoll
        // hip's local rotation.
        Assert.True(!ragdoll.balance && bodies[0].isKinematic && bodies[1].isKinematic && ragdoll.ragdollHip.localRotation == Quaternion.identity);

        ragdoll.EnableRagdoll();
        // Enabling moves the hip to (0,-0.4,0) and frees the bodies again.
        Near(new Vector3(0, -0.4f, 0), ragdoll.hip.transform.position);
        Assert.True(ragdoll.balance && !bodies[0].isKinematic && !bodies[1].isKinematic);
    }

    [Fact]
    public void DynamicPointsSpawnOnceWhenThePlayerComesNear()
    {
        var editor = Add<DynamicObjectsEditor>();
        var point = new Point { point = new Vector3(0, 0, 20) };
        editor.groups.Add(new DynamicObjectsEditor.DynamicObjectGroup { prefab = MakePrefab(new GameObject("barrel")), dynamicLoadDistance = 10, dynamicPoints = new List<Point> { point } });
        var runner = Add<Transform>();
        runner.gameObject.tag = "Player";
        root.SetActive(true);
        Run(0.1f);
        // The runner starts 20 from the point, beyond the load distance of 10, so nothing spawns.
        Assert.Equal(0, editor.transform.childCount);

        runner.position = new Vector3(0, 0, 12);
        Run(0.5f);
        // At 8 away one barrel spawns at the point and the point is marked done.
        Assert.True(editor.transform.childCount == 1 && point.done);
        Near(point.point, editor.transform.GetChild(0).position);

        // Respawn spawns the point again, giving a second child.
        editor.Respawn();
        Run(0.1f);
        Assert.Equal(2, editor.transform.childCount);
    }
}

using System.Collections.Generic;
using System.Reflection;
using Lofelt.NiceVibrations;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Point = DynamicObjectsEditor.DynamicPoint;

public class LevelFlowTests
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

    public LevelFlowTests() { EngineLoop.Reset(); root = Scene.Inactive("scene"); }

    T Add<T>(string name, Component parent = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent ? parent.transform : root.transform, false);
        return go.AddComponent<T>();
    }

    static T On<T>(Component c) where T : Component => c.gameObject.AddComponent<T>();

    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) => Assert.True(Vector3.Distance(expected, actual) < within, $"{expected} != {actual}");

    static bool Shown(Component c) => c.gameObject.activeSelf;

    int Played(string clip) => audio.soundSource.PlayedOneShots.FindAll(x => x.name == clip).Count;

    static float MaxScale(Transform t, float seconds)
    {
        float max = 0;
        for (float time = 0; time < seconds; time += 1f / 60f)
        {
            EngineLoop.Step();
            max = Mathf.Max(max, t.localScale.x);
        }
        return max;
    }

    // The HUD, level, player and the managers they drive, as the run's scene holds them.
    void BuildLevel(bool belt = false)
    {
        PlayerPrefs.SetInt("sounds", 1);
        audio = Add<AudioHandler>("audio");
        audio.soundSource = On<AudioSource>(audio);
        audio.soundLoopSource = Add<AudioSource>("loop");
        audio.clips = new Dictionary<string, AudioClip>();
        foreach (string clip in new[] { AudioManager.ParticleExplosion, AudioManager.CoinsPop, "Victory" })
            audio.clips[clip] = AudioClip.Create(clip, 100, 1, 100, false);

        ui = Add<UIManager>("ui");
        ui.cameraBlackFade = Add<Image>("fade", ui);
        ui.coinsIcon = Add<Image>("coin", ui);
        ui.rubyIcon = Add<Image>("ruby", ui);
        ui.coinsText = Add<TextMeshProUGUI>("coins", ui);
        ui.rubiesText = Add<TextMeshProUGUI>("rubies", ui);
        ui.moneyText = Add<CanvasGroup>("money", ui);
        ui.userCamera = Add<Follow>("camera");
        ui.worldCurveController = Add<Follow>("curve");
        ui.gameModule = Add<UIGame>("game", ui);
        ui.pigModule = Add<UIPig>("pig", ui);
        ui.pigModule.group = On<CanvasGroup>(ui.pigModule);
        ui.pigModule.giftAnimator = On<Animator>(ui.pigModule);
        var finish = ui.finishModule = Add<UIFinish>("finish", ui);
        finish.confetti = Add<Transform>("confetti", finish).gameObject;
        finish.collectButtonGroup = On<CanvasGroup>(finish);
        finish.collectButton = Add<Button>("collect", finish);
        On<MonkeyWrench>(finish.collectButton);
        Add<TextMeshProUGUI>("label", finish.collectButton);
        ui.tutorial = Add<UITutorial>("tutorial", ui);
        Add<TextMeshProUGUI>("label", ui.tutorial);

        lm = Add<LevelManager>("level");
        player = lm.playerController = Add<PlayerController>("player");
        player.rg = On<Rigidbody>(player);
        player.anim = On<Animator>(player);
        player.ragdoll = Add<Ragdoll>("ragdoll", player);
        player.ragdoll.ragdoll = Add<Transform>("bones", player.ragdoll);
        var speed = player.upgradesController.speedUpgrade = ScriptableObject.CreateInstance<Upgrade>();
        speed.baseValue = 1f;
        speed.currentLevel = 2;
        for (int i = 0; i < 4; i++)
        {
            var part = Add<PlayerPart>("part" + i, player);
            part.transform.localPosition = new Vector3(0, 0, i);
            On<Health>(part);
            On<Rigidbody>(part);
            part.belt = belt;
            player.meshController.currentPlayerParts.Add(part);
        }
        player.transform.position = new Vector3(0, 0, 2);
        lm.playerFollow.target = player.transform;
        lm.dogFollow.target = Add<Transform>("dogTarget");
        lm.pigTransform = Add<Transform>("pigBody");
        lm.dog = Add<DogController>("dog");
        lm.dog.pen = Add<Transform>("pen");
        lm.dog.pen.position = new Vector3(3, 0, 3);
        for (int i = 0; i < 2; i++)
        {
            lm.levels.Add(Add<Transform>("level" + i).gameObject);
            lm.targets.Add(Add<Transform>("target" + i).gameObject);
        }

        data = Add<DataManager>("data");
        Add<ColorsManager>("colors");
        Add<EffectsManager>("effects").uiTransform = Add<RectTransform>("flying", ui);
        var burst = Scene.Add<ParticlePool>("burst");
        Add<ParticleSystem>("particles", burst);
        Add<VFXManager>("vfx").prefabs.Add(EngineLoop.MakePrefab(burst.gameObject).GetComponent<ParticlePool>());
        root.SetActive(true);
        EngineLoop.Step();
    }

    [Fact]
    public void RestartResetsTheRunBehindTheFade()
    {
        BuildLevel();
        audio.PlayClipLoop("Victory");
        var coin = Pickup(Interactable.InteractableType.Coin);
        var spawner = Add<DynamicObjectsEditor>("spawner");
        spawner.groups.Add(new DynamicObjectsEditor.DynamicObjectGroup { dynamicPoints = new List<Point> { new Point { done = true } } });
        var trap = Add<Transform>("trap", spawner);
        LevelManager.level = 3;
        LevelManager.levelProgress = 0.7f;
        player.transform.position = new Vector3(4, 0, 40);
        player.transform.localScale = Vector3.one * 2;
        player.meshController.currentPlayerParts[3].gameObject.SetActive(false);
        player.feverMode = player.dead = true;
        player.anim.enabled = false;
        player.ragdoll.ragdoll.gameObject.SetActive(true);
        lm.pigTransform.localPosition = lm.dog.transform.position = new Vector3(9, 0, 9);
        lm.ChangeTarget(1);
        ui.finishModule.Show();
        ui.finishModule.collectButtonGroup.alpha = 1;
        int starts = 0;
        lm.OnLevelStart += () => starts++;
        var label = ui.finishModule.collectButton.GetComponentInChildren<TMP_Text>();

        ui.Restart(0.5f);
        EngineLoop.Run(0.68f);
        Assert.Equal(3, LevelManager.level);
        EngineLoop.Run(0.05f);

        Assert.Equal(Color.black, ui.cameraBlackFade.color);
        Assert.False(audio.soundLoopSource.isPlaying || coin || trap || spawner.groups[0].dynamicPoints[0].done);
        Assert.Equal((2, 2, 0f), (LevelManager.level, PlayerPrefs.GetInt("level"), PlayerPrefs.GetFloat("levelProgress", -1)));
        Near(new Vector3(0, 0, 2), player.transform.position);
        Near(Vector3.one, player.transform.localScale);
        Assert.Equal(4, player.meshController.currentPlayerParts.FindAll(Shown).Count);
        Assert.True(player.anim.enabled && !Shown(player.ragdoll.ragdoll));
        Assert.False(player.feverMode || player.dead);
        Assert.Equal(1.4f, player.speed, 3);
        Assert.Same(player.transform, ui.userCamera.target);
        Assert.Same(player.transform, ui.worldCurveController.target);
        Near(new Vector3(0, 0.9f, 5), lm.pigTransform.localPosition);
        Assert.False(Shown(ui.pigModule));
        Near(lm.dog.pen.position, lm.dog.transform.position);
        Near(new Vector3(0, 0.7f, 4), lm.dogFollow.target.localPosition);
        Assert.Equal(new[] { true, false, true, false }, System.Array.ConvertAll(new[] { lm.levels[0], lm.levels[1], lm.targets[0], lm.targets[1] }, x => x.activeSelf));
        Assert.False(Shown(ui.finishModule));
        Assert.Equal(0f, ui.finishModule.collectButtonGroup.alpha);
        Assert.Equal(1, starts);
        Assert.Equal("REVIVE", label.text);

        lm.levelWin = true;
        ui.Restart(0f);
        EngineLoop.Run(1f);
        Assert.Equal("CONTINUE", label.text);
        Assert.Equal(0f, ui.cameraBlackFade.color.a);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Flies the coins, checking the ten in flight, the credit not yet given, the icon's punch and the landing.
    List<Transform> Fly(System.Action fly, float spawn, Image icon, float punch)
    {
        fly();
        EngineLoop.Run(spawn + 0.15f);
        var coins = new List<Transform>(EffectsManager.instance.uiTransform.GetComponentsInChildren<Transform>());
        coins.RemoveAt(0);
        Assert.Equal(10, coins.Count);
        Assert.Equal(0, data.money + data.ruby);
        EngineLoop.Run(0.1f);
        Assert.True(MaxScale(icon.transform, 0.7f) > punch);
        EngineLoop.Run(0.5f);
        Assert.False(coins.Exists(Shown));
        Assert.Equal((1, 10), (Played(AudioManager.CoinsPop), Played(AudioManager.ParticleExplosion)));
        Near(Vector3.one, icon.transform.localScale);
        Assert.Empty(EngineLoop.Exceptions);
        return coins;
    }

    [Fact]
    public void FlyMoneysFromATextLandsTenCoinsOnItAndCreditsOnce()
    {
        BuildLevel(belt: true);
        var from = Add<TextMeshProUGUI>("reward", ui);
        from.transform.position = new Vector3(100, 200, 0);

        var coins = Fly(() => ui.FlyMoneys(from, 25), 0.2f, ui.coinsIcon, 1.05f);

        Assert.Equal((25, 25), (data.money, PlayerPrefs.GetInt("money")));
        Assert.All(coins, x => Near(from.transform.position, x.position));
        var bursts = VFXManager.instance.GetComponentsInChildren<ParticlePool>(true);
        Assert.All(bursts, x => Assert.Equal(ColorsManager.instance.demonHorn, x.Settings.InitialColor));
        Near(Vector3.one * 0.22f, bursts[0].transform.localScale);
    }

    [Fact]
    public void FlyMoneysFromARectLandsRubiesOnTheWallet()
    {
        BuildLevel();
        ui.rubyIcon.transform.position = new Vector3(-300, 800, 0);

        var coins = Fly(() => ui.FlyMoneys(Add<RectTransform>("pickup", ui), 1, true), 0f, ui.rubyIcon, 1.3f);

        Assert.Equal((0, 1, 1), (data.money, data.ruby, PlayerPrefs.GetInt("ruby")));
        Assert.All(coins, x => Near(ui.rubyIcon.transform.position, x.position));
        Assert.All(VFXManager.instance.GetComponentsInChildren<ParticlePool>(true), x => Assert.Equal(ColorsManager.instance.coinColor, x.Settings.InitialColor));
    }

    [Fact]
    public void ContinuousTapticPulsesFourTimes()
    {
        BuildLevel();
        float start = Time.time;
        var times = new List<float>();

        UIManager.ContinuousTaptic();
        while (Time.time < start + 0.6f)
        {
            EngineLoop.Step();
            while (HapticPatterns.Calls.Count > times.Count) times.Add(Time.time - start);
        }

        Assert.Equal(new[] { 0f, 0.1f, 0.2f, 0.3f }, times, (a, b) => Mathf.Abs(a - b) < 0.02f);
        Assert.All(HapticPatterns.Calls, x => Assert.Equal("PlayPreset LightImpact", x));
    }

    T Field<T>(string name) => (T)typeof(UIPopups).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popups);

    // The popups module with its serialized texts, groups, banner, slider and particles.
    void BuildPopups()
    {
        BuildLevel();
        popups = Scene.Add<UIPopups>("popups");
        foreach (FieldInfo field in typeof(UIPopups).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType != typeof(UIOfflineEarnings))
                field.SetValue(popups, Add<RectTransform>(field.Name, popups).gameObject.AddComponent(field.FieldType));
        foreach (string hidden in new[] { "confetti", "smiles", "popupButton", "feverModePopup" })
            Field<Component>(hidden).gameObject.SetActive(false);
        popups.gameObject.SetActive(true);
    }

    [Fact]
    public void PopupButtonRunsItsClickThenBringsTheNextFinishPopup()
    {
        BuildPopups();
        var button = Field<Button>("popupButton");
        var next = ui.finishModule.collectButtonGroup;
        next.interactable = false;
        lm.levelEndProgress = 20;
        int clicks = 0, ignored = 0;

        popups.PopupButton(() => clicks++);
        popups.PopupButton(() => ignored++);
        EngineLoop.Run(0.5f);
        Assert.True(Shown(button));
        Near(Vector3.one, button.transform.localScale);
        button.onClick.Invoke();
        Assert.Equal((1, 0), (clicks, ignored));
        Assert.False(button.interactable);
        Assert.True(ui.pigModule.giftAnimator.IsTriggerSet("PlayWithBall"));
        EngineLoop.Run(0.6f);
        Assert.False(next.interactable);
        EngineLoop.Run(0.1f);
        Assert.True(next.interactable);
        EngineLoop.Run(0.2f);
        Assert.True(!Shown(button) && button.interactable);

        next.interactable = false;
        popups.PopupButton(() => clicks++);
        EngineLoop.Run(0.5f);
        button.onClick.Invoke();
        EngineLoop.Run(0.1f);
        popups.HidePopupButton();
        EngineLoop.Run(1f);
        Assert.Equal(2, clicks);
        Assert.False(Shown(button) || next.interactable);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FeverModeFollowsKillsAndTheSlider()
    {
        BuildPopups();
        var banner = Field<Image>("feverModePopup");
        var group = Field<CanvasGroup>("feverModeGroup");
        var slider = Field<Slider>("feverModeSlider");
        lm.currentFeverPoints = 40;
        player.feverModePoints = 10;

        LevelManager.currentKillOnRun = 9;
        popups.FeverModePopupBehaviour();
        Assert.False(Shown(banner));
        LevelManager.currentKillOnRun = 10;
        popups.FeverModePopupBehaviour();
        Assert.True(Shown(banner));
        EngineLoop.Run(0.3f);
        Assert.True(player.feverMode && group.alpha == 1f);
        popups.FeverModePopupBehaviour();
        Assert.False(Shown(banner));
        EngineLoop.Run(2f);
        Assert.Equal(0f, group.alpha);

        slider.value = 0.99f;
        popups.FeverModePopupBehaviour();
        Assert.False(slider.value > 0 || slider.enabled || player.feverMode);

        player.feverMode = true;
        slider.value = 0.5f;
        LevelManager.currentKillOnRun = 40;
        popups.FeverModePopupBehaviour();
        Assert.False(slider.value > 0 || player.feverMode);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ConfettiAndSmilesBurstAfterTheirDelay()
    {
        BuildPopups();
        var confetti = Field<ParticleSystem>("confetti");
        var smiles = Field<ParticleSystem>("smiles");

        popups.ExplodeConfetti(0.5f);
        popups.ExplodeSmiles();
        EngineLoop.Run(0.1f);
        Assert.True(Shown(smiles) && smiles.isPlaying);
        Assert.False(Shown(confetti) || confetti.isPlaying);
        EngineLoop.Run(0.5f);
        Assert.True(Shown(confetti) && confetti.isPlaying);
    }

    [Fact]
    public void ScaleTransitionThrowsThePartsAndKeepsThreeStars()
    {
        BuildPopups();
        var rig = Add<MoveTowardTarget>("rig");
        rig.enabled = false;
        Add<Camera>("camera", rig).tag = "MainCamera";
        var effects = EffectsManager.instance;
        effects.effects = new[] { EngineLoop.MakePrefab(new GameObject("explosion", typeof(ParticleSystem))).GetComponent<ParticleSystem>() };
        effects.lineRenderer.line = Add<LineRenderer>("line", effects);
        effects.lineRenderer.line.gameObject.SetActive(false);
        lm.levelEndProgress = 10;
        data.money = 7;
        Time.timeScale = 0.2f;
        var parts = new List<PlayerPart>(player.meshController.currentPlayerParts);

        popups.ScaleTransition();
        Assert.Equal((1f, 1, 7), (Time.timeScale, HapticPatterns.Calls.Count, PlayerPrefs.GetInt("money")));
        Assert.True(rig.enabled && !ui.worldCurveController.enabled);
        Assert.Same(Field<RectTransform>("scaleTransition"), rig.target);
        Assert.Equal(-1, player.playerLenght.PlayerID);
        Assert.Equal("HIT THE TARGET!", ui.tutorial.GetComponentInChildren<TMP_Text>().text);
        EngineLoop.Run(0.1f);
        Near(new Vector3(0, 1, 0), effects.GetComponentInChildren<ParticleSystem>().transform.position);
        EngineLoop.Run(0.8f);
        Assert.Equal(2, effects.GetComponentsInChildren<ParticleSystem>().Length);
        EngineLoop.Run(0.45f);
        Near(new Vector3(0, 0.5f, 18), player.transform.position);
        Near(Vector3.one, player.transform.localScale);
        EngineLoop.Run(0.8f);

        Assert.Equal(new[] { true, true, true, false }, parts.ConvertAll(Shown));
        Assert.All(parts, x => Assert.False(x.GetComponent<Rigidbody>().isKinematic));
        Near(new Vector3(0, 0.5f, 18 + 1.2f * 4), parts[0].transform.position, 0.2f);
        var line = Assert.Single(effects.GetComponentsInChildren<LineRenderer>());
        EngineLoop.Run(3f);
        Near(new Vector3(10.3f, 1, -0.5f), line.GetPosition(1));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CoinPickupFliesTheCounterToTheWalletThenTheCoins()
    {
        BuildPopups();
        var group = Field<CanvasGroup>("coinsPickup");
        ui.coinsIcon.transform.position = new Vector3(-300, 800, 0);

        popups.CoinPickup(30);
        EngineLoop.Run(0.5f);
        Assert.Equal((1f, 1f), (group.alpha, ui.moneyText.alpha));
        EngineLoop.Run(0.47f);
        Near(ui.coinsIcon.transform.position, group.transform.position, 5f);
        EngineLoop.Run(0.1f);
        Near(new Vector3(0, -55, 0), group.transform.localPosition);
        Assert.Equal((0f, 0), (group.alpha, data.money));
        EngineLoop.Run(1f);
        Assert.Equal(30, data.money);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CountRubyNeedsTwoKills()
    {
        BuildPopups();
        LevelManager.currentKillOnRun = 1;
        popups.CountRuby();
        EngineLoop.Run(2f);
        Assert.Equal(0, data.ruby);

        LevelManager.currentKillOnRun = 2;
        popups.CountRuby();
        EngineLoop.Run(2f);
        Assert.Equal((1, 0f), (data.ruby, Field<CanvasGroup>("keysGroup").alpha));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SizeUpPopsShakesWigglesAndShrinks()
    {
        BuildPopups();
        var text = Field<TextMeshProUGUI>("sizeUpText").transform;
        UIPopups.shakeTime = 0.3f;

        popups.SizeUp();
        Assert.Equal(Vector3.zero, text.localScale);
        EngineLoop.Run(0.1f);
        Assert.True(Mathf.Abs(MaxScale(text, 0.2f) - 1f) > 0.05f);
        EngineLoop.Run(0.15f);
        Near(Vector3.one, text.localScale);
        Assert.NotEqual(0f, text.localEulerAngles.z);
        EngineLoop.Run(2f);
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
        Assert.Equal(("+ 3", "COMBO x3"), (points.text, combo.text));
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, combo.alpha);
        Near(Vector3.zero, combo.transform.localPosition);
        EngineLoop.Run(1.3f);
        Assert.Equal(0f, combo.alpha);
        EngineLoop.Run(1.8f);
        Near(Vector3.zero, points.transform.localScale);

        popups.AddCombo(2);
        EngineLoop.Run(0.1f);
        popups.AddCombo(1);
        EngineLoop.Run(2f);
        Assert.Equal(("+ 1", "COMBO x2"), (points.text, combo.text));
        Assert.InRange(combo.alpha, 0.2f, 0.8f);
    }

    void BuildRevive()
    {
        BuildLevel();
        levelController = Scene.Add<LevelController>("levelController");
        levelController.music = On<AudioSource>(levelController);
        levelController._UI = ui;
        levelController.gameObject.SetActive(true);
        revive = Add<UIReviveScreen>("revive", ui);
        revive.group = On<CanvasGroup>(revive);
        revive.counterProgressLine = Add<Image>("line", revive);
        revive.counterProgressCenter = Add<Image>("center", revive);
        revive.heart = Add<RectTransform>("heart", Add<RectTransform>("heartHolder", revive));
        revive.noThanks = Add<TextMeshProUGUI>("noThanks", revive);
        revive.progressText = Add<TextMeshProUGUI>("progress", revive);
        revive.reviveButton = Add<UIPerfectButton>("reviveButton", revive);
        revive.reviveButton.button = On<Button>(revive.reviveButton);
        On<Image>(revive.reviveButton);
        Skins.PlayerSkin.regionHeart = Add<Transform>("heartRegion").gameObject;
        Skins.PlayerSkin.regionHeartShield = Add<Transform>("shieldRegion").gameObject;
        LevelManager.level = 3;
        revive.ShowReviveScreen();
    }

    [Fact]
    public void ShowReviveScreenShowsThePriceAndWatchingHoldsNoThanks()
    {
        BuildRevive();
        Skins.Price = 50;
        Inventory.Coins = 80;
        revive.reviveButton.button.interactable = false;
        revive.group.alpha = 0;

        revive.ShowReviveScreen();
        Assert.Equal("MIN 80 / 150", revive.progressText.text);
        Assert.True(revive.group.alpha == 1f && revive.group.interactable && revive.group.blocksRaycasts);
        Assert.True(revive.reviveButton.button.interactable && !Shown(revive.noThanks));
        EngineLoop.Run(4.4f);
        Assert.True(Shown(revive.noThanks) && revive.noThanks.alpha == 1f);

        Inventory.Coins = 300;
        revive.ShowReviveScreen();
        Assert.Equal("MIN 150 / 150", revive.progressText.text);
        levelController.music.volume = 1f;
        revive.Revive_Watch();
        EngineLoop.Run(5f);
        Assert.Equal(0f, levelController.music.volume);
        Assert.Contains("LoggingManager.LogRewardVideoAd(Revive)", LoggingManager.Calls);
        Assert.False(Shown(revive.noThanks));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ReviveSuccessRaisesTheShieldAndPutsThePlayerBack()
    {
        BuildRevive();
        revive.heart.localScale = Vector3.zero;
        revive.counterProgressCenter.fillAmount = 1f;
        revive.counterProgressLine.gameObject.SetActive(false);
        revive.Reset();
        EngineLoop.Step();
        Near(Vector3.one, revive.heart.localScale);
        Near(new Vector3(0, -900, 0), revive.heart.parent.localPosition);
        Near(new Vector3(0, 0, 180), revive.heart.localEulerAngles);
        Near(new Vector3(0, 0, 180), revive.heart.parent.localEulerAngles);
        Assert.True(revive.counterProgressCenter.fillAmount == 0 && Shown(revive.counterProgressLine));
        Time.timeScale = 0.1f;
        player.dead = true;
        player.ragdoll.ragdoll.gameObject.SetActive(true);

        revive.Revive_Callback(true);
        Assert.True(Shown(Skins.PlayerSkin.regionHeartShield.transform) && !Shown(Skins.PlayerSkin.regionHeart.transform));
        Assert.False(Shown(revive.counterProgressLine) || Shown(revive.counterProgressCenter));
        EngineLoop.Run(1f);
        Assert.Equal(1f, revive.group.alpha);
        EngineLoop.Run(0.2f);

        Assert.Equal((1f, 1f), (Time.timeScale, levelController.music.volume));
        Assert.True(revive.group.alpha == 0f && !revive.group.interactable && !revive.group.blocksRaycasts);
        Near(new Vector3(0, 400, 0), revive.heart.parent.localPosition);
        Near(Vector3.one, revive.heart.localScale);
        Assert.False(player.dead || Shown(player.ragdoll.ragdoll));
        Assert.Equal(3, LevelManager.level);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ReviveFailureBreaksTheHeartAndRestarts()
    {
        BuildRevive();
        Time.timeScale = 0.1f;

        revive.Revive_Callback(false);
        Assert.True(Shown(Skins.PlayerSkin.regionHeart.transform) && !Shown(Skins.PlayerSkin.regionHeartShield.transform));
        EngineLoop.Run(0.9f);
        Near(Vector3.zero, revive.heart.localScale);
        Assert.Equal(0f, revive.group.alpha);
        EngineLoop.Run(0.5f);
        Assert.Equal((1f, 2), (Time.timeScale, LevelManager.level));
        Assert.Empty(EngineLoop.Exceptions);
    }

    Interactable Pickup(Interactable.InteractableType type)
    {
        var item = Add<Interactable>(type.ToString());
        item.myType = type;
        item.triggerMask = 1 << 8;
        item.mesh = Add<MeshRenderer>("mesh", item);
        item.effect = Add<ParticleSystem>("effect", item);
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
        var runner = Add<BoxCollider>("runner");
        runner.gameObject.layer = layer;
        return runner;
    }

    [Fact]
    public void FinishOnceOpensTheFinishAndForcesTheButtonOn()
    {
        BuildLevel();
        var games = Add<GamesController>("games");
        games.tester = true;
        var tile = Pickup(Interactable.InteractableType.Finish);
        var finish = On<Finish>(tile);
        int entered = 0;
        tile.onTriggerEnter.AddListener(() => entered++);
        var button = ui.finishModule.collectButton;
        button.interactable = false;

        tile.OnTriggerStay(Runner(0));
        Assert.False(tile.GetComponent<Collider>().enabled || Shown(ui.gameModule));
        Assert.Equal((1, 4, true), (entered, games.finishPrice, games.showFinishWindow));
        Assert.Equal((-1, -1), (PlayerPrefs.GetInt("finishPrice"), PlayerPrefs.GetInt("phase")));
        Assert.Equal(1, Played("Victory"));
        EngineLoop.Run(3.9f);
        Assert.False(button.interactable);
        EngineLoop.Run(0.2f);
        Assert.True(button.interactable);

        games.finishPrice = 0;
        Assert.False(finish.Interact());
        Assert.Equal(0, games.finishPrice);
    }

    [Fact]
    public void CoinsTurnAndArePickedOnceByTheMaskedLayer()
    {
        root.SetActive(true);
        var coin = Pickup(Interactable.InteractableType.Coin);
        int picked = 0;
        coin.onTriggerEnter.AddListener(() => picked++);
        EngineLoop.Run(0.5f);
        Assert.True(coin.mesh.transform.localPosition.y != 0 && coin.mesh.transform.localEulerAngles.y != 0);

        Enter(coin, Runner(0));
        Assert.True(coin.mesh.enabled && picked == 0);
        var runner = Runner();
        Enter(coin, runner);
        Enter(coin, runner);
        Assert.Equal(1, picked);
        Assert.True(!coin.mesh.enabled && coin.effect.isPlaying);
        EngineLoop.Run(0.4f);
        Assert.True(coin);
        EngineLoop.Run(0.2f);
        Assert.False(coin);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void KeyOpensTheCurrentStagesPrison()
    {
        root.SetActive(true);
        var games = Add<GamesController>("games");
        var door = Add<Transform>("door");
        Add<StageManager>("stages").currentStage = new Stage { prison = new Stage.Prison { door = door.gameObject } };
        var item = Pickup(Interactable.InteractableType.Key);
        item.transform.position = new Vector3(2, 0, 30);
        var key = On<Key>(item);
        key.keySfx = Add<Transform>("sfx", item);
        key.keySfx.localPosition = Vector3.one;
        key.pickupSfx = On<ParticleSystem>(key.keySfx);
        EngineLoop.Run(0.5f);
        Assert.NotEqual(0f, item.mesh.transform.localEulerAngles.y);

        Enter(item, Runner());
        EngineLoop.Run(0.6f);

        Assert.False(Shown(door) || item);
        Near(new Vector3(0, 3, 0), door.localPosition);
        Assert.Null(key.keySfx.parent);
        Near(item.transform.position, key.keySfx.position);
        Assert.True(key.pickupSfx.isPlaying && games.finishPrice == 4);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void InstantiateStageLoadsTheStagesScene()
    {
        var stages = Scene.Add<StageManager>("stages");
        stages.stages = new List<Stage> { new Stage { targetScene = 1 }, new Stage { targetScene = 2 } };
        stages.gameObject.SetActive(true);
        SceneManager.scenesInBuild = new[] { "Menu", "Forest", "Cave" };

        StageManager.Instance.InstantiateStage(1, "");

        Assert.Same(stages, StageManager.Instance);
        Assert.Equal("Cave", SceneManager.LastLoadedScene);
        Assert.Same(stages.stages[1], stages.currentStage);
    }

    // A ragdoll whose bones mirror the running character's: a hip with a capsule and a hand with a box.
    Ragdoll BuildRagdoll(out Player runner)
    {
        root.SetActive(true);
        var ragdoll = Add<Ragdoll>("ragdoll");
        ragdoll.character = Add<Transform>("character", ragdoll);
        ragdoll.ragdoll = Add<Transform>("bones", ragdoll);
        foreach (Transform body in new[] { ragdoll.character, ragdoll.ragdoll })
        {
            On<CapsuleCollider>(Add<Rigidbody>("Hip", body));
            On<BoxCollider>(Add<Rigidbody>("Hand", body.GetChild(0)));
        }
        ragdoll.originalHip = ragdoll.character.GetChild(0);
        ragdoll.ragdollHip = ragdoll.ragdoll.GetChild(0).GetComponent<Rigidbody>();
        runner = Add<Player>("runner");
        runner.rg = On<Rigidbody>(runner);
        runner.anim = On<Animator>(runner);
        return ragdoll;
    }

    [Fact]
    public void EpicRagdollPushesTheBodiesFromThePlayersVelocity()
    {
        var ragdoll = BuildRagdoll(out Player runner);
        Add<Rigidbody>("Foot", ragdoll.ragdoll);
        var bodies = ragdoll.ragdoll.GetComponentsInChildren<Rigidbody>();
        runner.moveDirection = Vector3.forward;
        Vector3[] Push(bool epic, Vector3 velocity, Vector3? extra = null)
        {
            foreach (var body in bodies) body.linearVelocity = Vector3.zero;
            runner.rg.linearVelocity = velocity;
            ragdoll.EpicRagdoll(runner, epic, extra);
            return System.Array.ConvertAll(bodies, x => x.linearVelocity);
        }

        Vector3 fall = new Vector3(0, 15, -6), jump = new Vector3(1, 375, -70), hit = new Vector3(-1, 0, -2);
        Assert.Equal(new[] { fall, fall, Vector3.zero }, Push(true, new Vector3(0, -10, 4)));
        Assert.Equal(new[] { jump, jump, Vector3.zero }, Push(true, new Vector3(0, 2, 0), Vector3.right));
        Assert.True(Shown(runner));
        Assert.Equal(new[] { hit, hit, hit }, Push(false, new Vector3(4, 0, 8)));
        Assert.False(Shown(runner));
    }

    [Fact]
    public void EnableRagdollHandsThePoseAndMomentumToTheRagdoll()
    {
        var ragdoll = BuildRagdoll(out Player runner);
        var hip = ragdoll.originalHip;
        hip.GetComponent<Rigidbody>().linearVelocity = new Vector3(1, 2, 3);
        hip.position = new Vector3(0, 1, 5);
        hip.rotation = Quaternion.Euler(0, 90, 0);
        hip.GetChild(0).localPosition = new Vector3(0.5f, 0, 0);
        ragdoll.ragdoll.gameObject.SetActive(false);

        ragdoll.EnableRagdoll(runner);

        Assert.Equal(new Vector3(1, 2, 3), ragdoll.ragdollHip.linearVelocity);
        Near(hip.position, ragdoll.ragdollHip.transform.position);
        Assert.Equal(90f, ragdoll.ragdollHip.transform.eulerAngles.y, 2);
        Near(hip.GetChild(0).position, ragdoll.ragdollHip.transform.GetChild(0).position);
        Assert.True(Shown(ragdoll.ragdoll) && runner.rg.isKinematic);
        Assert.False(runner.anim.enabled || runner.rg.detectCollisions);
    }

    [Fact]
    public void ColorPlayerTintsTheMeshedBodyAndTheRagdoll()
    {
        var ragdoll = BuildRagdoll(out _);
        var empty = Add<SkinnedMeshRenderer>("empty", ragdoll.character);
        var body = Add<SkinnedMeshRenderer>("body", ragdoll.character);
        body.sharedMesh = new Mesh();
        var limbs = new[] { body, Add<SkinnedMeshRenderer>("limb", ragdoll.ragdoll), Add<SkinnedMeshRenderer>("limb", ragdoll.ragdoll) };

        ragdoll.ColorPlayer(Color.red);

        Assert.Same(body, ragdoll.graphicRender);
        Assert.All(limbs, x =>
        {
            var block = new MaterialPropertyBlock();
            x.GetPropertyBlock(block);
            Assert.Equal(Color.red, block.GetColor("_BaseColor"));
        });
        Assert.False(empty.HasPropertyBlock());
    }

    [Fact]
    public void ProceduralRagdollTogglesItsBodies()
    {
        root.SetActive(true);
        var ragdoll = Add<ProceduralRagdoll>("ragdoll");
        ragdoll.hip = Add<Rigidbody>("hip", ragdoll);
        ragdoll.ragdollHip = Add<Transform>("ragdollHip", Add<Transform>("pelvis", ragdoll));
        ragdoll.ragdollHip.parent.position = new Vector3(0, 2, 0);
        ragdoll.ragdollHip.position = Vector3.one;
        ragdoll.ragdollHip.rotation = Quaternion.Euler(0, 45, 0);
        var bodies = new[] { Add<Rigidbody>("chest", ragdoll), Add<Rigidbody>("leg", ragdoll) };
        ragdoll.partsForBalance.Add(new ProceduralRagdoll.BodyPart { rg = bodies[0] });
        ragdoll.legs.Add(new ProceduralRagdoll.BodyPart { rg = bodies[1] });

        ragdoll.EnableRagdoll();
        Near(Vector3.one, ragdoll.hip.transform.position);
        Assert.True(ragdoll.balance && !bodies[0].isKinematic && !bodies[1].isKinematic);

        ragdoll.DisableRagdoll();
        Assert.True(!ragdoll.balance && bodies[0].isKinematic && bodies[1].isKinematic);
        Near(new Vector3(0, 1.6f, 0), ragdoll.ragdollHip.position);
        Assert.Equal(Quaternion.identity, ragdoll.ragdollHip.localRotation);
    }

    [Fact]
    public void DynamicPointsSpawnOnceWhenThePlayerComesNear()
    {
        var editor = Add<DynamicObjectsEditor>("spawner");
        var points = new List<Point> { new Point { point = new Vector3(0, 0, 20) }, new Point { point = new Vector3(0, 0, 100) } };
        editor.groups.Add(new DynamicObjectsEditor.DynamicObjectGroup { prefab = EngineLoop.MakePrefab(new GameObject("barrel")), dynamicLoadDistance = 10, dynamicPoints = points });
        var runner = Add<Transform>("runner");
        runner.gameObject.tag = "Player";
        root.SetActive(true);
        EngineLoop.Run(0.1f);
        Assert.Equal(0, editor.transform.childCount);

        runner.position = new Vector3(0, 0, 12);
        EngineLoop.Run(0.5f);
        Assert.Equal(1, editor.transform.childCount);
        Near(points[0].point, editor.transform.GetChild(0).position);
        Assert.True(points[0].done && !points[1].done);

        editor.Respawn();
        EngineLoop.Run(0.1f);
        Assert.Equal(2, editor.transform.childCount);
        Assert.Empty(EngineLoop.Exceptions);
    }
}

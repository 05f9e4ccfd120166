/*
 * Tests the reward screens: the chest room, a single chest, the gift unlock and the lottery.
 * Builders such as Salon, Room, Chest and Lottery keep each root inactive until every field a
 * screen reads is set. OpenRoom and Tap then drive the room to its ready state and to its treasure
 * popup. Each test advances engine time with EngineLoop.Run, Step or RunTo, then asserts on UI
 * state, PlayerPrefs, money and the recorded calls of SafetyPlayfab, NativeApi and Vibration.
 */
using System.Linq;
using MoreMountains.NiceVibrations;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit builds a new instance for every test and disposes it afterwards, so the constructor and
/// Dispose bracket each test.
/// </summary>
public class RewardsTests : System.IDisposable
{
    public RewardsTests()
    {
        // Each test starts from a freshly reset engine loop, so time and state from an earlier
        // test do not carry over.
        EngineLoop.Reset();
        // The ads flag is static, and the ad-button test switches it off through BuyNoAds, so
        // every test turns ads back on here.
        ADManager.noadsEnabled = false;
    }

    /// <summary>
    /// Any exception the loop recorded while stepping fails the test, even when every assertion
    /// passed.
    /// </summary>
    public void Dispose() => Assert.Empty(EngineLoop.Exceptions);

    static T Child<T>(Component parent, string name = "part") where T : Component
    {
        var go = new GameObject(name);
        // Passing false keeps the local transform, so each part sits at its parent's origin.
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The sprite's pixel size is what the aspect-fitting checks measure, so w and h set the icon's
    /// proportions.
    /// </summary>
    static Sprite Icon(int w, int h) => Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), Vector2.one * 0.5f);

    static UIChestRoom.ChestTreasure Treasure(string name, int count, int w = 100, int h = 100)
    {
        return new UIChestRoom.ChestTreasure { treasureName = name, icon = Icon(w, h), count = count };
    }

    /// <summary>
    /// Steps until scaled game time reaches an absolute time and may overshoot by one step, so the
    /// timeline checks sample just before and just after each event.
    /// </summary>
    static void RunTo(float time)
    {
        while (Time.time < time) EngineLoop.Step();
    }

    // The managers the reward screens reach: audio, money, level, ads and the UI hub with its camera rig and fade.
    static UIManager Salon()
    {
        var go = Scene.Inactive("salon");
        var audio = go.AddComponent<AudioHandler>();
        audio.soundSource = go.AddComponent<AudioSource>();
        audio.soundLoopSource = go.AddComponent<AudioSource>();
        audio.master = new AudioMixer();
        go.AddComponent<AudioManager>();
        go.AddComponent<DataManager>();
        go.AddComponent<LevelManager>();
        go.AddComponent<GameLogic>();
        go.AddComponent<UITransition>();
        go.AddComponent<OpenGameData>();
        go.AddComponent<Loading>();
        go.AddComponent<GameData>();
        go.AddComponent<ADManager>();
        var ui = go.AddComponent<UIManager>();
        // In this setup moneyText holds a CanvasGroup.
        ui.moneyText = go.AddComponent<CanvasGroup>();
        ui.coinsText = Child<TextMeshProUGUI>(go.transform);
        ui.cameraBlackFade = Child<Image>(go.transform);
        // The camera sits under a "rig" parent, and the tests read the rig's position through
        // uiCamera.transform.parent.
        ui.uiCamera = Child<Camera>(Child<Transform>(go.transform, "rig"));
        go.SetActive(true);
        return ui;
    }

    static UIChest Chest(UIChestRoom room, Component parent)
    {
        // room may be null, as in the standalone ShowChest and FillTreasure tests.
        var chest = Child<UIChest>(parent, "chest");
        chest.chestRoom = room;
        chest.openEffect = Child<ParticleSystem>(chest);
        chest.chestAnimation = Child<Animator>(chest);
        chest.chestPivot = Child<RectTransform>(chest);
        chest.hightlight = Child<Image>(chest);
        chest.itemUI = Child<CanvasGroup>(chest);
        chest.goldIcon = Child<Image>(chest.itemUI);
        // FillTreasure puts the sprite on goldIcon's first child, which is why the fill test reads
        // GetChild(0).
        Child<Image>(chest.goldIcon);
        chest.goldText = Child<TextMeshProUGUI>(chest.itemUI);
        chest.spinCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        return chest;
    }

    // A hidden chest room with four chests (gold in them unless told); the temple offers one prize chest.
    static UIChestRoom Room(UIManager ui, params UIChestRoom.ChestTreasure[] treasures)
    {
        // With no treasures given, the room holds two Gold entries. Entry 0 counts as the top
        // prize, and Tap uses it to tell that chest from the others.
        if (treasures.Length == 0) treasures = new[] { Treasure("Gold", 5), Treasure("Gold", 7) };
        var prize = ScriptableObject.CreateInstance<UIShopItem>();
        // The name surfaces as chestid=TempleChest in the analytics values the ad test expects.
        prize.name = "TempleChest";
        prize.unlockedIcon = Icon(64, 64);
        // OpenChestRoom shows the first of this player's temple chests as bestTreasure.
        var player = Scene.Add<UIPlayer>("player");
        player.templeInfo.chests.Add(prize);
        player.gameObject.SetActive(true);

        var go = Scene.Inactive("chestRoom");
        var room = ui.chestRoom = go.AddComponent<UIChestRoom>();
        var group = room.chestRoomGroup = Child<CanvasGroup>(room, "group");
        // The group starts inactive so the initialize test can see InitializeChestRoom switch it
        // on.
        group.gameObject.SetActive(false);
        room.choseChestGroup = Child<CanvasGroup>(group);
        room.noThanksText = Child<TextMeshProUGUI>(group);
        room.bestTreasureIcon = Child<Image>(group);
        room.bestRubies = Child<Image>(group);
        // There are three key icons; the open test expects one to darken per saved key.
        for (int i = 0; i < 3; i++) room.keysIcons.Add(Child<Image>(group).rectTransform);
        room.GetKeyAD = Child<UIPerfectButton>(group);
        room.GetKeyAD.gameObject.AddComponent<MMTouchButton>();
        room.GetKeyAD.buttonText = Child<TextMeshProUGUI>(room.GetKeyAD);
        room.treasurePopupGroup = Child<CanvasGroup>(group);
        room.treasurePopup = Child<Image>(room.treasurePopupGroup).rectTransform;
        room.treasurePopup.gameObject.AddComponent<FadeIn>();
        room.treasurePopupIcon = Child<Image>(room.treasurePopup);
        room.popupRays = Child<ParticleSystem>(group);
        // The prefab's name appears as plefab=ChestPrefab in the chest ad event values.
        room.chestPrefab = new GameObject("ChestPrefab");
        room.chestTreasures.AddRange(treasures);
        // There are four slots, but a deal may fill only some, so the tests find dealt chests by a
        // non-null treasure icon.
        for (int i = 0; i < 4; i++) room.chests.Add(Chest(room, room.choseChestGroup));
        go.SetActive(true);
        return room;
    }

    static UIChestRoom OpenRoom(UIManager ui, params UIChestRoom.ChestTreasure[] treasures)
    {
        var room = Room(ui, treasures);
        room.InitializeChestRoom();
        room.OpenChestRoom();
        // 0.6 s is long enough for the fade-in, after which the open test finds the room ready
        // with two attempts.
        EngineLoop.Run(0.6f);
        return room;
    }

    // Taps a dealt chest that is still closed (the top prize if top) and waits for its treasure popup to take input.
    static UIChest Tap(UIChestRoom room, bool top = false)
    {
        // Taps made before the room is ready are ignored, as the tap test shows with attempt still
        // at 0.
        Scene.RunUntil(() => room.ready);
        // The equality compared with top picks the top prize when top is true and any other dealt
        // chest otherwise. First throws if no such chest is left.
        var chest = room.chests.First(c => !c.isDone && c.chestTreasure?.icon != null && (c.chestTreasure == room.chestTreasures[0]) == top);
        chest.OnPointerDown(new PointerEventData(null));
        // The popup only takes input after the chest has finished opening, which can take several
        // seconds, so the wait is capped at 8 s.
        Scene.RunUntil(() => room.treasurePopupGroup.interactable, 8f);
        return chest;
    }

    [Fact]
    public void InitializeChestRoomShowsTheRoomAndOffersTheAdOnlyWhileAdsAreOn()
    {
        var room = Room(Salon());
        var adButton = room.GetKeyAD.GetComponent<MMTouchButton>();

        room.InitializeChestRoom();

        // Alpha 0 leaves the visible fade to OpenChestRoom, and the ChestRoomTime key shows that
        // initializing records a time.
        Assert.Equal((true, 0f, true, true, false), (room.chestRoomGroup.gameObject.activeSelf, room.chestRoomGroup.alpha, PlayerPrefs.HasKey("ChestRoomTime"), adButton.Interactable, room.GetKeyAD.buttonText.overrideColorTags));

        // Once no-ads is bought, the ad button stops being interactable and its text overrides
        // colour tags.
        ADManager.BuyNoAds();
        room.InitializeChestRoom();

        Assert.Equal((false, true), (adButton.Interactable, room.GetKeyAD.buttonText.overrideColorTags));
    }

    [Fact]
    public void OpenChestRoomShowsThePrizeDarkensSavedKeysDealsTheChestsAndFadesIn()
    {
        var room = Room(Salon(), Treasure("Gold", 500), Treasure("Keys", 1));
        // Two saved keys should darken the first two of the three key icons.
        PlayerPrefs.SetInt("Keys", 2);
        room.InitializeChestRoom();

        room.OpenChestRoom();

        Assert.Equal((UIPlayer.Instance.templeInfo.chests[0], room.bestTreasure.GetSkinIcon()), (room.bestTreasure, room.bestTreasureIcon.sprite));
        var dealt = room.chests.Where(c => c.chestTreasure?.icon != null).ToList();
        // The deal is random, so the test only requires at least two dealt chests with the top
        // prize among them.
        Assert.True(dealt.Count >= 2 && dealt.Exists(c => c.chestTreasure == room.chestTreasures[0]));
        Assert.All(dealt, c => Assert.Equal(c.chestTreasure.count.ToString(), c.goldText.text));
        // The room is not ready until its fade-in has finished.
        Assert.False(room.ready);

        EngineLoop.Run(0.6f);

        Assert.Equal(new[] { Color.black, Color.black, Color.white }, room.keysIcons.Select(k => k.GetComponent<Image>().color));
        // After the fade, attempt holds the two taps the player has left.
        Assert.Equal((1f, 1f, true, 2), (room.chestRoomGroup.alpha, room.choseChestGroup.alpha, room.ready, room.attempt));
        // The rubies badge is drawn at random on each opening, and twelve reopenings are expected
        // to show it both on and off.
        var badges = Enumerable.Range(0, 12).Select(_ => { room.OpenChestRoom(); return room.bestRubies.gameObject.activeSelf; }).ToList();
        Assert.True(badges.Contains(true) && badges.Contains(false));
    }

    [Fact]
    public void TappingAChestSpendsOneAttemptAndHandsItsTreasureOver()
    {
        // Both entries are Keys with a 200×100 icon, so the expected payout and popup are the same
        // whichever chest is dealt.
        var room = Room(Salon(), Treasure("Keys", 2, 200, 100), Treasure("Keys", 2, 200, 100));
        room.InitializeChestRoom();
        room.OpenChestRoom();
        var chest = room.chests[1];

        // This tap lands during the fade-in and is ignored.
        chest.OnPointerDown(new PointerEventData(null));
        Assert.Equal((0, false), (room.attempt, chest.isDone));

        EngineLoop.Run(0.6f);
        // A second tap on an opened chest is ignored, so only one attempt is spent.
        chest.OnPointerDown(new PointerEventData(null));
        chest.OnPointerDown(new PointerEventData(null));
        Assert.Equal((1, true), (room.attempt, chest.isDone));

        Scene.RunUntil(() => room.treasurePopupGroup.interactable, 8f);

        // The Keys treasure of 2 is expected to reach money, the saved Keys and collectedKeys
        // alike, and to hide the chest's own gold icon.
        Assert.Equal((2, 2, 2, 1f, false), (DataManager.instance.money, PlayerPrefs.GetInt("Keys"), room.collectedKeys, room.treasurePopupGroup.alpha, chest.goldIcon.gameObject.activeSelf));
        // True marks a tapped chest; the free chest in the next test logs False.
        Assert.Contains("SafetyPlayfab.CollectTreasure(2, True)", SafetyPlayfab.Calls);
        Assert.Contains("VibrateSuccess", Vibration.Calls);
        Assert.Equal((chest.chestTreasure.icon, new Vector2(150, 125)), (room.treasurePopupIcon.sprite, room.treasurePopupIcon.rectTransform.sizeDelta));
    }

    [Fact]
    public void ChestRoomTreasureSlidesTheRigThenOpensTheChestFreeOnItsTimeline()
    {
        var ui = Salon();
        var room = OpenRoom(ui, Treasure("Gold", 40), Treasure("Gold", 40));
        var chest = room.chests[1];
        var rig = ui.uiCamera.transform.parent;

        // ChestRoomTreasure slides the rig to x 5 and opens the chest without spending either of
        // the two attempts.
        ui.ChestRoomTreasure(chest);
        Scene.RunUntil(() => chest.isDone);
        // The timeline below is measured from the moment the chest reports done.
        float opened = Time.time;

        Assert.Equal((new Vector3(5, 0, 0), 2), (rig.position, room.attempt));
        // The pivot stays hidden until somewhere between 1.65 s and 1.75 s.
        RunTo(opened + 1.65f);
        Assert.False(chest.chestPivot.gameObject.activeSelf);
        RunTo(opened + 1.75f);
        // This passes only while the pivot is visible and the animator has not yet reached
        // chest_open.
        Assert.False(!chest.chestPivot.gameObject.activeSelf || chest.chestAnimation.GetCurrentAnimatorStateInfo(0).IsName("chest_open"));
        RunTo(opened + 2.05f);
        // chest_open starts by 2.05 s, and the open effect starts later, before 2.55 s.
        Assert.True(chest.chestAnimation.GetCurrentAnimatorStateInfo(0).IsName("chest_open") && !chest.openEffect.isPlaying);
        RunTo(opened + 2.55f);
        Assert.True(chest.openEffect.isPlaying);
        RunTo(opened + 3.35f);
        // The 40 gold is credited between 3.35 s and 3.45 s, with the pivot scaled to 3 and the
        // saved keys untouched.
        Assert.Equal(0, DataManager.instance.money);
        RunTo(opened + 3.45f);
        Assert.Equal((40, Vector3.one * 3f, 0), (DataManager.instance.money, chest.chestPivot.localScale, PlayerPrefs.GetInt("Keys")));
        Assert.Contains("SafetyPlayfab.CollectTreasure(40, False)", SafetyPlayfab.Calls);
    }

    [Fact]
    public void ClosingThePopupReturnsToTheChestsUntilAttemptsRunOutThenOffersTheAd()
    {
        Random.InitState(1); // a deal with two chests besides the top prize
        var room = OpenRoom(Salon());

        // The first of two attempts. Closing the popup makes the room ready again within 0.2 s
        // without the no-thanks text.
        Tap(room);
        room.ClosePopup();
        Assert.False(room.treasurePopupGroup.interactable);
        EngineLoop.Run(0.2f);
        Assert.True(room.ready && !room.noThanksText.gameObject.activeSelf);

        // The second tap spends the last attempt, and the no-thanks text then fades fully in by
        // 0.35 s.
        Tap(room);
        room.ClosePopup();
        EngineLoop.Run(0.35f);
        Assert.True(room.noThanksText.gameObject.activeInHierarchy && room.noThanksText.alpha == 1f);

        // One step lets the ad handler log ChestAd with the values below and save ShowAdsChest and
        // AdsOpenChestTime.
        room.AddKeys_Watch();
        EngineLoop.Step();
        const string values = "{plefab=ChestPrefab, level=1, id=0, chestid=TempleChest}";
        Assert.Contains("SafetyPlayfab.ChestEvent(ChestAd, " + values + ")", SafetyPlayfab.Calls);
        Assert.Contains("NativeApi.LogAF(ChestAd, " + values + ")", NativeApi.Calls);
        Assert.Equal((1, true), (PlayerPrefs.GetInt("ShowAdsChest"), PlayerPrefs.HasKey("AdsOpenChestTime")));

        // ShowOptions hides no-thanks and lets the player choose a chest again.
        room.ShowOptions();
        Assert.True(!room.noThanksText.gameObject.activeSelf && room.choseChestGroup.interactable);

        // Reopening restores two attempts, and spending both brings no-thanks back.
        room.OpenChestRoom();
        Tap(room);
        room.ClosePopup();
        Tap(room);
        room.ClosePopup();
        EngineLoop.Run(0.35f);
        Assert.Equal(1f, room.noThanksText.alpha);
    }

    [Fact]
    public void TheTopPrizeClosesTheRoomHomeBehindTheFadeAndTellsItsListeners()
    {
        var ui = Salon();
        var room = OpenRoom(ui);
        var rig = ui.uiCamera.transform.parent;
        int closed = 0;
        room.onChestRoomClose.AddListener(() => closed++);

        Tap(room, true);
        // Moving the rig off home shows that closing the room resets it to zero.
        rig.position = new Vector3(5, 0, 0);
        room.ClosePopup();
        Scene.RunUntil(() => closed > 0);
        // The top prize ends the room even with one attempt left, and the listener runs exactly
        // once.
        Assert.Equal((1, 1), (closed, room.attempt));
        EngineLoop.Run(0.25f);

        // 0.25 s after closing, the screen is black, the group is off and the rig is home; the
        // fade has cleared 0.6 s later.
        Assert.Equal((1f, false, Vector3.zero), (ui.cameraBlackFade.color.a, room.chestRoomGroup.gameObject.activeSelf, rig.position));
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, ui.cameraBlackFade.color.a);
    }

    [Fact]
    public void ReopeningTheRoomResetsItsChestsAndPopup()
    {
        // Keys-only treasures guarantee that Tap finds a chest other than the top prize.
        var room = OpenRoom(Salon(), Treasure("Keys", 1), Treasure("Keys", 1));
        var opened = Tap(room);
        room.ClosePopup();
        EngineLoop.Run(0.2f);

        room.OpenChestRoom();

        // Reopening hides every chest again: pivot off at zero scale, label transparent, gold icon
        // back to 80×80, and no attempts until the fade-in ends.
        Assert.Equal((false, 0, false, Vector3.zero, 0f, new Vector2(80, 80)), (room.ready, room.attempt, opened.chestPivot.gameObject.activeSelf, opened.chestPivot.localScale, opened.itemUI.alpha, opened.goldIcon.rectTransform.sizeDelta));
        Assert.All(room.chests, c => Assert.False(c.isDone));
    }

    [Fact]
    public void ShowChestRaisesTheLabelAfterItsDelayAndHideChestHidesIt()
    {
        var grid = Scene.Inactive("grid").AddComponent<RectTransform>();
        var chest = Chest(null, grid);
        grid.gameObject.SetActive(true);

        // With a 0.2 s delay the label still sits at y −250 at 0.15 s, and by 0.85 s it has risen
        // to 115, fully opaque.
        chest.ShowChest(0.2f);
        EngineLoop.Run(0.15f);
        Assert.Equal(new Vector3(0, -250, 0), chest.itemUI.transform.localPosition);
        EngineLoop.Run(0.7f);

        Assert.Equal((new Vector3(0, 115, 0), 1f, true), (chest.itemUI.transform.localPosition, chest.itemUI.alpha, chest.chestAnimation.isActiveAndEnabled));
        chest.HideChest();
        Assert.False(chest.chestAnimation.gameObject.activeSelf);
    }

    [Fact]
    public void FillTreasureFitsTheIconInAHundredAndPutsTheCountBelow()
    {
        var chest = Chest(null, Scene.Inactive("grid").AddComponent<RectTransform>());
        var wide = Icon(200, 100);

        // The larger side is fitted to 100 with the aspect kept, so 200×100 becomes 100×50 and
        // 100×200 becomes 50×100. The label's y of −70 and −120 is the icon height plus 20 below
        // the centre, and 1500 is shown with a group separator.
        chest.FillTreasure(wide, 1500);
        Assert.Equal((wide, "1,500", new Vector2(100, 50), new Vector2(0, -70)), (chest.goldIcon.transform.GetChild(0).GetComponent<Image>().sprite, chest.goldText.text, chest.goldIcon.rectTransform.sizeDelta, chest.goldText.rectTransform.anchoredPosition));

        chest.FillTreasure(Icon(100, 200), 3);
        Assert.Equal((new Vector2(50, 100), new Vector2(0, -120)), (chest.goldIcon.rectTransform.sizeDelta, chest.goldText.rectTransform.anchoredPosition));
    }

    [Fact]
    public void UnlockGiftShowsThePreviewAndNameThenClosesAfterItsListeners()
    {
        var unlock = Scene.Add<UIUnlock>("unlock");
        unlock.group = unlock.gameObject.AddComponent<CanvasGroup>();
        unlock.header = Child<TextMeshProUGUI>(unlock);
        unlock.giftName = Child<TextMeshProUGUI>(unlock);
        unlock.treasurePreviewHolder = Child<Transform>(unlock, "holder");
        var preview = EngineLoop.MakePrefab(new GameObject("RazorPreview"));

        // The preview is instantiated under the holder, and both texts and the fade-in finish
        // within 0.35 s.
        unlock.InitializeGift(preview, "Golden razor", "NEW TOOL!");
        EngineLoop.Run(0.35f);

        Assert.Equal((true, 1f, "NEW TOOL!", "Golden razor", 1), (unlock.gameObject.activeInHierarchy, unlock.group.alpha, unlock.header.text, unlock.giftName.text, unlock.treasurePreviewHolder.childCount));
        var shown = unlock.treasurePreviewHolder.GetChild(0).gameObject;

        bool shownAtClose = false;
        // The listener records whether the unlock was still active while onGiftClose ran.
        unlock.onGiftClose.AddListener(() => shownAtClose = unlock.gameObject.activeSelf);
        unlock.Close();
        EngineLoop.Step();

        // After a step the preview copy compares equal to null, because Unity destroys it at frame
        // end and overloads == for destroyed objects.
        Assert.Equal((true, false, 0f, true), (shownAtClose, unlock.gameObject.activeSelf, unlock.group.alpha, shown == null));
    }

    static GameObject Ball(string name, bool active = true)
    {
        var ball = new GameObject(name);
        // Inactive prefabs stay hidden until cloned; the default skin is built this way.
        ball.SetActive(active);
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>();
        // BasePlayer is how Settle and LoadBalls tell balls apart from other children of the
        // machine.
        ball.AddComponent<BasePlayer>();
        return EngineLoop.MakePrefab(ball);
    }

    // A lottery screen (shown, so its intro runs) with one player per name.
    static UILottery Lottery(params string[] players)
    {
        var data = Scene.Add<GameData>("data");
        // LoadBalls names its new balls after these players.
        foreach (var name in players) data.players.Add(Scene.Add<BasePlayer>(name));
        data.gameObject.SetActive(true);
        // Close rolls out a clone of this prefab named "DefaultSkin_Lottery".
        FirebaseRemoteConfig.defaultSkin = Ball("DefaultSkin", false);

        var lottery = Scene.Add<UILottery>("lottery");
        lottery.group = lottery.gameObject.AddComponent<CanvasGroup>();
        lottery.lottery = Child<RectTransform>(lottery, "machine").gameObject;
        var machine = lottery.lottery.transform;
        lottery.lotteryGraphic = Child<Image>(machine).gameObject;
        lottery.lotteryPartsGroup = Child<RectTransform>(machine).gameObject;
        for (int i = 0; i < 5; i++) lottery.lotteryParts.Add(Child<RectTransform>(lottery.lotteryPartsGroup.transform).gameObject);
        lottery.lotteryStatic = Child<RectTransform>(machine).gameObject;
        lottery.fx = Child<ParticleSystem>(machine);
        lottery.openFx = Child<ParticleSystem>(machine);
        lottery.boomFX = Child<ParticleSystem>(machine);
        lottery.foreground = Child<Image>(lottery);
        lottery.buttonCanvas = Child<CanvasGroup>(lottery);
        lottery.adButton = Child<UIPerfectButton>(lottery.buttonCanvas);
        lottery.sphere = Child<Rigidbody>(machine, "sphere");
        lottery.sphere.gameObject.AddComponent<ParticleSystem>();
        // LotteryCollider keeps the balls that have entered the sphere in activeBalls.
        var balls = lottery.sphere.gameObject.AddComponent<LotteryCollider>();
        balls.spawnableBall = Ball("Ball");
        balls.spawnParent = Child<Transform>(lottery, "spawn");
        lottery.gameObject.SetActive(true);
        return lottery;
    }

    // The host's physics: every ball the lottery spawned falls into the sphere.
    static void Settle(UILottery lottery)
    {
        // SendMessage calls OnTriggerEnter directly with each ball's collider, so activeBalls
        // fills without a physics step.
        var sphere = lottery.sphere.GetComponent<LotteryCollider>();
        foreach (Transform t in lottery.lottery.transform)
            if (t.GetComponent<BasePlayer>() != null) sphere.SendMessage("OnTriggerEnter", t.GetComponent<Collider>());
    }

    [Fact]
    public void FadeLotteryShowsTheButtonsAfterAPauseOrHidesTheMachine()
    {
        var lottery = Lottery("Anna");

        // The buttons are still not interactable at 0.5 s, but are fully shown and interactable by
        // 0.65 s; hiding turns off the machine and foreground at once.
        lottery.FadeLottery(true);
        EngineLoop.Run(0.5f);
        Assert.False(lottery.buttonCanvas.interactable);
        EngineLoop.Run(0.15f);
        Assert.True(lottery.buttonCanvas.alpha == 1f && lottery.buttonCanvas.interactable);

        lottery.FadeLottery(false);
        Assert.False(lottery.lottery.activeSelf || lottery.foreground.gameObject.activeSelf);
    }

    [Fact]
    public void WatchADLaunchesTheSphereKicksTheBallsAndSlidesTheMachineIn()
    {
        var lottery = Lottery("Anna", "Bea");
        // 1.1 s lets the intro spawn the balls, and Settle registers them with the sphere.
        EngineLoop.Run(1.1f);
        Settle(lottery);

        var balls = lottery.sphere.GetComponent<LotteryCollider>().activeBalls;

        lottery.WatchAD();

        // The sphere is launched with physics on, and each registered ball gets its normalized
        // position plus up as velocity.
        Assert.Equal((new Vector3(500, -187.5f, 0), false), (lottery.sphere.velocity, lottery.sphere.isKinematic));
        var kick = lottery.sphere.transform.position.normalized + Vector3.up;
        Assert.Equal(2, balls.Count);
        Assert.All(balls, b => Assert.Equal(kick, b.GetComponent<Rigidbody>().velocity));
        EngineLoop.Run(1.05f);
        // The static part swings back to zero rotation by 1.05 s, and the machine finishes sliding
        // in 1.2 s later.
        Assert.Equal(0f, Mathf.DeltaAngle(lottery.lotteryStatic.transform.localEulerAngles.z, 0), 3);
        EngineLoop.Run(1.2f);
        Assert.Equal(new Vector3(-360, -38, 0), lottery.lottery.transform.localPosition);
        // The ad button then pulses above 1.05 scale within nine frames.
        var pulse = Enumerable.Range(0, 9).Select(_ => { EngineLoop.Step(); return lottery.adButton.transform.localScale.x; });
        Assert.Contains(pulse.ToList(), s => s > 1.05f);
    }

    [Fact]
    public void GiveBallRampsTheTimeScaleDownAndBack()
    {
        var lottery = Lottery("Anna");
        EngineLoop.Run(1.1f);
        // GiveBall changes timeScale, so its timeline is measured in unscaled time.
        float start = Time.unscaledTime;
        void RunToReal(float t) { while (Time.unscaledTime < start + t) EngineLoop.Step(); }

        lottery.GiveBall(true);
        Assert.True(lottery.fx.isPlaying && lottery.openFx.isPlaying);
        RunToReal(0.5f);
        // Time slows to 0.1 by 0.5 s and to 0.05 by 1.3 s of real time.
        Assert.Equal(0.1f, Time.timeScale, 3);
        RunToReal(1.3f);
        Assert.Equal(0.05f, Time.timeScale, 3);
        Assert.True(lottery.sphere.gameObject.activeSelf);
        RunToReal(1.7f);
        // The sphere and graphic disappear between 1.3 s and 1.7 s, and normal speed returns by
        // 2.4 s.
        Assert.False(lottery.sphere.gameObject.activeSelf || lottery.lotteryGraphic.activeSelf);
        RunToReal(2.4f);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void CloseRollsABallOutOfADoorAtNormalSpeed()
    {
        var lottery = Lottery("Anna");
        EngineLoop.Run(1.1f);
        int closed = 0;
        lottery.onLotteryClose.AddListener(() => closed++);
        lottery.GiveBall(true);
        EngineLoop.Run(1.3f);

        // Closing during the slow-down still restores timeScale to 1, hides the group and calls
        // the listener once.
        lottery.Close();

        var rolled = lottery.transform.Cast<Transform>().Single(t => t.name == "DefaultSkin_Lottery" && t.gameObject.activeSelf);
        var door = rolled.localPosition;
        // The rolled ball starts at one of three doors, and its x velocity points the same way as
        // the door's x.
        Assert.Contains(door, new[] { new Vector3(345, -390), new Vector3(-385, -485), new Vector3(470, -535) });
        Assert.Equal((new Vector3(Mathf.Sign(door.x), 5, 0), 1f, 0f, 1), (rolled.GetComponent<Rigidbody>().velocity, Time.timeScale, lottery.group.alpha, closed));
    }

    [Fact]
    public void LoadBallsSwapsTheSphereBallsForOnePerPlayer()
    {
        var lottery = Lottery("Anna", "Bea", "Cleo");
        EngineLoop.Run(0.5f);
        Settle(lottery);
        var sphere = lottery.sphere.GetComponent<LotteryCollider>();
        var old = sphere.activeBalls.ToList();

        // Two balls are loaded with two distinct player names, and every earlier registered ball
        // is destroyed.
        lottery.LoadBalls(2);
        EngineLoop.Step();

        Assert.Empty(sphere.activeBalls);
        // These comparisons rely on Unity's overloaded null check for objects destroyed at frame
        // end.
        Assert.All(old, b => Assert.True(b == null));
        var fresh = lottery.lottery.transform.Cast<Transform>().Where(t => t.GetComponent<BasePlayer>() != null).Select(t => t.name).ToList();
        Assert.Equal(2, fresh.Distinct().Count());
        Assert.Subset(new[] { "Anna", "Bea", "Cleo" }.ToHashSet(), fresh.ToHashSet());
    }
}

using System.Collections.Generic;
using System.Linq;
using Es.InkPainter;
using Hospital;
using Lofelt.NiceVibrations;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ProceduresTests : System.IDisposable
{
    public ProceduresTests()
    {
        EngineLoop.Reset();
        Settings.withHaptic = true;
        Settings.gameSpeed = 1f;
    }

    // Every job runs through messages, coroutines or tweens, whose exceptions the engine swallows.
    public void Dispose() => Assert.Empty(EngineLoop.Exceptions);

    static AudioHandler audio;
    static AudioClip bell;
    static LevelManager level;
    static Transform panel;
    static List<string> log;

    static T On<T>(T c) where T : Component { c.gameObject.SetActive(true); return c; }

    static bool Shown(Component c) => c.gameObject.activeSelf;

    static Vector3 CameraAt => Camera.main.transform.position;

    static Transform Child(Component parent, string name, Vector3 local = default)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent.transform, false);
        t.localPosition = local;
        return t;
    }

    // The salon around the procedures: camera, sounds, conditions, map, level, environment, makeup.
    static void Room()
    {
        var cam = Scene.Add<Camera>("camera");
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        On(cam);
        On(Scene.Add<GameManager>());
        audio = Scene.Add<AudioHandler>();
        audio.soundSource = audio.gameObject.AddComponent<AudioSource>();
        audio.soundLoopSource = audio.gameObject.AddComponent<AudioSource>();
        bell = AudioClip.Create("BELL", 1, 1, 1, false);
        audio.clips = new Dictionary<string, AudioClip> { ["BELL"] = bell };
        audio.gameObject.AddComponent<AudioManager>();
        On(audio);
        AudioHandler.soundsOn = true;
        log = new List<string>();

        var head = Scene.Add<HeadCondition>();
        head.gameObject.AddComponent<FootCondition>();
        var makeUp = head.gameObject.AddComponent<MakeUpCondition>();
        makeUp.brow = Child(head, "brow", Vector3.up);
        makeUp.browLine = Child(head, "browLine").gameObject;
        makeUp.browRend = makeUp.brow.gameObject.AddComponent<MeshRenderer>();
        makeUp.browTooner = new Material((Shader)null);
        head.gameObject.AddComponent<PowderResources>().powderResource = 50;
        head.gameObject.AddComponent<PackDamager>().packs = 5;
        head.gameObject.AddComponent<BubblesPopController>().bubble = Child(head, "bubble").gameObject;
        On(head);

        var map = Scene.Add<MapController>();
        map.mapUI = map.gameObject.AddComponent<MapUI>();
        map.mapUI.joystick = Joystick();
        map.mapUI.joystick.gameObject.SetActive(false);
        map.character = Child(map, "character", new Vector3(0, 0, 10));
        On(map);
        level = Scene.Add<LevelManager>();
        level.levelComplete = new TransferTarget { transform = Child(level, "complete", new Vector3(0, 0, 20)) };
        On(level);

        var galaxy = Scene.Add<Galaxy>();
        panel = Child(galaxy, "panel", new Vector3(7, 0, 0));
        var zone = galaxy.gameObject.AddComponent<MakeupZoneController>();
        var foot = galaxy.gameObject.AddComponent<FootMakeUpZoneController>();
        zone.panel = foot.panel = new TransferTarget { transform = panel };
        zone.makeup = foot.makeup = MakeMakeup();
        galaxy.gameObject.AddComponent<ResourseController>();
        On(galaxy);
    }

    static T Proc<T>() where T : Procedure
    {
        var p = Scene.Add<T>(typeof(T).Name);
        p.toolHolder = Child(p, "holder").gameObject;
        var tool = Scene.Add<ToolHandler>();
        tool.transform.SetParent(p.toolHolder.transform, false);
        tool.toolGraphic = Child(tool, "graphic");
        tool.toolGraphic.gameObject.SetActive(false);
        tool.toolSfx = new[] { tool.gameObject.AddComponent<ParticleSystem>() };
        p.procedureTools = new List<ToolHandler> { tool };
        CharacterSkin skin = p.activeSkin = Scene.Add<CharacterSkin>();
        skin.HandMoveObject = Child(skin, "hand", new Vector3(0, -3, 1));
        skin.AnimatorObject = Child(skin, "body");
        skin.characterAnimator = skin.gameObject.AddComponent<Animator>();
        skin.thumbUp = Child(skin, "thumb").gameObject;
        skin.thumbUp.SetActive(false);
        On(skin);
        p.instantiatedSounds = Child(p, "sounds");
        p.procedureCursor = Child(p, "cursor").gameObject;
        p.procedureClock = On(Scene.Add<ProcedureClock>());
        p.canvas = Scene.Add<CanvasHandler>();
        ProgressBarHandler bar = p.canvas.progressBarHandler = Scene.Add<ProgressBarHandler>();
        bar.progressBar = bar.gameObject.AddComponent<Slider>();
        bar.remainText = bar.gameObject.AddComponent<TextMeshProUGUI>();
        On(p.canvas);
        if (p is Shave shave) shave.canvas = p.canvas;
        p.win_ani_id = 3;
        return p;
    }

    static Makeup MakeMakeup()
    {
        var m = Proc<Makeup>();
        m.MakeupSpot = Child(m, "spot");
        m.paints = System.Enum.GetValues(typeof(Makeup.PaintTarget)).Cast<Makeup.PaintTarget>().Select(t =>
        {
            var paint = Scene.Add<PaintCanvas>(t.ToString());
            paint.target = t;
            paint.paintType = PaintCanvas.PaintType.Sticker;
            paint.canvas = Child(paint, "ink").gameObject.AddComponent<InkCanvas>();
            paint.stencil = Child(paint, "stencil").gameObject;
            return paint;
        }).ToList();
        m.faceMaskAnimation = m.gameObject.AddComponent<Animator>();
        m.faceMaskSkinned = m.gameObject.AddComponent<SkinnedMeshRenderer>();
        m.dirtMask = Child(m, "dirt").gameObject;
        return On(m);
    }

    static Makeup Makeup() => Galaxy._environment.GetComponent<MakeupZoneController>().makeup;

    static string Shown(Makeup m) => string.Join(" ", m.paints.Where(p => p.gameObject.activeSelf).Select(p => p.name));

    static Level.ProcedureEnvironmentSettings Zone()
    {
        return new Level.ProcedureEnvironmentSettings { fieldOfView = 40, OnProcedureFinish = () => log.Add("finished") };
    }

    static GameObject Prefab(int children)
    {
        var root = new GameObject("hairs");
        for (int i = 0; i < children; i++) Child(root.transform, "hair").localScale = Vector3.one * 0.5f;
        return EngineLoop.MakePrefab(root);
    }

    static Joystick Joystick()
    {
        var j = Scene.Add<Joystick>();
        j.transform.position = new Vector3(200, 200, 0);
        j.handleRect = Child(j, "handle").gameObject.AddComponent<RectTransform>();
        return On(j);
    }

    static void Drag(Joystick j, float x, float y) => j.OnDrag(new PointerEventData(null) { position = new Vector2(200 + x, 200 + y) });

    static void PlayLoop()
    {
        audio.soundLoopSource.clip = bell;
        audio.soundLoopSource.loop = true;
        audio.soundLoopSource.Play();
    }

    static Shave MakeShave(int hairs = 3, int groups = 2)
    {
        Room();
        var s = Proc<Shave>();
        s.shaveZoneSettings = Zone();
        s.hairPrefab = Prefab(hairs);
        s.hairSpawnPoints = Enumerable.Range(1, groups).Select(i => Child(level, "spawn", new Vector3(i, 2, 0))).ToList();
        s.hairGroupsCount = groups;
        s.rightJoystick = Joystick();
        return On(s);
    }

    [Fact]
    public void StartAndResetShaveSpawnTheGroupsUnderTheSkin()
    {
        var shave = MakeShave();

        shave.StartShaveProcedure();
        Assert.Equal(40f, Camera.main.fieldOfView);
        Assert.True(shave.currentTool.toolGraphic.gameObject.activeInHierarchy);
        Assert.Equal(new[] { new Vector3(1, 2, 0), new Vector3(2, 2, 0) }, shave.hairGroups.Select(g => g.transform.position));
        Assert.Same(shave.activeSkin.transform, shave.hairGroups[1].transform.parent);
        Assert.Equal(6, shave.remainHairs.Count);

        List<GameObject> old = shave.hairGroups;
        shave.ResetProcedure();
        EngineLoop.Run(0.6f);
        Assert.All(old, g => Assert.True(g == null));
        Assert.Equal(2, shave.hairGroups.Count(g => g != null));
    }

    [Fact]
    public void ShaveToolHolderFollowsTheJoystickOnItsPlane()
    {
        var shave = MakeShave();
        shave.StartShaveProcedure();
        shave.toolHolder.transform.localPosition = new Vector3(0, 0, 0.5f);

        Drag(shave.rightJoystick, 100, 0);
        EngineLoop.Run(0.1f);
        shave.rightJoystick.OnEndDrag(null);
        EngineLoop.Run(0.1f);

        Vector3 local = shave.toolHolder.transform.localPosition;
        Assert.InRange(local.x, 0.16f, 0.24f);
        Assert.Equal(Vector2.zero, new Vector2(local.y, local.z));
    }

    [Fact]
    public void RemoveHairPlaysTheWaxSoundAtMultiplesOf16AtMostEvery06Seconds()
    {
        var shave = MakeShave(33, 1);
        shave.StartShaveProcedure();
        EngineLoop.Run(1f);
        Transform[] hairs = shave.remainHairs.ToArray();
        Transform sounds = shave.instantiatedSounds;

        shave.RemoveHair(hairs[0]);
        Assert.Equal("ScrabbleWax(Clone)", sounds.GetChild(0).name);
        for (int i = 1; i <= 16; i++) shave.RemoveHair(hairs[i]);
        Assert.Equal(1, sounds.childCount);
        EngineLoop.Run(0.7f);
        Settings.withHaptic = false;
        for (int i = 17; i < 32; i++) shave.RemoveHair(hairs[i]);
        Assert.Equal(1, sounds.childCount);
        shave.RemoveHair(hairs[32]);

        Assert.Equal(2, sounds.childCount);
        Assert.Empty(shave.remainHairs);
        Assert.Equal(17, HapticPatterns.Calls.Count);
        Assert.Equal(new Vector3(0.01f, 0.01f, 0.01f), hairs[0].localScale);
    }

    [Fact]
    public void OnceNoHairRemainsTheShaveFinishesOnce()
    {
        var shave = MakeShave();
        shave.StartShaveProcedure();
        shave.remainHairs.ToList().ForEach(shave.RemoveHair);

        EngineLoop.Run(2.5f);

        Assert.Equal(new Vector3(0, -3, 1), shave.currentTool.transform.localPosition);
        Assert.Equal(3, shave.activeSkin.characterAnimator.GetInteger("WinId"));
        Assert.True(shave.activeSkin.thumbUp.activeSelf);
        Assert.False(shave.procedureClock.isRunning);
        Assert.Equal(1f, shave.canvas.progressBarHandler.progressBar.value);
        Assert.Equal(new[] { bell }, audio.soundSource.PlayedOneShots);
        Assert.Equal(new[] { "finished" }, log);
    }

    // A beard (or brows) with check points named "point" at the given heights and one "remain"
    // point, an inactive beard before it, two tool balls, the shave canvas and its joystick.
    static T MakeShaver<T>(params float[] heights) where T : Shave
    {
        Room();
        var b = Proc<T>();
        b.shaveCanvas = Child(b, "shaveCanvas");
        b.shaveCanvas.gameObject.SetActive(false);
        b.joyStick = b.gameObject.AddComponent<MapUI>();
        b.joyStick.joystick = Joystick();
        b.shaveCamera = Camera.main;
        b.hairPrefab = Prefab(0);
        var hair = new GameObject("beard").transform;
        foreach (float y in heights) Child(hair, "point", new Vector3(0, y, 0)).gameObject.AddComponent<MeshRenderer>();
        Child(hair, "remain").gameObject.AddComponent<MeshRenderer>();
        b.beards = new List<GameObject> { new GameObject("shaved"), hair.gameObject };
        b.beards[0].SetActive(false);
        b.checkPointName = "point";
        b.remainCheckPointName = "remain";
        b.points = hair.Cast<Transform>().ToList();
        b.currentToolBalls = Enumerable.Range(0, 2).Select(i => new Shave.ToolBall { ballPrefab = Child(b, "ball", new Vector3(0.5f, -0.5f, -0.1f)).gameObject }).ToList();
        b.currentBall = b.currentToolBalls[0].ballPrefab.transform;
        b.speedSlider = b.gameObject.AddComponent<Slider>();
        b.speedSlider.value = 1;
        b.foot = new TransferTarget { transform = Child(b, "foot", new Vector3(0, -5, 0)) };
        b.dialogText = Child(b, "dialog").gameObject.AddComponent<Text>();
        b.dialogText.gameObject.SetActive(false);
        return On(b);
    }

    static bool[] States(IEnumerable<Transform> points) => points.Select(p => Shown(p)).ToArray();

    // The hair's pivot at y 0.5, with the check points at their heights below or above it.
    static bool[] RemoveHairAtHalf(Shave shave)
    {
        shave.currentHair.position = new Vector3(0, 0.5f, 0);
        shave.RemoveHair(shave.currentHair);
        return States(shave.points);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheJoystickMovesTheBallOverTheShaveMeshAndTurnsTheCanvas(bool brows)
    {
        Shave shave = brows ? MakeShaver<ShaveBrows>(0) : MakeShaver<ShaveBeard>(0);
        Camera.main.orthographic = true;
        Camera.main.orthographicSize = 10;
        var mesh = new Mesh { vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(1, 1, 0), new Vector3(-1, 1, 0) } };
        mesh.triangles = new[] { 0, 2, 1, 0, 3, 2 };
        new GameObject().AddComponent<MeshCollider>().sharedMesh = mesh;
        shave.shavePoints = new[] { Vector3.zero, new Vector3(-0.5f, 0.5f, -0.1f) };
        Joystick stick = shave.joyStick.joystick;
        stick.handleRange = 1000;
        shave.StartShaveProcedure();
        Input.SetMouseButton(0, true);
        EngineLoop.Step();

        Drag(stick, -100, 100);
        EngineLoop.Step();
        Assert.Equal(shave.shavePoints[1], shave.currentBall.position);
        EngineLoop.Run(0.05f);
        Vector3 look = Camera.main.ScreenToWorldPoint(stick.handleRect.position + shave.moveDirection * 2) - shave.shaveCanvas.position;
        Assert.True(Vector3.Angle(look, shave.shaveCanvas.forward) < 0.1f);

        stick.OnEndDrag(null);
        EngineLoop.Step();
        Assert.False(Shown(shave.currentBall));
    }

    [Fact]
    public void BeardStartTakesTheActiveBeardAndRemoveHairClearsThePointsAbove()
    {
        var beard = MakeShaver<ShaveBeard>(-1, 1, 2);
        beard.StartShaveProcedure();
        Assert.Equal("beard", beard.currentHair.name);

        Assert.Equal(new[] { true, false, false, true }, RemoveHairAtHalf(beard));
        Assert.Equal(2, beard.currentCoveredPoint);
    }

    [Fact]
    public void GenerateHairsSpraysAndRevealsAPointFor20PowderUntilItRunsOut()
    {
        var beard = MakeShaver<ShaveBeard>(0, 1, 2, 3);
        beard.sprayTool = beard.currentTool = beard.procedureTools[0];
        beard.StartShaveProcedure();

        beard.GenerateHairs();
        Assert.True(beard.sprayTool.toolSfx[0].isPlaying);
        EngineLoop.Run(0.5f);

        Assert.Equal(2, States(beard.points.Take(4)).Count(shown => shown));
        Assert.Equal(10, PowderResources.Singleton.powderResource);
    }

    [Fact]
    public void SwtichToolsTakesTheNextBallAndOnceNoBeardPointIsLeftTransfersToTheFoot()
    {
        var beard = MakeShaver<ShaveBeard>(0, 1);
        beard.StartShaveProcedure();
        beard.points.RemoveAt(1);

        beard.SwtichTools();
        Assert.Same(beard.currentToolBalls[1].ballPrefab.transform, beard.currentBall);
        Assert.Equal(new[] { false, true, true }, States(beard.currentHair.Cast<Transform>()));
        EngineLoop.Run(2.2f);
        Assert.False(Shown(beard.dialogText));

        beard.currentHair.GetChild(1).gameObject.SetActive(false);
        beard.SwtichTools();
        EngineLoop.Run(2.2f);
        Assert.Equal("Let's shave Makeup", beard.dialogText.text);
        EngineLoop.Run(3f);
        Assert.False(Shown(beard.dialogText));
        Assert.Equal(beard.foot.transform.position, CameraAt);
    }

    [Fact]
    public void BeardResetHidesTheBeardAndBallAndSpraysAgain()
    {
        var beard = MakeShaver<ShaveBeard>(0, 1);
        beard.sprayTool = beard.procedureTools[0];
        beard.StartShaveProcedure();
        EngineLoop.Run(0.3f);
        beard.currentCoveredPoint = 2;

        beard.ResetProcedure();
        EngineLoop.Run(0.5f);

        Assert.False(beard.beards[1].activeSelf);
        Assert.False(beard.currentToolBalls[0].ballPrefab.activeSelf);
        Assert.Equal(0, beard.currentCoveredPoint);
        Assert.True(beard.sprayTool.toolSfx[0].isPlaying);
    }

    [Fact]
    public void BeardFinishSendsTheLevelEndToTheSalonAndEndsTheGame()
    {
        var beard = MakeShaver<ShaveBeard>(0);
        beard.StartShaveProcedure();
        beard.SetProcedureEnvironment(Zone());
        EngineLoop.Run(0.3f);

        beard.FinishShave();
        EngineLoop.Run(2.1f);

        Assert.False(Shown(beard.shaveCanvas));
        Assert.Same(Galaxy._environment.transform, level.levelComplete.transform);
        Assert.Equal(0f, beard.speedSlider.value);
        Assert.Equal(new[] { "finished" }, log);
    }

    [Fact]
    public void BrowsStartSwapsTheBrowAfterASecondAndRemoveHairClearsThePointsBelow()
    {
        var brows = MakeShaver<ShaveBrows>(-1, 1, 2);
        MakeUpCondition condition = MakeUpCondition.Singleton;

        brows.StartShaveProcedure();
        Assert.Equal(Vector3.up, brows.currentHair.position);
        EngineLoop.Run(0.9f);
        Assert.True(condition.browLine.activeSelf);
        EngineLoop.Run(0.2f);
        Assert.False(condition.browLine.activeSelf);
        Assert.Same(condition.browTooner, condition.browRend.sharedMaterial);

        Assert.Equal(new[] { false, true, true, true }, RemoveHairAtHalf(brows));
        Assert.Equal(1, brows.currentCoveredPoint);
    }

    [Fact]
    public void BrowsGenerateHairsShowsTheFirstBallAndShrinksThePoints()
    {
        var brows = MakeShaver<ShaveBrows>(0, 1);
        brows.currentHair = brows.beards[1].transform;
        brows.currentBall.gameObject.SetActive(false);

        brows.GenerateHairs();
        Assert.True(Shown(brows.currentBall));
        Assert.True(Shown(brows.shaveCanvas));
        EngineLoop.Run(0.3f);
        Assert.All(brows.points, p => Assert.Equal(Vector3.zero, p.localScale));
    }

    [Fact]
    public void OnceNoBrowPointIsLeftTheFaceMakeupFollowsTheDialog()
    {
        var brows = MakeShaver<ShaveBrows>(0);
        var tween = brows.shaveCanvas.gameObject.AddComponent<CanvasTweenTransition>();
        Image image = tween.colorTween.imageTweens["fade"] = brows.shaveCanvas.gameObject.AddComponent<Image>();
        PlayLoop();

        brows.CheckIfBrowsExist();
        Assert.False(Shown(brows.dialogText));
        brows.points.ForEach(p => p.gameObject.SetActive(false));
        brows.CheckIfBrowsExist();
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, image.color.a);
        Assert.Equal("Un sopracciglio perfetto in pochi minuti!", brows.dialogText.text);
        EngineLoop.Run(3f);
        Assert.False(Shown(brows.shaveCanvas));
        EngineLoop.Run(1.5f);
        Assert.Equal("FaceMask", Shown(Makeup()));
        Assert.True(audio.soundLoopSource.isPlaying);
        EngineLoop.Run(4.5f);
        Assert.Equal(panel.position, CameraAt);
        Assert.False(audio.soundLoopSource.isPlaying);
    }

    [Fact]
    public void BrowsFinishMovesTheHairOutInTwoStepsThenPaysTheSalon()
    {
        var brows = MakeShaver<ShaveBrows>(0);
        var market = Galaxy._environment.GetComponent<ResourseController>();
        brows.StartShaveProcedure();
        EngineLoop.Run(1.1f);

        brows.FinishShave();
        EngineLoop.Run(1f);
        Assert.Equal(new Vector3(-1.5f, 2.5f, 1.3f), brows.currentHair.position);
        EngineLoop.Run(1.05f);
        Assert.Equal(new Vector3(-0.5f, 2, 1), brows.currentHair.position);
        EngineLoop.Run(2f);

        Assert.Equal(40, market.marketResourcesLevel);
        Assert.Equal(3, PackDamager.Singleton.packs);
        Assert.True(BubblesPopController.singleTon.bubble.activeSelf);
        Assert.False(Shown(brows.currentHair));
    }

    static T Bare<T>() where T : Procedure => On(Scene.Add<T>());

    [Fact]
    public void CheckAllHeadConditionsWaitsForMakeupThenBrowsThenChinWaxing()
    {
        Room();
        var brows = Scene.Add<ShaveBrows>();
        brows.IsSample = true;
        On(brows);
        var chin = Bare<ChinWaxing>();
        EngineLoop.Step();

        ProceduresCrossConditions.CheckAllHeadConditions();
        Assert.False(brows.isActive);
        MakeUpCondition.Singleton.isComplete = true;
        ProceduresCrossConditions.CheckAllHeadConditions();
        EngineLoop.Run(1.1f);
        Assert.True(brows.isActive);
        Assert.Equal(panel.position, CameraAt);

        brows.isComplete = true;
        ProceduresCrossConditions.CheckAllHeadConditions();
        Assert.Equal("Brows", Shown(Makeup()));
        Assert.False(HeadCondition.Singleton.isComplete);

        chin.isComplete = true;
        ProceduresCrossConditions.CheckAllHeadConditions();
        Assert.True(HeadCondition.Singleton.isComplete);
    }

    [Theory]
    [InlineData(false, false, false, "")]
    [InlineData(false, false, true, "FootMask")]
    [InlineData(false, true, true, "Callus")]
    [InlineData(true, true, true, "")]
    public void CheckFootConditionsTakesTheFirstStepThatApplies(bool grinder, bool dryer, bool waxed, string shown)
    {
        Room();
        EngineLoop.Step();
        Bare<FootGrinder>().isComplete = grinder;
        var blowDryer = Bare<HeylsBlowDryer>();
        blowDryer.isComplete = dryer;
        FootCondition.Singleton.isWaxed = waxed;

        ProceduresCrossConditions.CheckFootConditions();
        EngineLoop.Run(1.1f);

        Assert.Equal(shown, Shown(Makeup()));
        Assert.Equal(grinder, blowDryer.isActive);
        Assert.Equal(grinder ? panel.position : new Vector3(0, 0, -10), CameraAt);
    }

    static Wax MakeWax()
    {
        Room();
        var w = Proc<Wax>();
        w.waxZoneSettings = Zone();
        w.sprayTool = w.procedureTools[0];
        w.paintInfo = Scene.Add<PaintCanvas>();
        w.paintInfo.canvas = Child(w.paintInfo, "ink").gameObject.AddComponent<InkCanvas>();
        w.paintInfo.points = new List<Vector3> { Vector3.up, Vector3.right, Vector3.forward };
        On(w.paintInfo);
        w.wax = w.gameObject.AddComponent<SkinnedMeshRenderer>();
        w.waxAnimator = Child(w, "waxMesh").gameObject.AddComponent<Animator>();
        w.waxHairsPrefab = Prefab(0);
        return On(w);
    }

    static IEnumerable<Vector3> Hairs(Procedure p) => p.activeSkin.AnimatorObject.Cast<Transform>().Select(t => t.localPosition);

    [Fact]
    public void StartWaxSpawnsAHairAtEveryPaintPointThenPitchesTheSprayAndTicksTheHaptic()
    {
        var wax = MakeWax();
        wax.paintInfo.blobContainer.Add(new GameObject());
        wax.paintInfo.paintTimes = 5;
        wax.sprayTool.transform.eulerAngles = new Vector3(40, 30, 0);
        EngineLoop.Step();
        Assert.Equal(40f, wax.sprayTool.transform.eulerAngles.x, 3);

        wax.StartWaxProcedure();
        Assert.Equal(40f, Camera.main.fieldOfView);
        Assert.Equal(wax.paintInfo.points, Hairs(wax));
        Assert.Equal(3, wax.paintInfo.pointsTotalCount);
        Assert.Equal(0, wax.paintInfo.paintTimes);
        Assert.Empty(wax.paintInfo.blobContainer);
        Assert.True(Shown(wax.sprayTool.toolGraphic));
        EngineLoop.Step();

        Assert.True(Vector3.Distance(new Vector3(12, 0, 0), wax.sprayTool.transform.eulerAngles) < 0.01f);
        Assert.StartsWith("PlayConstant 0.6 ", HapticPatterns.Calls.Single());
    }

    [Fact]
    public void WaxProgressFillsTheBarAndWithNoBlobLeftTheSprayDropsAndTheGameEnds()
    {
        var wax = MakeWax();
        wax.StartWaxProcedure();
        wax.activeSkin.Boobs = Child(wax.activeSkin, "boobs").gameObject;
        Texture2D paint = wax.paintInfo.canvas.InkPaint.texture;
        paint.SetPixel(1, 1, Color.red);
        wax.paintInfo.blobContainer.AddRange(new[] { new GameObject(), new GameObject(), new GameObject() });
        ProgressBarHandler bar = wax.canvas.progressBarHandler;

        wax.CheckProgress();
        wax.paintInfo.blobContainer.RemoveAt(0);
        wax.CheckProgress();
        EngineLoop.Run(0.4f);
        Assert.Equal(1 / 3f, bar.progressBar.value, 4);

        wax.paintInfo.blobContainer.Clear();
        wax.CheckProgress();
        Assert.Equal("7", bar.remainText.text);
        EngineLoop.Run(0.6f);
        Assert.Contains("PlayPreset SoftImpact", HapticPatterns.Calls);
        Assert.Empty(Hairs(wax));
        Assert.Empty(wax.paintInfo.points);
        EngineLoop.Run(2.9f);
        Assert.False(wax.activeSkin.Boobs.activeSelf);
        Assert.Equal(3, wax.activeSkin.characterAnimator.GetInteger("WinId"));
        Assert.True(wax.waxAnimator.GetCurrentAnimatorStateInfo(0).IsName("WaxFadeOut"));
        Assert.Equal(0f, paint.GetPixel(1, 1).a);
        Assert.Equal(new[] { bell }, audio.soundSource.PlayedOneShots);
        Assert.Equal(new[] { "finished" }, log);
        EngineLoop.Run(1f);
        Assert.Equal(new Vector3(0, -21, 0), wax.sprayTool.transform.localPosition);
        Assert.Equal(1f, bar.progressBar.value);
        EngineLoop.Run(1f);
        Assert.True(wax.sprayTool == null);
    }

    [Fact]
    public void FinishWaxTakesTheSprayToTheHandAndShowsTheThumb()
    {
        var wax = MakeWax();
        wax.activeSkin.HandMoveObject.eulerAngles = new Vector3(0, 90, 0);

        wax.FinishWax();
        Assert.False(wax.procedureCursor.activeSelf);
        EngineLoop.Run(0.35f);
        Assert.True(wax.activeSkin.thumbUp.activeSelf);
        EngineLoop.Run(1.7f);

        Assert.Equal(new Vector3(0, -3, 1), wax.sprayTool.transform.localPosition);
        Assert.True(Quaternion.Angle(wax.activeSkin.HandMoveObject.rotation, wax.sprayTool.transform.rotation) < 0.1f);
    }

    [Fact]
    public void ResetWaxRegeneratesThePaintPointsAndStartsAgain()
    {
        var wax = MakeWax();
        var example = new Texture2D(2, 2);
        example.SetPixels(new[] { Color.white, Color.clear, Color.clear, Color.clear });
        wax.paintInfo.examplePaintTexture = example;
        wax.paintInfo.canvasMesh = wax.wax;
        wax.wax.sharedMesh = new Mesh { vertices = new[] { Vector3.right, Vector3.up }, uv = new[] { Vector2.zero, Vector2.one } };
        wax.activeSkin.thumbUp.transform.localScale = Vector3.zero;
        wax.waxAnimator.speed = 0;

        wax.ResetWax();

        Assert.True(wax.waxAnimator.GetCurrentAnimatorStateInfo(0).IsName("WaxGenerateIdle"));
        Assert.Equal(1f, wax.waxAnimator.speed);
        Assert.Equal(Vector3.one, wax.activeSkin.thumbUp.transform.localScale);
        Assert.Equal(new[] { Vector3.right }, Hairs(wax));
    }

    static Makeup Started()
    {
        Room();
        EngineLoop.Step();
        return Makeup();
    }

    [Fact]
    public void StartLipsBrowsAndMaskShowEveryCanvasOfTheTargetAndAimAtTheCharacter()
    {
        Makeup makeup = Started();
        makeup.paints.Add(Object.Instantiate(makeup.paints[0]));
        makeup.paints[8].name = "Lips";
        Camera.main.transform.position = new Vector3(10, 0, 10);

        makeup.StartLips();
        Assert.Equal("Lips Lips", Shown(makeup));
        Assert.True(Shown(makeup.rightJoystick));
        Assert.True(Vector3.Distance(Vector3.left, Camera.main.transform.forward) < 1e-4f);
        makeup.StartBrows();
        makeup.StartMask();
        Assert.Equal("Lips Brows FaceMask Lips", Shown(makeup));
    }

    [Theory]
    [InlineData(80, false, 0, 0, "")]
    [InlineData(65, false, 0, 0, "")]
    [InlineData(55, false, 0, 0, "Lips")]
    [InlineData(45, false, 0, 0, "Brows")]
    [InlineData(20, false, 0, 0, "FaceMask")]
    [InlineData(9, false, 1, 1, "")]
    [InlineData(9, true, 0.1f, 0, "Callus")]
    [InlineData(9, true, 0.05f, 0.1f, "CallusSecondLayer")]
    [InlineData(9, true, 0.05f, 0.05f, "FootMask")]
    public void OnTheLevelStartTheDirtAndTheFootPickTheMakeupCanvas(int dirt, bool waxed, float first, float second, string shown)
    {
        Room();
        HeadCondition.Singleton.dirtenessLevel = dirt;
        FootCondition.Singleton.isWaxed = waxed;
        FootCondition.Singleton.callusDensityFirst = first;
        FootCondition.Singleton.callusDensitySecond = second;

        EngineLoop.Step();

        Assert.Equal(shown, Shown(Makeup()));
    }

    [Fact]
    public void WhilePaintingTheCanvasSpinsAndLooksAtTheJoystickPoint()
    {
        Makeup makeup = Started();
        Transform ink = makeup.paints[0].canvas.transform;
        ink.position = new Vector3(0, 0, 5);
        makeup.StartLips();
        EngineLoop.Run(0.1f);
        Assert.Equal(Quaternion.identity, ink.rotation);

        Drag(makeup.rightJoystick, 50, 0);
        EngineLoop.Run(0.1f);
        Vector3 look = Camera.main.ScreenToWorldPoint(makeup.rightJoystick.handleRect.position) - ink.position;
        Assert.True(Vector3.Angle(look, ink.forward) < 0.1f);
        Assert.NotEqual(0f, ink.localEulerAngles.z);

        makeup.rightJoystick.OnEndDrag(null);
        EngineLoop.Step();
        Quaternion still = ink.rotation;
        EngineLoop.Run(0.1f);
        Assert.Equal(still, ink.rotation);
    }

    [Fact]
    public void CheckProgressOfAFinishedCanvasReopensTheHeadCanvasesAndLeavesForTheLevelEnd()
    {
        Makeup makeup = Started();
        makeup.StartMask();
        PaintCanvas mask = makeup.paints[2];
        mask.OnFinish = () => log.Add("finish");
        Bare<ChinWaxing>();
        PlayLoop();

        makeup.Invoke("CheckProgress", 0);
        EngineLoop.Step();
        Assert.Empty(log);
        mask.executed = true;
        makeup.Invoke("CheckProgress", 0);
        EngineLoop.Run(1.1f);

        Assert.Equal(new[] { "finish" }, log);
        Assert.False(Shown(mask.canvas) || mask.stencil.activeSelf);
        Assert.Equal("Lips Brows FaceMask Wax Hair", Shown(makeup));
        Assert.False(HeadCondition.Singleton.isComplete);
        Assert.Equal(level.levelComplete.transform.position, CameraAt);
        Assert.False(audio.soundLoopSource.isPlaying);
        Assert.False(Shown(makeup.rightJoystick));
    }

    [Fact]
    public void MakeupCompleteRemovesTheMaskThenLeavesForTheLevelEnd()
    {
        Makeup makeup = Started();
        makeup.makeupZoneSettings = Zone();
        PlayLoop();

        makeup.MakeupComplete();
        Assert.True(makeup.faceMaskAnimation.GetCurrentAnimatorStateInfo(0).IsName("FaceMaskRemovalAnimation"));
        Assert.Equal(new[] { "finished" }, log);
        Assert.False(audio.soundLoopSource.isPlaying);
        EngineLoop.Run(0.35f);
        Assert.False(makeup.faceMaskSkinned.enabled || makeup.dirtMask.activeSelf);
        EngineLoop.Run(4.5f);
        Assert.Equal(new Vector3(0, 0, -10), CameraAt);
        EngineLoop.Run(1.2f);
        Assert.Equal(level.levelComplete.transform.position, CameraAt);
    }

    [Fact]
    public void FinishProcedureDestroysTheCanvasAndReportsItsEnd()
    {
        Makeup makeup = Started();
        makeup.StartBrows();
        PaintCanvas brows = makeup.paints[1];
        brows.OnProcedureFinish = () => log.Add("done");

        makeup.Invoke("FinishProcedure", 0);
        EngineLoop.Step();
        Assert.True(brows == null);
        Assert.Empty(log);
        EngineLoop.Run(0.25f);
        Assert.Equal(new[] { "done" }, log);
    }
}

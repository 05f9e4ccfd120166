/*
 * Exercises the game's procedure components (shave, beard, brows, wax, makeup) and the head and
 * foot cross-condition checks, building every scene from code and driving time through EngineLoop
 * instead of real frames. Each test first calls Room to create the shared singletons: camera,
 * audio, head and foot conditions, map, level manager and the galaxy with its makeup zones. It
 * then attaches a procedure through Proc, MakeShaver or MakeWax, wiring its tool, skin, clock and
 * progress bar. Tests push input through joystick drags, advance time with EngineLoop.Run or Step,
 * and assert on transforms, active flags, played one-shots, haptic calls and the shared log. The
 * static fields are reassigned by Room in every test, so each test must call Room before helpers
 * that read them.
 */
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
    /// <summary>
    /// xUnit builds a new instance per test, so this runs before every test. It clears scheduled
    /// engine work left by earlier tests, turns haptics on because the shave and wax tests count
    /// haptic calls, and sets game speed 1 so the durations passed to Run map directly to procedure
    /// timings.
    /// </summary>
    public ProceduresTests()
    {
        EngineLoop.Reset();
        Settings.withHaptic = true;
        Settings.gameSpeed = 1f;
    }

    /// <summary>
    /// Runs after each test. Any exception recorded in EngineLoop.Exceptions during the test fails
    /// it here, even when every assertion passed.
    /// </summary>
    public void Dispose() => Assert.Empty(EngineLoop.Exceptions);

    /// <summary>
    /// These are written by Room (and Makeup's canvases) and read by helpers and assertions that
    /// take no parameters, so they only hold valid objects after Room has run in the current test.
    /// </summary>
    static AudioHandler audio;
    static AudioClip bell;
    static LevelManager level;
    static Transform panel;
    /// <summary>
    /// Receives "finished" from Zone's callback and other markers from per-test callbacks, so
    /// assertions can count exactly how often each finish path fired.
    /// </summary>
    static List<string> log;

    /// <summary>
    /// On and Off return their argument so activation can be chained inside an assignment, as in
    /// tool.toolGraphic = Off(Child(...)).
    /// </summary>
    static T On<T>(T c) where T : Component { c.gameObject.SetActive(true); return c; }

    static T Off<T>(T c) where T : Component { c.gameObject.SetActive(false); return c; }

    static T Add<T>(Component c) where T : Component => c.gameObject.AddComponent<T>();

    /// <summary>
    /// Reads the object's own active flag, not activeInHierarchy, so a child reports as shown even
    /// while a parent is inactive.
    /// </summary>
    static bool Shown(Component c) => c.gameObject.activeSelf;

    static Vector3 CameraAt => Camera.main.transform.position;

    /// <summary>
    /// Parenting with worldPositionStays false keeps local equal to the requested offset instead of
    /// compensating for the parent's transform; the default offset is zero.
    /// </summary>
    static Transform Child(Component parent, string name, Vector3 local = default)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent.transform, false);
        t.localPosition = local;
        return t;
    }

    /// <summary>
    /// Every object is filled in before On activates it, so initialisation that runs on activation
    /// already sees its fields. The camera's start at (0, 0, -10) is the position later tests treat
    /// as "no camera transfer happened".
    /// </summary>
    static void Room()
    {
        var cam = Scene.Add<Camera>("camera");
        cam.gameObject.tag = "MainCamera";
        On(cam).transform.position = new Vector3(0, 0, -10);
        On(Scene.Add<GameManager>());
        audio = Scene.Add<AudioHandler>();
        audio.soundSource = Add<AudioSource>(audio);
        audio.soundLoopSource = Add<AudioSource>(audio);
        // A one-sample, one-channel clip; both dictionary keys point to it, so any one-shot played
        // for either name shows up as bell in PlayedOneShots.
        bell = AudioClip.Create("BELL", 1, 1, 1, false);
        audio.clips = new Dictionary<string, AudioClip> { ["BELL"] = bell, ["ToolCollision"] = bell };
        Add<AudioManager>(audio);
        Add<AudioController>(audio);
        On(audio);
        // Sounds are enabled globally so the procedures' one-shots are played and can be asserted.
        AudioHandler.soundsOn = true;
        log = new List<string>();

        var head = Scene.Add<HeadCondition>();
        Add<FootCondition>(head);
        var makeUp = Add<MakeUpCondition>(head);
        makeUp.brow = Child(head, "brow", Vector3.up);
        makeUp.browLine = Child(head, "browLine").gameObject;
        makeUp.browRend = Add<MeshRenderer>(makeUp.brow);
        makeUp.browTooner = new Material((Shader)null);
        // Starting powder of 50: the beard test expects 10 after two points are revealed, that is
        // 50 − 2 × 20.
        Add<PowderResources>(head).powderResource = 50;
        // Starting packs of 5: the brows test expects 3 once the procedure pays out.
        Add<PackDamager>(head).packs = 5;
        Add<BubblesPopController>(head).bubble = Child(head, "bubble").gameObject;
        On(head);

        var map = Scene.Add<MapController>();
        map.mapUI = Add<MapUI>(map);
        // The map's joystick is kept inactive so only the procedure's own joystick receives the
        // drags.
        map.mapUI.joystick = Off(Joystick());
        map.character = Child(map, "character", new Vector3(0, 0, 10));
        On(map);
        level = Scene.Add<LevelManager>();
        // The level-complete target sits at (0, 0, 20); tests compare the camera position with it
        // to detect a transfer to the level end.
        level.levelComplete = new TransferTarget { transform = Child(level, "complete", new Vector3(0, 0, 20)) };
        On(level);

        var galaxy = Scene.Add<Galaxy>();
        // The panel at (7, 0, 0) is the destination tests look for when the camera transfers to
        // the makeup zone.
        panel = Child(galaxy, "panel", new Vector3(7, 0, 0));
        var zone = Add<MakeupZoneController>(galaxy);
        var foot = Add<FootMakeUpZoneController>(galaxy);
        // Both zone controllers share the same panel target and the same Makeup instance, so
        // Makeup() and Shown(Makeup) see one set of canvases whichever controller acts.
        zone.panel = foot.panel = new TransferTarget { transform = panel };
        zone.makeup = foot.makeup = MakeMakeup();
        Add<ResourseController>(galaxy);
        On(galaxy);
    }

    /// <summary>
    /// Builds a procedure with a single tool under its holder, a skin whose hand sits at (0, -3, 1)
    /// (the tool's asserted resting place after finishing), a clock, a cursor and a progress bar. A
    /// collisionLayer of -1 is a mask that includes every layer.
    /// </summary>
    static T Proc<T>() where T : Procedure
    {
        var p = Scene.Add<T>(typeof(T).Name);
        p.toolHolder = Child(p, "holder").gameObject;
        var tool = Scene.Add<ToolHandler>();
        tool.transform.SetParent(p.toolHolder.transform, false);
        tool.toolGraphic = Off(Child(tool, "graphic"));
        tool.toolSfx = new[] { Add<ParticleSystem>(tool) };
        tool.toolPointer = tool.transform; tool.toolAnimation = Add<Animator>(tool); tool.collisionLayer = -1; tool.collisionRadius = 0.5f;
        p.procedureTools = new List<ToolHandler> { tool };
        CharacterSkin skin = p.activeSkin = Scene.Add<CharacterSkin>();
        skin.HandMoveObject = Child(skin, "hand", new Vector3(0, -3, 1));
        skin.AnimatorObject = Child(skin, "body");
        skin.characterAnimator = Add<Animator>(skin);
        skin.thumbUp = Off(Child(skin, "thumb")).gameObject;
        On(skin);
        p.instantiatedSounds = Child(p, "sounds");
        p.procedureCursor = Child(p, "cursor").gameObject;
        p.procedureClock = On(Scene.Add<ProcedureClock>());
        p.canvas = Scene.Add<CanvasHandler>();
        ProgressBarHandler bar = p.canvas.progressBarHandler = Scene.Add<ProgressBarHandler>();
        bar.progressBar = Add<Slider>(bar);
        bar.remainText = Add<TextMeshProUGUI>(bar);
        On(p.canvas);
        // Shave receives the same canvas handler through the cast, so both references point at one
        // progress bar.
        if (p is Shave shave) shave.canvas = p.canvas;
        // 3 is the value the shave and wax tests later read back from the animator's WinId
        // parameter.
        p.win_ani_id = 3;
        return p;
    }

    /// <summary>
    /// Creates one PaintCanvas per PaintTarget value, each named after its value and painted with
    /// the procedure's only tool. Those names are what Shown(Makeup) joins, and list order decides
    /// the order in the joined string.
    /// </summary>
    static Makeup MakeMakeup()
    {
        var m = Proc<Makeup>();
        m.MakeupSpot = Child(m, "spot");
        m.paints = System.Enum.GetValues(typeof(Makeup.PaintTarget)).Cast<Makeup.PaintTarget>().Select(t =>
        {
            var paint = Scene.Add<PaintCanvas>(t.ToString());
            paint.target = t;
            paint.paintTool = m.procedureTools[0];
            paint.paintType = PaintCanvas.PaintType.Sticker;
            paint.canvas = Add<InkCanvas>(Child(paint, "ink"));
            paint.stencil = Child(paint, "stencil").gameObject;
            return paint;
        }).ToList();
        m.faceMaskAnimation = Add<Animator>(m);
        m.faceMaskSkinned = Add<SkinnedMeshRenderer>(m);
        m.dirtMask = Child(m, "dirt").gameObject;
        return On(m);
    }

    /// <summary>
    /// Reads the Makeup through the galaxy environment, so it returns the instance Room assigned to
    /// the zone controllers.
    /// </summary>
    static Makeup Makeup() => Galaxy._environment.GetComponent<MakeupZoneController>().makeup;

    /// <summary>
    /// Space-joined names of the active canvases in list order; with none active it yields an empty
    /// string, which several InlineData rows expect.
    /// </summary>
    static string Shown(Makeup m) => string.Join(" ", m.paints.Where(p => p.gameObject.activeSelf).Select(p => p.name));

    /// <summary>
    /// Field of view 40 is what the shave test reads back from the camera, and the finish callback
    /// appends "finished" to the log.
    /// </summary>
    static Level.ProcedureEnvironmentSettings Zone() => new Level.ProcedureEnvironmentSettings { fieldOfView = 40, OnProcedureFinish = () => log.Add("finished") };

    /// <summary>
    /// Each child is half scale. The shave test uses 11 children per group, so three groups give 33
    /// tracked hairs.
    /// </summary>
    static GameObject Prefab(int children)
    {
        var root = new GameObject("hairs");
        for (int i = 0; i < children; i++) Child(root.transform, "hair").localScale = Vector3.one * 0.5f;
        return EngineLoop.MakePrefab(root);
    }

    /// <summary>
    /// The joystick centre sits at screen (200, 200); Drag positions are offsets from that point.
    /// </summary>
    static Joystick Joystick()
    {
        var j = Scene.Add<Joystick>();
        j.transform.position = new Vector3(200, 200, 0);
        j.handleRect = Add<RectTransform>(Child(j, "handle"));
        return On(j);
    }

    /// <summary>
    /// Sends one drag event at centre plus (x, y); for example Drag(j, -100, 100) points up-left,
    /// 100 pixels each way.
    /// </summary>
    static void Drag(Joystick j, float x, float y) => j.OnDrag(new PointerEventData(null) { position = new Vector2(200 + x, 200 + y) });

    /// <summary>
    /// Starts a looping clip so a test can assert that a procedure stops the loop source when it
    /// finishes.
    /// </summary>
    static void PlayLoop()
    {
        audio.soundLoopSource.clip = bell;
        audio.soundLoopSource.loop = true;
        audio.soundLoopSource.Play();
    }

    [Fact]
    public void ShaveSpawnsTheGroupsMovesTheHolderRemovesHairsWithTheWaxSoundFinishesOnceAndResets()
    {
        Room();
        var shave = Proc<Shave>();
        shave.shaveZoneSettings = Zone();
        shave.hairPrefab = Prefab(11);
        shave.hairSpawnPoints = Enumerable.Range(1, 3).Select(i => Child(level, "spawn", new Vector3(i, 2, 0))).ToList();
        shave.hairGroupsCount = 3;
        shave.rightJoystick = Joystick();
        Level room = Scene.Add<Level>();
        Light light = room.currentLight = Add<Light>(room);
        On(room);
        On(shave).StartShaveProcedure();
        // Starting applies the zone's field of view of 40, turns the room light down to 0 and
        // shows the current tool's graphic.
        Assert.Equal((40f, 0f, true), (Camera.main.fieldOfView, light.intensity, shave.currentTool.toolGraphic.gameObject.activeInHierarchy));
        // One hair group per spawn point, placed at the spawn positions in list order.
        Assert.Equal(new[] { new Vector3(1, 2, 0), new Vector3(2, 2, 0), new Vector3(3, 2, 0) }, shave.hairGroups.Select(g => g.transform.position));
        // Groups are parented to the active skin; 3 groups × 11 hairs = 33 remaining hairs.
        Assert.Equal((shave.activeSkin.transform, 33), (shave.hairGroups[1].transform.parent, shave.remainHairs.Count));

        // The holder starts at z 0.5. After a drag right and a release, the checks below expect x
        // to have moved to between 0.16 and 0.24 while y and z end at 0.
        shave.toolHolder.transform.localPosition = new Vector3(0, 0, 0.5f);
        Drag(shave.rightJoystick, 100, 0);
        EngineLoop.Run(0.1f);
        shave.rightJoystick.OnEndDrag(null);
        EngineLoop.Run(0.1f);
        Vector3 local = shave.toolHolder.transform.localPosition;
        Assert.InRange(local.x, 0.16f, 0.24f);
        Assert.Equal(Vector2.zero, new Vector2(local.y, local.z));

        EngineLoop.Run(0.8f);
        Transform[] hairs = shave.remainHairs.ToArray();
        Transform sounds = shave.instantiatedSounds;
        // Seventeen removals in one burst must leave a single sound object under
        // instantiatedSounds.
        shave.RemoveHair(hairs[0]);
        for (int i = 1; i <= 16; i++) shave.RemoveHair(hairs[i]);
        Assert.Equal(1, sounds.childCount);
        EngineLoop.Run(0.7f);
        // Haptics are switched off here, so only the first 17 removals count toward the haptic
        // total asserted below.
        Settings.withHaptic = false;
        for (int i = 17; i < 32; i++) shave.RemoveHair(hairs[i]);
        // The last hair gets a collider and sits 2 units right of the holder, in the direction of
        // the next drag. After that drag a second sound object exists and the removed hairs are
        // scaled to 0.01.
        hairs[32].position = shave.toolHolder.transform.position + Vector3.right * 2;
        hairs[32].gameObject.AddComponent<BoxCollider>();
        EngineLoop.Step();
        Assert.Equal(1, sounds.childCount);
        Drag(shave.rightJoystick, 100, 0);
        EngineLoop.Run(0.6f);
        Assert.Equal((2, 17, new Vector3(0.01f, 0.01f, 0.01f)), (sounds.childCount, HapticPatterns.Calls.Count, hairs[0].localScale));

        // By now the procedure has finished. The tool is back at the hand position, WinId is 3,
        // the thumb is up, the clock is stopped and the bar is full. The bell has played once and
        // "finished" has been logged exactly once.
        EngineLoop.Run(2.5f);
        Assert.Equal((new Vector3(0, -3, 1), 3, true, false, 1f), (shave.currentTool.transform.localPosition, shave.activeSkin.characterAnimator.GetInteger("WinId"), shave.activeSkin.thumbUp.activeSelf, shave.procedureClock.isRunning, shave.canvas.progressBarHandler.progressBar.value));
        Assert.Equal(new[] { bell }, audio.soundSource.PlayedOneShots);
        Assert.Equal(new[] { "finished" }, log);
        // PreviousState brings the light back from 0 to 1.
        shave.PreviousState();
        Assert.Equal(1f, light.intensity);

        // Reset destroys the old hairs, which compare equal to null under Unity's destroyed-object
        // check, and spawns three fresh groups at full scale.
        shave.ResetProcedure();
        EngineLoop.Run(0.6f);
        Assert.All(hairs, h => Assert.True(h == null));
        Assert.Equal((3, Vector3.one), (shave.hairGroups.Count(g => g != null), shave.hairGroups[0].transform.localScale));
    }

    /// <summary>
    /// Builds a beard or brows shaver whose hair has one "point" child per height plus a trailing
    /// "remain" child at height 0. Because points takes every child, heights (-1, 1, 2) give four
    /// tracked transforms. The first beard entry is inactive and the second holds the points. Two
    /// tool balls start at (0.5, -0.5, -0.1), and the foot target sits at (0, -5, 0).
    /// </summary>
    static T MakeShaver<T>(params float[] heights) where T : Shave
    {
        Room();
        var b = Proc<T>();
        b.shaveCanvas = Off(Child(b, "shaveCanvas"));
        b.joyStick = Add<MapUI>(b);
        b.joyStick.joystick = Joystick();
        b.shaveCamera = Camera.main;
        b.hairPrefab = Prefab(0);
        var hair = new GameObject("beard").transform;
        foreach (float y in heights) Add<MeshRenderer>(Child(hair, "point", new Vector3(0, y, 0)));
        Add<MeshRenderer>(Child(hair, "remain"));
        b.beards = new List<GameObject> { new GameObject("shaved"), hair.gameObject };
        b.beards[0].SetActive(false);
        b.checkPointName = "point";
        b.remainCheckPointName = "remain";
        b.points = hair.Cast<Transform>().ToList();
        b.currentToolBalls = Enumerable.Range(0, 2).Select(i => new Shave.ToolBall { ballPrefab = Child(b, "ball", new Vector3(0.5f, -0.5f, -0.1f)).gameObject }).ToList();
        b.currentBall = b.currentToolBalls[0].ballPrefab.transform;
        b.speedSlider = Add<Slider>(b);
        b.speedSlider.value = 1;
        b.foot = new TransferTarget { transform = Child(b, "foot", new Vector3(0, -5, 0)) };
        b.dialogText = Off(Add<Text>(Child(b, "dialog")));
        return On(b);
    }

    static bool[] States(IEnumerable<Transform> points) => points.Select(p => Shown(p)).ToArray();

    /// <summary>
    /// Moves the hair object to y 0.5 and removes it. With heights -1, 1, 2 plus remain, the beard
    /// test expects [true, false, false, true] and the brows test [false, true, true, true]; the
    /// remain child stays shown in both.
    /// </summary>
    static bool[] RemoveHairAtHalf(Shave shave)
    {
        shave.currentHair.position = new Vector3(0, 0.5f, 0);
        shave.RemoveHair(shave.currentHair);
        return States(shave.points);
    }

    // A 2x2 quad in the XY plane facing -z, uv (0,0) at (-1, -1) to (1,1) at (1, 1).
    static Mesh Quad() => new Mesh
    {
        vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(1, 1, 0), new Vector3(-1, 1, 0) },
        triangles = new[] { 0, 2, 1, 0, 3, 2 },
        uv = new[] { Vector2.zero, Vector2.right, Vector2.one, Vector2.up },
    };

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheJoystickMovesTheBallOverTheShaveMeshAndTurnsTheCanvas(bool brows)
    {
        Shave shave = brows ? MakeShaver<ShaveBrows>(-1, 1) : MakeShaver<ShaveBeard>(-1, 1);
        // Layer 2 is Unity's built-in Ignore Raycast layer, so the hair's box collider is kept out
        // of raycasts, while the quad collider created below serves as the shave surface.
        shave.beards[1].layer = 2;
        shave.beards[1].AddComponent<BoxCollider>().size = Vector3.one * 2;
        shave.procedureTools[0].toolPointer = shave.currentBall;
        // An orthographic camera with size 10 makes the mapping from screen to world for the
        // look-direction check independent of depth.
        Camera.main.orthographic = true;
        Camera.main.orthographicSize = 10;
        new GameObject().AddComponent<MeshCollider>().sharedMesh = Quad();
        shave.shavePoints = new[] { Vector3.zero, new Vector3(-0.5f, 0.5f, -0.1f) };
        Joystick stick = shave.joyStick.joystick;
        stick.handleRange = 1000;
        shave.StartShaveProcedure();
        // Holds the simulated left mouse button down for the rest of the test.
        Input.SetMouseButton(0, true);
        EngineLoop.Step();

        // An up-left drag must snap the ball to the second shave point, (-0.5, 0.5, -0.1), and
        // record 1 as the covered point.
        Drag(stick, -100, 100);
        EngineLoop.Step();
        Assert.Equal(shave.shavePoints[1], shave.currentBall.position);
        Assert.Equal(1, shave.currentCoveredPoint);
        EngineLoop.Run(0.05f);
        // The target is the world point under the handle pushed twice along moveDirection; the
        // canvas's forward must lie within 0.1° of the direction to it.
        Vector3 look = Camera.main.ScreenToWorldPoint(stick.handleRect.position + shave.moveDirection * 2) - shave.shaveCanvas.position;
        Assert.True(Vector3.Angle(look, shave.shaveCanvas.forward) < 0.1f);

        // Releasing hides the ball at once; about 11.5 seconds later the hair itself is hidden.
        stick.OnEndDrag(null);
        EngineLoop.Step();
        Assert.False(Shown(shave.currentBall));
        EngineLoop.Run(11.5f);
        Assert.False(Shown(shave.currentHair));
    }

    [Fact]
    public void BeardGenerateHairsRevealsPointsFor20PowderRemoveHairClearsThoseAboveResetRegeneratesAndFinishEnds()
    {
        var beard = MakeShaver<ShaveBeard>(-1, 1, 2);
        beard.sprayTool = beard.procedureTools[0];
        beard.StartShaveProcedure();
        // The zone's finish callback is what later puts "finished" in the log.
        beard.SetProcedureEnvironment(Zone());
        EngineLoop.Run(0.3f);
        beard.GenerateHairs();
        Assert.True(beard.sprayTool.toolSfx[0].isPlaying);
        EngineLoop.Run(0.5f);
        // Two of the three height points are revealed and powder drops from 50 to 10.
        Assert.Equal((2, 10), (States(beard.points.Take(3)).Count(shown => shown), PowderResources.Singleton.powderResource));

        // All points are shown first so the removal result depends only on RemoveHair.
        beard.points.ForEach(p => p.gameObject.SetActive(true));
        Assert.Equal(new[] { true, false, false, true }, RemoveHairAtHalf(beard));
        Assert.Equal(2, beard.currentCoveredPoint);

        // Reset hides the hair and the first ball, zeroes the covered point and shows the shave
        // canvas again.
        beard.ResetProcedure();
        EngineLoop.Run(0.5f);
        Assert.Equal((false, false, 0, true), (beard.beards[1].activeSelf, beard.currentToolBalls[0].ballPrefab.activeSelf, beard.currentCoveredPoint, Shown(beard.shaveCanvas)));

        // Finishing hides the canvas and points the level-complete target at the galaxy
        // environment's transform. It also zeroes the speed slider and logs "finished" exactly
        // once.
        beard.FinishShave();
        EngineLoop.Run(2.1f);
        Assert.Equal((false, Galaxy._environment.transform, 0f), (Shown(beard.shaveCanvas), level.levelComplete.transform, beard.speedSlider.value));
        Assert.Equal(new[] { "finished" }, log);
    }

    [Fact]
    public void SwtichToolsTakesTheNextBallAndOnceNoBeardPointIsLeftTransfersToTheFoot()
    {
        var beard = MakeShaver<ShaveBeard>(0, 1);
        beard.StartShaveProcedure();
        // Dropping the y = 1 point from the tracked list leaves only the y = 0 point and remain.
        // The hair object still has three children, which the state check below inspects.
        beard.points.RemoveAt(1);

        // The switch takes the second ball and hides the first child; the dialog is hidden again
        // after about 2.2 seconds.
        beard.SwtichTools();
        Assert.Same(beard.currentToolBalls[1].ballPrefab.transform, beard.currentBall);
        Assert.Equal(new[] { false, true, true }, States(beard.currentHair.Cast<Transform>()));
        EngineLoop.Run(2.2f);
        Assert.False(Shown(beard.dialogText));

        // Hiding the untracked child leaves no visible beard point, so this second switch ends
        // with the dialog text below and the camera at the foot target (0, -5, 0).
        beard.currentHair.GetChild(1).gameObject.SetActive(false);
        beard.SwtichTools();
        EngineLoop.Run(5.2f);
        Assert.Equal(("Let's shave Makeup", beard.foot.transform.position), (beard.dialogText.text, CameraAt));
    }

    [Fact]
    public void BrowsSwapTheBrowAfterASecondClearThePointsBelowShrinkThemOnGenerateAndFinishInTwoStepsThenPay()
    {
        var brows = MakeShaver<ShaveBrows>(-1, 1, 2);
        MakeUpCondition condition = MakeUpCondition.Singleton;

        brows.StartShaveProcedure();
        // The brow line is still shown at 0.9 s and hidden by 1.1 s, when the brow renderer also
        // switches to the browTooner material.
        EngineLoop.Run(0.9f);
        Assert.True(condition.browLine.activeSelf);
        EngineLoop.Run(0.2f);
        Assert.Equal((false, condition.browTooner), (condition.browLine.activeSelf, condition.browRend.sharedMaterial));

        Assert.Equal(new[] { false, true, true, true }, RemoveHairAtHalf(brows));

        // Ball and canvas are hidden first so the check after GenerateHairs shows that generation
        // re-shows them; 0.3 s later every point is scaled to zero.
        Off(brows.currentBall);
        Off(brows.shaveCanvas);
        brows.GenerateHairs();
        Assert.True(Shown(brows.currentBall) && Shown(brows.shaveCanvas));
        EngineLoop.Run(0.3f);
        Assert.All(brows.points, p => Assert.Equal(Vector3.zero, p.localScale));

        // The hair moves in two timed steps, asserted at about 1 s and 2.05 s. Two seconds later
        // market resources are 40, packs fall from 5 to 3, the bubble shows and the hair is
        // hidden.
        brows.FinishShave();
        EngineLoop.Run(1f);
        Assert.Equal(new Vector3(-1.5f, 2.5f, 1.3f), brows.currentHair.position);
        EngineLoop.Run(1.05f);
        Assert.Equal(new Vector3(-0.5f, 2, 1), brows.currentHair.position);
        EngineLoop.Run(2f);
        Assert.Equal((40, 3, true, false), (Galaxy._environment.GetComponent<ResourseController>().marketResourcesLevel, PackDamager.Singleton.packs, BubblesPopController.singleTon.bubble.activeSelf, Shown(brows.currentHair)));
    }

    [Fact]
    public void OnceNoBrowPointIsLeftTheFaceMakeupFollowsTheDialog()
    {
        var brows = MakeShaver<ShaveBrows>(0);
        // A fade image registered under "fade" lets the test observe the canvas transition through
        // its alpha.
        var tween = Add<CanvasTweenTransition>(brows.shaveCanvas);
        Image image = tween.colorTween.imageTweens["fade"] = Add<Image>(brows.shaveCanvas);
        PlayLoop();

        // With a point still visible the check leaves the dialog hidden; only after every point is
        // hidden does the second check start the fade and the dialog.
        brows.CheckIfBrowsExist();
        Assert.False(Shown(brows.dialogText));
        brows.points.ForEach(p => p.gameObject.SetActive(false));
        brows.CheckIfBrowsExist();
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, image.color.a);
        EngineLoop.Run(9f);
        // After the dialog, the shave canvas is hidden, only the FaceMask canvas shows, the camera
        // sits at the panel and the looping sound has stopped.
        Assert.Equal(("Un sopracciglio perfetto in pochi minuti!", false, "FaceMask", panel.position, false), (brows.dialogText.text, Shown(brows.shaveCanvas), Shown(Makeup()), CameraAt, audio.soundLoopSource.isPlaying));
    }

    /// <summary>
    /// Adds and activates a procedure with no fields filled, for tests that only read its
    /// completion and active flags.
    /// </summary>
    static T Bare<T>() where T : Procedure => On(Scene.Add<T>());

    [Fact]
    public void CheckAllHeadConditionsWaitsForMakeupThenBrowsThenChinWaxing()
    {
        Room();
        var brows = Scene.Add<ShaveBrows>();
        // IsSample is set before activation so the brows procedure starts in that mode.
        brows.IsSample = true;
        On(brows);
        var chin = Bare<ChinWaxing>();
        EngineLoop.Step();

        // While makeup is incomplete the brows procedure stays inactive. Once makeup completes,
        // brows activate and the camera reaches the panel within 1.1 s.
        ProceduresCrossConditions.CheckAllHeadConditions();
        Assert.False(brows.isActive);
        MakeUpCondition.Singleton.isComplete = true;
        ProceduresCrossConditions.CheckAllHeadConditions();
        EngineLoop.Run(1.1f);
        Assert.Equal((true, panel.position), (brows.isActive, CameraAt));

        // Brows done shows the "Brows" canvas but leaves the head incomplete until the chin waxing
        // is also complete.
        brows.isComplete = true;
        ProceduresCrossConditions.CheckAllHeadConditions();
        Assert.Equal(("Brows", false), (Shown(Makeup()), HeadCondition.Singleton.isComplete));

        chin.isComplete = true;
        ProceduresCrossConditions.CheckAllHeadConditions();
        Assert.True(HeadCondition.Singleton.isComplete);
    }

    /// <summary>
    /// Rows: nothing done shows nothing; waxed only shows FootMask; dryer and waxed shows Callus.
    /// Grinder done shows no canvas, activates the blow dryer and moves the camera to the panel.
    /// Otherwise the camera stays at its start (0, 0, -10).
    /// </summary>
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
        Assert.Equal((shown, grinder, grinder ? panel.position : new Vector3(0, 0, -10)), (Shown(Makeup()), blowDryer.isActive, CameraAt));
    }

    /// <summary>
    /// Builds a wax procedure whose spray is its only tool. The wax-hair prefab has no children but
    /// carries a sphere collider.
    /// </summary>
    static Wax MakeWax()
    {
        Room();
        var w = Proc<Wax>();
        w.waxZoneSettings = Zone();
        w.sprayTool = w.procedureTools[0];
        w.paintInfo = Scene.Add<PaintCanvas>();
        w.paintInfo.canvas = Add<InkCanvas>(Child(w.paintInfo, "ink"));
        On(w.paintInfo);
        w.wax = Add<SkinnedMeshRenderer>(w);
        w.waxAnimator = Add<Animator>(Child(w, "waxMesh"));
        w.waxHairsPrefab = Prefab(0);
        w.waxHairsPrefab.AddComponent<SphereCollider>();
        w.rightJoystick = Joystick();
        return On(w);
    }

    /// <summary>
    /// Local positions of the skin's AnimatorObject children, where the wax hairs are compared with
    /// the paint points and blobs.
    /// </summary>
    static IEnumerable<Vector3> Hairs(Procedure p) => p.activeSkin.AnimatorObject.Cast<Transform>().Select(t => t.localPosition);

    [Fact]
    public void FinishWaxTakesTheSprayToTheHandThenResetRegeneratesThePointsAndStartsAndWithNoBlobLeftTheGameEnds()
    {
        var wax = MakeWax();
        // The hand is turned 90° about y so the rotation check below proves the spray copies the
        // hand's rotation.
        wax.activeSkin.HandMoveObject.eulerAngles = new Vector3(0, 90, 0);
        // Finishing hides the cursor at once, raises the thumb by 0.35 s and brings the spray to
        // the hand position (0, -3, 1) by about 2.05 s.
        wax.FinishWax();
        Assert.False(wax.procedureCursor.activeSelf);
        EngineLoop.Run(0.35f);
        Assert.True(wax.activeSkin.thumbUp.activeSelf);
        EngineLoop.Run(1.7f);
        Assert.Equal(new Vector3(0, -3, 1), wax.sprayTool.transform.localPosition);
        Assert.True(Quaternion.Angle(wax.activeSkin.HandMoveObject.rotation, wax.sprayTool.transform.rotation) < 0.1f);

        // A white 1×1 example texture and a three-vertex wax mesh feed the reset. A zeroed thumb
        // scale, a stopped animator, a leftover blob and paintTimes 5 show what ResetWax restores
        // or clears.
        wax.paintInfo.examplePaintTexture = new Texture2D(1, 1);
        wax.paintInfo.examplePaintTexture.SetPixel(0, 0, Color.white);
        wax.paintInfo.canvasMesh = wax.wax;
        wax.wax.sharedMesh = new Mesh { vertices = new[] { new Vector3(2, -3, 1), new Vector3(6, -3, 1), new Vector3(10, -3, 1) }, uv = new Vector2[3] };
        wax.activeSkin.thumbUp.transform.localScale = Vector3.zero;
        wax.waxAnimator.speed = 0;
        wax.paintInfo.blobContainer.Add(new GameObject());
        wax.paintInfo.paintTimes = 5;
        wax.ResetWax();
        // After reset the animator is in WaxGenerateIdle at speed 1 and the thumb is back to scale
        // one. paintTimes is 0, and points, hairs and blobs share the same positions.
        Assert.True(wax.waxAnimator.GetCurrentAnimatorStateInfo(0).IsName("WaxGenerateIdle"));
        Assert.Equal((1f, Vector3.one, 0), (wax.waxAnimator.speed, wax.activeSkin.thumbUp.transform.localScale, wax.paintInfo.paintTimes));
        Assert.Equal(wax.paintInfo.points, Hairs(wax));
        Assert.Equal(Hairs(wax), wax.paintInfo.blobContainer.Select(b => b.transform.localPosition));
        Assert.True(Shown(wax.sprayTool.toolGraphic));
        // One step later the spray is tilted to (12, 0, 0) and exactly one haptic call has been
        // made.
        EngineLoop.Step();
        Assert.True(Vector3.Distance(new Vector3(12, 0, 0), wax.sprayTool.transform.eulerAngles) < 0.01f);
        Assert.StartsWith("PlayConstant 0.6 ", HapticPatterns.Calls.Single());

        wax.activeSkin.Boobs = Child(wax.activeSkin, "boobs").gameObject;
        Texture2D paint = wax.paintInfo.canvas.InkPaint.texture;
        // A red pixel on the ink texture lets the later check confirm that the paint is cleared to
        // alpha 0 when the wax ends.
        paint.SetPixel(1, 1, Color.red);
        ProgressBarHandler bar = wax.canvas.progressBarHandler;
        var brush = wax.paintInfo.brush;
        // A right drag fills the bar to 1/3 within 0.5 s. RunUntil then advances time until the
        // remain text reads "7", and by then every blob has been used up.
        Drag(wax.rightJoystick, 100, 0);
        EngineLoop.Run(0.5f);
        Assert.Equal(1 / 3f, bar.progressBar.value, 4);
        Scene.RunUntil(() => bar.remainText.text == "7");
        Assert.Empty(wax.paintInfo.blobContainer);
        // About 3.5 s later the game has ended: a SoftImpact preset plays and the hairs are gone.
        // The boobs object is hidden, WinId is 3, the animator is in WaxFadeOut, and the brush is
        // replaced.
        EngineLoop.Run(3.5f);
        Assert.Contains("PlayPreset SoftImpact", HapticPatterns.Calls);
        Assert.Empty(Hairs(wax));
        Assert.Equal((false, 3, true), (wax.activeSkin.Boobs.activeSelf, wax.activeSkin.characterAnimator.GetInteger("WinId"), wax.waxAnimator.GetCurrentAnimatorStateInfo(0).IsName("WaxFadeOut")));
        Assert.True(paint.GetPixel(1, 1).a == 0f && wax.paintInfo.brush != brush);
        Assert.Equal(new[] { bell }, audio.soundSource.PlayedOneShots);
        Assert.Equal(new[] { "finished" }, log);
        // Another second moves the spray to (0, -21, 0) with a full bar; one more destroys the
        // spray.
        EngineLoop.Run(1f);
        Assert.Equal((new Vector3(0, -21, 0), 1f), (wax.sprayTool.transform.localPosition, bar.progressBar.value));
        EngineLoop.Run(1f);
        Assert.True(wax.sprayTool == null);
    }

    /// <summary>
    /// Rows: dirt 65 and waxed gives FootMask. Dirt 55 with first callus density 0.1 gives Lips and
    /// Callus, and dirt 45 with second density 0.1 gives Brows and CallusSecondLayer. Unwaxed, dirt
    /// 20 gives FaceMask and dirt 9 shows nothing.
    /// </summary>
    [Theory]
    [InlineData(65, true, 0.05f, 0.05f, "FootMask")]
    [InlineData(55, true, 0.1f, 0, "Lips Callus")]
    [InlineData(45, true, 0.05f, 0.1f, "Brows CallusSecondLayer")]
    [InlineData(20, false, 1, 1, "FaceMask")]
    [InlineData(9, false, 0, 0, "")]
    public void OnTheLevelStartTheDirtAndTheFootPickTheMakeupCanvas(int dirt, bool waxed, float first, float second, string shown)
    {
        Room();
        HeadCondition.Singleton.dirtenessLevel = dirt;
        FootCondition.Singleton.isWaxed = waxed;
        FootCondition.Singleton.callusDensityFirst = first;
        FootCondition.Singleton.callusDensitySecond = second;
        // One step runs the start logic that picks the canvases from these values.
        EngineLoop.Step();
        Assert.Equal(shown, Shown(Makeup()));
    }

    [Fact]
    public void StartShowsTheCanvasesOfTheTargetPaintingSpinsThemAFinishedCanvasLeavesForTheLevelEndAndSoDoesComplete()
    {
        Room();
        EngineLoop.Step();
        Makeup makeup = Makeup();
        // A copy of the first canvas, renamed "Lips", is appended so StartLips shows two canvases,
        // "Lips Lips".
        makeup.paints.Add(Object.Instantiate(makeup.paints[0]));
        makeup.paints[8].name = "Lips";
        Camera.main.transform.position = new Vector3(10, 0, 10);
        Transform ink = makeup.paints[0].canvas.transform;
        ink.position = new Vector3(0, 0, 5);
        makeup.StartLips();
        Assert.Equal(("Lips Lips", true), (Shown(makeup), Shown(makeup.rightJoystick)));
        // From (10, 0, 10) the camera must face along -x once StartLips runs, and the right
        // joystick is shown.
        Assert.True(Vector3.Distance(Vector3.left, Camera.main.transform.forward) < 1e-4f);

        // Dragging turns the ink canvas to face the world point under the handle and also rolls
        // it, so its local z angle is no longer 0.
        Drag(makeup.rightJoystick, 50, 0);
        EngineLoop.Run(0.1f);
        Vector3 look = Camera.main.ScreenToWorldPoint(makeup.rightJoystick.handleRect.position) - ink.position;
        Assert.True(Vector3.Angle(look, ink.forward) < 0.1f);
        Assert.NotEqual(0f, ink.localEulerAngles.z);

        // After release the rotation stays fixed over the next 0.1 s.
        makeup.rightJoystick.OnEndDrag(null);
        EngineLoop.Step();
        Quaternion still = ink.rotation;
        EngineLoop.Run(0.1f);
        Assert.Equal(still, ink.rotation);
        makeup.StartBrows();
        makeup.StartMask();
        Assert.Equal("Lips Brows FaceMask Lips", Shown(makeup));

        // The third canvas becomes a brush canvas with 225×225 textures and a red example pixel at
        // the centre (112, 112). The spot on layer 7, renamed "Canvas", carries the quad collider
        // the painting hits.
        PaintCanvas mask = makeup.paints[2];
        mask.OnFinish = () => log.Add("finish");
        Bare<ChinWaxing>();
        PlayLoop();
        mask.paintType = PaintCanvas.PaintType.Brush;
        mask.canvasMesh = Add<SkinnedMeshRenderer>(mask.canvas);
        mask.canvasMesh.material = new Material((Shader)null) { mainTexture = new Texture2D(225, 225) };
        (mask.examplePaintTexture = new Texture2D(225, 225)).SetPixel(112, 112, Color.red);
        var spot = Add<PaintTarget>(Child(level, "spot", Vector3.forward * 0.4f));
        spot.inkCanvas = mask.canvas;
        spot.skipAudio = true;
        spot.gameObject.layer = 7;
        LayerMask.SetLayerName(7, "Canvas");
        Add<MeshCollider>(spot).sharedMesh = Quad();
        EngineLoop.Step();
        // No finish before the drag; after it and 1.1 s the finish fires once. ToolSFX volume is
        // 1, Wax and Hair canvases appear and the camera moves to the level-complete target.
        Assert.Empty(log);
        Drag(makeup.rightJoystick, 50, 0);
        EngineLoop.Run(1.1f);
        Assert.Equal(new[] { "finish" }, log);
        Assert.Equal((1f, "Lips Brows FaceMask Wax Hair Lips", level.levelComplete.transform.position), (Gley.MasterAudio.MasterAudio.GroupVolumes["ToolSFX"], Shown(makeup), CameraAt));
        // On finish the mask's canvas and stencil are hidden, the head stays incomplete, the loop
        // stops and the joystick hides.
        Assert.False(Shown(mask.canvas) || mask.stencil.activeSelf || HeadCondition.Singleton.isComplete || audio.soundLoopSource.isPlaying || Shown(makeup.rightJoystick));

        mask.OnProcedureFinish = () => log.Add("done");
        // Invoke with delay 0 calls FinishProcedure by name; after a step the mask is destroyed
        // and "done" is logged within 0.25 s.
        makeup.Invoke("FinishProcedure", 0);
        EngineLoop.Step();
        Assert.True(mask == null);
        EngineLoop.Run(0.25f);
        Assert.Equal(new[] { "finish", "done" }, log);

        makeup.makeupZoneSettings = Zone();
        Camera.main.transform.position = Vector3.zero;
        PlayLoop();
        // Completion starts the face-mask removal animation, logs "finished" and stops the loop.
        // By 0.35 s the face mask renderer is disabled and the dirt is hidden, and about 6 s later
        // the camera is at the level-complete target.
        makeup.MakeupComplete();
        Assert.Equal((true, "finished", false), (makeup.faceMaskAnimation.GetCurrentAnimatorStateInfo(0).IsName("FaceMaskRemovalAnimation"), log.Last(), audio.soundLoopSource.isPlaying));
        EngineLoop.Run(0.35f);
        Assert.False(makeup.faceMaskSkinned.enabled || makeup.dirtMask.activeSelf);
        EngineLoop.Run(5.7f);
        Assert.Equal(level.levelComplete.transform.position, CameraAt);
    }
}

/*
 * Exercises the tools, painting, head, tube, blob, fungus, customer and name components against
 * scenes built in code. Helpers make children, wake components after their fields are set, and
 * build a game manager, sounds, a tool, a paint canvas with head and tutorial lines, blobs and a
 * fungus procedure. Tests then step the engine loop frame by frame or for set spans and check
 * transforms, textures, blend shapes and flags. Layer 7 is named Canvas in the constructor, and
 * the paint spot test puts its target on that layer.
 */
using System.Collections.Generic;
using System.Linq;
using Es.InkPainter;
using Gley.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Level.ProcedureType;

public class ToolsAndPaintingTests
{
    public ToolsAndPaintingTests()
    {
        EngineLoop.Reset();
        // Paint targets live on layer 7, so lookups of the Canvas layer by name find them.
        LayerMask.SetLayerName(7, "Canvas");
    }

    /// <summary>
    /// Passing false to SetParent keeps the child's local position at the origin of its parent.
    /// </summary>
    static GameObject Child(Component parent, string name = "child")
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static T Part<T>(Component parent, string name = "child") where T : Component => Child(parent, name).AddComponent<T>();

    /// <summary>
    /// Wakes a component whose fields were set while inactive and returns it, so a set-up call can
    /// end in one expression.
    /// </summary>
    static T Live<T>(T component) where T : Component
    {
        component.gameObject.SetActive(true);
        return component;
    }

    /// <summary>
    /// Compares by distance, 0.001 by default, so small float drift passes.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");

    static Material Mat(Texture texture = null) => new Material(Shader.Find("Standard")) { mainTexture = texture };
    static Sprite Picture() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
    static AudioClip Clip(string name) => AudioClip.Create(name, 100, 1, 100, false);
    static Texture[] Textures(int count) => Enumerable.Range(0, count).Select(i => (Texture)new Texture2D(1, 1)).ToArray();
    static float Yaw(Component c) => c.transform.localEulerAngles.y;
    static bool Shown(Component c) => c.gameObject.activeSelf;

    /// <summary>
    /// Steps first and then runs the callback, so each callback sees that frame's result.
    /// </summary>
    static void Frames(int count, System.Action each)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step();
            each();
        }
    }

    static BoxCollider Box(Vector3 at, Vector3 size)
    {
        var box = new GameObject("box").AddComponent<BoxCollider>();
        box.transform.position = at; box.size = size;
        return box;
    }

    // A 1x1 quad in the XZ plane facing up, uv (0,0) at (-0.5, -0.5) to (1,1) at (0.5, 0.5).
    static Mesh Quad() => new Mesh
    {
        vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(-0.5f, 0, 0.5f) },
        uv = new[] { Vector2.zero, Vector2.right, Vector2.one, Vector2.up },
        triangles = new[] { 0, 2, 1, 0, 3, 2 },
    };

    static GameManager Game()
    {
        var game = Scene.Add<GameManager>();
        // Starts on the Lips procedure, which the key test expects to advance by one.
        game.currentProcedure = Lips;
        // Three white and two black textures: AssertSkin indexes must stay within these.
        game.materialInfo.whiteTextures = Textures(3);
        game.materialInfo.blackTextures = Textures(2);
        return Live(game);
    }

    static void AssertSkin(Renderer renderer, int white, int black)
    {
        var info = GameManager.instance.materialInfo;
        Assert.Same(info.whiteTextures[white], renderer.material.GetTexture(info.whiteProperty));
        Assert.Same(info.blackTextures[black], renderer.material.GetTexture(info.blackProperty));
    }

    static AudioHandler Sounds(params string[] clips)
    {
        var handler = Scene.Add<AudioHandler>();
        handler.soundSource = handler.gameObject.AddComponent<AudioSource>();
        handler.musicSource = handler.gameObject.AddComponent<AudioSource>();
        // Each clip is keyed by its own name.
        handler.clips = clips.ToDictionary(c => c, Clip);
        handler.gameObject.AddComponent<AudioController>(); handler.gameObject.AddComponent<AudioManager>();
        Live(handler);
        // Sounds on, so one-shots are played and can be checked.
        AudioHandler.soundsOn = true;
        return handler;
    }

    static ToolHandler Tool()
    {
        var tool = Scene.Add<ToolHandler>();
        tool.toolRg = tool.gameObject.AddComponent<Rigidbody>();
        tool.toolGraphic = Child(tool, "graphic").transform;
        tool.toolAnimation = Part<Animator>(tool, "body");
        tool.toolPointer = Child(tool, "pointer").transform;
        tool.toolSkins = new[] { Child(tool), Child(tool) };
        tool.toolSfx = new[] { Part<ParticleSystem>(tool), null };
        // -1 sets every bit, so collision and movement casts see all layers.
        tool.collisionLayer = tool.moveLayer = -1; tool.collisionRadius = tool.pickupKeyRadius = 0.5f;
        tool.toolSpeed = 5;
        return Live(tool);
    }

    [Fact]
    public void InitToolKeepsTheRestPoseRotateToolTurnsFromItResetToolRestoresStopToolSfxClearsAndAKeyNearItMovesTheGameOn()
    {
        Game().CurrentSkinIndex = 1;
        var tool = Tool();
        tool.transform.eulerAngles = new Vector3(0, 30, 0);
        tool.toolGraphic.localEulerAngles = new Vector3(10, 0, 0);
        // InitTool records the rest pose of yaw 30 and graphic tilt 10 that ResetTool returns to.
        tool.InitTool();
        tool.toolRotationMode = ToolHandler.RotateAxis.X; tool.toolRotationAngle = new Vector2(30, 20);
        EngineLoop.Step();
        for (int i = 0; i < 120; i++) tool.RotateTool(new Vector3(0, 0, -0.5f));
        // 120 calls with input -0.5 settle the graphic at 345 on the X axis.
        Assert.Equal(345f, tool.toolGraphic.localEulerAngles.x, 1);
        tool.transform.eulerAngles = new Vector3(0, 90, 0);
        GameManager.instance.CurrentSkinIndex = 0;
        // Resetting restores the rest yaw of 30 and shows the skin of the current index 0.
        tool.ResetTool();
        Near(new Vector3(0, 30, 0), tool.transform.eulerAngles);
        Assert.True(tool.toolSkins[0].activeSelf);
        tool.toolSfx[0].Emit(5); tool.StopToolSfx();
        Assert.Equal(0, tool.toolSfx[0].particleCount);

        var level = Scene.Add<LevelManager>();
        level.spots = new List<Transform> { Child(Child(level).transform).transform.parent };
        Live(level);
        // A small key 0.3 from the tool, inside its 0.5 pickup radius.
        var key = Box(new Vector3(0.3f, 0, 0), Vector3.one * 0.1f).gameObject.AddComponent<KeyTarget>();
        EngineLoop.Run(1f);
        // Without a paint texture the key does nothing.
        Assert.False(level.levelWin);
        tool.temporalPaintTexture = new Texture2D(4, 4);
        EngineLoop.Run(1f);
        // Once paint exists, the level is won, the key destroyed and the procedure moves on from
        // Lips.
        Assert.True(level.levelWin && key == null && GameManager.instance.currentProcedure == Lips + 1);
    }

    [Fact]
    public void MovesFollowTheSurfaceUnderTheToolPlusTheInputAndAlignToSurfaceTiltsWithinTheClampOrGoesBackToRest()
    {
        var tool = Tool();
        tool.InitTool();
        var floor = Box(new Vector3(1, 0, 0), new Vector3(1.5f, 0.2f, 1.5f));
        // 60 frames on the floor end at (1, 0, 5/60).
        Frames(60, () => tool.MoveAlongSurface(true, Vector3.forward));
        Near(new Vector3(1, 0, 5 / 60f), tool.transform.position, 0.01f);
        floor.transform.eulerAngles = new Vector3(0, 0, 20);
        // A 20 degree floor tilt is clamped to 5.
        Assert.True(tool.AlignToSurface(true, true, 5));
        Near(new Vector3(0, 0, 5), tool.transform.eulerAngles);
        floor.transform.eulerAngles = new Vector3(0, 0, -12);
        Assert.True(tool.AlignToSurface(true, true, 5));
        // A -12 degree tilt is clamped to -5, read as 355.
        Near(new Vector3(0, 0, 355), tool.transform.eulerAngles);
        tool.transform.position = new Vector3(10, 0, 0);
        // Off every surface both calls fail and the tool goes back to rest.
        Assert.False(tool.MoveAboveSurface(Vector3.right) || tool.AlignToSurface(true, false, 5));
        Near(Vector3.zero, tool.transform.eulerAngles);
        Box(new Vector3(10, -1, 0), new Vector3(100, 0.2f, 1));
        // Over the long floor each frame moves right, ending between 11 and 12.5.
        Frames(30, () => Assert.True(tool.MoveAboveSurface(Vector3.right)));
        Assert.InRange(tool.transform.position.x, 11f, 12.5f);
    }

    [Fact]
    public void QueriesCallBackWithWhatIsUnderTheToolOnlyThenAndPaintLogicPaintsOrErasesTheProceduresTargetAndMarksItDoneOnce()
    {
        Sounds("ToolCollision");
        Game().currentProcedure = Brows;
        var tool = Tool();
        var calls = new List<object>();
        // With nothing under the tool no query succeeds and no callback runs.
        Assert.False(tool.RaycastTool(h => calls.Add(h)) || tool.OverlapBoxTool(calls.Add) || calls.Any());
        var floor = Box(new Vector3(0, -0.3f, 0), new Vector3(1, 0.1f, 1));
        // A collider 0.3 below is reported only when the second argument is true.
        Assert.False(tool.CollisionTool(calls.Add));
        Assert.True(tool.CollisionTool(calls.Add, true) && tool.RaycastTool(h => calls.Add(h.collider)) && tool.OverlapBoxTool(calls.Add));
        Assert.Equal(new object[] { floor, floor, floor }, calls);
        // Layer 7 is the Canvas layer named in the constructor.
        var go = new GameObject("spot") { layer = 7 };
        go.AddComponent<MeshCollider>().sharedMesh = Quad();
        var spot = go.AddComponent<PaintTarget>();
        spot.procedureRequired = Lips; spot.paintColor = Color.red;
        spot.audioInitVolume = 0.7f;
        spot.audioSource = go.AddComponent<AudioSource>();
        spot.audioSource.clip = Clip("brush");
        spot.inkCanvas = new GameObject("ink").AddComponent<InkCanvas>();
        // The paint spot is reported through its collider.
        Assert.True(tool.CollisionTool(calls.Add) && calls.Last() == spot.GetComponent<Collider>());

        tool.toolPointer.position = new Vector3(0, 0.3f, 0);
        var paint = Live(Scene.Add<PaintCanvas>());
        int checks = 0;
        // The procedure is Brows while the spot needs Lips, so the call succeeds but keeps no
        // paint texture.
        Assert.True(tool.PaintLogic(true, Vector3.forward, paint, () => checks++));
        Assert.Null(tool.temporalPaintTexture);
        GameManager.instance.currentProcedure = Lips;
        tool.PaintLogic(false, Vector3.zero, paint, () => checks++);
        Texture2D ink = spot.inkCanvas.InkPaint.texture;
        // The centre pixel of the ink texture takes the spot's red.
        Assert.Equal(Color.red, ink.GetPixel(256, 256));
        tool.PaintLogic(true, Vector3.forward, paint, () => checks++, erase: true);
        // Erasing clears that pixel's alpha.
        Assert.Equal(0f, ink.GetPixel(256, 256).a);
        Assert.True(tool.PaintLogic(true, Vector3.forward, paint, () => checks++));
        // Painting again marks the canvas done, keeps the ink texture, plays the spot's sound and
        // sets the group volume to the spot's 0.7.
        Assert.True(ink.GetPixel(256, 256) == Color.red && tool.temporalPaintTexture == ink && paint.executed && spot.audioSource.isPlaying);
        Assert.Equal(0.7f, MasterAudio.GroupVolumes["ToolSFX"]);
        // A done spot returns false, and the callback has run twice.
        Assert.False(tool.PaintLogic(true, Vector3.forward, paint, () => checks++) || checks != 2);
        spot.GetComponent<Collider>().enabled = true; spot.wasInit = false;
        tool.toolPointer.position = new Vector3(0.2f, 0, 0);
        var fresh = Live(Scene.Add<PaintCanvas>());
        // Re-enabling the spot lets a fresh canvas be marked done, even with a null callback.
        tool.PaintLogic(true, Vector3.forward, fresh, null);
        Assert.True(fresh.executed);
    }

    [Fact]
    public void CanvasProgressIsThePaintedShareOfTheExamplesFirstQuarter()
    {
        var paint = Scene.Add<PaintCanvas>();
        var tex = new Texture2D(450, 450);
        (paint.canvasMesh = Part<SkinnedMeshRenderer>(paint)).material = Mat(tex);
        var example = paint.examplePaintTexture = new Texture2D(450, 450);
        // Three black pixels, but only (0, 45) and (220, 45) are inside the part the progress
        // reads.
        example.SetPixel(0, 45, Color.black); example.SetPixel(220, 45, Color.black); example.SetPixel(0, 345, Color.black);
        tex.SetPixel(220, 45, Color.red);
        // One of those two painted gives 50; both give 100 and a finished canvas.
        Assert.Equal(50f, paint.CheckCanvasProgress());
        tex.SetPixel(0, 45, Color.red);
        Assert.True(paint.CheckCanvasProgress() == 100f && paint.isCanvasFinished());
    }

    static HeadAnimator Head(Transform parent = null)
    {
        var head = Scene.Inactive("head", parent).AddComponent<HeadAnimator>();
        head.head = Part<SkinnedMeshRenderer>(head, "face");
        // Each eye sits in its own socket child.
        head.eyes = new[] { 0, 1 }.Select(i => Child(Child(head, "socket").transform, "eye").transform).ToArray();
        // Head yaw is allowed from 0 to 30 around its rest angle.
        head.minMaxRotation = new Vector2(0, 30);
        return Live(head);
    }

    static List<Transform> Points(Component parent, params Vector3[] points) =>
        points.Select(p => { var t = Child(parent, "point").transform; t.localPosition = p; return t; }).ToList();

    static CurvedMeshBuilder Tube(GameObject go, int resolution, params Vector3[] points)
    {
        var builder = go.AddComponent<CurvedMeshBuilder>();
        builder.pipeRadius = 0.1f; builder.pipeSegmentCount = 4;
        builder.interpolate = true; builder.interpolateResolution = resolution;
        builder.segments = Points(go.transform, points);
        return builder;
    }

    static CurvedLineRenderer Line(Component parent)
    {
        var go = Scene.Inactive("line", parent.transform);
        go.AddComponent<MeshRenderer>().material = Mat();
        // The line's points sit under the parent at the origin until GetLinesReady moves them.
        Tube(go, 4).segments = Points(parent, new Vector3[3]);
        return go.AddComponent<CurvedLineRenderer>();
    }

    static CanvasHandler Handler()
    {
        Game();
        var canvas = Scene.Add<CanvasHandler>();
        canvas.canvasMesh = Part<SkinnedMeshRenderer>(canvas, "mesh");
        canvas.canvasMesh.sharedMesh = Quad(); canvas.canvasMesh.material = Mat();
        canvas.canvasStaticMesh = Part<MeshRenderer>(canvas, "static");
        canvas.canvasStaticMesh.material = Mat();
        canvas.canvasCollider = canvas.canvasMesh.gameObject.AddComponent<MeshCollider>();
        canvas.head = Head(canvas.transform);
        canvas.background = Part<SpriteRenderer>(canvas, "background");
        canvas.tutorialLineRenderer = new[] { Line(canvas), Line(canvas) };
        canvas.keySpawnPoints = Points(canvas, new Vector3(-0.4f, 0, -0.4f), new Vector3(0.4f, 0, -0.4f), new Vector3(0.4f, 0, 0.4f));
        return Live(canvas);
    }

    [Fact]
    public void ChangeSkinRebakesTheColliderTheHeadIsPreparedTurnedAndResetAndBakeBackgroundAddsEachLeftPixelsRightTwin()
    {
        var canvas = Handler();
        var game = GameManager.instance;
        game.skins = new[] { Picture(), Picture() };
        game.currentCharacter = 1;
        game.whiteInfo.selected = new GameManager.Skin { skinId = 2, info = new GameManager.Face { face = Picture() } };
        game.blackInfo.selected = new GameManager.Skin { skinId = 1 };
        canvas.ChangeSkin(2, 0);
        // White texture 2 and black texture 0 end up on the mesh.
        AssertSkin(canvas.canvasMesh, 2, 0);
        var baked = canvas.canvasCollider.sharedMesh;
        var custom = new GameObject("custom").AddComponent<MeshCollider>();
        canvas.BakeCollider(custom);
        // Baking into another collider gives it the four-vertex mesh and leaves the canvas's own
        // collider alone.
        Assert.True(custom.sharedMesh.vertexCount == 4 && canvas.canvasCollider.sharedMesh == baked);

        canvas.PrepareHead();
        // Preparing the head uses the selected skin ids, white 2 and black 1, and shows the face
        // picture.
        AssertSkin(canvas.canvasStaticMesh, 2, 1);
        Assert.True(canvas.background.sprite == game.whiteInfo.selected.info.face && Shown(canvas.canvasStaticMesh) && canvas.canvasCollider.sharedMesh != baked);
        game.currentCharacter = 0;
        Frames(120, () => canvas.AnimateHead(new Vector3(5, 0, 1), null));
        // Pushing right for 120 frames stops at the 30 degree limit.
        Assert.Equal(30f, Yaw(canvas.head.head), 0);
        canvas.ResetHead();
        Assert.False(Shown(canvas.head) || Shown(canvas.canvasStaticMesh));
        canvas.ResetCanvas();
        // Resetting the canvas puts back skin picture 1 and white 0, black 1.
        Assert.False(Shown(canvas.head) || canvas.background.sprite != game.skins[1]);
        AssertSkin(canvas.canvasMesh, 0, 1);

        var capture = Scene.Add<CaptureAndBakeCharacter>();
        capture.captureSprite = Picture();
        var shot = capture.screenShotBack = new Texture2D(4, 4);
        capture.teller = new GameObject("teller").AddComponent<RectTransform>(); capture.teller.sizeDelta = new Vector2(400, 200);
        var character = capture.character = Scene.Add<Character>();
        game.captureAndBakeCharacter = Live(capture);
        // Pixel 0's twin is pixel 2, half the width along.
        shot.SetPixel(0, 0, new Color(0.25f, 0, 0, 0.5f)); shot.SetPixel(2, 0, new Color(0, 0.5f, 0, 0.5f));
        canvas.BakeBackground(character);
        EngineLoop.Step();
        Assert.True(canvas.background.sprite == capture.captureSprite && shot.height == 1 && character == null);
        // The sum is (0.25, 0.5, 0, 1), stored as (64, 128, 0, 255), and the texture keeps one
        // row.
        Assert.Equal((new Color32(64, 128, 0, 255), Color.white), ((Color32)shot.GetPixel(0, 0), shot.GetPixel(1, 0)));
    }

    [Fact]
    public void TutorialLinesLieOnTheCanvasPulseAndHideAndSpawnKeyPutsAKeyOnTheLeastUsedSpotWithItsTilt()
    {
        var canvas = Handler();
        var line = canvas.tutorialLineRenderer[0];
        canvas.GetLinesReady();
        // The line's points move onto the quad's first three vertices.
        Assert.Equal(Quad().vertices.Take(3), line.GetComponent<CurvedMeshBuilder>().segments.Select(s => s.position));
        Assert.True(Shown(line) && line.transform.localScale == new Vector3(2, 1, 1));
        var material = line.GetComponent<MeshRenderer>().material;
        canvas.AnimateLines();
        EngineLoop.Run(1.55f);
        // After 1.55 s the pulse reaches the highlight colour; hiding puts back the line colour.
        Assert.Equal(line.highlightColor, material.color);
        canvas.HideLines();
        Assert.True(!Shown(line) && material.color == line.lineColor);

        var game = GameManager.instance;
        game.key = new GameObject("key prefab"); game.core = Live(Scene.Add<GameCore>());
        game.currentCharacter = 1;
        var keys = new[] { canvas.SpawnKey(), canvas.SpawnKey() };
        // Two keys take the first two spots.
        Assert.Equal(canvas.keySpawnPoints.Take(2), keys.Select(k => k.GetComponent<KeyBearer>().spawnPoint));
        // The key sits at its spot (-0.4, 0, -0.4) shifted by (0, -0.05, -0.05) and tilted about
        // -70.4 degrees on z.
        Near(new Vector3(-0.4f, -0.05f, -0.45f), keys[0].transform.localPosition);
        Near(new Vector3(0, 0, 360 - 70.395f), keys[0].transform.localEulerAngles);
        game.currentCharacter = 2;
        // For character 2 the key hangs from the second tutorial line.
        Assert.Same(canvas.tutorialLineRenderer[1].transform, canvas.SpawnKey().transform.parent);
    }

    [Fact]
    public void TheHeadIsPosedSmilesForAboutFourSecondsTurnsClampedAndDampedBlinksUnlessPausedAndWearsBySkinAndGender()
    {
        Live(Scene.Add<GameCamera>());
        var wear = Live(Scene.Add<WearManager>());
        var body = Scene.Add<BodyManager>();
        body.materialWhiteMale = Mat(); body.materialBlackMale = Mat();
        body.faceMaterials = new[] { Mat(), Mat(), Mat(), Mat() };
        Live(body);
        var jacket = new GameObject("jacket asset"); jacket.AddComponent<SkinnedMeshRenderer>();
        wear.current = new WearManager.Item { id = "jacket", asset = jacket };
        var head = Head();
        head.male = true;
        head.transform.eulerAngles = new Vector3(0, 40, 0);
        head.head.materials = new[] { Mat(), Mat() };
        var eyes = new Texture2D(1, 1);
        // Rest yaw is 40; Reset places the eyes.
        head.Reset();
        head.SetEyes(eyes); head.BlinkEyes();
        Near(new Vector3(-0.03310191f, 0.006703305f, 0.07988638f), head.eyes[1].localPosition, 1e-6f);
        // Blinking sets shape 1 to 100 and the new eye texture is on material 1.
        Assert.True(head.head.materials[1].GetTexture("_MainTex") == eyes && head.head.GetBlendShapeWeight(1) == 100);
        head.ResetEyes(); head.Smile();
        EngineLoop.Run(4.2f);
        // The smile holds shape 13 at 66 for about four seconds, then clears.
        Assert.Equal(66f, head.head.GetBlendShapeWeight(13));
        EngineLoop.Run(0.4f);
        Assert.Equal(0f, head.head.GetBlendShapeWeight(13));
        Assert.Equal(0.03316967f + 0.006703305f, head.eyes[0].localPosition.x, 6);

        Frames(180, () => head.MoveHead(new Vector3(20, 0, 0)));
        // Pushing right ends at rest 40 plus the 30 limit, 70.
        Assert.Equal(40f + 30f, Yaw(head.head), 1);
        Input.mousePosition = new Vector3(Screen.width / 2, 0, 0);
        head.ResetHead();
        EngineLoop.Run(0.5f);
        // With the mouse in the middle, ResetHead keeps the yaw at 70 for the next 0.5 s.
        Assert.Equal(70f, Yaw(head.head), 1);
        Frames(180, () => head.MoveHead(Vector3.zero));
        Assert.Equal(40f, Yaw(head.head), 1);
        head.minMaxRotation.x = -60;
        // With a -60 lower limit, input -20 never passes -20 and ends at 340.
        Frames(180, () => { head.MoveHead(new Vector3(-20, 0, 0)); Assert.InRange(Mathf.DeltaAngle(0, Yaw(head.head)), -20.1f, 40f); });
        Assert.Equal(340f, Yaw(head.head), 1);
        head.PauseAnimation(true); head.head.SetBlendShapeWeight(1, 0);
        EngineLoop.Run(4f);
        // While paused no blink runs.
        Assert.Equal(0f, head.head.GetBlendShapeWeight(1));
        head.PauseAnimation(false);
        float shut = 0;
        Frames(200, () => shut = Mathf.Max(shut, head.head.GetBlendShapeWeight(1)));
        // Unpaused, a blink closes past 80 and opens again within 200 frames.
        Assert.True(shut > 80 && head.head.GetBlendShapeWeight(1) == 0);

        head.wearHolder = Child(head, "wear").transform;
        EngineLoop.Step();
        var dressed = GameObject.Find("jacket").GetComponent<SkinnedMeshRenderer>();
        // The worn jacket takes the white male material.
        Assert.Same(body.materialWhiteMale, dressed.material);
        head.ChangeSkin(true);
        Assert.True(dressed.material == body.materialBlackMale && head.head.material == body.faceMaterials[1]);
    }

    /// <summary>
    /// Averages the four vertices of one ring of the tube.
    /// </summary>
    static Vector3 RingCentre(Vector3[] vertices, int ring) => vertices.Skip(4 * ring).Take(4).Aggregate((a, b) => a + b) / 4;

    [Fact]
    public void BuildMeshMakesATubeOfRingsJoinedByQuadsAlongThePathSegmentsAreAddedAndRemovedAndAnAutoBuiltTubeFollowsThem()
    {
        var builder = Live(Tube(Scene.Inactive("tube"), 4, Vector3.zero, new Vector3(1, 0, 0), new Vector3(2, 0, 0)));
        builder.BuildMesh();
        var mesh = builder.GetComponent<MeshFilter>().sharedMesh;
        Vector3[] v = mesh.vertices;
        int[] t = mesh.triangles;
        // Three points at resolution 4 give 7 rings of 4 vertices and 6 gaps of 4 quads at 6
        // indices each: 28 and 144.
        Assert.Equal((7 * 4, 6 * 4 * 6), (v.Length, t.Length));
        Assert.Equal(new[] { 0, 5, 1, 0, 4, 5 }, t.Take(6));
        // Ring 1 is at x 0.1796875, not 0.25, so the path is curved; ring 4 lands on the middle
        // point.
        Near(new Vector3(0.1796875f, -0.000707f, 0.000707f), RingCentre(v, 1), 1e-5f);
        Near(new Vector3(1, -0.000707f, 0.000707f), RingCentre(v, 4), 1e-5f);
        foreach (var s in builder.segments) s.rotation = Quaternion.Euler(0, 90, 0);
        builder.BuildMesh();
        Near(new Vector3(0.1796875f, 0.000707f, 0.000707f), RingCentre(mesh.vertices, 1), 1e-5f);
        Assert.Equal(mesh.vertices[4].x, mesh.vertices[5].x, 4);

        builder = Live(Tube(Scene.Inactive("tube"), 4, Vector3.zero, new Vector3(3, 4, 0)));
        builder.BuildMesh();
        builder.AddSegment(new Vector3(3, 4, 2), Quaternion.identity);
        // Length is 5 from (0,0,0) to (3,4,0) plus 2 up to (3,4,2): 7.
        Assert.Equal(7f, builder.GetLenght());
        builder.BuildMesh();
        builder.RemoveSegment(builder.segments[0]);
        builder.interpolate = false; builder.BuildMesh();
        Assert.Equal((2, 7 * 4), (builder.segments.Count, builder.GetComponent<MeshFilter>().sharedMesh.vertexCount));
        var bare = Live(Tube(Scene.Inactive("tube"), 4));
        bare.BuildMesh();
        // A tube with no points builds and takes a point without throwing.
        bare.AddSegment(Vector3.one, Quaternion.identity);

        var tube = Tube(Scene.Inactive("tube"), 2, Vector3.zero, new Vector3(1, 0, 0), new Vector3(2, 0, 0));
        tube.autoBuild = true;
        Live(tube);
        mesh = tube.GetComponent<MeshFilter>().sharedMesh;
        EngineLoop.Step();
        var before = mesh.vertices;
        tube.segments[2].position = new Vector3(2, 3, 0);
        EngineLoop.Step();
        // With autoBuild on, moving a point rebuilds the mesh on the next frame.
        Assert.NotEqual(before, mesh.vertices);
        var old = tube.gameObject.AddComponent<MeshCollider>();
        tube.UpdateCollider();
        // UpdateCollider replaces the collider already there with one on the tube's mesh.
        Assert.True(old == null && tube.tubeCollider.sharedMesh == mesh);
    }

    static T Blob<T>() where T : Blob
    {
        var blob = Scene.Add<T>();
        blob.blooob = Child(blob, "blooob").transform;
        blob.blooob.gameObject.AddComponent<MeshCollider>().isTrigger = true;
        blob.blobMesh = Part<SkinnedMeshRenderer>(blob, "mesh");
        blob.blobMesh.sharedMesh = Quad();
        // The mesh sits 10 along x, the bound the parts fly toward.
        blob.blobMesh.transform.position = new Vector3(10, 0, 0);
        blob.tutorialLineRenderer = Line(blob);
        blob.endFx = Scene.Inactive("end fx", blob.transform).AddComponent<ParticleSystem>();
        blob.pressFx = Scene.Inactive("press fx", blob.transform).AddComponent<ParticleSystem>();
        blob.timeToDestroy = 3;
        return blob;
    }

    [Fact]
    public void AfterTheFirstLevelABlobsPartsFlyOffTowardItsBoundsAndHoldTheCoreUpAndOnTheFirstItSoundsItsSpawn()
    {
        var audio = Sounds("l0BlobSpawn");
        var first = Live(Blob<Blob>());
        EngineLoop.Step();
        // On the first level no part gets a body, and the spawn sound plays once.
        Assert.True(first.blooob.GetComponent<Rigidbody>() == null && audio.soundSource.PlayedOneShots.Single().name == "l0BlobSpawn");
        PlayerPrefs.SetInt("levelNumber", 1);
        var game = Game();
        game.core = Scene.Add<GameCore>();
        game.core.gameObject.AddComponent<Rigidbody>().mass = 2;
        Live(game.core);
        var blob = Live(Blob<Blob>());
        EngineLoop.Step();
        var body = blob.blooob.GetComponent<Rigidbody>();
        // After the first level a part flies off at about 50 along x.
        Assert.InRange(body.velocity.x, 49.9f, 50.001f);
        blob.blobs = new[] { body, Part<Rigidbody>(blob) };
        blob.MoveBlobs();
        // MoveBlobs gives the second body 9.81 times one fixed step upward.
        Assert.Equal(9.81f * Time.fixedDeltaTime, blob.blobs[1].velocity.y, 4);
    }

    [Fact]
    public void WhenItsTimeIsUpTheBlobTurnsToBloodAndTheWaiterReacts()
    {
        PlayerPrefs.SetInt("levelNumber", 1);
        Sounds();
        Live(Scene.Add<logs>());
        Game();
        var ui = Scene.Add<UIManager>();
        var waiter = ui.waiterAnimator = ui.gameObject.AddComponent<Animator>();
        ui.cameraBlackFade = Part<Image>(ui);
        ui.Equipment = Child(ui, "equipment");
        for (int i = 0; i < 2; i++) Part<TextMeshProUGUI>(Part<Image>(ui.Equipment.transform));
        Live(ui);
        new GameObject("cam", typeof(Camera)) { tag = "MainCamera" };
        var end = Live(Scene.Add<End>());
        end.BloodGreen = new GameObject("blood");
        var bloodEnd = end.BloodGreen.AddComponent<End>();
        bloodEnd.core = Child(bloodEnd, "core");
        Part<Rigidbody>(bloodEnd.core.transform, "drop");
        var blob = Live(Blob<Blob>());
        EngineLoop.Step();
        // The blob starts at half scale with its line at 30.
        Assert.True(blob.transform.localScale == Vector3.one * 0.5f && blob.tutorialLineRenderer.transform.localScale == Vector3.one * 30);
        EngineLoop.Run(2.9f);
        // At 2.9 s of its 3 s there is no blood yet.
        Assert.Empty(blob.GetComponentsInChildren<End>());
        EngineLoop.Run(0.2f);
        // By 3.1 s the blood appears, its drop can be dragged and the waiter walks.
        Assert.True(blob.GetComponentsInChildren<End>().Single().core.GetComponentInChildren<DragRigidbody>() && waiter.GetBool("Walk"));
        EngineLoop.Run(6f);
        // Later the blob is gone, its end effect detached, the waiter walks back holding the ball
        // and the scale is zero.
        Assert.True(blob.destroyed && blob.endFx.transform.parent == null && waiter.GetBool("Walkback") && waiter.GetBool("Holdball"));
        Assert.Equal(Vector3.zero, blob.transform.localScale);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OnTheFootTheBlobGivesWayToTheSkinUnderItAndFinishShrinksItAwayAfterItsTime()
    {
        PlayerPrefs.SetInt("levelNumber", 1);
        var game = Game();
        game.blackInfo.selected = new GameManager.Skin { skinId = 1 };
        var blob = Blob<FootBlob>();
        blob.blackTextures = Textures(2);
        blob.afterBlob = Scene.Inactive("skin", blob.transform).AddComponent<SkinnedMeshRenderer>();
        blob.afterBlob.material = Mat();
        blob.timeToDestroy = 0.5f;
        Live(blob);
        EngineLoop.Run(1f);
        Assert.True(blob.destroyed && Shown(blob.afterBlob) && !blob.blobMesh.enabled);
        // The skin under the foot takes black texture 1, the selected skin id.
        Assert.Same(blob.blackTextures[1], blob.afterBlob.material.GetTexture(game.materialInfo.blackProperty));
        blob.StartCoroutine(blob.Finish());
        EngineLoop.Run(0.7f);
        // Finish plays the press effect and shrinks the blob.
        Assert.True(Shown(blob.pressFx) && blob.transform.localScale.x < 0.9f);
    }

    static Fungus Fungus(int pieces)
    {
        var ui = Scene.Add<UIManager>();
        ui.cameraBlackFade = Part<Image>(ui);
        Live(ui);
        // Camera at z -10 so screen points map onto the pieces at z 0.
        new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var level = Scene.Add<GameUI>();
        level.fungusText = Part<TextMeshProUGUI>(level);
        level.fungusComplete = Scene.Inactive("complete", level.transform);
        var fungus = Scene.Add<Fungus>();
        fungus.game = Live(level);
        fungus.procedureCursor = Child(fungus, "cursor");
        fungus.toolHolder = Child(fungus, "holder");
        fungus.canvas = Scene.Add<CanvasHandler>();
        fungus.canvas.canvasAnimation = fungus.canvas.gameObject.AddComponent<Animator>();
        fungus.fungusTool = Tool(); fungus.sprayTool = Tool();
        var customer = Scene.Add<SmartCharacter>();
        customer.anim = customer.gameObject.AddComponent<Animator>();
        customer.character = Part<SkinnedMeshRenderer>(customer); customer.character.material = Mat();
        var settings = fungus.environmentSettings;
        settings.character = Live(customer);
        settings.characterFrontArea = Box(new Vector3(0, -50, 0), Vector3.one);
        settings.environmentItem = new GameObject("room");
        var group = Child(settings.environmentItem.transform, "group");
        for (int i = 0; i < pieces; i++)
        {
            var piece = Child(group.transform, i % 2 == 0 ? "mushroom" : "blob");
            piece.tag = piece.name;
            // Pieces alternate mushroom and blob, at x = 2i - 3: -3, -1, 1, 3 for four.
            piece.transform.position = new Vector3(2 * i - 3, 0, 0);
            piece.AddComponent<MeshRenderer>().enabled = false;
            piece.AddComponent<SphereCollider>().radius = 0.25f;
        }
        var sub = Child(group.transform.GetChild(0), "mushroom"); sub.tag = "mushroom"; sub.AddComponent<MeshRenderer>();
        var stray = Child(settings.environmentItem.transform, "blob"); stray.tag = "blob"; stray.AddComponent<MeshRenderer>();
        stray.AddComponent<SphereCollider>().transform.position = new Vector3(-3, 0, -0.5f);
        fungus.groups = new List<GameObject> { group };
        Live(fungus).StartProcedure();
        return fungus;
    }

    [Fact]
    public void StartProcedureReadiesTheCustomerAndPiecesSwitchToolsHandsAHeldPressOverAndBackAndTapsKnockPiecesOffTillItFinishes()
    {
        var fungus = Fungus(4);
        var customer = fungus.environmentSettings.character;
        Assert.True(fungus.isActive && customer.move);
        fungus.sprayTool.transform.localEulerAngles = new Vector3(0, 90, 0);
        Box(Vector3.zero, Vector3.one);
        Input.mousePosition = Camera.main.WorldToScreenPoint(Vector3.zero);
        Input.SetMouseButton(0, true); EngineLoop.Step();
        fungus.SwitchTools();
        // Switching while the button is held stops the customer and hides the spray.
        Assert.False(customer.move || Shown(fungus.sprayTool.toolGraphic));
        EngineLoop.Run(0.3f);
        // 0.3 s later the fungus tool holds the press.
        Assert.True(fungus.fungusTool.isMouseDown && Shown(fungus.fungusTool.toolGraphic));
        Input.SetMouseButton(0, false);
        EngineLoop.Run(0.8f);
        Assert.True(customer.move);
        fungus.fungusTool.transform.localEulerAngles = new Vector3(0, 45, 0);
        fungus.SwitchTools();
        EngineLoop.Run(1.1f);
        Assert.True(Shown(fungus.sprayTool.toolGraphic));
        // Switching back, the spray takes the fungus tool's 45 degree yaw.
        Assert.Equal(45f, Yaw(fungus.sprayTool), 3);

        fungus.fallTime = 1;
        var pieces = fungus.groups[0].transform.Cast<Transform>().ToArray();
        // Every piece is tapped twice.
        foreach (var piece in pieces.Concat(pieces))
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(piece.position);
            Input.SetMouseButton(0, true); EngineLoop.Step();
            // A held piece stays under the tool holder and rises at 1.5.
            Near(piece.position, fungus.toolHolder.transform.position, 0.26f);
            Assert.Equal(new Vector3(0, 1.5f, 0), piece.GetComponent<Rigidbody>().velocity);
            Input.SetMouseButton(0, false); EngineLoop.Step();
        }
        Assert.True(((GameUI)fungus.game).fungusComplete.activeSelf);
        // Finishing shows the complete text and vibrates once for 150.
        Assert.Equal(new[] { "Vibrate 150" }, Vibration.Calls);
        EngineLoop.Run(3.1f);
        // 3.1 s after finishing the procedure is no longer active.
        Assert.False(fungus.isActive);
    }

    [Fact]
    public void TheCustomersAttributesChangeTheSkinAreSetTakenOffAndDrawnWithOneSaltItsAvatarIsReadAndMoveToWalksOrPullsTheHip()
    {
        Game().dirtMaskMat = Mat();
        var customer = Scene.Add<Character>();
        var model = Child(customer, "model");
        customer.anim = model.AddComponent<Animator>();
        customer.character = Part<SkinnedMeshRenderer>(model.transform, "body"); customer.character.material = Mat();
        customer.age = 31;
        customer.maskTextures = new[] { new Texture2D(1, 1) };
        customer.dirtMask = Part<SkinnedMeshRenderer>(customer, "dirt"); customer.dirtMask.material = Mat();
        var skin = customer.character.material;
        customer.character.materials = new[] { skin, customer.dirtMask.material };
        var frame = Child(customer, "glasses");
        var info = customer.info;
        info.lipsColor = new CharacterAttribute { attributeValue = 2 };
        info.eyesTexture = new CharacterAttribute { attributeValue = 0 };
        info.browsColor = new CharacterAttribute { attributeValue = 0 };
        info.glasses = new CharacterAttribute { values = new List<GameObject> { frame } };
        Live(customer).ChangeSkinColor();
        // Lips value 2 picks white texture 2 and black texture 0.
        AssertSkin(customer.character, 2, 0);
        var age = new CharacterAttribute();
        customer.SetAttribute(age, Character.AttributeType.Age);
        Assert.Equal(31, age.attributeValue);
        customer.DisableAttribute(Character.AttributeType.BrowsColor); customer.DisableAttribute(Character.AttributeType.Glasses);
        // Disabling brows clears its value and removes the dirt mask material, leaving the skin
        // alone.
        Assert.Null(info.browsColor.attributeValue ?? customer.dirtMask.sharedMaterial);
        // Glasses without a value keep their frame shown; with value 0 the frame is hidden.
        Assert.True(customer.character.materials.Single() == skin && frame.activeSelf);
        info.glasses.attributeValue = 0;
        customer.DisableAttribute(Character.AttributeType.Glasses);
        Assert.False(frame.activeSelf);

        var feature = Child(customer, "freckles");
        GameManager.instance.glasses = new List<GameObject> { frame };
        customer.procedures = new List<Level.ProcedureType> { Lips, Brows };
        customer.RandomGenerate();
        info = customer.info;
        var all = new[] { info.clothes, info.clothesColor, info.accessory, info.hair, info.hairColor, info.lipsColor, info.eyesTexture, info.browsColor, info.glasses };
        // All attributes share one salt.
        Assert.Single(all.Select(a => a.salt).Distinct());
        // The lips attribute lists the procedures except Lips, leaving Brows.
        Assert.Equal(new[] { Brows }, info.lipsColor.procedures);
        Assert.False(feature.activeSelf);
        customer.procedures.Add(Level.ProcedureType.Makeup); customer.RandomGenerate();
        // Freckles show only once Makeup is among the procedures.
        Assert.True(feature.activeSelf);
        info.glasses.attributeValue = 0;
        customer.DisableAttribute(Character.AttributeType.Glasses);
        Assert.False(frame.activeSelf);

        // The avatar is 340 by 390.
        Assert.Equal((340, 390), (customer.CreateAvatar().width, customer.avatar.height));
        var spot = new GameObject("spot").transform; spot.position = new Vector3(3, 0, 4);
        customer.MoveTo(spot, 1);
        EngineLoop.Run(1.05f);
        // MoveTo arrives within its 1 s, stops walking and leaves no picture camera.
        Near(spot.position, customer.transform.position);
        Assert.False(customer.anim.GetBool("Walking") || GameObject.Find("picture cam"));

        customer.transform.position = Vector3.zero;
        customer.character.bones = Enumerable.Range(0, 6).Select(i => Child(customer, "bone").transform).ToArray();
        customer.anim.SetStateTag("Standing", "Idle"); customer.anim.Play("Standing");
        customer.MoveOnAnimationExit(new Vector3(0, 0.3f, 0));
        // Moving from the standing state sets state 8; the next MoveTo sets -9.
        Assert.Equal(8, customer.anim.GetInteger("state"));
        customer.MoveTo(new Vector3(0, 0.3f, 0));
        Assert.Equal(-9, customer.anim.GetInteger("state"));
        customer.MoveTo(new Vector3(0, 2, 0));
        EngineLoop.Run(0.5f);
        Assert.False(customer.AnimationPlaying("Idle"));
        EngineLoop.Run(1.47f);
        // Climbing 2 units, the customer is idle again after about 2 s.
        Assert.True(customer.AnimationPlaying("Idle") && !customer.AnimationPlaying("Walk"));
        EngineLoop.Run(1f);
        Assert.InRange(customer.transform.position.y, 1.4f, 2.5f);
        customer.MoveTo(new Vector3(3, customer.transform.position.y, 0));
        EngineLoop.Run(5f);
        Assert.InRange(customer.transform.position.x, 2.4f, 3.6f);
        customer.PlayIdle();
        // PlayIdle sets state -9.
        Assert.Equal(-9, customer.anim.GetInteger("state"));
    }

    [Fact]
    public void NamesComeFromTheAssetsLinesWithinTheirLengths()
    {
        var names = Scene.Add<Names>();
        names.femaleNamesAsset = new TextAsset("Alexandrina\r\nAnna\r\n\nBea\n");
        names.maleNamesAsset = new TextAsset("Bob\nCid\n");
        names.lastNamesAsset = new TextAsset("Wolfeschlegelstein\n Smith \nJones");
        names.hobbies = new TextAsset("Chess\nKarate\nRock climbing\n");
        var flags = names.countries = new[] { Picture(), Picture() };
        Live(names);
        var seen = new HashSet<object>();
        for (int i = 0; i < 200; i++)
            seen.UnionWith(new object[] { names.GetFemaleName(), names.GetMaleName(), names.GetLastName(), names.GetHobby(), names.GetCountries() });
        // Lines are trimmed and blank ones skipped, the two long names never appear, and hobbies
        // come as one or two joined, e.g. Rock climbing Chess.
        Assert.Equal(new HashSet<object> { "Anna", "Bea", "Bob", "Cid", "Smith", "Jones", "Chess", "Karate", "Rock climbing Chess", "Rock climbing Karate", flags[0], flags[1] }, seen);
    }
}

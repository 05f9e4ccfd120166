using System.Collections.Generic;
using System.Linq;
using Es.InkPainter;
using Gley.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolsAndPaintingTests
{
    public ToolsAndPaintingTests()
    {
        EngineLoop.Reset();
        LayerMask.SetLayerName(7, "Canvas");
    }

    static GameObject Child(Component parent, string name = "child")
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static T Live<T>(T component) where T : Component
    {
        component.gameObject.SetActive(true);
        return component;
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");

    static Material Mat(Texture texture = null) => new Material(Shader.Find("Standard")) { mainTexture = texture };
    static Sprite Picture() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
    static AudioClip Clip(string name) => AudioClip.Create(name, 100, 1, 100, false);
    static Texture[] Textures(int count) => Enumerable.Range(0, count).Select(i => (Texture)new Texture2D(1, 1)).ToArray();

    static Texture2D Tex(int size, Color color)
    {
        var tex = new Texture2D(size, size);
        tex.SetPixels(Enumerable.Repeat(color, size * size).ToArray());
        tex.Apply();
        return tex;
    }

    static BoxCollider Box(Vector3 at, Vector3 size)
    {
        var box = new GameObject("box").AddComponent<BoxCollider>();
        box.transform.position = at;
        box.size = size;
        return box;
    }

    // A 1x1 quad in the XZ plane facing up, uv (0,0) at (-0.5, -0.5) to (1,1) at (0.5, 0.5).
    static Mesh Quad()
    {
        var mesh = new Mesh();
        mesh.vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(-0.5f, 0, 0.5f) };
        mesh.uv = new[] { Vector2.zero, Vector2.right, Vector2.one, Vector2.up };
        mesh.triangles = new[] { 0, 2, 1, 0, 3, 2 };
        return mesh;
    }

    static GameManager Game()
    {
        var game = Scene.Add<GameManager>("game");
        game.currentProcedure = Level.ProcedureType.Lips;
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
        var handler = Scene.Add<AudioHandler>("audio");
        handler.soundSource = handler.gameObject.AddComponent<AudioSource>();
        handler.musicSource = handler.gameObject.AddComponent<AudioSource>();
        handler.clips = clips.ToDictionary(c => c, Clip);
        handler.gameObject.AddComponent<AudioController>();
        handler.gameObject.AddComponent<AudioManager>();
        Live(handler);
        AudioHandler.soundsOn = true;
        return handler;
    }

    static ToolHandler Tool()
    {
        var tool = Scene.Add<ToolHandler>("tool");
        tool.toolRg = tool.gameObject.AddComponent<Rigidbody>();
        tool.toolGraphic = Child(tool, "graphic").transform;
        tool.toolAnimation = Child(tool, "body").AddComponent<Animator>();
        tool.toolPointer = Child(tool, "pointer").transform;
        tool.toolSkins = new[] { Child(tool), Child(tool) };
        tool.toolSfx = new[] { Child(tool).AddComponent<ParticleSystem>(), null };
        tool.collisionLayer = tool.moveLayer = -1;
        tool.collisionRadius = tool.pickupKeyRadius = 0.5f;
        tool.toolSpeed = 5;
        return Live(tool);
    }

    // A Lips paint spot on the "Canvas" layer at the origin, with its own ink canvas.
    static PaintTarget Spot()
    {
        var go = new GameObject("spot") { layer = 7 };
        go.AddComponent<MeshCollider>().sharedMesh = Quad();
        var spot = go.AddComponent<PaintTarget>();
        spot.procedureRequired = Level.ProcedureType.Lips;
        spot.paintColor = Color.red;
        spot.audioInitVolume = 0.7f;
        spot.audioSource = go.AddComponent<AudioSource>();
        spot.audioSource.clip = Clip("brush");
        spot.inkCanvas = new GameObject("ink").AddComponent<InkCanvas>();
        return spot;
    }

    [Fact]
    public void InitToolKeepsTheRestPoseRotateToolTurnsFromAndResetToolRestores()
    {
        Game().CurrentSkinIndex = 1;
        var tool = Tool();
        tool.transform.eulerAngles = new Vector3(0, 30, 0);
        tool.toolGraphic.localEulerAngles = new Vector3(10, 0, 0);
        tool.InitTool();
        Assert.Equal(new[] { false, true }, tool.toolSkins.Select(s => s.activeSelf));

        tool.toolRotationMode = ToolHandler.RotateAxis.X;
        tool.toolRotationAngle = new Vector2(30, 20);
        EngineLoop.Step();
        for (int i = 0; i < 120; i++) tool.RotateTool(new Vector3(0, 0, -0.5f));
        Assert.Equal(345f, tool.toolGraphic.localEulerAngles.x, 1);
        for (int i = 0; i < 120; i++) tool.RotateTool(new Vector3(0, 0, 0.5f));
        Assert.Equal(10f, tool.toolGraphic.localEulerAngles.x, 1);

        tool.transform.eulerAngles = new Vector3(0, 90, 0);
        GameManager.instance.CurrentSkinIndex = 0;
        tool.ResetTool();
        Near(new Vector3(0, 30, 0), tool.transform.eulerAngles);
        Near(new Vector3(10, 0, 0), tool.toolGraphic.localEulerAngles);
        Assert.Equal(new[] { true, false }, tool.toolSkins.Select(s => s.activeSelf));
    }

    [Fact]
    public void QueriesCallBackWithWhatIsUnderTheToolAndOnlyThen()
    {
        var audio = Sounds("ToolCollision");
        var tool = Tool();
        var calls = new List<object>();
        Assert.False(tool.RaycastTool(h => calls.Add(h)) || tool.OverlapBoxTool(calls.Add));
        Assert.Empty(calls);

        var floor = Box(new Vector3(0, -0.3f, 0), new Vector3(1, 0.1f, 1));
        Assert.False(tool.CollisionTool(calls.Add));
        Assert.True(tool.CollisionTool(calls.Add, true) && tool.RaycastTool(h => calls.Add(h.collider)) && tool.OverlapBoxTool(calls.Add));
        Assert.Equal(new object[] { floor, floor, floor }, calls);

        var spot = Spot();
        Assert.True(tool.CollisionTool(calls.Add));
        Assert.Same(spot.GetComponent<Collider>(), calls.Last());
        Assert.Equal("ToolCollision", audio.soundSource.PlayedOneShots.Single().name);
    }

    [Fact]
    public void MovesFollowTheSurfaceUnderTheToolPlusTheInput()
    {
        var tool = Tool();
        Box(new Vector3(1, 0, 0), new Vector3(1.5f, 0.2f, 1.5f));
        for (int i = 0; i < 60; i++)
        {
            EngineLoop.Step();
            Assert.True(tool.MoveAlongSurface(true, Vector3.forward));
        }
        Near(new Vector3(1, 0, 5 / 60f), tool.transform.position, 0.01f);

        tool.transform.position = new Vector3(10, 0, 0);
        Assert.False(tool.MoveAboveSurface(Vector3.right));
        Box(new Vector3(10, -1, 0), new Vector3(100, 0.2f, 1));
        for (int i = 0; i < 30; i++)
        {
            EngineLoop.Step();
            Assert.True(tool.MoveAboveSurface(Vector3.right));
        }
        Assert.InRange(tool.transform.position.x, 11f, 12.5f);
        Assert.Equal(Vector2.zero, new Vector2(tool.transform.position.y, tool.transform.position.z));
    }

    [Fact]
    public void AlignToSurfaceTiltsWithinTheClampAndWithoutASurfaceGoesBackToRest()
    {
        var tool = Tool();
        tool.InitTool();
        var floor = Box(new Vector3(0, -0.5f, 0), new Vector3(4, 0.2f, 4));
        floor.transform.eulerAngles = new Vector3(0, 0, 20);
        Assert.True(tool.AlignToSurface(true, true, 5));
        Near(new Vector3(0, 0, 5), tool.transform.eulerAngles);

        floor.enabled = false;
        Assert.False(tool.AlignToSurface(true, false, 5));
        Near(Vector3.zero, tool.transform.eulerAngles);
    }

    [Fact]
    public void PaintLogicPaintsOrErasesTheCurrentProceduresTargetAndMarksItDoneOnce()
    {
        Sounds("ToolCollision");
        Game().currentProcedure = Level.ProcedureType.Brows;
        var tool = Tool();
        tool.toolPointer.position = new Vector3(0, 0.3f, 0);
        var spot = Spot();
        var paint = Live(Scene.Add<PaintCanvas>());
        int checks = 0;
        paint.executed = true;
        Assert.True(tool.PaintLogic(true, Vector3.forward, paint, () => checks++));
        Assert.False(paint.executed);
        Assert.Null(tool.temporalPaintTexture);

        GameManager.instance.currentProcedure = Level.ProcedureType.Lips;
        spot.skipAudio = true;
        Assert.True(tool.PaintLogic(false, Vector3.zero, paint, () => checks++));
        Texture2D ink = spot.inkCanvas.InkPaint.texture;
        Assert.Equal(Color.red, ink.GetPixel(256, 256));
        Assert.True(tool.PaintLogic(true, Vector3.forward, paint, () => checks++, erase: true));
        Assert.Equal(0f, ink.GetPixel(256, 256).a);
        Assert.False(paint.executed || spot.audioSource.isPlaying);
        Assert.Empty(MasterAudio.GroupVolumes);

        spot.skipAudio = false;
        Assert.True(tool.PaintLogic(true, Vector3.forward, paint, () => checks++));
        Assert.Equal(Color.red, ink.GetPixel(256, 256));
        Assert.Same(ink, tool.temporalPaintTexture);
        Assert.True(paint.executed && spot.wasInit && spot.audioSource.isPlaying);
        Assert.False(spot.GetComponent<Collider>().enabled);
        Assert.Equal(0.7f, MasterAudio.GroupVolumes["ToolSFX"]);
        Assert.False(tool.PaintLogic(true, Vector3.forward, paint, () => checks++));
        Assert.Equal(2, checks);
    }

    [Fact]
    public void StopToolSfxStopsAndClearsTheParticles()
    {
        var tool = Tool();
        tool.toolSfx[0].Play();
        tool.toolSfx[0].Emit(5);
        tool.StopToolSfx();
        Assert.False(tool.toolSfx[0].isPlaying);
        Assert.Equal(0, tool.toolSfx[0].particleCount);
    }

    [Fact]
    public void AKeyNearThePaintingToolChecksTheSpotsAndMovesTheGameOn()
    {
        var game = Game();
        var level = Scene.Add<LevelManager>("level");
        level.spots = new List<Transform> { Child(Child(level).transform).transform.parent };
        Live(level);
        var tool = Tool();
        var key = Box(new Vector3(0.3f, 0, 0), Vector3.one * 0.1f).gameObject.AddComponent<KeyTarget>();
        EngineLoop.Run(1f);
        Assert.False(level.levelWin);

        tool.temporalPaintTexture = new Texture2D(4, 4);
        EngineLoop.Run(1f);
        Assert.True(level.levelWin);
        Assert.True(key == null);
        Assert.Equal(Level.ProcedureType.Lips + 1, game.currentProcedure);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The hit on the "Canvas" layer quad at the origin that has the given uv.
    static RaycastHit HitAt(float u, float v)
    {
        Physics.Raycast(new Vector3(u - 0.5f, 1, v - 0.5f), Vector3.down, out RaycastHit hit, 2f, LayerMask.GetMask("Canvas"));
        return hit;
    }

    // A 450x450 canvas whose ink lies on its skinned mesh's texture.
    static PaintCanvas Canvas()
    {
        var paint = Scene.Add<PaintCanvas>("paint");
        var mesh = Child(paint, "mesh");
        mesh.layer = 7;
        paint.canvasMesh = mesh.AddComponent<SkinnedMeshRenderer>();
        paint.canvasMesh.material = Mat(Tex(450, Color.clear));
        mesh.AddComponent<MeshCollider>().sharedMesh = Quad();
        paint.canvas = mesh.AddComponent<InkCanvas>();
        paint.examplePaintTexture = Tex(450, Color.clear);
        paint.paintColor = Color.red;
        return Live(paint);
    }

    [Fact]
    public void ResetPaintGivesTheCanvasAFreshBrushAndClearsOnlyWhenAsked()
    {
        var paint = Canvas();
        var old = paint.brush;
        paint.Execute(HitAt(0.5f, 0.5f));
        var tex = (Texture2D)paint.canvasMesh.material.mainTexture;
        paint.ResetPaint();
        Assert.NotSame(old, paint.brush);
        Assert.Equal(Color.red, tex.GetPixel(225, 225));

        paint.ResetPaint(true);
        Assert.Equal(0f, tex.GetPixel(225, 225).a);
        paint.canvas.Paint(HitAt(0.5f, 0.5f));
        Assert.Equal(paint.brush.Color, tex.GetPixel(225, 225));
    }

    [Fact]
    public void CanvasProgressIsThePaintedShareOfTheExamplesFirstQuarter()
    {
        var paint = Canvas();
        var example = paint.examplePaintTexture;
        for (int y = 40; y <= 50; y++)
            for (int x = 0; x <= 10; x++)
            {
                example.SetPixel(x, y, Color.black);
                example.SetPixel(x + 220, y, Color.black);
                example.SetPixel(x, y + 300, Color.black);
            }
        example.Apply();

        paint.Execute(HitAt(0.5f, 0.1f));
        Assert.Equal(50f, paint.CheckCanvasProgress());
        Assert.Equal(242 * 100f / (450 * 450 / 4), paint.requiredPercentage);
        Assert.False(paint.isCanvasFinished());
        paint.Execute(HitAt(5.5f / 450, 45.5f / 450));
        Assert.Equal(100f, paint.CheckCanvasProgress());
        Assert.True(paint.isCanvasFinished());
    }

    static HeadAnimator Head(Transform parent = null)
    {
        var head = Scene.Inactive("head", parent).AddComponent<HeadAnimator>();
        head.head = Child(head, "face").AddComponent<SkinnedMeshRenderer>();
        head.eyes = new[] { 0, 1 }.Select(i => Child(Child(head, "socket").transform, "eye").transform).ToArray();
        head.minMaxRotation = new Vector2(0, 30);
        return Live(head);
    }

    static CurvedLineRenderer Line(Component parent)
    {
        var go = Scene.Inactive("line", parent.transform);
        go.AddComponent<MeshRenderer>().material = Mat();
        var builder = go.AddComponent<CurvedMeshBuilder>();
        builder.pipeRadius = 0.1f;
        builder.pipeSegmentCount = 4;
        builder.interpolate = true;
        builder.interpolateResolution = 4;
        builder.segments = new[] { 0, 1, 2 }.Select(i => Child(parent).transform).ToList();
        return go.AddComponent<CurvedLineRenderer>();
    }

    static CanvasHandler Handler()
    {
        Game();
        var canvas = Scene.Add<CanvasHandler>("canvas");
        canvas.canvasMesh = Child(canvas, "mesh").AddComponent<SkinnedMeshRenderer>();
        canvas.canvasMesh.sharedMesh = Quad();
        canvas.canvasMesh.material = Mat();
        canvas.canvasStaticMesh = Child(canvas, "static").AddComponent<MeshRenderer>();
        canvas.canvasStaticMesh.material = Mat();
        canvas.canvasCollider = canvas.canvasMesh.gameObject.AddComponent<MeshCollider>();
        canvas.head = Head(canvas.transform);
        canvas.background = Child(canvas, "background").AddComponent<SpriteRenderer>();
        canvas.tutorialLineRenderer = new[] { Line(canvas), Line(canvas) };
        canvas.keySpawnPoints = new[] { new Vector3(-0.4f, 0, -0.4f), new Vector3(0.4f, 0, -0.4f), new Vector3(0.4f, 0, 0.4f) }
            .Select(p => { var t = Child(canvas, "spawn").transform; t.localPosition = p; return t; }).ToList();
        return Live(canvas);
    }

    [Fact]
    public void ChangeSkinSetsBothSkinTexturesAndRebakesTheCollider()
    {
        var canvas = Handler();
        canvas.ChangeSkin(2, 0);
        AssertSkin(canvas.canvasMesh, 2, 0);
        Assert.True(canvas.head.gameObject.activeSelf);
        Assert.Equal(Quad().vertices, canvas.canvasCollider.sharedMesh.vertices);
        Assert.Equal(7, canvas.canvasMesh.gameObject.layer);

        var baked = canvas.canvasCollider.sharedMesh;
        var custom = new GameObject("custom").AddComponent<MeshCollider>();
        canvas.BakeCollider(custom);
        Assert.Equal(4, custom.sharedMesh.vertexCount);
        Assert.Same(baked, canvas.canvasCollider.sharedMesh);

        canvas.ChangeSkin(1, 1, false);
        AssertSkin(canvas.canvasStaticMesh, 1, 1);
        Assert.False(canvas.head.gameObject.activeSelf);
        Assert.NotSame(baked, canvas.canvasCollider.sharedMesh);
    }

    [Fact]
    public void TheHeadIsPreparedTurnedByTheToolAndResetWithTheCanvas()
    {
        var canvas = Handler();
        var game = GameManager.instance;
        game.skins = new[] { Picture(), Picture() };
        game.currentCharacter = 1;
        game.whiteInfo.selected = new GameManager.Skin { skinId = 2, info = new GameManager.Face { face = Picture() } };
        game.blackInfo.selected = new GameManager.Skin { skinId = 1 };

        canvas.PrepareHead();
        Assert.Same(game.whiteInfo.selected.info.face, canvas.background.sprite);
        Assert.True(canvas.canvasStaticMesh.gameObject.activeSelf);
        AssertSkin(canvas.canvasStaticMesh, 2, 1);
        Assert.False(canvas.head.gameObject.activeSelf);

        game.currentCharacter = 0;
        for (int i = 0; i < 120; i++)
        {
            canvas.AnimateHead(new Vector3(5, 0, 1), null);
            EngineLoop.Step();
        }
        Assert.Equal(30f, canvas.head.head.transform.localEulerAngles.y, 0);

        canvas.ResetHead();
        Assert.False(canvas.head.gameObject.activeSelf || canvas.canvasStaticMesh.gameObject.activeSelf);
        canvas.ResetCanvas();
        Assert.Same(game.skins[1], canvas.background.sprite);
        AssertSkin(canvas.canvasMesh, 0, 1);
        Assert.False(canvas.head.gameObject.activeSelf);
    }

    [Fact]
    public void TutorialLinesLieOnTheCanvasPulseAndHide()
    {
        var canvas = Handler();
        var line = canvas.tutorialLineRenderer[0];
        canvas.GetLinesReady();
        Assert.Equal(Quad().vertices.Take(3), line.GetComponent<CurvedMeshBuilder>().segments.Select(s => s.position));
        Assert.Equal(7 * 4, line.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.Equal(new Vector3(2, 1, 1), line.transform.localScale);
        Assert.Equal(new[] { true, false }, canvas.tutorialLineRenderer.Select(l => l.gameObject.activeSelf));

        var material = line.GetComponent<MeshRenderer>().material;
        canvas.AnimateLines();
        EngineLoop.Run(0.45f);
        Assert.Equal(line.lineColor, material.color);
        EngineLoop.Run(1.1f);
        Assert.Equal(line.highlightColor, material.color);
        Assert.Equal(line.lineColor, line.GetComponent<MeshFilter>().sharedMesh.colors[0]);
        EngineLoop.Run(0.96f);
        Assert.InRange(material.color.b, 0.95f, 1f);

        canvas.HideLines();
        Assert.False(line.gameObject.activeSelf);
        Assert.Equal(line.lineColor, material.color);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BakeBackgroundAddsEachLeftPixelsRightTwinCountingEmptyOnesWhite()
    {
        var canvas = Handler();
        var capture = Scene.Add<CaptureAndBakeCharacter>("capture");
        capture.captureSprite = Picture();
        var shot = capture.screenShotBack = Tex(4, Color.clear);
        capture.teller = new GameObject("teller").AddComponent<RectTransform>();
        capture.teller.sizeDelta = new Vector2(400, 200);
        var character = capture.character = Scene.Add<Character>("captured");
        GameManager.instance.captureAndBakeCharacter = Live(capture);
        shot.SetPixel(0, 0, new Color(0.25f, 0, 0, 0.5f));
        shot.SetPixel(2, 0, new Color(0, 0.5f, 0, 0.5f));
        shot.SetPixel(3, 0, new Color(0, 0, 0.5f, 0.25f));

        canvas.BakeBackground(character);
        EngineLoop.Step();
        Assert.Same(capture.captureSprite, canvas.background.sprite);
        Assert.Equal(1, shot.height);
        Assert.Equal(new Color32(64, 128, 0, 255), (Color32)shot.GetPixel(0, 0));
        Assert.Equal(Color.white, shot.GetPixel(1, 0));
        Assert.Equal(new Color32(0, 0, 128, 64), (Color32)shot.GetPixel(3, 0));
        Assert.True(character == null);
    }

    [Fact]
    public void SpawnKeyPutsAKeyOnTheLeastUsedSpotWithItsTilt()
    {
        var canvas = Handler();
        var game = GameManager.instance;
        game.key = new GameObject("key prefab");
        game.core = Live(Scene.Add<GameCore>("core"));
        game.currentCharacter = 1;
        var keys = new[] { canvas.SpawnKey(), canvas.SpawnKey() };

        Assert.Same(canvas.tutorialLineRenderer[1].transform, keys[0].transform.parent);
        Assert.Equal(canvas.keySpawnPoints.Take(2), keys.Select(k => k.GetComponent<KeyBearer>().spawnPoint));
        Near(new Vector3(-0.4f, -0.05f, -0.45f), keys[0].transform.localPosition);
        Near(new Vector3(0, 0, 360 - 70.395f), keys[0].transform.localEulerAngles);
    }

    [Fact]
    public void ResetSetEyesAndBlinkEyesPoseTheFace()
    {
        var head = Head();
        head.transform.eulerAngles = new Vector3(0, 40, 0);
        head.head.materials = new[] { Mat(), Mat() };
        var eyes = new Texture2D(1, 1);
        head.Reset();
        head.SetEyes(eyes);
        head.BlinkEyes();

        Near(new Vector3(0.03316967f, 0.006703305f, 0.07988638f), head.eyes[0].localPosition, 1e-6f);
        Near(new Vector3(-0.03310191f, 0.006703305f, 0.07988638f), head.eyes[1].localPosition, 1e-6f);
        Assert.Equal(40f, head.head.transform.localEulerAngles.y, 3);
        Assert.Same(eyes, head.head.materials[1].GetTexture("_MainTex"));
        Assert.Equal(100f, head.head.GetBlendShapeWeight(1));
    }

    [Fact]
    public void MoveHeadDampsTowardTheClampedTurnWhichResetHeadForgets()
    {
        var head = Head();
        EngineLoop.Step();
        head.MoveHead(new Vector3(20, 0, 0));
        Assert.InRange(head.head.transform.localEulerAngles.y, 0.01f, 1f);
        for (int i = 0; i < 180; i++)
        {
            EngineLoop.Step();
            head.MoveHead(new Vector3(20, 0, 0));
        }
        Assert.Equal(30f, head.head.transform.localEulerAngles.y, 1);

        Input.mousePosition = new Vector3(-2000, 0, 0);
        head.ResetHead();
        EngineLoop.Run(1f);
        Assert.InRange(head.head.transform.localEulerAngles.y, 0f, 29f);
        for (int i = 0; i < 180; i++)
        {
            EngineLoop.Step();
            head.MoveHead(Vector3.zero);
        }
        Assert.Equal(0f, head.head.transform.localEulerAngles.y, 1);
    }

    [Fact]
    public void ResetEyesSettlesTheEyesOutwardAfterTheirHoldAndSmileHoldsForAboutFourSeconds()
    {
        Live(Scene.Add<GameCamera>("camera"));
        var head = Head();
        head.ResetEyes();
        head.Smile();
        EngineLoop.Run(2.2f);
        Assert.Equal(0f, head.eyes[0].localPosition.x);
        Assert.Equal(new[] { 66f, 66f }, new[] { 12, 13 }.Select(head.head.GetBlendShapeWeight));
        EngineLoop.Run(2f);
        Assert.Equal(66f, head.head.GetBlendShapeWeight(12));
        EngineLoop.Run(0.4f);
        Assert.Equal(new[] { 0f, 0f }, new[] { 12, 13 }.Select(head.head.GetBlendShapeWeight));
        Assert.Equal(0.03316967f + 0.006703305f, head.eyes[0].localPosition.x, 6);
        Assert.Equal(-0.03310191f - 0.006703305f, head.eyes[1].localPosition.x, 6);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheHeadBlinksEveryThreeSecondsUnlessPaused()
    {
        var head = Head();
        EngineLoop.Run(3.05f);
        Assert.InRange(head.head.GetBlendShapeWeight(1), 93f, 95f);

        head.PauseAnimation(true);
        head.head.SetBlendShapeWeight(1, 0);
        EngineLoop.Run(4f);
        Assert.Equal(0f, head.head.GetBlendShapeWeight(1));
        head.PauseAnimation(false);
        EngineLoop.Run(3.05f);
        Assert.NotEqual(0f, head.head.GetBlendShapeWeight(1));
    }

    [Fact]
    public void NewWearIsPutOnInWhiteSkinAndChangeSkinPicksMaterialsByGenderAndColour()
    {
        var wear = Live(Scene.Add<WearManager>("wear"));
        var hair = Live(Scene.Add<HairManager>("hair"));
        var body = Scene.Add<BodyManager>("body");
        body.materialWhiteMale = Mat();
        body.materialBlackMale = Mat();
        body.faceMaterials = new[] { Mat(), Mat(), Mat(), Mat() };
        Live(body);
        var jacket = new GameObject("jacket asset");
        jacket.AddComponent<SkinnedMeshRenderer>();
        Child(jacket.transform).AddComponent<SkinnedMeshRenderer>();
        wear.current = new WearManager.Item { id = "jacket", asset = jacket };
        hair.current = new WearManager.Item { id = "bob", asset = new GameObject("bob asset") };
        var head = Head();
        head.male = true;
        head.wearHolder = Child(head, "wear").transform;
        head.hairHolder = Child(head, "hair").transform;
        head.head.bones = new[] { head.transform };

        EngineLoop.Step();
        var dressed = GameObject.Find("jacket").GetComponent<SkinnedMeshRenderer>();
        Assert.Same(body.materialWhiteMale, dressed.material);
        Assert.Equal(head.head.bones, dressed.bones);
        Assert.Same(body.faceMaterials[0], head.head.material);
        Assert.Equal("bob", head.hairHolder.GetChild(0).name);

        head.ChangeSkin(true);
        Assert.Same(body.materialBlackMale, dressed.material);
        Assert.Same(body.faceMaterials[1], head.head.material);

        hair.current = new WearManager.Item { id = "none" };
        EngineLoop.Run(0.1f);
        Assert.Equal(0, head.hairHolder.childCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    static CurvedMeshBuilder Tube(bool autoBuild, int resolution, params Vector3[] points)
    {
        var builder = Scene.Add<CurvedMeshBuilder>("tube");
        builder.pipeRadius = 0.1f;
        builder.pipeSegmentCount = 4;
        builder.interpolate = true;
        builder.interpolateResolution = resolution;
        builder.autoBuild = autoBuild;
        builder.segments = points.Select(p => { var t = Child(builder, "segment").transform; t.position = p; return t; }).ToList();
        return Live(builder);
    }

    static Vector3 RingCentre(Vector3[] vertices, int ring) => vertices.Skip(4 * ring).Take(4).Aggregate((a, b) => a + b) / 4;

    [Fact]
    public void BuildMeshMakesATubeOfRingsJoinedByQuadsAlongTheInterpolatedPath()
    {
        var builder = Tube(false, 4, Vector3.zero, new Vector3(1, 0, 0), new Vector3(2, 0, 0));
        builder.BuildMesh();
        var mesh = builder.GetComponent<MeshFilter>().sharedMesh;
        Vector3[] v = mesh.vertices;
        int[] t = mesh.triangles;

        Assert.Equal(7 * 4, v.Length);
        Assert.Equal(6 * 4 * 6, t.Length);
        Assert.Equal(new[] { 0, 5, 1, 0, 4, 5 }, t.Take(6));
        for (int band = 0; band < 6; band++)
            Assert.Equal(Enumerable.Range(4 * band, 8), t.Skip(24 * band).Take(24).Distinct().OrderBy(i => i));
        for (int i = 0; i < v.Length; i++)
            Assert.Equal(0.1f, new Vector2(v[i].x - RingCentre(v, i / 4).x, v[i].y - RingCentre(v, i / 4).y).magnitude, 4);
        Near(Vector3.zero, RingCentre(v, 0));
        Near(new Vector3(0.171875f, 0, 1 / 7f), RingCentre(v, 1));
        Near(new Vector3(2, 0, 0), builder.segments[2].position);

        foreach (var s in builder.segments) s.rotation = Quaternion.Euler(0, 90, 0);
        builder.BuildMesh();
        Near(new Vector3(0.171875f + 1 / 7f, 0, 0), RingCentre(mesh.vertices, 1));
    }

    [Fact]
    public void SegmentsAreAddedMeasuredAndRemovedFromTheCache()
    {
        var builder = Tube(false, 4, Vector3.zero, new Vector3(3, 4, 0));
        builder.BuildMesh();
        Assert.Equal(5f, builder.GetLenght());
        builder.AddSegment(new Vector3(3, 4, 2), Quaternion.identity);
        Assert.Equal(7f, builder.GetLenght());
        var added = builder.segments[2];
        Assert.Equal("SegmentCurvedStructure", added.name);
        Assert.Same(builder.transform, added.parent);
        Near(new Vector3(3, 4, 2), added.position);

        builder.BuildMesh();
        builder.RemoveSegment(builder.segments[0]);
        builder.interpolate = false;
        builder.BuildMesh();
        Assert.Equal(6 * 4, builder.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Near(Vector3.zero, builder.segments[0].position);
    }

    [Fact]
    public void AnAutoBuiltTubeIsRebuiltWhenASegmentMovesAndItsColliderReplaced()
    {
        var builder = Tube(true, 2, Vector3.zero, new Vector3(1, 0, 0), new Vector3(2, 0, 0));
        var mesh = builder.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(3 * 4, mesh.vertexCount);
        Assert.Equal(new Vector3(2, 0, 0), builder.lastPoint);
        EngineLoop.Step();
        var before = mesh.vertices;
        builder.segments[2].position = new Vector3(2, 3, 0);
        EngineLoop.Step();
        Assert.NotEqual(before, mesh.vertices);

        var old = builder.gameObject.AddComponent<MeshCollider>();
        builder.UpdateCollider();
        Assert.True(old == null);
        Assert.Same(builder.GetComponent<MeshCollider>(), builder.tubeCollider);
        Assert.Same(mesh, builder.tubeCollider.sharedMesh);
    }

    static T Blob<T>() where T : Blob
    {
        var blob = Scene.Add<T>("blob");
        blob.blooob = Child(blob, "blooob").transform;
        blob.blooob.gameObject.AddComponent<MeshCollider>().isTrigger = true;
        Child(blob.blooob, "part").AddComponent<SphereCollider>().isTrigger = true;
        blob.blobMesh = Child(blob, "mesh").AddComponent<SkinnedMeshRenderer>();
        blob.blobMesh.sharedMesh = Quad();
        blob.blobMesh.transform.position = new Vector3(10, 0, 0);
        blob.tutorialLineRenderer = Line(blob);
        blob.endFx = Scene.Inactive("end fx", blob.transform).AddComponent<ParticleSystem>();
        blob.pressFx = Scene.Inactive("press fx", blob.transform).AddComponent<ParticleSystem>();
        blob.timeToDestroy = 3;
        return blob;
    }

    [Fact]
    public void AfterTheFirstLevelABlobsPartsFlyOffTowardItsBoundsAndOnTheFirstItSoundsItsSpawn()
    {
        var audio = Sounds("l0BlobSpawn");
        var first = Live(Blob<Blob>());
        EngineLoop.Step();
        Assert.Equal("l0BlobSpawn", audio.soundSource.PlayedOneShots.Single().name);
        Assert.Null(first.blooob.GetComponent<Rigidbody>());

        PlayerPrefs.SetInt("levelNumber", 1);
        var blob = Live(Blob<Blob>());
        EngineLoop.Step();
        var body = blob.blooob.GetComponent<Rigidbody>();
        Assert.Equal(50f, body.velocity.magnitude, 3);
        Assert.InRange(body.velocity.x, 49.9f, 50f);
        Assert.Equal(new[] { body }, blob.blobs);
        Assert.False(body.isKinematic);
        Assert.All(blob.blooob.GetComponentsInChildren<Collider>(), c => Assert.False(c.isTrigger));
        Assert.Single(audio.soundSource.PlayedOneShots);
    }

    [Fact]
    public void WhenItsTimeIsUpTheBlobTurnsToBloodAndTheWaiterReacts()
    {
        PlayerPrefs.SetInt("levelNumber", 1);
        Sounds();
        Live(Scene.Add<logs>("logs"));
        Game().bloodSplash = Clip("splash");
        var ui = Scene.Add<UIManager>("ui");
        var waiter = ui.waiterAnimator = ui.gameObject.AddComponent<Animator>();
        ui.cameraBlackFade = Child(ui).AddComponent<Image>();
        ui.Equipment = Child(ui, "equipment");
        for (int i = 0; i < 2; i++) Child(Child(ui.Equipment.transform).AddComponent<Image>()).AddComponent<TextMeshProUGUI>();
        Live(ui);
        var end = Live(Scene.Add<End>("end"));
        end.balloonImage = Picture();
        end.BloodGreen = new GameObject("blood");
        var bloodEnd = end.BloodGreen.AddComponent<End>();
        bloodEnd.core = Child(bloodEnd, "core");
        Child(bloodEnd.core.transform, "drop").AddComponent<Rigidbody>();
        Child(bloodEnd, "splash").AddComponent<MeshRenderer>();
        var blob = Live(Blob<Blob>());
        var slot = ui.Equipment.transform.GetChild(1);

        EngineLoop.Step();
        Assert.Equal(Vector3.one * 0.5f, blob.transform.localScale);
        Assert.Equal(15f, blob.transform.eulerAngles.y, 3);
        Assert.Equal(Vector3.one * 30, blob.tutorialLineRenderer.transform.localScale);
        EngineLoop.Run(2.9f);
        Assert.Empty(blob.GetComponentsInChildren<End>());

        EngineLoop.Run(0.2f);
        var blood = blob.GetComponentsInChildren<End>().Single();
        Assert.False(blood.GetComponentInChildren<MeshRenderer>().enabled);
        Assert.Same(GameManager.instance.bloodSplash, blood.GetComponent<AudioSource>().PlayedOneShots.Single());
        var drop = blood.core.transform.GetChild(0);
        Assert.True(drop.GetComponent<BoxCollider>().isTrigger && drop.GetComponent<DragRigidbody>());
        Assert.Equal(50f, drop.GetComponents<Rigidbody>().Last().velocity.magnitude, 3);
        Assert.True(waiter.GetBool("Walk"));

        EngineLoop.Run(2f);
        Assert.True(blob.destroyed && blob.endFx.gameObject.activeSelf);
        Assert.Same(end.balloonImage, slot.GetComponent<Image>().overrideSprite);
        Assert.Equal("0", slot.GetComponentInChildren<TextMeshProUGUI>().text);
        EngineLoop.Run(2f);
        Assert.True(waiter.GetBool("WaiterSad"));
        EngineLoop.Run(2f);
        Assert.Equal("1", slot.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.True(waiter.GetBool("Walkback") && waiter.GetBool("Holdball"));
        EngineLoop.Run(3f);
        Assert.False(waiter.GetBool("Holdball") || waiter.GetBool("WaiterSad"));
        Assert.Single(blob.GetComponentsInChildren<End>());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OnTheFootTheBlobGivesWayToTheSkinUnderIt()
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
        Assert.True(blob.destroyed && blob.afterBlob.gameObject.activeSelf);
        Assert.False(blob.blobMesh.enabled);
        Assert.Same(blob.blackTextures[1], blob.afterBlob.material.GetTexture(game.materialInfo.blackProperty));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FinishShrinksTheBlobAwayAfterItsTime()
    {
        var blob = Live(Blob<Blob>());
        blob.disableTutorialLines = true;
        blob.timeToDestroy = 1;
        blob.StartCoroutine(blob.Finish());
        EngineLoop.Run(0.9f);
        Assert.False(blob.pressFx.gameObject.activeSelf);
        EngineLoop.Run(0.5f);
        Assert.True(blob.pressFx.gameObject.activeSelf);
        Assert.Null(blob.pressFx.transform.parent);
        Assert.InRange(blob.transform.localScale.x, 0.001f, 0.3f);
    }

    [Fact]
    public void MoveBlobsHoldsTheCoreUpAndLeadsTheLineToIt()
    {
        var game = Game();
        game.core = Scene.Add<GameCore>("core");
        game.core.gameObject.AddComponent<Rigidbody>().mass = 2;
        game.core.transform.position = new Vector3(0, 0, 3);
        Live(game.core);
        game.currentCharacter = 1;
        var blob = Blob<Blob>();
        blob.blobs = new[] { Child(blob).AddComponent<Rigidbody>(), Child(blob).AddComponent<Rigidbody>() };
        blob.tutorialLineRenderer.gameObject.SetActive(true);

        blob.MoveBlobs();
        Assert.All(blob.blobs, b => Assert.Equal(9.81f * 2 / 2 * Time.fixedDeltaTime, b.velocity.y, 4));
        Near(game.core.transform.position, blob.tutorialLineRenderer.GetComponent<CurvedMeshBuilder>().segments.Last().position);
    }

    static Transform Piece(Transform parent, string tag, float x)
    {
        var piece = Child(parent, tag);
        piece.tag = tag;
        piece.transform.position = new Vector3(x, 0, 0);
        piece.AddComponent<MeshRenderer>().enabled = false;
        piece.AddComponent<SphereCollider>().radius = 0.25f;
        return piece.transform;
    }

    static Fungus Fungus(int pieces)
    {
        var ui = Scene.Add<UIManager>("ui");
        ui.cameraBlackFade = Child(ui).AddComponent<Image>();
        Live(ui);
        new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var level = Scene.Add<GameUI>("level");
        level.fungusText = Child(level).AddComponent<TextMeshProUGUI>();
        level.fungusComplete = Scene.Inactive("complete", level.transform);
        level.animations = new[] { "spray_end_idle", "spray_end", "PaintingLittle_end_idle", "PaintingLittle_end" }.Select(n => new AnimationClip { name = n }).ToArray();
        var fungus = Scene.Add<Fungus>("fungus");
        fungus.game = Live(level);
        fungus.procedureCursor = Child(fungus, "cursor");
        fungus.toolHolder = Child(fungus, "holder");
        fungus.canvas = Scene.Add<CanvasHandler>("canvas");
        fungus.canvas.canvasAnimation = fungus.canvas.gameObject.AddComponent<Animator>();
        fungus.fungusTool = Tool();
        fungus.sprayTool = Tool();
        var customer = Scene.Add<SmartCharacter>("customer");
        customer.anim = customer.gameObject.AddComponent<Animator>();
        customer.character = Child(customer).AddComponent<SkinnedMeshRenderer>();
        customer.character.material = Mat();
        var settings = fungus.environmentSettings;
        settings.character = Live(customer);
        settings.characterFrontArea = Box(new Vector3(0, -50, 0), Vector3.one);
        settings.characterFrontArea.enabled = false;
        settings.environmentItem = new GameObject("room");
        Piece(settings.environmentItem.transform, "blob", 0);
        var group = Child(settings.environmentItem.transform, "group");
        for (int i = 0; i < pieces; i++) Piece(group.transform, i % 2 == 0 ? "mushroom" : "blob", 2 * i - 3);
        fungus.groups = new List<GameObject> { group };
        return Live(fungus);
    }

    [Fact]
    public void StartProcedureReadiesTheCustomerTheCanvasAndTheGroupsPieces()
    {
        var fungus = Fungus(2);
        var customer = (SmartCharacter)fungus.environmentSettings.character;
        fungus.StartProcedure();

        Assert.True(fungus.isActive && customer.move && fungus.environmentSettings.characterFrontArea.enabled);
        Assert.Equal(2100, customer.character.material.renderQueue);
        Assert.True(fungus.canvas.gameObject.activeSelf);
        Assert.True(fungus.canvas.canvasAnimation.GetCurrentAnimatorStateInfo(0).IsName("Showing"));
        Assert.False(fungus.fungusTool.toolGraphic.gameObject.activeSelf);
        var renderers = fungus.environmentSettings.environmentItem.GetComponentsInChildren<MeshRenderer>();
        Assert.Equal(new[] { false, true, true }, renderers.Select(r => r.enabled));

        fungus.canvas.backAction();
        Assert.False(fungus.isActive);
    }

    [Fact]
    public void TappingKnocksPiecesOffDrivesTheToolAndFinishesWhenNoneIsLeft()
    {
        var fungus = Fungus(4);
        var text = ((GameUI)fungus.game).fungusText;
        fungus.fallTime = 1;
        fungus.StartProcedure();
        var pieces = fungus.groups[0].transform.Cast<Transform>().ToArray();

        foreach (var piece in pieces)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(piece.position);
            Input.SetMouseButton(0, true);
            EngineLoop.Step();
            Assert.False(fungus.procedureCursor.activeSelf);
            Near(piece.position, fungus.toolHolder.transform.position, 0.26f);
            Assert.False(piece.GetComponent<MeshRenderer>().enabled);
            Assert.Equal(new Vector3(0, 1.5f, 0), piece.GetComponent<Rigidbody>().velocity);
            Input.SetMouseButton(0, false);
            EngineLoop.Step();
            Assert.True(fungus.procedureCursor.activeSelf);
        }
        Assert.Equal("0", text.text);
        Assert.Equal(new[] { "Vibrate 150" }, Vibration.Calls);
        Assert.True(((GameUI)fungus.game).fungusComplete.activeSelf);
        Assert.False(text.gameObject.activeSelf);
        Assert.True(fungus.isActive);

        EngineLoop.Run(3.1f);
        Assert.False(fungus.isActive);
        Assert.All(pieces, p => Assert.True(p == null));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SwitchToolsHandsAHeldPressToTheOtherToolAndBack()
    {
        var fungus = Fungus(2);
        var customer = fungus.environmentSettings.character;
        fungus.StartProcedure();
        fungus.sprayTool.transform.localEulerAngles = new Vector3(0, 90, 0);
        fungus.sprayTool.MouseDown(true);

        fungus.SwitchTools();
        Assert.False(customer.move || fungus.sprayTool.toolGraphic.gameObject.activeSelf);
        EngineLoop.Run(0.3f);
        Assert.True(fungus.fungusTool.isMouseDown && fungus.fungusTool.toolGraphic.gameObject.activeSelf);
        Assert.True(customer.anim.GetCurrentAnimatorStateInfo(0).IsName("PaintingLittle_end"));
        Assert.False(customer.move);
        EngineLoop.Run(0.35f);
        Assert.True(customer.move);
        EngineLoop.Run(0.45f);
        Assert.Equal(0f, fungus.sprayTool.transform.localEulerAngles.y, 3);

        fungus.fungusTool.transform.localEulerAngles = new Vector3(0, 45, 0);
        fungus.SwitchTools();
        Assert.False(fungus.fungusTool.toolGraphic.gameObject.activeSelf);
        EngineLoop.Run(0.3f);
        Assert.True(fungus.sprayTool.toolGraphic.gameObject.activeSelf);
        Assert.True(customer.anim.GetCurrentAnimatorStateInfo(0).IsName("spray_end"));
        EngineLoop.Run(0.8f);
        Assert.Equal(45f, fungus.sprayTool.transform.localEulerAngles.y, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    static Character Customer()
    {
        var customer = Scene.Add<Character>("customer");
        var model = Child(customer, "model");
        customer.anim = model.AddComponent<Animator>();
        customer.character = Child(model.transform, "body").AddComponent<SkinnedMeshRenderer>();
        customer.character.material = Mat();
        return customer;
    }

    [Fact]
    public void RandomGenerateDrawsEveryAttributeFromThePoolsWithOneSaltAndShowsFeaturesForMakeup()
    {
        var game = Game();
        game.hairMaterials = new List<Material> { Mat(), Mat() };
        var customer = Customer();
        var feature = Child(customer, "freckles");
        customer.procedures = new List<Level.ProcedureType> { Level.ProcedureType.Lips, Level.ProcedureType.Brows, Level.ProcedureType.Glasses };
        Live(customer);

        customer.RandomGenerate();
        var info = customer.info;
        var all = new[] { info.clothes, info.clothesColor, info.accessory, info.hair, info.hairColor, info.lipsColor, info.eyesTexture, info.browsColor, info.glasses };
        Assert.Single(all.Select(a => a.salt).Distinct());
        Assert.Equal(game.hairMaterials, info.hairColor.values.Cast<Material>());
        Assert.True(info.clothes.linkedAttribute == info.clothesColor && info.clothesColor.linkedAttribute == info.clothes);
        Assert.Equal(new[] { Level.ProcedureType.Brows, Level.ProcedureType.Glasses }, info.lipsColor.procedures);
        Assert.Equal(new[] { Level.ProcedureType.Lips, Level.ProcedureType.Glasses }, info.browsColor.procedures);
        Assert.Equal(new[] { Level.ProcedureType.Lips, Level.ProcedureType.Brows }, info.glasses.procedures);
        Assert.False(feature.activeSelf);

        customer.procedures.Add(Level.ProcedureType.Makeup);
        customer.RandomGenerate();
        Assert.True(feature.activeSelf);
    }

    [Fact]
    public void AttributesChangeTheSkinAndAreSetAndTakenOff()
    {
        Game().dirtMaskMat = Mat();
        var customer = Customer();
        customer.age = 31;
        customer.maskTextures = new[] { new Texture2D(1, 1), new Texture2D(1, 1) };
        customer.dirtMask = Child(customer, "dirt").AddComponent<SkinnedMeshRenderer>();
        customer.dirtMask.material = Mat();
        var skin = customer.character.material;
        customer.character.materials = new[] { skin, customer.dirtMask.material };
        var info = customer.info;
        info.lipsColor = new CharacterAttribute { attributeValue = 2 };
        info.eyesTexture = new CharacterAttribute { attributeValue = 1 };
        info.hairColor = new CharacterAttribute { attributeValue = 0 };
        info.browsColor = new CharacterAttribute { attributeValue = 0 };
        info.glasses = new CharacterAttribute();
        Live(customer);

        customer.ChangeSkinColor();
        AssertSkin(customer.character, 2, 1);
        var age = new CharacterAttribute();
        customer.SetAttribute(age, Character.AttributeType.Age);
        customer.SetAttribute(info.hairColor, Character.AttributeType.Hair);
        Assert.Equal(new object[] { 31, 0 }, new[] { age.attributeValue, info.hairColor.attributeValue });

        customer.DisableAttribute(Character.AttributeType.Hair);
        customer.DisableAttribute(Character.AttributeType.BrowsColor);
        Assert.Null(info.hairColor.attributeValue ?? info.browsColor.attributeValue);
        Assert.Equal(new[] { skin }, customer.character.materials);
        Assert.Null(customer.dirtMask.sharedMaterial);

        var shared = Mat();
        var lens = Mat();
        customer.gameObject.AddComponent<SkinnedMeshRenderer>().materials = new[] { shared };
        var frame = Child(customer, "glasses");
        frame.AddComponent<SkinnedMeshRenderer>().materials = new[] { shared, lens };
        customer.DisableAttribute(Character.AttributeType.Glasses);
        Assert.True(frame.activeSelf);
        info.glasses.attributeValue = 0;
        info.glasses.linkedAttribute = new CharacterAttribute { values = new List<GameObject> { frame } };
        customer.DisableAttribute(Character.AttributeType.Glasses);
        Assert.False(frame.activeSelf);
        Assert.Equal(new[] { lens }, frame.GetComponent<SkinnedMeshRenderer>().materials);
    }

    [Fact]
    public void CreateAvatarReadsAPictureOfTheSizeAsked()
    {
        var customer = Live(Customer());
        var avatar = customer.CreateAvatar();
        Assert.Same(avatar, customer.avatar);
        Assert.Equal((340, 390), (avatar.width, avatar.height));
        var small = customer.CreateAvatar(Vector3.zero, Quaternion.identity, 8, 4);
        Assert.Equal((8, 4), (small.width, small.height));
        EngineLoop.Step();
        Assert.Null(GameObject.Find("picture cam"));
    }

    [Fact]
    public void AnimationPlayingIsTheEndOfAnIdleLoopAndPlayIdleAsksForIt()
    {
        var customer = Live(Customer());
        customer.anim.SetStateTag("Standing", "Idle");
        customer.anim.Play("Standing");
        EngineLoop.Run(0.5f);
        Assert.False(customer.AnimationPlaying("Idle"));
        EngineLoop.Run(1.47f);
        Assert.True(customer.AnimationPlaying("Idle"));
        Assert.False(customer.AnimationPlaying("Walk"));

        customer.PlayIdle();
        Assert.Equal(-9, customer.anim.GetInteger("state"));
    }

    [Fact]
    public void MoveToWalksToASpotFacingItOrPullsTheHipToAPoint()
    {
        var customer = Live(Customer());
        var spot = new GameObject("spot").transform;
        spot.position = new Vector3(3, 0, 4);
        customer.MoveTo(spot, 1);
        Assert.True(customer.anim.GetBool("Walking"));
        EngineLoop.Run(1.05f);
        Near(spot.position, customer.transform.position);
        Assert.Equal(360 - 126.87f, customer.transform.eulerAngles.y, 1);
        Assert.False(customer.anim.GetBool("Walking"));

        customer.transform.position = Vector3.zero;
        customer.character.bones = Enumerable.Range(0, 6).Select(i => Child(customer, "bone").transform).ToArray();
        customer.MoveOnAnimationExit(new Vector3(0, 0.3f, 0));
        Assert.Equal(8, customer.anim.GetInteger("state"));
        customer.MoveTo(new Vector3(0, 0.3f, 0));
        Assert.Equal(-9, customer.anim.GetInteger("state"));
        customer.MoveTo(new Vector3(0, 2, 0));
        Assert.Equal(8, customer.anim.GetInteger("state"));
        EngineLoop.Run(3f);
        float height = customer.transform.position.y;
        Assert.InRange(height, 1.4f, 2.5f);
        EngineLoop.Run(1f);
        Assert.Equal(new Vector3(0, height, 0), customer.transform.position);
    }

    [Fact]
    public void NamesComeFromTheAssetsLinesWithinTheirLengths()
    {
        var names = Scene.Add<Names>("names");
        names.femaleNamesAsset = new TextAsset("Alexandrina\r\nAnna\r\n\nBea\n");
        names.maleNamesAsset = new TextAsset("Bob\nCid\n");
        names.lastNamesAsset = new TextAsset("Wolfeschlegelstein\n Smith \nJones");
        names.hobbies = new TextAsset("Chess\nYoga\nKarate\n");
        names.countries = new[] { Picture(), Picture() };
        Live(names);

        for (int i = 0; i < 20; i++)
        {
            Assert.Equal("Anna", names.GetFemaleName());
            Assert.Equal("Bob", names.GetMaleName());
            Assert.Equal("Smith", names.GetLastName());
            Assert.Contains(names.GetHobby(), new[] { "Chess", "Yoga" });
            Assert.Same(names.countries[0], names.GetCountries());
        }
    }
}

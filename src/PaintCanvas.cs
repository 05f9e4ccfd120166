/*
 * Adds InkPainter painting to the canvas: Execute and Erase apply the current brush at a raycast
 * hit, and ResetPaint swaps in a new brush, optionally clearing the paint. Progress is the share
 * of example-texture pixels with alpha of at least 0.1 whose matching painted pixel also has such
 * alpha. isCanvasFinished compares that share with finishPercentage, except for stickers, which
 * finish on the executed flag.
 */
using Es.InkPainter;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Profiling;

[System.Serializable]
public class PaintCanvas : CanvasHandler
{
    public Makeup.PaintTarget target;
    public ToolHandler paintTool;
    public InkCanvas canvas;

    public Texture2D examplePaintTexture;
    public Brush brush;
    [HideInInspector]
    public List<int> neededPixels;
    [HideInInspector]
    public float requiredPercentage;

    public enum PaintType { Brush, Lip, Sticker }
    public PaintType paintType;
    public Color paintColor = Color.white;
    public GameObject stencil;
    public float finishPercentage = 85f;
    [HideInInspector]
    public bool executed;

    public System.Action OnFinish;
    public System.Action OnProcedureFinish;

    [HideInInspector]
    public List<Vector3> points;
    [HideInInspector]
    public List<GameObject> blobContainer;
    [HideInInspector]
    public int paintTimes, pointsTotalCount;
    [HideInInspector]
    public float progressRatio, prevValue;

    public void Execute(RaycastHit hit)
    {
        // The colour is set on each stroke, so a changed paintColor applies to the next one.
        brush.Color = paintColor;
        canvas.Paint(brush, hit);
    }

    public void Erase(RaycastHit hit)
    {
        canvas.Erase(brush, hit);
    }

    /// <summary>
    /// Forgets the last contact's result; PaintLogic sets executed again once a target is done.
    /// </summary>
    public void ClearTargets()
    {
        executed = false;
    }

    /// <summary>
    /// Stickers are finished once placed, painted canvases once finishPercentage of the example is
    /// covered.
    /// </summary>
    public bool isCanvasFinished()
    {
        return paintType == PaintType.Sticker ? executed : CheckCanvasProgress() >= finishPercentage;
    }

    public void RemovePaint()
    {
        ResetPaint(true);
    }

    /// <summary>
    /// One point for each canvas mesh vertex whose UV lies on the example's paint, in the mesh's
    /// local space.
    /// </summary>
    public void GeneratePaint()
    {
        Mesh mesh = canvasMesh.sharedMesh;
        Vector3[] vertices = mesh.vertices;
        Vector2[] uv = mesh.uv;
        points = new List<Vector3>();

        for (int i = 0; i < uv.Length; i++)
        {
            // Clamping keeps a UV of exactly 1 in range: a width of 256 gives index 256, clamped
            // to 255.
            int x = Mathf.Min((int)(uv[i].x * examplePaintTexture.width), examplePaintTexture.width - 1);
            int y = Mathf.Min((int)(uv[i].y * examplePaintTexture.height), examplePaintTexture.height - 1);

            if (examplePaintTexture.GetPixel(x, y).a >= 0.1f)
                points.Add(vertices[i]);
        }
    }

    /// <summary>
    /// Erase all paint
    /// </summary>
    public void ResetPaint(bool clearPaint = false)
    {
        Profiler.BeginSample("Reset canvas");
        if (clearPaint)
            canvas.InkPaint.Clear();

        brush = new Brush();

        canvas.SetBrush(brush);
        Profiler.EndSample();
    }

    public float CheckCanvasProgress(int quality = 155)
    {
        Profiler.BeginSample("Check painted percentage");
        Texture2D painted = (Texture2D)canvasMesh.material.mainTexture;
        Color[] paintedPixels = painted.GetPixels(0);

        MarkNeededPixels();

        int intersected = 0;
        if (neededPixels.Count > 0)
        {
            foreach (int i in neededPixels)
            {
                // neededPixels is built in ascending order, so once one index is past the painted
                // pixels, all later ones are too.
                if (i >= paintedPixels.Length)
                    break;

                if(paintedPixels[i].a >= 0.1f)
                    intersected += 1;
            }
        }

        Profiler.EndSample();
        // With no needed pixels this is 0 / 0, which is NaN, and NaN fails the finishPercentage
        // test.
        return (float)intersected * 100f / (float)neededPixels.Count;
    }

    public void MarkNeededPixels()
    {
        Texture2D original = examplePaintTexture;
        // The example must hold at least 225 × 225 pixels, or mul is 0 and the division below
        // throws; a 450 × 450 texture gives a mul of 4, so only its first 50625 pixels, the bottom
        // rows, are scanned.
        int mul = original.width * original.height / (225 * 225);
        Color[] pix = original.GetPixels(0);

        neededPixels = new List<int>();

        for (int i = 0; i < pix.Length / mul; i += 1)
        {
            if (pix[i].a >= 0.1f)
                neededPixels.Add(i);
        }

        // This is the needed share of the scanned pixels; for example, 10125 of 50625 gives 20.
        requiredPercentage = ((float)neededPixels.Count * 100f / (float)(pix.Length / mul));
    }
}

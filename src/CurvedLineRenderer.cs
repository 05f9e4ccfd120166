using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A tutorial line drawn as a CurvedMeshBuilder tube laid on a skinned mesh's current pose, with a
/// colour pulse.
/// </summary>
[RequireComponent(typeof(CurvedMeshBuilder))]
public class CurvedLineRenderer : MonoBehaviour
{
    public Color lineColor = Color.white;
    public Color highlightColor = Color.yellow;
    public float colorTime = 1f;

    private Mesh baked;
    private Tween colorTween;

    private CurvedMeshBuilder Builder => GetComponent<CurvedMeshBuilder>();
    private Material LineMaterial => GetComponent<MeshRenderer>().material;

    /// <summary>
    /// Lays the line's segments back on the mesh as it is posed now.
    /// </summary>
    public void BakeMeshOnRightTime(SkinnedMeshRenderer surface)
    {
        BakeMeshOnRightTime(surface, SegmentPoints(surface));
    }

    /// <summary>
    /// Each segment goes to the vertex of the mesh's current pose nearest its point (points in the
    /// mesh's local space), then the tube is rebuilt.
    /// </summary>
    public void BakeMeshOnRightTime(SkinnedMeshRenderer surface, Vector3[] points)
    {
        LayOn(surface, points);
        Builder.BuildMesh();
    }

    /// <summary>
    /// As above, but the line's last segment reaches out to the target.
    /// </summary>
    public void BakeMeshOnRightTime(SkinnedMeshRenderer surface, Transform target)
    {
        LayOn(surface, SegmentPoints(surface));
        Builder.segments[Builder.segments.Count - 1].position = target.position;
        Builder.BuildMesh();
    }

    private Vector3[] SegmentPoints(SkinnedMeshRenderer surface)
    {
        return Builder.segments.Select(x => surface.transform.InverseTransformPoint(x.position)).ToArray();
    }

    private void LayOn(SkinnedMeshRenderer surface, Vector3[] points)
    {
        if (baked == null)
            baked = new Mesh();

        surface.BakeMesh(baked);
        Vector3[] vertices = baked.vertices;
        List<Transform> segments = Builder.segments;

        for (int i = 0; i < segments.Count && i < points.Length; i++)
        {
            Vector3 nearest = points[i];
            float best = float.MaxValue;

            foreach (Vector3 vertex in vertices)
            {
                float distance = (vertex - points[i]).sqrMagnitude;
                if (distance < best)
                {
                    best = distance;
                    nearest = vertex;
                }
            }

            segments[i].position = surface.transform.TransformPoint(nearest);
        }
    }

    /// <summary>
    /// The tube's vertices shade from lineColor at its start to highlightColor at its end.
    /// </summary>
    public void ChangeVertexColor()
    {
        Mesh line = GetComponent<MeshFilter>().sharedMesh;
        Color[] colors = new Color[line.vertexCount];

        for (int i = 0; i < colors.Length; i++)
            colors[i] = Color.Lerp(lineColor, highlightColor, i / (float)Mathf.Max(1, colors.Length - 1));

        line.colors = colors;
    }

    /// <summary>
    /// The line's material turns to highlightColor over colorTime.
    /// </summary>
    public void AnimateColor()
    {
        colorTween?.Kill();
        Material material = LineMaterial;
        colorTween = DOTween.To(() => material.color, x => material.color = x, highlightColor, colorTime);
    }

    /// <summary>
    /// Back to lineColor, and the pulse starts again.
    /// </summary>
    public void ResetColors()
    {
        colorTween?.Kill();
        LineMaterial.color = lineColor;
        AnimateColor();
    }

    public void StopAnimations()
    {
        colorTween?.Kill();
        LineMaterial.color = lineColor;
    }
}

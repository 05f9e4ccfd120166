/*
 * Builds a tube mesh along a chain of transforms listed in segments. BuildMesh copies their world
 * poses into a cached point list and smooths that list into denser interpolated points. It then
 * writes the cache back onto the transforms, places a ring of vertices around each interpolated
 * point and stitches consecutive rings with quads into the shared mesh. BuildMeshOnChange, called
 * every frame when autoBuild is on, rebuilds when the segment poses and the cache differ.
 * AddSegment and RemoveSegment edit both the cache and the transform list. Vertex positions have
 * this object's local position subtracted, and the gizmos add it back.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class CurvedMeshBuilder : MonoBehaviour
{
    public float pipeRadius;
    public int pipeSegmentCount;
    public bool smoothNormals;
    public bool autoBuild;

    public MeshCollider tubeCollider;

    /// <summary>
    /// Ordered transforms that define the tube's path; the first one is also the template that
    /// AddSegment clones.
    /// </summary>
    public List<Transform> segments;
    public bool interpolate;
    public int interpolateResolution;
    public Vector3 eulerOffset;

    public Vector3 firstPoint;
    public Vector3 lastPoint;

    private bool showSegmentsGizmos;
    private bool showVertsGizmos;
    /// <summary>
    /// World-space poses of segments, rebuilt by PrepareSegments and indexed in step with segments.
    /// </summary>
    private List<Vector3> segmentsPosition;
    private List<Quaternion> segmentsRotation;
    /// <summary>
    /// Output of InterpolateSegments, read by SetVertices and SetTriangles; these lists keep their
    /// last contents while interpolate is off.
    /// </summary>
    private List<Vector3> temporalSegmentsPosition;
    private List<Quaternion> temporalSegmentsRotation;
    /// <summary>
    /// Filled in ring order by BuildMesh: ring r occupies the indices from r * pipeSegmentCount
    /// onward.
    /// </summary>
    private List<Vector3> vertices;
    private List<int> triangles;
    private Mesh mesh;

    void Awake()
    {
        if (autoBuild)
        {
            // Records the world positions of the first and last child before the first build.
            firstPoint = transform.GetChild(0).position;
            lastPoint = transform.GetChild(transform.childCount - 1).position;
            BuildMesh();
        }
    }

    private void Update()
    {
        if (autoBuild)
        {
            BuildMeshOnChange();
        }
    }

    public void InitializeMesh()
    {
        // The new mesh is assigned to sharedMesh rather than to a per-renderer copy, and it is
        // cached in mesh for later builds.
        mesh = GetComponent<MeshFilter>().sharedMesh = new Mesh();
    }

    /// <summary>
    /// Sums straight-line distances between consecutive cached points, not along the interpolated
    /// curve: points (0,0,0), (3,0,0), (3,4,0) give 3 + 4 = 7. A cache with zero or one point gives
    /// 0, and the cache must already exist, so call this after PrepareSegments or BuildMesh.
    /// </summary>
    public float GetLenght()
    {
        float lenght = 0;
        int max = segmentsPosition.Count - 1;

        for (int i = 0; i < max; i++)
        {
            lenght += Vector3.Distance(segmentsPosition[i], segmentsPosition[i + 1]);
        }

        return lenght;
    }

    /// <summary>
    /// Appends the pose to the cache and, when at least one segment exists, clones segments[0] at
    /// that pose. In edit mode the rebuild first refreshes the cache from the transforms, so a pose
    /// added with no segment to clone is dropped there.
    /// </summary>
    public void AddSegment(Vector3 position, Quaternion rotation)
    {
        segmentsPosition.Add(position);
        segmentsRotation.Add(rotation);

        if (segments.Count > 0)
        {
            var toCopy = segments[0];
            var element = Instantiate(toCopy, position, rotation);
            element.name = "SegmentCurvedStructure";
            // Assigning parent keeps the clone's world pose, so it stays at position.
            element.parent = transform;
            segments.Add(element);
        }

        if (Application.isPlaying == false)
        {
            BuildMesh();
        }

        Save();
    }

    public void RemoveSegment(Transform segment)
    {
        // The key below is the segment's local position plus this object's local position,
        // compared with cached world positions. A match therefore needs the two spaces to line up,
        // for example with this object unrotated, unscaled and at the top of the hierarchy.
        PrepareSegments();
        // Points are matched by Vector3 ==, which in Unity only tolerates differences with a
        // squared distance under 1e-10. The segment leaves the list, but the transform itself is
        // not destroyed.
        var position = segment.localPosition + transform.localPosition;

        for (int i = 0; i < segmentsPosition.Count; i++)
        {
            if (segmentsPosition[i] == position)
            {
                segmentsPosition.RemoveAt(i);
                segmentsRotation.RemoveAt(i);
                // Decrementing i retests the slot that shifted down, so every segment at that
                // point is removed and the three lists stay aligned.
                segments.RemoveAt(i--);
            }
        }

        Save();
    }

    public void UpdateCollider()
    {
        var oldCollider = GetComponent<MeshCollider>();
        // DestroyImmediate removes the old collider at once, so the component added next is the
        // only MeshCollider and is the one kept in tubeCollider.
        DestroyImmediate(oldCollider);
        tubeCollider = gameObject.AddComponent<MeshCollider>();
    }

    /// <summary>
    /// In play mode, moved transforms update the cache and trigger a rebuild. In edit mode the
    /// cache wins: any pose difference writes the cached poses back onto every segment before
    /// rebuilding, so a moved segment snaps back.
    /// </summary>
    public void BuildMeshOnChange()
    {
        if (Application.isPlaying && CheckMesh())
        {
            BuildMesh();
        }

        if (!Application.isPlaying)
        {
            var markChange = false;
            var count = segments.Count;

            for (int i = 0; i < segmentsPosition.Count; i++)
            {
                // The comparison stops at the end of the shorter of the two lists.
                if (i >= count) break;
                if (segments[i].position != segmentsPosition[i])
                {
                    markChange = true;
                    break;
                }

                if (segments[i].rotation != segmentsRotation[i])
                {
                    markChange = true;
                    break;
                }
            }

            if (markChange)
            {
                for (int i = 0; i < segments.Count; i++)
                {
                    segments[i].position = segmentsPosition[i];
                    segments[i].rotation = segmentsRotation[i];
                }

                BuildMesh();
            }
        }
    }

    /// <summary>
    /// The steps run in order: refresh the cache from the transforms, smooth it into the temporal
    /// lists, write it back, then regenerate the mesh from the temporal lists. Clear runs before
    /// the new arrays are assigned so that old triangles never index past the new vertices.
    /// </summary>
    public void BuildMesh()
    {
        if (!mesh) InitializeMesh();

        PrepareSegments();

        if (interpolate)
        {
            InterpolateSegments();
        }

        Save();

        vertices = new List<Vector3>();
        triangles = new List<int>();
        mesh.Clear();

        SetVertices();
        SetTriangles();

        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateNormals();
    }

    private void OnDrawGizmos()
    {
        // Yellow marks segments, green marks interpolated points and white marks vertices; each
        // adds this object's local position, undoing the offset the builders subtract.
        if (showSegmentsGizmos)
        {
            if (segments != null)
                for (int i = 0; i < segments.Count; i++)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawWireSphere(segments[i].localPosition + transform.localPosition, 0.25f);
                }

            if (interpolate && temporalSegmentsPosition != null && temporalSegmentsPosition.Count > 0)
            {
                for (int i = 0; i < temporalSegmentsPosition.Count; i++)
                {
                    Gizmos.color = Color.green;
                    Gizmos.DrawWireSphere(temporalSegmentsPosition[i] + transform.localPosition, 0.2f);
                }
            }
        }

        if (showVertsGizmos)
        {
            if (vertices != null)
                for (int i = 0; i < vertices.Count; i++)
                {
                    Gizmos.color = Color.white;
                    Gizmos.DrawWireSphere(vertices[i] + transform.localPosition, 0.1f);
                }
        }
    }

    /// <summary>
    /// Copies any changed segment pose into the cache and reports whether one changed; the cache
    /// must hold at least segments.Count entries.
    /// </summary>
    private bool CheckMesh()
    {
        var count = segments.Count;
        bool markBuildMesh = false;

        for (int i = 0; i < count; i++)
        {
            if (segments[i].position != segmentsPosition[i])
            {
                segmentsPosition[i] = segments[i].position;
                markBuildMesh = true;
            }

            if (segments[i].rotation != segmentsRotation[i])
            {
                segmentsRotation[i] = segments[i].rotation;
                markBuildMesh = true;
            }
        }

        return markBuildMesh;
    }

    private void PrepareSegments()
    {
        // Discards the cache and refills it from the segments' current world poses, one entry per
        // segment in list order.
        segmentsPosition = new List<Vector3>();
        segmentsRotation = new List<Quaternion>();

        for (int i = 0; i < segments.Count; i++)
        {
            segmentsPosition.Add(segments[i].position);
            segmentsRotation.Add(segments[i].rotation);
        }
    }

    private void Save()
    {
        // Writes the cached poses back onto the segment transforms.
        Save(segmentsPosition, segmentsRotation);
    }

    private void Save(List<Vector3> position, List<Quaternion> rotation)
    {
        // Cached points without a segment, as AddSegment leaves on an empty list, are skipped.
        for (int i = 0; i < position.Count && i < segments.Count; i++)
        {
            segments[i].position = position[i];
            segments[i].rotation = rotation[i];
        }
    }

    /// <summary>
    /// Each pair of consecutive points yields interpolateResolution points, so 3 points at
    /// resolution 4 give 8. The nested lerps form a cubic Bezier curve from point i (A) at v = 0
    /// toward point i + 1 (D) at v = 1; B and C pull it along the neighbours' chords, so the spans
    /// join smoothly (Catmull-Rom).
    /// </summary>
    private void InterpolateSegments()
    {
        temporalSegmentsPosition = new List<Vector3>();
        temporalSegmentsRotation = new List<Quaternion>();

        for (int i = 0; i < segmentsPosition.Count - 1; i++)
        {
            // Used only to test whether the two points coincide.
            var dist = Vector3.Distance(segmentsPosition[i], segmentsPosition[i + 1]);

            // Clamping repeats the first and last point at the ends, so for i = 0 the previous
            // point is point i itself.
            var segmentA = segmentsPosition[ClampSegmentsIndex(i)];
            // B and C sit a sixth of the neighbour chords from A and D. With points at 0, 2 and 4
            // on a line and i = 1: B = 2 + (4 − 0) / 6 ≈ 2.67, and C = 4 − (4 − 2) / 6 ≈ 3.67,
            // since index 3 clamps to 2.
            var segmentB = segmentA + (segmentsPosition[ClampSegmentsIndex(i + 1)] - segmentsPosition[ClampSegmentsIndex(i - 1)]) / 6;
            var segmentC = segmentsPosition[ClampSegmentsIndex(i + 1)] - (segmentsPosition[ClampSegmentsIndex(i + 2)] - segmentA) / 6;
            var segmentD = segmentsPosition[ClampSegmentsIndex(i + 1)];

            // Because B repeats A and C repeats D, the nested rotation lerps act roughly as a
            // smooth step from rotation i to rotation i + 1. The weight on the latter is 3v² −
            // 2v³, which is 0.5 at v = 0.5.
            var directionA = segmentsRotation[ClampSegmentsIndex(i)];
            var directionB = segmentsRotation[ClampSegmentsIndex(i)];
            var directionC = segmentsRotation[ClampSegmentsIndex(i + 1)];
            var directionD = segmentsRotation[ClampSegmentsIndex(i + 1)];

            // Fixed for the whole span: the direction of the neighbour chord through A.
            var forward = (segmentB - segmentA).normalized;

            for (int j = 0; j < interpolateResolution; j++)
            {
                // The second term divides integers, so it adds 0 for any resolution above 1. At
                // resolution 4, v runs 0, 0.25, 0.5 and 0.75, so the final control point itself is
                // never emitted.
                var v = j / (float)interpolateResolution + 1 / interpolateResolution;

                var newSegmentPosition =
                    Vector3.Lerp(
                            Vector3.Lerp(
                                Vector3.Lerp(segmentA, segmentB, v),
                                Vector3.Lerp(segmentB, segmentC, v),
                                v
                            ),
                            Vector3.Lerp(
                                Vector3.Lerp(segmentB, segmentC, v),
                                Vector3.Lerp(segmentC, segmentD, v),
                                v
                            ),
                            v
                        );


                var newSegmentDirection =
                    Quaternion.Lerp(
                            Quaternion.Lerp(
                                Quaternion.Lerp(directionA, directionB, v),
                                Quaternion.Lerp(directionB, directionC, v),
                                v
                            ),
                            Quaternion.Lerp(
                                Quaternion.Lerp(directionB, directionC, v),
                                Quaternion.Lerp(directionC, directionD, v),
                                v
                            ),
                            v
                        );
                // Each point is nudged 0.001 along a perpendicular. The nudge is zero whenever
                // forward is zero, as when A equals B, because normalizing a zero vector gives
                // zero.
                var normalP = Vector3.Cross(forward, dist > 0 ? newSegmentDirection * Vector3.one : Vector3.zero)
                    .normalized;
                var newPos = newSegmentPosition + normalP * 0.001f;


                temporalSegmentsPosition.Add(newPos);
                temporalSegmentsRotation.Add(newSegmentDirection);
            }
        }
    }

    private int ClampSegmentsIndex(int index)
    {
        // Keeps neighbour indices inside the list: with 3 points, −1 becomes 0 and 3 becomes 2.
        return Mathf.Clamp(index, 0, segmentsPosition.Count - 1);
    }

    /// <summary>
    /// Builds one ring per interpolated point except the last, so n points yield n − 1 rings, each
    /// of pipeSegmentCount vertices.
    /// </summary>
    private void SetVertices()
    {
        var count = temporalSegmentsPosition.Count;

        for (int i = 0; i < count; i++)
        {
            if (i >= count - 1) break;
            // Subtracting this object's local position moves the point into mesh space.
            // GetPointOnSegment returns that point unchanged, whatever rotation and fraction it
            // gets.
            var seg = GetPointOnSegment(temporalSegmentsPosition[i] - transform.localPosition,
                temporalSegmentsRotation[i], (float) i / (float) (count - 1));

            for (int j = 0; j < pipeSegmentCount; j++)
            {
                // Rings lie around the point's forward (its rotation times Vector3.forward); 8
                // segments give 45 degree steps.
                var angle = 360f / pipeSegmentCount * j;
                var spawnDirection = temporalSegmentsRotation[i] * Quaternion.AngleAxis(angle, Vector3.forward);
                // Each vertex lies pipeRadius from the centre along the rotated up axis; with 8
                // segments, j = 2 sits 90 degrees round the ring.
                var spawnPos = seg + spawnDirection * Vector3.up * pipeRadius;

                vertices.Add(spawnPos);
            }
        }
    }

    /// <summary>
    /// Joins ring i to ring i + 1 for i up to count − 3, which covers all count − 1 rings: 8 points
    /// give 7 rings and 6 bands.
    /// </summary>
    private void SetTriangles()
    {
        var count = temporalSegmentsPosition.Count;

        for (int i = 0; i < count; i++)
        {
            if (i >= count - 2) break;

            var seg = temporalSegmentsPosition[i] - transform.localPosition;
            var seg2 = temporalSegmentsPosition[i + 1] - transform.localPosition;

            var dirSeg = temporalSegmentsRotation[i];
            var dirSeg2 = temporalSegmentsRotation[i + 1];
            // Only index determines the triangle indices; the positions and rotations passed along
            // do not change them.
            CreateQuadRing(seg, dirSeg, seg2, dirSeg2, i);
        }
    }

    private Vector3 GetPointOnSegment(Vector3 position, Quaternion direction, float v)
    {
        return position;
    }

    /// <summary>
    /// Share of a turn the ring at index has travelled round the tube from the first ring, which
    /// shifts its quads by that many of its vertices. SetVertices starts every ring at the same
    /// angle, so none has travelled and vertex j joins vertex j of the next ring.
    /// </summary>
    private float TravelledPercentage(int index, int count)
    {
        return 0f;
    }

    /// <summary>
    /// Adds two triangles for each quad between ring index and the next ring. offsetB is the next
    /// ring's first vertex, and nextAOffset wraps the last quad back to vertex 0. With 8 segments
    /// and index 2, quad 7 gives triangles 23, 24, 16 and 23, 31, 24.
    /// </summary>
    private void CreateQuadRing(Vector3 segmentA, Quaternion segmentDirectionA, Vector3 segmentB,
        Quaternion segmentDirectionB, int index)
    {
        var ringHorizontalOffset = index * pipeSegmentCount;

        var offsetA = ringHorizontalOffset;
        var offsetB = ringHorizontalOffset + (pipeSegmentCount - 1) + 1;

        for (int i = 0; i < pipeSegmentCount; i++)
        {
            var pointAOfsetA = (pipeSegmentCount) * TravelledPercentage(index, temporalSegmentsPosition.Count);
            var pointAOfsetB = (pipeSegmentCount) * TravelledPercentage(index + 1, temporalSegmentsPosition.Count);

            var nextAOffset = i == pipeSegmentCount - 1 ? -pipeSegmentCount + 1 : 1;
            var triangleOffset = i;

            triangles.Add(offsetA + triangleOffset + 0 + (int) pointAOfsetA);
            triangles.Add(offsetB + triangleOffset + nextAOffset + (int) pointAOfsetB);
            triangles.Add(offsetA + triangleOffset + nextAOffset + (int) pointAOfsetA);

            triangles.Add(offsetA + triangleOffset + 0 + (int) pointAOfsetA);
            triangles.Add(offsetB + triangleOffset + 0 + (int) pointAOfsetB);
            triangles.Add(offsetB + triangleOffset + nextAOffset + (int) pointAOfsetB);
        }
    }
}

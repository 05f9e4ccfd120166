// Stand-in for the Unity engine's colliders (UnityEngine): shapes with world bounds and ray tests used by Physics; no contacts.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Physics reaches each collider through RaycastInternal and OverlapSphereInternal. The base
    /// class tests its world bounds, which for a bare Collider is a zero-size box at the transform.
    /// BoxCollider and SphereCollider test their exact shapes, and MeshCollider tests its
    /// triangles. Every overlap except SphereCollider's uses the bounds box, so oriented boxes,
    /// capsules and meshes can report overlaps that Unity's exact shapes would not.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // World axis-aligned bounds.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // Default shape test: the world bounds.
        internal virtual bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Bounds b = bounds;
            if (!ComponentsGeometry.RayBox(ray.origin, ray.direction, b.min, b.max, out float t, out Vector3 n) || t > maxDistance)
            {
                return false;
            }
            hit = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, triangleIndex = -1 };
            return true;
        }

        internal virtual bool OverlapSphereInternal(Vector3 p, float r) => (bounds.ClosestPoint(p) - p).sqrMagnitude <= r * r;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => ComponentsGeometry.TransformBounds(transform.localToWorldMatrix, new Bounds(center, size));

        // Exact oriented box: the ray is taken into the collider's local space.
        internal override bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Matrix4x4 w2l = transform.worldToLocalMatrix;
            Vector3 half = size * 0.5f;
            if (!ComponentsGeometry.RayBox(w2l.MultiplyPoint3x4(ray.origin), w2l.MultiplyVector(ray.direction), center - half, center + half, out float t, out Vector3 n) || t > maxDistance)
            {
                return false;
            }
            hit = new RaycastHit { point = ray.GetPoint(t), normal = transform.rotation * n, distance = t, triangleIndex = -1 };
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        Vector3 WorldCenter => transform.TransformPoint(center);

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (WorldRadius * 2f));

        internal override bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 c = WorldCenter, oc = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - r * r, disc = b * b - cc;
            if (cc < 0f || disc < 0f)
            {
                return false;
            }
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxDistance)
            {
                return false;
            }
            Vector3 p = ray.GetPoint(t);
            hit = new RaycastHit { point = p, normal = (p - c).normalized, distance = t, triangleIndex = -1 };
            return true;
        }

        internal override bool OverlapSphereInternal(Vector3 p, float r) => (p - WorldCenter).magnitude <= r + WorldRadius;
    }

    // Tested by its bounds.
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // 0 = X, 1 = Y, 2 = Z.
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                Vector3 ext = Vector3.one * radius;
                ext[Mathf.Clamp(direction, 0, 2)] = Math.Max(height * 0.5f, radius);
                return ComponentsGeometry.TransformBounds(transform.localToWorldMatrix, new Bounds(center, ext * 2f));
            }
        }
    }

    // Rays test the mesh's triangles in world space (front faces only); overlaps use the world bounds.
    // Without an assigned mesh it takes the MeshFilter's sharedMesh of its GameObject, as Unity does when added.
    public class MeshCollider : Collider
    {
        Mesh m_Mesh;
        bool m_MeshAssigned;

        public Mesh sharedMesh
        {
            get
            {
                // Unity copies the MeshFilter's mesh once, when the collider is added. Here the
                // lookup runs at every read until a mesh is assigned or found, so a MeshFilter
                // mesh set later is still picked up.
                if (!m_MeshAssigned && m_Mesh == null)
                {
                    MeshFilter mf = gameObject != null ? GetComponent<MeshFilter>() : null;
                    m_Mesh = mf != null ? mf.sharedMesh : null;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_MeshAssigned = true;
            }
        }

        public override Bounds bounds
        {
            get
            {
                Mesh mesh = sharedMesh;
                if (mesh == null || mesh.vertexCount == 0)
                {
                    return base.bounds;
                }
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3[] v = mesh.VerticesRef;
                var b = new Bounds(m.MultiplyPoint3x4(v[0]), Vector3.zero);
                for (int i = 1; i < v.Length; i++)
                {
                    b.Encapsulate(m.MultiplyPoint3x4(v[i]));
                }
                return b;
            }
        }

        internal override bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Mesh mesh = sharedMesh;
            if (mesh == null)
            {
                return false;
            }
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3[] lv = mesh.VerticesRef;
            int[] tris = mesh.TrianglesRef;
            Vector2[] uv = mesh.UvRef;
            var wv = new Vector3[lv.Length];
            for (int i = 0; i < lv.Length; i++)
            {
                wv[i] = m.MultiplyPoint3x4(lv[i]);
            }
            bool found = false;
            float best = maxDistance;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 v0 = wv[tris[i]], v1 = wv[tris[i + 1]], v2 = wv[tris[i + 2]];
                if (!ComponentsGeometry.RayTriangle(ray.origin, ray.direction, v0, v1, v2, out float t, out float u, out float v) || t > best)
                {
                    continue;
                }
                best = t;
                found = true;
                var bary = new Vector3(1f - u - v, u, v);
                Vector2 tc = uv.Length == lv.Length ? uv[tris[i]] * bary.x + uv[tris[i + 1]] * bary.y + uv[tris[i + 2]] * bary.z : Vector2.zero;
                hit = new RaycastHit
                {
                    point = ray.GetPoint(t), normal = Vector3.Cross(v1 - v0, v2 - v0).normalized, distance = t,
                    barycentricCoordinate = bary, triangleIndex = i / 3, textureCoord = tc
                };
            }
            return found;
        }
    }
}

// Stand-in for the Unity engine's Physics queries (UnityEngine): plain ray and overlap tests against enabled colliders, no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every query walks Candidates, which scans all scene colliders and keeps the enabled, active
    /// ones whose layer is in the mask, dropping triggers only for Ignore. QueryTriggerInteraction
    /// has no Collide value, and UseGlobal always includes triggers, whereas Unity follows
    /// Physics.queriesHitTriggers for it. Raycast keeps the nearest hit from each collider's own
    /// test, and ComponentsGeometry supplies the box, triangle and bounds math. RaycastAll, the
    /// shape casts and any simulation are absent.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        // Triangle number of a MeshCollider hit (first index at triangles[3 * triangleIndex]); -1 for other colliders.
        public int triangleIndex { get; internal set; }
        // The hit mesh's uv interpolated with barycentricCoordinate; zero when the mesh has no uv.
        public Vector2 textureCoord { get; internal set; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        // Nearest hit over all candidate colliders; rays starting inside a box or sphere do not hit it.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            bool found = false;
            if (ray.direction == Vector3.zero)
            {
                return false;
            }
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if (c.RaycastInternal(ray, maxDistance, out RaycastHit h) && (!found || h.distance < hitInfo.distance))
                {
                    h.m_Collider = c;
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if (c.OverlapSphereInternal(position, radius))
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        // The oriented query box is tested by its world axis-aligned bounds against each collider's bounds.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            if (orientation.x == 0f && orientation.y == 0f && orientation.z == 0f && orientation.w == 0f)
            {
                orientation = Quaternion.identity;
            }
            Bounds box = ComponentsGeometry.TransformBounds(Matrix4x4.TRS(center, orientation, Vector3.one), new Bounds(Vector3.zero, halfExtents * 2f));
            var result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if (c.bounds.Intersects(box))
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c != null && c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0
                    && !(c.isTrigger && q == QueryTriggerInteraction.Ignore))
                {
                    yield return c;
                }
            }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void HookReset()
        {
            // Each engine reset restores the default gravity and clears RenderTexture.active, so
            // values set in one run do not carry into the next.
            EngineLoop.Resetting += () =>
            {
                gravity = new Vector3(0f, -9.81f, 0f);
                RenderTexture.active = null;
            };
        }
    }

    // Shared geometry for the component stand-ins.
    internal static class ComponentsGeometry
    {
        // World axis-aligned box around a local box seen through m.
        internal static Bounds TransformBounds(Matrix4x4 m, Bounds local)
        {
            Vector3 c = m.MultiplyPoint3x4(local.center), e = local.extents;
            Vector3 x = m.MultiplyVector(new Vector3(e.x, 0f, 0f)), y = m.MultiplyVector(new Vector3(0f, e.y, 0f)), z = m.MultiplyVector(new Vector3(0f, 0f, e.z));
            Vector3 ext = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
            return new Bounds(c, ext * 2f);
        }

        // Slab test; false when the origin is inside. t is in units of |d|; n is the entry face's normal.
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 n)
        {
            t = 0f;
            n = Vector3.zero;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i], s = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    s = 1f;
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    n = Vector3.zero;
                    n[i] = s;
                }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax)
                {
                    return false;
                }
            }
            if (tmin < 0f)
            {
                return false;
            }
            t = tmin;
            return true;
        }

        // Moller-Trumbore against the front face only (clockwise seen from the ray, as Unity's back-face culled queries).
        internal static bool RayTriangle(Vector3 o, Vector3 d, Vector3 v0, Vector3 v1, Vector3 v2, out float t, out float u, out float v)
        {
            t = u = v = 0f;
            Vector3 e1 = v1 - v0, e2 = v2 - v0, p = Vector3.Cross(d, e2);
            float det = Vector3.Dot(e1, p);
            if (det < 1e-12f)
            {
                return false;
            }
            Vector3 s = o - v0;
            u = Vector3.Dot(s, p) / det;
            if (u < 0f || u > 1f)
            {
                return false;
            }
            Vector3 q = Vector3.Cross(s, e1);
            v = Vector3.Dot(d, q) / det;
            if (v < 0f || u + v > 1f)
            {
                return false;
            }
            t = Vector3.Dot(e2, q) / det;
            return t >= 0f;
        }
    }
}

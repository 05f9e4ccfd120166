// Stand-in for the Unity engine's Mesh and MeshFilter (UnityEngine): vertex data held in arrays, checked as Unity checks it.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Getters return copies of the private channel arrays, and setters copy in after checks and
    /// recompute bounds. VerticesRef, TrianglesRef and UvRef hand the live arrays to MeshCollider
    /// without copying. There is no normals getter, tangents or submeshes.
    /// </summary>
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Vector2[] m_Uv = new Vector2[0];
        Vector3[] m_Normals = new Vector3[0];
        Color[] m_Colors = new Color[0];

        public Mesh() { }

        internal Vector3[] VerticesRef => m_Vertices;
        internal int[] TrianglesRef => m_Triangles;
        internal Vector2[] UvRef => m_Uv;

        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get; set; }

        // A vertex array smaller than the triangles need is refused (error logged); the other channels follow the new count.
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                value = value ?? new Vector3[0];
                foreach (int t in m_Triangles)
                {
                    if (t >= value.Length)
                    {
                        Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                        return;
                    }
                }
                m_Vertices = (Vector3[])value.Clone();
                if (m_Uv.Length > 0) Array.Resize(ref m_Uv, value.Length);
                if (m_Normals.Length > 0) Array.Resize(ref m_Normals, value.Length);
                if (m_Colors.Length > 0) Array.Resize(ref m_Colors, value.Length);
                RecalculateBounds();
            }
        }

        // Indices past the vertex count are refused (error logged).
        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set
            {
                value = value ?? new int[0];
                // A length that is not a multiple of 3 is refused with the out-of-bounds message,
                // whereas Unity logs that the index count must be a multiple of 3.
                if (value.Length % 3 != 0 || Array.Exists(value, t => t < 0 || t >= m_Vertices.Length))
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                m_Triangles = (int[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => Channel(ref m_Uv, value, "uv"); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => Channel(ref m_Colors, value, "colors"); }

        void Channel<T>(ref T[] field, T[] value, string what)
        {
            value = value ?? new T[0];
            if (value.Length != 0 && value.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return;
            }
            field = (T[])value.Clone();
        }

        public void Clear(bool keepVertexLayout = true)
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            m_Uv = new Vector2[0];
            m_Normals = new Vector3[0];
            m_Colors = new Color[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = default;
                return;
            }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        // Area-weighted face normals summed per vertex.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += f;
                n[b] += f;
                n[c] += f;
            }
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = n[i].normalized;
            }
            m_Normals = n;
        }

        internal void CopyTo(Mesh target)
        {
            target.m_Vertices = (Vector3[])m_Vertices.Clone();
            target.m_Triangles = (int[])m_Triangles.Clone();
            target.m_Uv = (Vector2[])m_Uv.Clone();
            target.m_Normals = (Vector3[])m_Normals.Clone();
            target.m_Colors = (Color[])m_Colors.Clone();
            target.bounds = bounds;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}

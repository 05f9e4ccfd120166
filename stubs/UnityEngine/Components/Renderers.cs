// Stand-in for the Unity engine's renderers (UnityEngine): Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer hold materials and data; nothing is drawn.
using System.Collections.Generic;

// src only imports this namespace; it needs one type to exist.
namespace UnityEngine.Rendering
{
    internal static class RenderingNamespace
    {
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        MaterialPropertyBlock m_Block;
        [System.NonSerialized] List<Material> m_Owned;

        public bool enabled { get; set; } = true;
        public bool forceRenderingOff { get; set; }
        public int sortingOrder { get; set; }

        Material[] Slots => m_Materials ??= new Material[0];
        List<Material> Owned => m_Owned ??= new List<Material>();

        public Material sharedMaterial
        {
            get => Slots.Length > 0 ? Slots[0] : null;
            set => SetSlot0(value);
        }

        public Material[] sharedMaterials
        {
            get => (Material[])Slots.Clone();
            set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
        }

        // Reading copies a shared material into this renderer's own instance ("<name> (Instance)") once;
        // a material assigned through material/materials counts as this renderer's own and is not copied.
        public Material material
        {
            get => Slots.Length > 0 ? Instance(0) : null;
            set
            {
                SetSlot0(value);
                Owned.Add(value);
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < Slots.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])Slots.Clone();
            }
            set
            {
                sharedMaterials = value;
                Owned.AddRange(Slots);
            }
        }

        void SetSlot0(Material m)
        {
            if (Slots.Length == 0)
            {
                m_Materials = new Material[1];
            }
            m_Materials[0] = m;
        }

        Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m != null && !Owned.Contains(m))
            {
                m = new Material(m) { name = m.name + " (Instance)" };
                m_Materials[i] = m;
                Owned.Add(m);
            }
            return m;
        }

        public bool HasPropertyBlock() => m_Block != null && !m_Block.isEmpty;

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block = new MaterialPropertyBlock();
            m_Block.store.CopyFrom(properties?.store);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.store.CopyFrom(m_Block?.store);

        // World axis-aligned bounds of the local bounds.
        public Bounds bounds => ComponentsGeometry.TransformBounds(transform.localToWorldMatrix, LocalBounds());

        internal virtual Bounds LocalBounds() => default;
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : default;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        List<float> m_BlendWeights = new List<float>();

        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }

        /// <summary>
        /// Local bounds here are simply the shared mesh's stored bounds. Unity's
        /// SkinnedMeshRenderer instead keeps a separately settable localBounds, which follows the
        /// root bone.
        /// </summary>
        internal override Bounds LocalBounds() => sharedMesh != null ? sharedMesh.bounds : default;

        // No skinning: the baked mesh is a copy of sharedMesh (its data as stored, in this renderer's local space).
        public void BakeMesh(Mesh mesh, bool useScale = false)
        {
            if (sharedMesh != null)
            {
                sharedMesh.CopyTo(mesh);
            }
            else
            {
                mesh.Clear();
            }
        }

        public float GetBlendShapeWeight(int index) => m_BlendWeights != null && index >= 0 && index < m_BlendWeights.Count ? m_BlendWeights[index] : 0f;

        public void SetBlendShapeWeight(int index, float value)
        {
            m_BlendWeights ??= new List<float>();
            while (m_BlendWeights.Count <= index)
            {
                m_BlendWeights.Add(0f);
            }
            m_BlendWeights[index] = value;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        internal override Bounds LocalBounds()
        {
            if (sprite == null || sprite.pixelsPerUnit == 0f)
            {
                return default;
            }
            Rect r = sprite.rect;
            Vector2 c = (r.size * 0.5f - sprite.pivot) / sprite.pixelsPerUnit;
            return new Bounds(c, r.size / sprite.pixelsPerUnit);
        }
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> m_Positions = new List<Vector3>();

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        List<Vector3> Points => m_Positions ??= new List<Vector3>();

        public int positionCount
        {
            get => Points.Count;
            set
            {
                while (Points.Count < value) Points.Add(Vector3.zero);
                if (Points.Count > value) Points.RemoveRange(value, Points.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => Points[index] = position;
        public Vector3 GetPosition(int index) => Points[index];
    }
}

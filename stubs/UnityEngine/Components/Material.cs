// Stand-in for the Unity engine's Material, Shader and MaterialPropertyBlock (UnityEngine): named properties held in a table, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        Shader() { }

        // Any name gives a shader of that name (no shader files here).
        public static Shader Find(string name) => new Shader { name = name };
    }

    // Property table shared by Material and MaterialPropertyBlock.
    internal sealed class ShaderPropertyStore
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal T Get<T>(string name, T fallback) => values.TryGetValue(name, out object v) && v is T t ? t : fallback;

        internal void CopyFrom(ShaderPropertyStore other)
        {
            values.Clear();
            if (other != null)
            {
                foreach (var kv in other.values)
                {
                    values[kv.Key] = kv.Value;
                }
            }
        }
    }

    public class Material : Object
    {
        ShaderPropertyStore m_Store;
        HashSet<string> m_Keywords;

        ShaderPropertyStore Store => m_Store ??= new ShaderPropertyStore();
        HashSet<string> Keywords => m_Keywords ??= new HashSet<string>();

        Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            Store.CopyFrom(source.Store);
            Keywords.UnionWith(source.Keywords);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        // color is "_Color" and mainTexture "_MainTex"; a colour never set reads white (the shaders' default).
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetColor(string name, Color value) => Store.values[name] = value;
        public Color GetColor(string name) => Store.Get(name, Color.white);
        public void SetTexture(string name, Texture value) => Store.values[name] = value;
        public Texture GetTexture(string name) => Store.Get<Texture>(name, null);

        /// <summary>
        /// Keywords are only recorded in a set and never read back, so they change nothing; in
        /// Unity an enabled keyword selects which shader variant draws the material.
        /// </summary>
        public void EnableKeyword(string keyword) => Keywords.Add(keyword);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderPropertyStore store = new ShaderPropertyStore();

        public bool isEmpty => store.values.Count == 0;
        public void SetColor(string name, Color value) => store.values[name] = value;
        public Color GetColor(string name) => store.Get(name, Color.clear);
    }
}

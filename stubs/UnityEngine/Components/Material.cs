// Stand-in for the Unity engine's Material, Shader and MaterialPropertyBlock (UnityEngine): named properties held in a table, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();

        Shader() { }

        // Any name gives a shader of that name (no shader files here).
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id))
                {
                    s_Ids[name] = id = s_Names.Count;
                    s_Names.Add(name);
                }
                return id;
            }
        }

        internal static string IdToName(int id)
        {
            lock (s_Ids)
            {
                return id >= 0 && id < s_Names.Count ? s_Names[id] : "";
            }
        }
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

        public bool HasProperty(string name) => Store.values.ContainsKey(name);
        public void SetColor(string name, Color value) => Store.values[name] = value;
        public Color GetColor(string name) => Store.Get(name, Color.white);
        public void SetFloat(string name, float value) => Store.values[name] = value;
        public float GetFloat(string name) => Store.Get(name, 0f);
        public void SetInt(string name, int value) => SetFloat(name, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetTexture(string name, Texture value) => Store.values[name] = value;
        public Texture GetTexture(string name) => Store.Get<Texture>(name, null);

        public void SetColor(int nameID, Color value) => SetColor(Shader.IdToName(nameID), value);
        public Color GetColor(int nameID) => GetColor(Shader.IdToName(nameID));
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IdToName(nameID), value);
        public float GetFloat(int nameID) => GetFloat(Shader.IdToName(nameID));
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IdToName(nameID), value);
        public Texture GetTexture(int nameID) => GetTexture(Shader.IdToName(nameID));

        public void EnableKeyword(string keyword) => Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => Keywords.Contains(keyword);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderPropertyStore store = new ShaderPropertyStore();

        public bool isEmpty => store.values.Count == 0;
        public void Clear() => store.values.Clear();
        public void SetColor(string name, Color value) => store.values[name] = value;
        public Color GetColor(string name) => store.Get(name, Color.clear);
        public void SetFloat(string name, float value) => store.values[name] = value;
        public float GetFloat(string name) => store.Get(name, 0f);
        public void SetTexture(string name, Texture value) => store.values[name] = value;
        public Texture GetTexture(string name) => store.Get<Texture>(name, null);
    }
}

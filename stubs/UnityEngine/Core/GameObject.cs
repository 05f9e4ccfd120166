// Stand-in for the Unity engine's GameObject (UnityEngine): components, activation, tags, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject adding;   // read by Component's ctor
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeFlag = true;
        internal bool isAsset;                              // prefab/Resources asset: outside the scene
        /// <summary>
        /// Any int is stored here, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws a UnityException when the tag is
        /// not defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            tr = (Transform)AddRaw(typeof(Transform));
            if (!asset) EngineLoop.objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy
        {
            get
            {
                if (!activeFlag || destroyed) return false;
                Transform p = tr.par;
                return p == null ? !isAsset : p.go.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            EngineLoop.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (destroyed || type.IsAbstract) { Debug.LogError("AddComponent: cannot add " + type.Name); return null; }
            if (type == typeof(Transform)) return tr;
            if (type == typeof(RectTransform))
            {
                if (!(tr is RectTransform)) ReplaceTransform();
                return tr;
            }
            // Only m_Type0 of each RequireComponent is added here, while Unity also adds the
            // second and third types it can name.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            // A second copy of a [DisallowMultipleComponent] type is added here as well, while
            // Unity refuses it and returns null.
            Component c = AddRaw(type);
            EngineLoop.Added(c);
            return c;
        }

        // Creates and attaches a component without lifecycle (used by AddComponent and the cloner).
        internal Component AddRaw(Type type)
        {
            GameObject prev = adding;
            adding = this;
            Component c;
            try { c = (Component)Create(type); }
            finally { adding = prev; }
            c.go = this;
            Cloner.InitSerialized(c);
            components.Add(c);
            if (c is Behaviour b) EngineLoop.behaviours.Add(b);
            return c;
        }

        internal void ReplaceTransform()
        {
            Transform old = tr;
            var rt = (RectTransform)AddRaw(typeof(RectTransform));
            components.Remove(rt);
            components[0] = rt;
            tr = rt;
            rt.par = old.par;
            if (old.par != null) old.par.children[old.par.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (Transform c in rt.children) c.par = rt;
            rt.lr = old.lr;
            rt.ls = old.ls;
            rt.localPosition = old.lp;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (!c.destroyed && c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(tr, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.go.activeInHierarchy) return;
            foreach (Component c in t.go.components) if (!c.destroyed && c is T x) list.Add(x);
            foreach (Transform ch in t.children) Collect(ch, includeInactive, list);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInParent<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = tr; t != null; t = t.par)
            {
                if (!includeInactive && !t.go.activeInHierarchy) continue;
                foreach (Component c in t.go.components) if (!c.destroyed && c is T x) list.Add(x);
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) EngineLoop.CallByName(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.objects)
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/") ? PathMatches(go.tr, name) : go.name == name) return go;
            }
            return null;
        }
        static bool PathMatches(Transform t, string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            for (int i = parts.Length - 1; i >= 0; i--, t = t.par)
                if (t == null || t.name != parts[i]) return false;
            return !path.StartsWith("/") || t == null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineLoop.objects) if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => EngineLoop.objects.FindAll(go => go.activeInHierarchy && go.tag == tag).ToArray();
    }
}

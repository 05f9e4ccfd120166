// Stand-in for the Unity engine's Instantiate internals (UnityEngine): hierarchy copy with serialized-field copy and remap.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                var copy = (Object)Object.Create(original.GetType());
                copy.CopyFrom(original, o => o);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            EngineLoop.suspend++;
            try
            {
                root = Build(src, null, map);
                root.name = src.name + "(Clone)";
                Func<Object, Object> remap = o => (object)o != null && map.TryGetValue(o, out Object n) ? n : o;
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) pair.Value.CopyFrom(c, remap);
                Transform t = root.tr, s = src.tr;
                if (parent != null)
                {
                    t.par = parent;
                    parent.children.Add(t);
                }
                if (hasPose) { t.position = pos; t.rotation = rot; }
                else if (worldStays)
                {
                    t.rotation = s.rotation;
                    t.position = s.position;
                    Vector3 ws = s.lossyScale, ps = parent == null ? Vector3.one : parent.lossyScale;
                    t.localScale = new Vector3(ws.x / (ps.x == 0 ? 1 : ps.x), ws.y / (ps.y == 0 ? 1 : ps.y), ws.z / (ps.z == 0 ? 1 : ps.z));
                }
            }
            finally { EngineLoop.suspend--; }
            EngineLoop.RefreshTree(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            if (src.tr is RectTransform) go.ReplaceTransform();
            go.layer = src.layer;
            go.tag = src.tag;
            go.activeFlag = src.activeFlag;
            go.tr.CopyLocal(src.tr);
            map[src] = go;
            map[src.tr] = go.tr;
            if (parent != null) { go.tr.par = parent; parent.children.Add(go.tr); }
            foreach (Component c in src.components)
                if (!(c is Transform) && !c.destroyed) map[c] = go.AddRaw(c.GetType());
            foreach (Transform ch in src.tr.children)
                if (!ch.go.destroyed) Build(ch.go, go.tr, map);
            return go;
        }

        // ---- field copy ----
        // Game types copy what Unity serializes: public or [SerializeField] fields, not static, readonly or
        // [NonSerialized], of serializable types. Stand-in types (this assembly) copy all their instance fields.
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> coreBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(object)
        };

        static bool Marked(Type t) => t.IsDefined(typeof(SerializableAttribute), false);
        static bool IsStub(Type t) => t.Assembly == typeof(Object).Assembly;

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !coreBases.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!IsStub(t) && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serializable(f.FieldType))) continue;
                    list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
                return Array.TrueForAll(t.GetGenericArguments(), Serializable);
            return t.IsClass && !t.IsAbstract && (Marked(t) || IsStub(t));
        }

        internal static void CopyFields(object src, object dst, Func<Object, Object> remap) => CopyFields(src, dst, remap, 0);

        static void CopyFields(object src, object dst, Func<Object, Object> remap, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), remap, depth));
        }

        static object CopyValue(object v, Func<Object, Object> remap, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return remap(o);
            if (v is Delegate || depth > 10) return null;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), remap, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) copy.Add(CopyValue(x, remap, depth + 1));
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) copy[CopyValue(e.Key, remap, depth + 1)] = CopyValue(e.Value, remap, depth + 1);
                return copy;
            }
            if (!Marked(t) && !IsStub(t)) return v;    // a stand-in's reference to a plain object: shared
            object obj = Object.Create(t);
            CopyFields(v, obj, remap, depth + 1);
            return obj;
        }
    }
}

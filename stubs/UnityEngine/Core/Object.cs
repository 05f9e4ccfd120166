// Stand-in for the Unity engine's Object (UnityEngine): identity, destroyed-equals-null, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objName = "";

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() => objName;
        internal virtual void SetName(string value) { objName = value; }

        // Clone hook: fills this fresh object (same runtime type, made by its parameterless ctor) from source.
        // remap maps an object inside the cloned hierarchy to its copy (others map to themselves).
        // Overrides for non-field state call base.CopyFrom first.
        internal virtual void CopyFrom(Object source, Func<Object, Object> remap) { Cloner.CopyFields(source, this, remap); }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) EngineLoop.ScheduleDestroy(obj, t); }
        /// <summary>
        /// allowDestroyingAssets is ignored here, while Unity refuses to destroy an asset and logs
        /// an error unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }
        /// <summary>
        /// The body is empty, unlike Unity, which keeps the target's root object alive when a new
        /// scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Clone(original, parent, worldPositionStays, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, false, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Cloner.Clone(original, parent, false, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (Object o in FindAll(type, includeInactive)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (Object o in FindAll(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }

        static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject go in EngineLoop.objects.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Makes an object of the type the way AddComponent, Instantiate and Resources do: parameterless ctor, else blank.
        internal static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}

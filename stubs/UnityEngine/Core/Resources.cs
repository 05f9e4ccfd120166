// Stand-in for the Unity engine's Resources (UnityEngine): blank placeholders named after the path (no art here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(GameObject));
        // A GameObject (or component) placeholder is a prefab asset: Instantiate gives live copies.
        public static Object Load(string path, Type type)
        {
            if (type == typeof(Object)) type = typeof(GameObject);
            if (cache.TryGetValue((path, type), out Object o) && o) return o;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name, true);
                o = type == typeof(GameObject) ? go : (Object)go.AddComponent(type);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
            else o = (Object)Object.Create(type);
            o.name = name;
            return cache[(path, type)] = o;
        }
    }
}

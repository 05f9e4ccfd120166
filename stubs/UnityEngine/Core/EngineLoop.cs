// Stand-in for the Unity engine's player loop (stand-in only): frames, lifecycle messages, invokes, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal const double FrameTime = 1.0 / 60.0;
        internal const double Epsilon = 1e-7;

        internal static readonly List<GameObject> objects = new List<GameObject>();      // scene objects, creation order
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        internal static int suspend;   // > 0 while the cloner builds objects: no lifecycle

        // Exceptions thrown by messages, coroutines and invokes (logged and swallowed, as Unity does).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // Raised after LateUpdate each frame with (scaled delta, unscaled delta).
        internal static event Action<float, float> TweenStep;
        // Raised by Reset() before the scene is emptied.
        internal static event Action Resetting;

        public static void Step()
        {
            Time.Advance();
            StartPending();
            if (Time.fixedDeltaTime > 0f)
                while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + Epsilon)
                {
                    Time.fixedNow += Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try { Broadcast(Msg.FixedUpdate); }
                    finally { Time.inFixed = false; }
                }
            StartPending();
            Broadcast(Msg.Update);
            foreach (Coroutine co in coroutines.ToArray()) if (co.Ready()) co.Advance();
            RunInvokes();
            Broadcast(Msg.LateUpdate);
            try { TweenStep?.Invoke(Time.deltaTime, Time.unscaledDeltaTime); }
            catch (Exception e) { Report(e); }
            Input.EndFrame();
            RunDestroys();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        // Empties the scene (no OnDisable/OnDestroy), time back to zero, PlayerPrefs and host-set input cleared.
        public static void Reset()
        {
            Resetting?.Invoke();
            coroutines.Clear();
            invokes.Clear();
            foreach (GameObject go in objects) Gone(go);
            foreach (Behaviour b in behaviours) { b.destroyed = true; if (b.go != null) b.go.destroyed = true; }
            objects.Clear();
            behaviours.Clear();
            destroys.Clear();
            Exceptions.Clear();
            Time.ResetClock();
            PlayerPrefs.ResetStore();
            Input.ResetState();
            // Screen size goes back to a fixed 1080 by 1920 here. Unity reports the actual display
            // or window size.
            Screen.width = 1080;
            Screen.height = 1920;
            Application.ResetState();
            SceneManager.ResetState();
            Resources.cache.Clear();
        }

        // Turns a host-built object into a prefab asset: out of the scene, no lifecycle, Instantiate gives live clones.
        public static GameObject MakePrefab(GameObject go)
        {
            go.transform.SetParent(null, true);
            foreach (GameObject g in Tree(go)) objects.Remove(g);
            go.isAsset = true;
            RefreshTree(go);
            return go;
        }

        // ---- lifecycle ----
        enum Msg { Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy }
        static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, bool oneArg)
        {
            if (methods.TryGetValue((type, name, oneArg), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length == (oneArg ? 1 : 0) && !m.ContainsGenericParameters) { found = m; break; }
            return methods[(type, name, oneArg)] = found;
        }

        static object Send(Object target, Msg msg)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue(type, out MethodInfo[] ms))
            {
                ms = new MethodInfo[8];
                for (int i = 0; i < 8; i++) ms[i] = FindMethod(type, ((Msg)i).ToString(), false);
                messages[type] = ms;
            }
            MethodInfo m = ms[(int)msg];
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Report(e); return null; }
        }

        // ScriptableObject.CreateInstance sends Awake and OnEnable.
        internal static void AwakeAsset(Object o) { Send(o, Msg.Awake); Send(o, Msg.OnEnable); }

        internal static void CallByName(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, value != null) ?? (value != null ? FindMethod(mb.GetType(), name, false) : null);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
            try { m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new[] { value } : null, null); }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static void Broadcast(Msg msg)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.on && b.started && !b.destroyed) Send(b, msg);
        }

        static void StartPending()
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started || !b.on || b.destroyed) continue;
                b.started = true;
                if (Send(b, Msg.Start) is IEnumerator r && b is MonoBehaviour mb) mb.StartCoroutine(r);
            }
        }

        internal static void Added(Component c)
        {
            if (c is Behaviour b) UpdateState(b);
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable in line with its object's activity and enabled flag.
        internal static void UpdateState(Behaviour b)
        {
            if (suspend > 0 || b.destroyed || b.go == null) return;
            bool active = b.go.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Send(b, Msg.Awake);
                if (b.destroyed) return;
                active = b.go.activeInHierarchy;
            }
            bool should = active && b.m_Enabled;
            if (should && !b.on) { b.on = true; Send(b, Msg.OnEnable); }
            else if (!should && b.on) { b.on = false; Send(b, Msg.OnDisable); }
            if (!b.go.activeInHierarchy && b is MonoBehaviour mb) StopCoroutines(mb, co => true);
        }

        internal static void RefreshTree(GameObject root)
        {
            if (suspend > 0) return;
            foreach (GameObject g in Tree(root))
                foreach (Component c in g.components.ToArray())
                    if (c is Behaviour b) UpdateState(b);
        }

        internal static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject>();
            void Walk(Transform t) { list.Add(t.go); foreach (Transform ch in t.children) Walk(ch); }
            Walk(root.tr);
            return list;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.owner == owner && match(co)) co.Stop();
        }

        // ---- invokes ----
        internal sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time)
            => invokes.Add(new InvokeEntry { owner = mb, method = method, due = Time.now + time });

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e)) continue;
                if (e.owner.destroyed) { invokes.Remove(e); continue; }
                if (Time.now < e.due - Epsilon) continue;
                invokes.Remove(e);
                CallByName(e.owner, e.method, null);
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object o, float t) => destroys.Add(new KeyValuePair<Object, double>(o, Time.now + Math.Max(0f, t)));

        static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
            {
                if (d.Value > Time.now + Epsilon) continue;
                destroys.Remove(d);
                if (!d.Key.destroyed) DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                List<GameObject> tree = Tree(go);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b && b.on) { b.on = false; Send(b, Msg.OnDisable); }
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b && b.awoken && !b.destroyed) Send(b, Msg.OnDestroy);
                foreach (GameObject g in tree) { Gone(g); objects.Remove(g); }
                go.tr.par?.children.Remove(go.tr);
                go.tr.par = null;
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component comp)
            {
                if (comp is Behaviour b)
                {
                    if (b.on) { b.on = false; Send(b, Msg.OnDisable); }
                    if (b.awoken) Send(b, Msg.OnDestroy);
                }
                Gone(comp);
                comp.go.components.Remove(comp);
            }
            else o.destroyed = true;
        }

        static void Gone(Object o)
        {
            if (o is GameObject g)
            {
                foreach (Component c in g.components) Gone(c);
                g.destroyed = true;
                return;
            }
            o.destroyed = true;
            if (o is Behaviour b)
            {
                behaviours.Remove(b);
                if (b is MonoBehaviour mb)
                {
                    StopCoroutines(mb, co => true);
                    invokes.RemoveAll(i => i.owner == mb);
                }
            }
        }
    }
}

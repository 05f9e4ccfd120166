// Stand-in for the Unity engine's Component and Behaviour (UnityEngine): owner object, lookups, enabled.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public Component() { go = GameObject.adding; }

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag { get { return go.tag; } set { go.tag = value; } }
        internal override string GetName() => go != null ? go.name : base.GetName();
        internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }
        /// <summary>
        /// Any string compares here, with no error. Unity reports an error when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public bool CompareTag(string tag) => go.tag == tag;

        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal bool awoken, on, started;   // Awake done, OnEnable done (no OnDisable since), Start done

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineLoop.UpdateState(this);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;

        internal override void CopyFrom(Object source, Func<Object, Object> remap)
        {
            base.CopyFrom(source, remap);
            m_Enabled = ((Behaviour)source).m_Enabled;
        }
    }
}

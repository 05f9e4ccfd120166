// Stand-in for the Unity engine's Animator, AnimatorStateInfo and AnimationClip (UnityEngine): holds the state played and the parameters, animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public AnimationClip() { }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal string m_Tag;

        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }

        public bool IsName(string name) => name == m_Name || name == "Base Layer." + m_Name;
        public bool IsTag(string tag) => tag == m_Tag;
    }

    // The current state is the last one played ("" before any Play and after Rebind). Its normalizedTime
    // advances with game time (Time.time) times speed while the animator is active and enabled, every state
    // lasting 1 s. A state's tag is its name unless the host sets one (SetStateTag). Parameters hold what
    // they are set to; triggers stay set.
    public class Animator : Behaviour
    {
        Dictionary<string, object> m_Params;
        Dictionary<string, string> m_Tags;
        string m_State = "";
        float m_Time;
        float m_Clock;

        float m_Speed = 1f;

        Dictionary<string, object> Params => m_Params ??= new Dictionary<string, object>();

        public float speed
        {
            get => m_Speed;
            set
            {
                Advance();
                m_Speed = value;
            }
        }

        // normalizedTime -infinity keeps a state already playing, else starts it from 0.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Advance();
            stateName = stateName ?? "";
            if (stateName == m_State && float.IsNegativeInfinity(normalizedTime))
            {
                return;
            }
            m_State = stateName;
            m_Time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * StateLength(stateName);
        }

        public void SetTrigger(string name) => Params[name] = true;
        public void SetBool(string name, bool value) => Params[name] = value;
        public bool GetBool(string name) => Params.TryGetValue(name, out object v) && v is bool b && b;
        public void SetInteger(string name, int value) => Params[name] = value;
        public int GetInteger(string name) => Params.TryGetValue(name, out object v) && v is int i ? i : 0;

        // Stand-in only: whether SetTrigger was called for name and not reset since.
        public bool IsTriggerSet(string name) => GetBool(name);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            float length = StateLength(m_State);
            string tag = m_Tags != null && m_Tags.TryGetValue(m_State, out string t) ? t : m_State;
            return new AnimatorStateInfo { m_Name = m_State, m_Tag = tag, length = length, speed = m_Speed, normalizedTime = length > 0f ? m_Time / length : 0f };
        }

        // Back to no state and no parameters.
        public void Rebind()
        {
            m_Params = null;
            m_State = "";
            m_Time = 0f;
            m_Clock = Time.time;
        }

        // Evaluates deltaTime seconds at once (times speed).
        public void Update(float deltaTime)
        {
            Advance();
            m_Time += deltaTime * m_Speed;
        }

        // Stand-in only: the tag a state reports (the controller asset is not here).
        public void SetStateTag(string stateName, string tag) => (m_Tags ??= new Dictionary<string, string>())[stateName] = tag;

        float StateLength(string state) => 1f;

        void Advance()
        {
            float now = Time.time;
            if (isActiveAndEnabled)
            {
                m_Time += (now - m_Clock) * m_Speed;
            }
            m_Clock = now;
        }
    }
}

// Stand-in for the Unity engine's PlayableGraph (UnityEngine.Playables) and AnimationClipPlayable (UnityEngine.Animations): a handle that remembers whether it is valid and playing, and the clips given to it.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        sealed class State
        {
            internal string name;
            internal bool valid = true;
            internal bool playing;
            internal readonly List<AnimationClip> clips = new List<AnimationClip>();
        }

        State m_State;

        public static PlayableGraph Create() => Create(null);
        public static PlayableGraph Create(string name) => new PlayableGraph { m_State = new State { name = name } };

        public bool IsValid() => m_State != null && m_State.valid;
        public bool IsPlaying() => IsValid() && m_State.playing;
        public string GetEditorName() => m_State?.name;

        // Stand-in only: the clips given to AnimationClipPlayable.Create on this graph, in order.
        public List<AnimationClip> Clips => m_State?.clips;

        public void Play()
        {
            if (IsValid()) m_State.playing = true;
        }

        public void Stop()
        {
            if (IsValid()) m_State.playing = false;
        }

        public void Destroy()
        {
            if (m_State != null) m_State.valid = m_State.playing = false;
        }
    }
}

namespace UnityEngine.Animations
{
    public struct AnimationClipPlayable
    {
        public static AnimationClipPlayable Create(Playables.PlayableGraph graph, AnimationClip clip)
        {
            graph.Clips?.Add(clip);
            return new AnimationClipPlayable();
        }
    }
}

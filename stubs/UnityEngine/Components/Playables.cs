// Stand-in for the Unity engine's PlayableGraph (UnityEngine.Playables) and AnimationClipPlayable (UnityEngine.Animations): a handle that remembers whether it is valid and playing, and the clips given to it.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        sealed class State
        {
            internal bool playing, destroyed;
            internal readonly List<AnimationClip> clips = new List<AnimationClip>();
        }

        State m_State;

        public static PlayableGraph Create() => Create(null);
        public static PlayableGraph Create(string name) => new PlayableGraph { m_State = new State() };

        public bool IsValid() => m_State != null && !m_State.destroyed;
        public bool IsPlaying() => IsValid() && m_State.playing;

        // Stand-in only: the clips given to AnimationClipPlayable.Create on this graph, in order.
        public List<AnimationClip> Clips => m_State?.clips;

        public void Play()
        {
            if (IsValid()) m_State.playing = true;
        }

        // Like the engine's handle: every copy of the graph is invalid afterwards.
        public void Destroy()
        {
            if (IsValid()) m_State.destroyed = true;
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

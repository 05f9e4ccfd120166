// Stand-in for the Unity engine's ParticleSystem (UnityEngine): holds its play state and a particle count, simulates nothing.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    // isPlaying reflects Play/Stop calls only (no playOnAwake, no duration); Emit adds to particleCount,
    // StopEmittingAndClear empties it. withChildren reaches the systems below in the hierarchy.
    public sealed class ParticleSystem : Component
    {
        bool m_Playing;

        public int particleCount { get; private set; }
        public bool isPlaying => m_Playing;

        public void Play(bool withChildren = true) => Each(withChildren, p => p.m_Playing = true);

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
            => Each(withChildren, p =>
            {
                p.m_Playing = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    p.particleCount = 0;
                }
            });

        public void Emit(int count) => particleCount += System.Math.Max(0, count);

        void Each(bool withChildren, System.Action<ParticleSystem> action)
        {
            if (!withChildren)
            {
                action(this);
                return;
            }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                action(p);
            }
        }
    }
}

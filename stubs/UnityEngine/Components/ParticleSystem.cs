// Stand-in for the Unity engine's ParticleSystem (UnityEngine): holds its play state and a particle count, simulates nothing.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    // isPlaying reflects Play/Stop/Pause calls only (no playOnAwake, no duration); Emit adds to particleCount,
    // Clear and StopEmittingAndClear empty it. withChildren reaches the systems below in the hierarchy.
    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;

        public int particleCount { get; private set; }
        public bool isPlaying => m_Playing;
        public bool isPaused => m_Paused;
        public bool isStopped => !m_Playing && !m_Paused;

        public void Play(bool withChildren = true) => Each(withChildren, p => { p.m_Playing = true; p.m_Paused = false; });

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
            => Each(withChildren, p =>
            {
                p.m_Playing = p.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    p.particleCount = 0;
                }
            });

        public void Pause(bool withChildren = true) => Each(withChildren, p => { p.m_Paused = p.m_Playing || p.m_Paused; p.m_Playing = false; });

        public void Clear(bool withChildren = true) => Each(withChildren, p => p.particleCount = 0);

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

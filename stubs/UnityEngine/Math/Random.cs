// Stand-in for the Unity engine's Random (UnityEngine): one System.Random, seed fixed until InitState.
namespace UnityEngine
{
    public static class Random
    {
        // Unity seeds from the clock; this stand-in starts from a fixed seed so runs repeat,
        // and EngineLoop.Reset() goes back to it.
        public const int DefaultSeed = 0;
        static System.Random rng = new System.Random(DefaultSeed);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineLoop.Resetting += () => InitState(DefaultSeed);
        }

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // 0..1, both ends included.
        public static float value => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        // min..max inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // min..max-1; min when they are equal; when max < min, max+1..min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return (int)(minInclusive + (long)(rng.NextDouble() * ((long)maxExclusive - minInclusive)));
            }
            if (minInclusive > maxExclusive)
            {
                return (int)(minInclusive - (long)(rng.NextDouble() * ((long)minInclusive - maxExclusive)));
            }
            return minInclusive;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = insideUnitSphere;
                    if (v.sqrMagnitude > 1e-4f)
                    {
                        return v.normalized;
                    }
                }
            }
        }
    }
}

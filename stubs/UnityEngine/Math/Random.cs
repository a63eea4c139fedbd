// Stand-in for UnityEngine.Random (plain C#, no Unity).
namespace UnityEngine
{
    // Its own generator: a System.Random made anew by InitState (randomly seeded until then).
    public static class Random
    {
        static System.Random s_Generator = new System.Random();

        public static void InitState(int seed) { s_Generator = new System.Random(seed); }

        // Uniform in [0, 1], both ends inclusive.
        public static float value => s_Generator.Next(0, (1 << 24) + 1) / 16777216f;

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return t == 1f ? maxInclusive : minInclusive + (maxInclusive - minInclusive) * t;
        }

        // min inclusive, max exclusive; when min > max the range runs downwards (max, min]; min == max gives min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)(minInclusive + s_Generator.NextInt64(0, (long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive) return (int)(minInclusive - s_Generator.NextInt64(0, (long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}

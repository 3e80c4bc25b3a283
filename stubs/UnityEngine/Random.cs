// Stand-in for the Unity engine (UnityEngine.Random): the engine's seeded random source (int Range excludes max, float Range includes it).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float value { get { return (float)rng.NextDouble(); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static int Range(int min, int max)
        {
            if (min < max) return rng.Next(min, max);
            if (min > max) return min - rng.Next(0, min - max);
            return min;
        }
    }
}

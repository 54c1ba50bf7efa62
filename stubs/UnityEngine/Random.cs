// Stand-in for Unity's Random (the engine is not rebuilt): a seedable generator with Unity's ranges.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();
        static int s_Seed;

        public static void InitState(int seed) { s_Seed = seed; s_Rng = new System.Random(seed); }
        [Obsolete] public static int seed { get => s_Seed; set => InitState(value); }
        internal static void Reset() { s_Seed = Environment.TickCount; s_Rng = new System.Random(s_Seed); }

        // Float ranges include max; int ranges exclude it (Unity's rule).
        public static float Range(float min, float max) => min + (float)s_Rng.NextDouble() * (max - min);
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return s_Rng.Next(min, max);
            return max + 1 + s_Rng.Next(0, min - max);
        }
        /// <summary>
        /// Because NextDouble stays below 1, this value and the float Range never reach their upper
        /// end, while Unity's Random.value and float Range can return it.
        /// </summary>
        public static float value => (float)s_Rng.NextDouble();
        public static Vector3 insideUnitSphere
        {
            get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
        public static Vector3 onUnitSphere { get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-6f); return v.normalized; } }
        public static Vector2 insideUnitCircle
        {
            get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
        public static Quaternion rotationUniform => rotation;
        public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
        public static Color ColorHSV(float hueMin, float hueMax) => Color.HSVToRGB(Range(hueMin, hueMax), value, value);
    }
}

// Part of the Unity engine stand-in: the engine's random numbers; the same seed gives the same sequence.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int currentSeed;
        static uint s0, s1, s2, s3;

        static Random() => InitState(Environment.TickCount);

        public static int seed
        {
            get => currentSeed;
            set => InitState(value);
        }

        public static void InitState(int seed)
        {
            currentSeed = seed;
            // Spread the seed over the xorshift128 state with a linear congruential step.
            uint s = (uint)seed;
            s0 = s = s * 1812433253u + 1;
            s1 = s = s * 1812433253u + 1;
            s2 = s = s * 1812433253u + 1;
            s3 = s * 1812433253u + 1;
            if ((s0 | s1 | s2 | s3) == 0)
                s0 = 1;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // In [0, 1], both ends included.
        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;

        public static float Range(float min, float max) => min + (max - min) * value;

        // min included, max excluded; min when they are equal.
        public static int Range(int min, int max)
        {
            if (max <= min)
                return min;
            return (int)(min + (long)(Next() % (uint)((long)max - min)));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }
    }
}

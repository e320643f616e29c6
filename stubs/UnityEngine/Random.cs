// Stand-in for UnityEngine.Random: one global xorshift128 generator whose State can be saved and restored.
// It starts from the same seed in every process, so the same save and the same typed commands replay the same run.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] internal int s0, s1, s2, s3;
        }

        static State s;

        static Random() => InitState(0);

        public static State state { get => s; set => s = value; }

        public static void InitState(int seed)
        {
            uint x = (uint)seed;
            s.s0 = (int)x;
            s.s1 = (int)(x = 1812433253u * (x ^ (x >> 30)) + 1);
            s.s2 = (int)(x = 1812433253u * (x ^ (x >> 30)) + 2);
            s.s3 = (int)(1812433253u * (x ^ (x >> 30)) + 3);
        }

        static uint Next()
        {
            uint t = (uint)s.s0;
            t ^= t << 11;
            t ^= t >> 8;
            uint w = (uint)s.s3;
            s.s0 = s.s1;
            s.s1 = s.s2;
            s.s2 = (int)w;
            w = w ^ (w >> 19) ^ t;
            s.s3 = (int)w;
            return w;
        }

        /// <summary>In [0, 1], both ends included.</summary>
        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;

        /// <summary>In [min, max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>In [min, max): max is excluded (when max &lt; min, in (max, min]).</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = Math.Abs((long)max - min);
            long r = (long)(Next() % (ulong)span);
            return (int)(min < max ? min + r : min - r);
        }
    }
}

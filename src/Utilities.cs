/*
 * Small static helpers: conversion between a single-bit flag and a one-based index, a non-negative
 * modulo, a repeated-roll probability, a one-slot save and restore of Unity's random state, and
 * bool/int conversion.
 */
using DG.Tweening;
using UnityEngine;
using static UnityEngine.Mathf;
using Random = UnityEngine.Random;

namespace Mivitec {
    public static class Utilities
    {
        readonly static int[] positions = {
            32, 0, 1, 26, 2, 23, 27, 0, 3, 16, 24, 30, 28, 11, 0, 13, 4, 7, 17, 0, 25, 22, 31, 15, 29, 10, 12, 6, 0, 21, 14, 9, 5, 20, 8, 19, 18
        };

        /// <summary>
        /// Only the lowest set bit counts. -f &amp; f isolates that bit, its remainder mod 37 picks
        /// the table entry, and adding 1 makes the result one-based, so flags 6 and 2 give the same
        /// index.
        /// </summary>
        public static int FlagToIndex(int flag)
        {
            if (flag == 0) {
                return 0;
            }

            uint f = (uint)flag;
            return Utilities.positions[(-(long)f & (long)f) % 37] + 1;
        }

        /// <summary>
        /// Zero and negative indices are returned as they are; index 3 gives 1 &lt;&lt; 2 = 4.
        /// </summary>
        public static int IndexToFlag(int index)
        {
            if (index > 0) {
                index = 1 << (index - 1);
            }
            return index;
        }

        /// <summary>
        /// For positive b the result lies in 0..b-1: (-1).Mod(3) gives -1 % 3 = -1, which is then
        /// raised by 3 to 2.
        /// </summary>
        public static int Mod(this int a, int b)
        {
            int num = a % b;
            if (num < 0) {
                num += b;
            }
            return num;
        }

        /// <summary>
        /// Gives the chance of at least one success over independent rolls; rate 0.5 over 2 rolls
        /// gives 1 - 0.25 = 0.75.
        /// </summary>
        public static float GetProbability(this float rate, int rolls)
        {
            return 1.0f - Mathf.Pow(1.0f - rate, rolls);
        }

        /// <summary>
        /// Holds only one saved state, so each PushRandomState must be matched by PopRandomState
        /// before the next push.
        /// </summary>
        static Random.State randomState;
        public static void PushRandomState(int seed)
        {
            randomState = Random.state;  // store previous state
            Random.InitState(seed);
        }

        public static void PopRandomState()
        {
            Random.state = randomState;
        }

        #region Bool
        public static int Int(this bool b) { return (b) ? 1 : 0; }
        public static bool Bool(this int i) { return i != 0 ? true : false; }
        #endregion
    }
}

/*
 * A ScriptableSingleton asset holding shared settings: a sequence length cap, hand size, and
 * fatigue days, checked by a linear scan.
 */
using UnityEngine;

namespace Mivitec
{
    public class GlobalData : ScriptableSingleton<GlobalData>
    {
        public const int kMaxSequenceLength = 5;

        public int[] fatigueDays;

        public int playerHandSize = 5;

        public bool IsFatigueDay(int day)
        {
            for(var i=0; i<fatigueDays.Length; ++i)
            {
                if (fatigueDays[i] == day) return true;
            }
            return false;
        }
    }
}

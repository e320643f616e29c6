using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

namespace Mivitec
{
    /// <summary>
    /// The random helpers draw from UnityEngine.Random, so a seeded state (see
    /// SaveManager.ImportantRandomStart) replays them the same way.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Returns default for an empty source.
        /// </summary>
        public static T RandomElement<T>(this IEnumerable<T> source)
        {
            var list = source as IList<T> ?? source.ToList();
            return list.Count == 0 ? default : list[Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Fisher-Yates: one draw per element, from the last down.
        /// </summary>
        public static void ShuffleInPlace<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        /// <summary>
        /// Removes the first match only.
        /// </summary>
        public static void RemoveElementWhere<T>(this List<T> list, Predicate<T> match)
        {
            var i = list.FindIndex(match);
            if (i >= 0) list.RemoveAt(i);
        }

        /// <summary>
        /// The index a card played at the end of the sequence takes.
        /// </summary>
        public static int Next<T>(this List<T> list) => list.Count;

        /// <summary>
        /// list[i], or default when i is out of range.
        /// </summary>
        public static T GetChecked<T>(this List<T> list, int i) => i >= 0 && i < list.Count ? list[i] : default;
    }
}

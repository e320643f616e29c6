using System.Collections.Generic;
using System.Linq;

namespace Mivitec
{
    /// <summary>
    /// Symbol and effect helpers. IDs are the lower-case enum names, which are also the sprite
    /// names in the TextMeshPro sprite asset.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Each symbol set in t on its own, lowest first; None yields nothing.
        /// </summary>
        public static IEnumerable<ConnectorType> GetIterator(this ConnectorType t)
        {
            for (int bit = 1; bit <= (int)t; bit <<= 1)
            {
                if (((int)t & bit) != 0) yield return (ConnectorType)bit;
            }
        }

        public static string GetID(this ConnectorType t) => t.ToString().ToLowerInvariant();

        public static string GetID(this EffectType e) => e.ToString().ToLowerInvariant();

        /// <summary>
        /// One sprite tag per symbol, e.g. Circle | Square gives
        /// &lt;sprite name="circle"&gt;&lt;sprite name="square"&gt;.
        /// </summary>
        public static string GetSymbolString(this ConnectorType t) =>
            string.Concat(t.GetIterator().Select(c => $"<sprite name=\"{c.GetID()}\">"));
    }
}

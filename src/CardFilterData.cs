/*
 * Serializable wrapper holding a list of filter flags, used as entries in deck-building lists.
 */
using System.Collections.Generic;

namespace Mivitec
{
    [System.Serializable]
    public class CardFilterData
    {
        public List<FilterFlags> flags;
    }
}

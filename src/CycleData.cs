using System.Collections.Generic;

namespace Mivitec
{
    [System.Serializable]
    public class CycleData
    {
        static MasterCycleData masterCycleData;
        /// <summary>
        /// Index matches rank, so the list order is significant.
        /// </summary>
        public List<CardFilterData> deckBuildData; // one list entry per rank, or empty for none
    }
}

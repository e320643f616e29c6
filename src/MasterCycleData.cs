/*
 * Singleton asset holding the list of per-cycle data entries.
 */
using System.Collections.Generic;

namespace Mivitec
{
    public class MasterCycleData : ScriptableSingleton<MasterCycleData>
    {
        public List<CycleData> data;
    }
}

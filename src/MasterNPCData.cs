/*
 * NPC asset list that, after base initialization, counts the entries flagged active and caches the
 * result; ActiveCount stays 0 until Init runs.
 */
using System.Linq;

namespace Mivitec
{
    public class MasterNPCData : DataAssetList<MasterNPCData, NPCData>
    {
        public int ActiveCount { get; private set; }

        public override void Init()
        {
            base.Init();
            ActiveCount = data.Count(d => d.active);
        }
    }
}

/*
 * Road linking two map nodes. Data finds the matching RoadData in the master list by an id built
 * from both location ids and caches it; a failed lookup is retried on the next access. Connects
 * asks that data.
 */
using UnityEngine;

namespace Mivitec
{
    public class Road : MonoBehaviour
    {
        public MapNode node0;
        public MapNode node1;

        public string Location0 => node0.Data.Id;
        public string Location1 => node1.Data.Id;

        RoadData data;

        public RoadData Data =>
            data ?? (data = ScriptableSingleton<MasterRoadData>.Instance.data.Find(d => d.Id == RoadData.CreateRoadId(Location0, Location1)));

        public bool Connects(string location0, string location1)
        {
            return Data.Connects(location0, location1);
        }
    }
}

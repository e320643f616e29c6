using System;
using UnityEngine;


namespace Mivitec
{
    /// <summary>
    /// Road is defined only once, for the first time it appears on the map.
    /// </summary>
    [Serializable]
    public class RoadData : IIdentifier
    {
        public LocationData location0;
        public LocationData location1;

        public int cost = 1;
        public int cost2 = 1; // cost to travel on the railroad, for the specific road only
        /// <summary>
        /// Only true for anka to bukam_boro in that stored order. The reversed pair does not match.
        /// </summary>
        public bool IsRailroadRoad => location0.id == "anka" && location1.id == "bukam_boro";

        public Sprite sticker; // doodle, in-scene rendered behind road as an ornament

        /// <summary>
        /// cost2 is used only when the journey is by rail and the road is the railroad road. Every
        /// other case uses cost.
        /// </summary>
        public int GetCost(bool isRailroad) => (IsRailroadRoad & isRailroad) ? cost2 : cost;
        public string Id => CreateRoadId();
        /// <summary>
        /// Flags of both end regions combined, so a road between two regions belongs to both.
        /// </summary>
        public Region Region => location0.region | location1.region;

        string CreateRoadId()
        {
            if (location0 == null || location1 == null) return "[none]";
            return CreateRoadId(location0.Id, location1.Id);
        }
        /// <summary>
        /// Ids are put in ordinal order so both directions give one id, e.g. ("b","a") gives "a_b".
        /// </summary>
        public static string CreateRoadId(string location0, string location1)
        {
            if (location0.CompareTo(location1) < 0)
            {
                return location0 + "_" + location1;
            }
            return location1 + "_" + location0;
        }
        /// <summary>
        /// Matches in either direction.
        /// </summary>
        public bool Connects(string location0, string location1) =>
            this.location0.Id == location0 && this.location1.Id == location1 ||
            this.location0.Id == location1 && this.location1.Id == location0;
    }

    public class MasterRoadData : DataList<MasterRoadData, RoadData>
    {
    }
}

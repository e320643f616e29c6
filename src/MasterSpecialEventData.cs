/*
 * Defines special event entries and a singleton asset that filters them by cycle. Each entry has
 * an inclusive cycle range. Events without a location are matched by region flags, while location
 * events are matched by reference to a single location.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mivitec
{
    [System.Serializable]
    public class SpecialEventData
    {
        public string id;
        public SpecialEffectType success;
        public EffectType effect;
        public LocationData location;
        public bool IsLocationEvent => location != null;
        /// <summary>
        /// Inclusive range, with x the first cycle and y the last; by default cycles 0 through 5.
        /// </summary>
        public Vector2Int cycles = new Vector2Int(0, 5);
        public Region regions = Region.Home | Region.North | Region.Delta | Region.East;

        public Sprite illustration;
    }

    [CreateAssetMenu(fileName = "special_event_data", menuName = "Project Thunder/Special Event Data")]
    public class MasterSpecialEventData : ScriptableSingleton<MasterSpecialEventData>
    {
        [Range(0f, 1f)] public float rate = 0.3f;
        [Range(0f, 1f)] public float[] typeWeights;
        public List<SpecialEventData> data;

        /// <summary>
        /// The region test is a bitwise overlap, so an event for Home|North matches a query for
        /// North because the AND is non-zero.
        /// </summary>
        public List<SpecialEventData> GetEvents(int cycle, Region region) =>
            data.Where(d => d.location == null && cycle >= d.cycles.x && cycle <= d.cycles.y && (d.regions & region) > 0).ToList();
        public List<SpecialEventData> GetLocationEvents(int cycle, LocationData locationData) =>
            data.Where(d => d.location == locationData && cycle >= d.cycles.x && cycle <= d.cycles.y).ToList();
        /// <summary>
        /// Returns the first entry with this id, or null when no entry matches.
        /// </summary>
        public SpecialEventData Get(string id) => data.Find(d => d.id == id);
    }
}

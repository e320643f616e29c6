using System.Collections.Generic;
using Mivitec;

public static partial class Lib
{
    /// <summary>
    /// The cheapest way from the start to one location: the stops after the start, ending at the
    /// destination (just the start itself, at cost 0, for the start).
    /// </summary>
    public class Path
    {
        public List<string> locationIds = new List<string>();
        public int cost;

        public string Last => locationIds[locationIds.Count - 1];
    }

    /// <summary>
    /// Appends one cheapest path for each location reachable from start over roads whose both ends
    /// are in locations, the start first. Costs come from RoadData.GetCost(railroadMode); ties go to
    /// fewer stops, then to the order of roads.
    /// </summary>
    public static void GetAvailableLocations(string start, List<string> locations, List<RoadData> roads, List<Path> paths, bool railroadMode)
    {
        var best = new Dictionary<string, Path> { [start] = new Path { locationIds = { start } } };
        var done = new HashSet<string>();
        while (true)
        {
            string current = null;
            foreach (var pair in best)
                if (!done.Contains(pair.Key) && (current == null || IsBetter(pair.Value, best[current])))
                    current = pair.Key;
            if (current == null)
                break;
            done.Add(current);
            paths.Add(best[current]);

            var from = best[current];
            foreach (var road in roads)
            {
                string next = road.location0.Id == current ? road.location1.Id : road.location1.Id == current ? road.location0.Id : null;
                if (next == null || done.Contains(next) || !locations.Contains(next))
                    continue;
                var path = new Path { cost = from.cost + road.GetCost(railroadMode) };
                if (current != start)
                    path.locationIds.AddRange(from.locationIds);
                path.locationIds.Add(next);
                if (!best.TryGetValue(next, out var known) || IsBetter(path, known))
                    best[next] = path;
            }
        }
    }

    static bool IsBetter(Path a, Path b) => a.cost < b.cost || (a.cost == b.cost && a.locationIds.Count < b.locationIds.Count);
}

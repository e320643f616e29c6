// The scene table's "Map" scene (see Scenes.cs).
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Experimental.U2D;
using UnityEngine.U2D;

namespace Mivitec.Host
{
    public static partial class Scenes
    {
        /// <summary>One node per location on the map (all but the intro's past home and the store), round a
        /// circle, and one road per road of the data, a straight curve between its two nodes; the railroad road
        /// is the scene's two alternatives, drawn as rails and as a plain road, of which MapController keeps one.</summary>
        static void Map()
        {
            var m = Root("Map").AddComponent<MapController>();
            var locations = MasterLocationData.Instance.data
                .Where(l => l.id != MasterLocationData.kIntroLocationId && l.id != MasterLocationData.kStoreLocationId).ToList();
            foreach (var l in locations) {
                var node = Add<MapNode>(m.nodeGroup, l.id);
                node.data = l;
                node.label.text = l.locationName;
                foreach (var (tip, what) in new[] { (node.mainTooltip, "Main"), (node.sideTooltip, "Side"), (node.caravanTooltip, "Caravan"), (node.noContentTooltip, "NoContent") })
                    tip.name = l.id + what;
                // The reveal's sprite and text materials.
                node.dissolver.mats = new[] { new Material((Shader)null), new Material((Shader)null) };
                var angle = 2 * Mathf.PI * m.allNodes.Count / locations.Count;
                node.transform.localPosition = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * 3;
                m.allNodes.Add(node);
            }
            Road Drawn(Road road) { road.gameObject.AddComponent<CubicBezier>(); return road; }
            foreach (var r in MasterRoadData.Instance.data)
            foreach (var road in r.IsRailroadRoad ? new[] { Drawn(m.railroad), Drawn(m.notRailroad) }
                : new[] { Add<CubicBezier>(m.edgeGroup, r.Id).gameObject.AddComponent<Road>() }) {
                road.node0 = m.allNodes.Find(n => n.data == r.location0);
                road.node1 = m.allNodes.Find(n => n.data == r.location1);
                var spline = road.GetComponent<SpriteShapeController>().spline;
                spline.InsertPointAt(0, road.node0.transform.position);
                spline.InsertPointAt(1, road.node1.transform.position);
                // A sprite shape's fill and edge materials.
                road.gameObject.AddComponent<SpriteShapeRenderer>().sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
                m.allRoads.Add(road);
            }
            m.characterIcons = Enumerable.Range(0, 3).Select(i => Add<SpriteRenderer>(m.characterIconsGroup, "characterIcon")).ToArray();
            // Continue comes in with the info card of a chosen stop (MapController's card sequence turns it on).
            m.continueButton.interactable = false;
            m.roadRevealMaskPrefab.sprite = new Sprite();
            m.specialEventPrefab = MakeSpecialEventPopup(m.specialEventPrefab);
            m.gameObject.SetActive(true);
        }

        /// <summary>What the timeline and the map draw but not as text, for the host's screen: the days in view
        /// ([today], (the arrival a trip previews), ! a fatigue day, * the main quest's day) and the characters on
        /// the selected stop's icons (greyed: nothing to do with them).</summary>
        internal static string Status()
        {
            var s = new StringBuilder();
            var t = Timeline.Instance;
            if (t != null && t.gameObject.activeInHierarchy && ((RectTransform)t.transform).anchoredPosition.y == 0) {
                var first = Mathf.RoundToInt(-t.daysParent.localPosition.x / t.elementWidth);
                var quest = SaveManager.Instance.GetCurrentMainQuestEndDay();
                s.AppendLine("  days: " + string.Join(" ", t.dayNumbers.Skip(first).Take(6).Select((n, i) => {
                    var day = first + i + 1;
                    var d = day + (n.isFatigueDay ? "!" : "") + (day == quest ? "*" : "");
                    return day == t.Today ? "[" + d + "]" : day == t.target && day > t.Today ? "(" + d + ")" : d;
                })));
            }
            var m = SceneController<MapController>.Instance;
            if (m != null && m.characterIcons.Any(i => i.sprite != null))
                s.AppendLine("  here: " + string.Join(", ", m.characterIcons.Where(i => i.sprite != null)
                    .Select(i => i.sprite.name + (i.sharedMaterial == m.characterDesaturateMaterial ? " (greyed)" : ""))));
            return s.ToString();
        }
    }
}

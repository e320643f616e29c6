/*
 * Runs the map scene, where the player picks the next location and watches the truck drive there.
 * Load brings the scene in and calls Init, which builds the per-node info-card text and character
 * previews and queues reveal animations for new nodes and roads. It also wires each node's click
 * handler to fill the info card and, for reachable nodes, lay out a dotted route and a paused
 * truck path tween. ChooseLocation plays the queued reveals and waits for a confirmed Continue.
 * InitDrive and ContinueDrive then run that tween, which moves the timeline, pops dots and can
 * stop once for a special event. Route geometry is kept in static lists shared by these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static Lib;
using DG.Tweening;
using Ink.Runtime;
using UniRx.Async;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Experimental.U2D;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Mivitec {
    public class MapController : SceneController<MapController> {
        public Transform nodeGroup;
        public Transform edgeGroup;
        public SpriteRenderer infoCard;
        public TMPro.TextMeshPro cardTitle;
        public TMPro.TextMeshPro cardSymbols;
        public TooltipTrigger symbolTooltip;
        public TMPro.TextMeshPro cardBody;
        public TMPro.TextMeshPro cardMainQuest, cardSideQuest;
        public GameObject cardCaravanGroup;
        public TMPro.TextMeshPro cardCaravanText;
        public ButtonPlus continueButton;
        public Transform truck;
        public Transform truckOffset;
        public SpriteRenderer truckSprite;
        public float tCard = 0.2f;
        public float tButton = 0.3f;
        public float cardTargetLocalY;
        public EventSystem eventSystem;
        public SpriteMask roadRevealMaskPrefab;
        /// <summary>
        /// Slides the info card, continue button and character icons in. It is kept alive (no
        /// auto-kill) so it can be played forward to show the card and backwards to hide it as
        /// often as needed.
        /// </summary>
        private Sequence superSequence;
        public List<MapNode> allNodes;
        public List<Road> allRoads;
        public RoadDot roadDotPrefab;
        public Sprite fatigueDotSprite;
        /// <summary>
        /// One dot per time unit on the selected route. Their tweens use this list as their DOTween
        /// target, so DOTween.Kill(roadDots) stops all of them at once.
        /// </summary>
        private readonly List<RoadDot> roadDots = new List<RoadDot>();
        public SpecialEventPopup specialEventPrefab;
        public SpriteRenderer background;
        public Sprite cataclysmSprite;

        // caravan icon system
        public Transform characterIconsGroup;
        public SpriteRenderer[] characterIcons;
        public Transform characterIconStart;
        public Material characterDefaultMaterial, characterDesaturateMaterial;

        /// <summary>
        /// Info-card strings for one node, filled from the story in Init. An empty or null string
        /// hides the matching tab, card line or caravan group.
        /// </summary>
        public struct InfoCardText {
            public string location;
            public string main;
            public string side;
            public string caravan;

            public bool HasMain => !string.IsNullOrEmpty(main);
            public bool HasSide => !string.IsNullOrEmpty(side);
            public bool HasCaravan => !string.IsNullOrEmpty(caravan);
        }

        private readonly Dictionary<string, InfoCardText> infoCardText = new Dictionary<string, InfoCardText>(20);
        /// <summary>
        /// Paused node and road reveal tweens built in Init; ChooseLocation plays them one after
        /// another before input is allowed.
        /// </summary>
        private readonly List<Tween> revealTweens = new List<Tween>();
        /// <summary>
        /// Width in degrees of each heading cone used by UpdateTruckFlip; 90 gives ±45° around
        /// straight right and straight left.
        /// </summary>
        public float truckFlipRange = 90f;

        private bool retracting;
        private MapNode selectedNode;
        private Tweener tween;
        private Tweener truckShakeTween;
        private Path selectedPath;
        private Timeline timeline;
        /// <summary>
        /// Day at which the drive tween completes specialEventTcs. ContinueDrive sets it from a
        /// special event choice and puts 10000 back when the event is over.
        /// </summary>
        private int specialEventDay = 10000;
        public GameObject inputBlocker;
        public Road railroad;
        public Road notRailroad;

        /// <summary>
        /// Full truck route for the selected node: the truck's position, then each leg's points,
        /// then the destination unless the trip is cut short at 50.
        /// </summary>
        private static readonly List<Vector3> waypoints = new List<Vector3>(100);
        private static readonly List<Vector3> perRoadWaypoints = new List<Vector3>(30);
        /// <summary>
        /// dotWaypointIndices[i] is the index in waypoints where dot i sits;
        /// dotWaypointDistances[i] is the path length from the previous dot's waypoint (or
        /// waypoints[0]) to it.
        /// </summary>
        private static readonly List<int> dotWaypointIndices = new List<int>(30);
        private static readonly List<float> dotWaypointDistances = new List<float>(30);

        public bool truckFlipped;
        private float truckOffsetX;
        private bool driving;
        private int driveDay;

        public Material roadSquiggleMaterial;

        /// <summary>
        /// Reveals a road by dragging a sprite mask along its curve and leaving copies behind. The
        /// road only draws inside the masks while its materials are swapped for the squiggle
        /// material.
        /// </summary>
        Tweener RevealRoad(Road road) {
            var ssr = road.GetComponent<SpriteShapeRenderer>();
            // Material slot 1 is saved so OnComplete can put it back into both slots.
            var mat0 = ssr.sharedMaterials[1];
            var roadSquiggleMaterial = this.roadSquiggleMaterial;
            var mats = ssr.sharedMaterials;
            mats[0] = roadSquiggleMaterial;
            mats[1] = roadSquiggleMaterial;
            ssr.sharedMaterials = mats;
            ssr.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;

            var path = new List<Vector3>();
            road.GetComponent<CubicBezier>().GetPath(path);
            // The curve is reversed when the player stands at Location1, so the reveal runs in the
            // other direction from GetPath's default order.
            if (SaveManager.Instance.CurrentLocation == road.Location1) {
                path.Reverse();
            }

            var parent = new GameObject("Reveal Road").transform;

            // Starts the mask one half-width before path[0], stepping back away from path[1], so
            // the first mask begins just outside the road's start.
            var p = path[0] + (path[0] - path[1]).normalized * roadRevealMaskPrefab.sprite.bounds.extents.x;
            var p0 = p;
            var mask = Instantiate(roadRevealMaskPrefab, parent);
            mask.transform.position = p;
            var t = mask.transform.DOPath(path.ToArray(), 5f)
                .SetSpeedBased(true)
                .SetEase(Ease.Linear)
                .OnUpdate(() => {
                    // Each time the moving mask has gone at least one half-width from the last
                    // stamp, a copy is left at its position. The trail of copies keeps the road
                    // already passed visible.
                    if (Vector2.Distance(mask.transform.position, p) >= roadRevealMaskPrefab.sprite.bounds.extents.x) {
                        Instantiate(mask, parent);
                        p = mask.transform.position;
                    }
                })
                .OnStart(() => {
                    // The road is hidden by Init right after this tween is built, and is only
                    // switched back on when the tween actually starts.
                    road.gameObject.SetActive(true);
                    mask.transform.position = p0;
                    Sound.Play_UI_map_road_reveal_loop(road.gameObject);
                })
                .OnComplete(() => {
                    Sound.Stop_UI_map_road_reveal_loop(road.gameObject);
                    ssr.maskInteraction = SpriteMaskInteraction.None;
                    mats[0] = mat0;
                    mats[1] = mat0;
                    ssr.sharedMaterials = mats;
                    // Destroying the parent removes the original mask and every copy stamped along
                    // the way.
                    Destroy(parent.gameObject);
                });
            t.ForceInit(); // path must be initialized immediately, or we'll get an exception anyway
            // Parks the mask far away until the tween starts; OnStart moves it back to p0.
            mask.transform.position = new Vector2(10000, 10000);
            return t;
        }

        /// <summary>
        /// Init runs between loading the scene and revealing it, so the map is fully set up before
        /// the transition uncovers it.
        /// </summary>
        public static async UniTask Load(List<Path> paths, List<LocationData> unlockedLocations, List<RoadData> unlockedRoads) {
            // Selects one of two mood values depending on whether the save is in cycle 4.
            Sound.SetGlobalMood(SaveManager.Instance.Cycle == 4 ? 443572635u : 748895195u);
            Sound.SetLocationMap();
            await SceneMan.LoadIn("Map", OverlayTransitionType.Splotch);
            Instance.Init(paths, unlockedLocations, unlockedRoads);
            await SceneMan.RevealScene(OverlayTransitionType.Splotch);
        }

        /// <summary>
        /// These helpers read the static route lists filled by a node click, indexed by dot number.
        /// </summary>
        private static int GetWaypointIndexForDot(int dotIndex) => dotWaypointIndices[dotIndex];

        private static Vector3 GetWaypointForDot(int dotIndex) => waypoints[dotWaypointIndices[dotIndex]];

        private static float GetDistanceFromPreviousDotWaypoint(int dotIndex) => dotWaypointDistances[dotIndex];

        public void Init(List<Path> paths, List<LocationData> unlockedLocations, List<RoadData> unlockedRoads) {
            // Remembers the side-quest line's authored position; OnRewind moves the line up when
            // there is no main quest and moves it back here otherwise.
            cardSideLocalPosition0 = cardSideQuest.transform.localPosition;

            var save = SaveManager.Instance;
            var story = save.Story;
            if (save.Cycle >= 4) {
                background.sprite = cataclysmSprite;
            }
            timeline = Timeline.Instance;
            timeline.ShowImmediate();
            timeline.cachedToday = SaveManager.Instance.Time;
            var globalData = ScriptableSingleton<GlobalData>.Instance;
            truckOffsetX = truckOffset.localPosition.x;

            // The card and button tweens run together. On forward completion the button becomes
            // clickable and the card is no longer marked as retracting.
            superSequence = DOTween.Sequence()
                .Append(infoCard.transform.DOLocalMoveY(cardTargetLocalY, tCard).SetEase(Ease.OutCubic))
                .Join(continueButton.transform.DOLocalMoveY(cardTargetLocalY, tButton).SetEase(Ease.OutCubic))
                .SetTarget(infoCard)
                .SetAutoKill(false)
                .OnPlay(() => {
                    Sound.Play_UI_swipe(infoCard.gameObject);
                })
                .OnComplete(() => {
                    continueButton.interactable = true;
                    retracting = false;
                })
                .Pause()
                ;

            // Each icon's authored position and rotation become its tween target. The icon is
            // first moved to characterIconStart with no rotation, and its tween is inserted at
            // time 0 so it fans out together with the card.
            var ipos = characterIconStart.transform.localPosition;
            foreach (var icon in characterIcons) {
                var pos = icon.transform.localPosition;
                var rot = icon.transform.localRotation;
                var rote = rot.eulerAngles;
                icon.transform.localPosition = ipos;
                icon.transform.localRotation = Quaternion.identity;
                superSequence.Insert(0, icon.transform.DOLocalMove(pos, 0.3f))
                    .Join(icon.transform.DOLocalRotate(rote, 0.3f));
            }

            // Nodes not in unlockedLocations are switched off; for the rest, the doodle shows only
            // after at least one visit, and each quest or caravan marker shows only when its text
            // is non-empty.
            foreach (var node in allNodes) {
                var shouldLoad = unlockedLocations.Contains(node.data);
                node.gameObject.SetActive(shouldLoad);
                if (!shouldLoad) continue;

                node.doodle.gameObject.SetActive(story.GetVisits(node.Id) > 0);

                var t = story.GetMapInfoCardText(node.Id);
                infoCardText[node.Id] = t;
                node.mainTooltip.text = t.main;
                node.mainQuestTab.gameObject.SetActive(t.HasMain);
                node.sideTooltip.text = t.side;
                node.sideQuestTab.gameObject.SetActive(t.HasSide);
                node.caravanTooltip.text = t.caravan;
                node.caravanFlag.gameObject.SetActive(t.HasCaravan);
            }

            // Nodes that some path ends at. Where is deferred, so this query is evaluated again
            // each time availableNodes is enumerated later, including inside click handlers.
            var availableNodes = allNodes.Where(n => paths.Any(p => p.Last == @n.Id));
            // paths must contain one ending at the current location, or First throws.
            var current = availableNodes.First(n => n.Id == save.CurrentLocation);
            truck.transform.position = current.transform.position;
            // Nodes with no path, except end locations, get a hint tooltip instead of content.
            foreach (var node in allNodes.Except(availableNodes)) {
                if (MasterLocationData.endLocations.Contains(node.Id)) continue;
                node.noContentTooltip.active = true;
                node.noContentTooltip.text = "Folks in nearby towns may be able to tell you how to get here.";
            }

            // duplicate inkstate to read events at locations without moving the actual story
            var json = save.story.story.state.ToJson();
            var remainingTime = save.RemainingTime;
            var masterNPCData = ScriptableSingleton<MasterNPCData>.Instance;
            previewMap.Clear();
            // Ink updates are suppressed while the story is moved forward for previews, and turned
            // back on once every node has been checked.
            save.ignoreInkUpdates = true;
            foreach(var node in availableNodes) {
                var locationId = node.Id;
                var pathIndex = paths.FindIndex(p => p.Last == locationId);
                var path = paths.Find(p => p.Last == locationId);

                // Moves the saved time forward by the path cost, capped at the remaining time, so
                // NPC presence is read as it would be on arrival.
                save.Time += Mathf.Min(remainingTime, path.cost);
                story.TryFailCaravanRoute(save.Time);
                var hiddenNpcs = save.HiddenNPCs;
                // NPCs hidden by the save are dropped. The rest are sorted with those having known
                // content first, then seen before unseen. For example, [unseen+events, seen,
                // seen+events] becomes [seen+events, unseen+events, seen].
                var previewData = save.story.GetNPCsAtLocation(locationId)
                    .Select(item => masterNPCData.Get(item.Key.itemName))
                    .Where(data => !hiddenNpcs.ContainsItemNamed(data.id))
                    .Select(data => {
                        var seen = !save.IsCharacterNew(data.id);
                        return new CharacterPreviewData {
                            icon = seen ? data.icon : data.unseenIcon,
                            hasEvents = save.story.HasKnownContent(data.id),
                            isSeen = seen
                        };
                    })
                    .OrderByDescending(data => data.hasEvents)
                    .ThenByDescending(data => data.isSeen)
                    .ToList();
                previewMap[locationId] = previewData;

                // Restores the snapshot taken before the loop, so each node's preview starts from
                // the same story state.
                save.story.story.state.LoadJson(json);
                save.story.Init(); // reload state threads after restoring from earlier preview
                // A special node counts as having content if the story knows content for it; any
                // other node needs at least one previewed NPC with events.
                if (!(node.data.special ? save.story.HasKnownContent(node.data) : previewData.Any(d => d.hasEvents))) {
                    // If the current node has just run out of content, the truck is hidden and a
                    // queued animation shows the node emptying and then fades the truck back in.
                    // Clearing hasEvents means this plays only once.
                    if (node == current && save.hasEvents) {
                        truckSprite.SetAlpha(0);
                        revealTweens.Add(
                            node.AnimateNoContent()
                                .Append(truckSprite.DOFade(1f, 0.167f))
                                .InsertCallback(0f, () => {
                                    Sound.Play_UI_map_convoEnd(node.gameObject);
                                })
                                .Pause()
                        );
                        save.hasEvents = false;
                    }
                    else {
                        node.SetNoContent();
                    }
                }
            }
            save.ignoreInkUpdates = false;

            // Newly revealed nodes are queued once, then the list is cleared. A visited node
            // reveals its doodle with a looping sound; an unvisited node plays a one-shot sound.
            if (save.revealNodes.Count > 0) {
                foreach (var locationId in save.revealNodes) {
                    var node = allNodes.Find(n => n.data.id == locationId);
                    bool wasVisited = story.GetVisits(locationId) > 0;
                    var tween = (wasVisited ? node.RevealDoodle() : node.Reveal()).Pause();
                    if (wasVisited) {
                        tween
                            .OnStart(() => Sound.Play_UI_map_icon_reveal_loop(node.gameObject))
                            .OnComplete(() => Sound.Stop_UI_map_icon_reveal_loop(node.gameObject));
                    }
                    else {
                        tween.OnStart(() => Sound.Play_UI_map_node_reveal(node.gameObject));
                    }
                    revealTweens.Add(tween);
                }
                save.revealNodes.Clear();
            }

            // Only one of the two alternative roads is kept. The other is taken out of allRoads
            // before it is destroyed, so later road lookups cannot pick it.
            if (save.RailroadMode) {
                allRoads.Remove(notRailroad);
                Destroy(notRailroad.gameObject);
            }
            else {
                allRoads.Remove(railroad);
                Destroy(railroad.gameObject);
            }
            foreach (var road in allRoads) {
                road.gameObject.SetActive(unlockedRoads.Contains(road.Data));
            }
            // Deferred as well: a road hidden below for its reveal is only found again once its
            // reveal tween's OnStart switches it back on.
            var activeRoads = allRoads.Where(r => r.gameObject.activeInHierarchy);

            if (save.revealRoads.Count > 0) {
                foreach (var roadId in save.revealRoads) {
                    var road = activeRoads.First(r => r.Data.Id == roadId);
                    // The road is hidden right after its reveal tween is built; the tween shows it
                    // again when it starts.
                    var t = RevealRoad(road).Pause();
                    revealTweens.Add(t);
                    road.gameObject.SetActive(false);
                }
                save.revealRoads.Clear();
            }

            foreach (var node in allNodes) {
                node.button.onClick.AddListener(() => {
                    // Clicking the node that is already selected does nothing; the selected node's
                    // button stays disabled until another node is picked.
                    if (selectedNode == node) return;

                    if (selectedNode != null) {
                        selectedNode.button.interactable = true;
                    }
                    selectedNode = node;
                    node.button.interactable = false;

                    if (tween != null) {
                        tween.Kill();
                        tween = null;
                    }

                    foreach (var n in allNodes) {
                        n.highlight.SetHighlighted(n == node);
                    }

                    // Removes the previous selection's route dots and their tweens before a new
                    // route is built.
                    DOTween.Kill(roadDots);
                    foreach (var dot in roadDots) {
                        Destroy(dot.gameObject);
                    }
                    roadDots.Clear();

                    // Hides the card by playing the shared sequence backwards; the new card
                    // content is filled in once that finishes.
                    superSequence.Pause();
                    superSequence.OnRewind(null);
                    superSequence.PlayBackwards();
                    retracting = true;
                    // If the sequence is already at its start (nothing shown yet), no rewind will
                    // happen and OnRewind would never fire, so it is called directly instead.
                    var shouldRewindSuperSequenceManually = Mathf.Approximately(superSequence.position, 0f);
                    if (!retracting) {
                        superSequence.Pause();
                        superSequence.OnRewind(null);
                    }
                    continueButton.interactable = false;
                    if (shouldRewindSuperSequenceManually) {
                        OnRewind();
                    }
                    else {
                        superSequence.OnRewind(OnRewind);
                    }

                    // Fills the card while it is hidden, then plays the card back in. It runs
                    // either right away or as the sequence's rewind callback.
                    void OnRewind() {
                        var t = infoCardText[node.Id];
                        cardTitle.text = node.InfoName;
                        cardSymbols.text = node.InfoSymbols;
                        symbolTooltip.text = CardView.GetSymbolTooltip(node.data.majorSymbols);
                        cardBody.text = t.location;
                        cardMainQuest.text = t.main;
                        cardSideQuest.text = t.side;
                        var m = t.HasMain;
                        var s = t.HasSide;
                        cardMainQuest.gameObject.SetActive(m);
                        cardSideQuest.gameObject.SetActive(s);
                        // With only a side quest, that line takes the main quest's slot so there
                        // is no gap above it.
                        cardSideQuest.transform.localPosition =
                            s && !m
                                ? cardMainQuest.transform.localPosition
                                : cardSideLocalPosition0;
                        cardCaravanGroup.SetActive(t.HasCaravan);
                        cardCaravanText.text = t.caravan;

                        infoCard.sprite = node.Data.infoCard;
                        superSequence.PlayForward();
                        // Continue is offered only for reachable nodes, and a special node also
                        // needs known story content.
                        var hasPath = availableNodes.Contains(node);
                        if (node.data.special && !story.HasKnownContent(node.data)) {
                            hasPath = false;
                        }
                        continueButton.gameObject.SetActive(hasPath);

                        // Icons are cleared first so a node with fewer NPCs leaves no icons from
                        // the previous node. At most characterIcons.Length NPCs are shown, and
                        // those without events are desaturated.
                        foreach (var icon in characterIcons) {
                            icon.sprite = null;
                            icon.sharedMaterial = characterDefaultMaterial;
                        }
                        if (availableNodes.Contains(node)) {
                            var previewData = previewMap[node.Id];
                            var count = Mathf.Min(previewData.Count, characterIcons.Length);
                            for (var i = 0; i < count; i++) {
                                var data = previewData[i];
                                var icon = characterIcons[i];
                                icon.sprite = data.icon;
                                if (!data.hasEvents) {
                                    icon.sharedMaterial = characterDesaturateMaterial;
                                }
                            }
                        }
                    }

                    // Unreachable nodes only update the card: there is no timeline preview and no
                    // route.
                    if (!availableNodes.Contains(node)) return;

                    var time = save.Time;

                    var pathIndex = paths.FindIndex(p => p.Last == node.Id);
                    // selectedPath is set before the time check, so ChooseLocation still has a
                    // path when no route is drawn.
                    var path = selectedPath = paths[pathIndex];
                    if (time >= 50) return;

                    if (node.Id != save.CurrentLocation) {
                        timeline.Preview(path.cost);
                    }
                    else {
                        timeline.Unpreview(true, false);
                    }

                    // True when the trip would go beyond 50. For example, time 47 with cost 5
                    // gives 52, so the route is cut at the dot where time reaches 50 and the
                    // destination point is left off.
                    var pastFifty = time + path.cost > 50;

                    if (node.Id != save.CurrentLocation) {
                        waypoints.Clear();
                        dotWaypointIndices.Clear();
                        dotWaypointDistances.Clear();

                        // Dot k along the route (counted from 1) stands for day today + k;
                        // fatigueOffset counts k across all legs.
                        var fatigueOffset = 1;
                        var today = timeline.cachedToday;

                        waypoints.Add(truck.transform.position);
                        // Leg -1 runs from the current node to path.locationIds[0]; each later leg
                        // joins consecutive ids. Building stops once time reaches 50.
                        for (var i = -1; i < path.locationIds.Count - 1 && time < 50; i++) {
                            var l0 = i == -1 ? current.Id : path.locationIds[i];
                            var l1 = path.locationIds[i + 1];
                            var road = activeRoads.First(r => r.Connects(l0, l1));
                            perRoadWaypoints.Clear();
                            // The curve is read in reverse when travelling from Location1, so its
                            // points run in the direction of travel.
                            road.GetComponent<CubicBezier>().GetPath(perRoadWaypoints, l0 == road.Location1);

                            var cost = road.Data.GetCost(save.RailroadMode);
                            var fCost = (float) cost;
                            for (var f = 1; f <= cost; f++) {
                                var dot = Instantiate(roadDotPrefab);

                                var todayThen = today + fatigueOffset++;
                                if (globalData.IsFatigueDay(todayThen)) {
                                    dot.dot.sprite = fatigueDotSprite;
                                }

                                // Puts dot f at fraction f/cost of the leg, moved back 0.18 units,
                                // and inserts that point into the leg. Adding waypoints.Count
                                // turns the leg index into a route index: with 1 route point so
                                // far and a dot at leg index 7, the dot sits at route index 8.
                                // Dots on a leg come in increasing order, so a later insertion
                                // never shifts an earlier dot's index.
                                var insertionIndex = GetOrInsertPoint(perRoadWaypoints, f / fCost, -0.18f, out var position);
                                var dotWaypointIndex = insertionIndex + waypoints.Count;
                                dot.transform.position = position;
                                dotWaypointIndices.Add(dotWaypointIndex);

                                roadDots.Add(dot);
                                const float k = 0.125f;
                                // Dots appear 0.125 s apart across the whole route; the fourth dot
                                // starts at 0.375 s.
                                var delay = (roadDots.Count - 1) * k;
                                dot.Appear(delay)
                                    .InsertCallback(delay, () => {
                                        Sound.Play_UI_map_travel_dot_appear(dot.gameObject);
                                    })
                                    .SetTarget(roadDots);

                                // When time reaches exactly 50 on a trip that ends there, this is
                                // already the last dot, so the leg is kept whole. On an over-long
                                // trip, the leg's points after this dot are cut so the truck stops
                                // on it.
                                if (++time == 50) {
                                    if (!pastFifty) {
                                        break;
                                    }
                                    for (var j = perRoadWaypoints.Count - 1; j > insertionIndex; j--) {
                                        perRoadWaypoints.RemoveAt(j); // remove excess points
                                    }
                                    break;
                                }
                            }

                            waypoints.AddRange(perRoadWaypoints);
                        }
                        if (!pastFifty) {
                            waypoints.Add(node.transform.position);
                        }

                        // Path length from the previous dot's waypoint (or the route start for the
                        // first dot) to each dot. OnUpdate divides distance travelled by this to
                        // place the timeline.
                        for (var i = 0; i < dotWaypointIndices.Count; i++) {
                            var startIndex = i == 0 ? 0 : dotWaypointIndices[i - 1];
                            var index = dotWaypointIndices[i];

                            var distance = GetLengthToPoint(waypoints, startIndex, index);
                            dotWaypointDistances.Add(distance);
                        }

                        var currentDotIndex = 0;
                        var currentDotWaypointIndex = GetWaypointIndexForDot(currentDotIndex);
                        var traveledSinceLastDot = 0f;
                        var prevPosition = truck.transform.position;

                        var division = 1f / roadDots.Count;
                        // The first facing only looks at the horizontal direction of the route's
                        // first segment.
                        var p0 = waypoints[1] - waypoints[0];
                        p0.y = 0;
                        UpdateTruckFlip(p0);

                        if(tween != null) tween.Kill();
                        // Fixed 5.5 s duration whatever the route length. Auto-kill is off and the
                        // tween is paused, so InitDrive can read its duration and start it, and
                        // ContinueDrive can pause and await it.
                        tween = truck.transform.DOPath(waypoints.ToArray(), 5.5f)
                            .SetSpeedBased(false)
                            .SetAutoKill(false)
                            .SetEase(Ease.InOutQuad)
                            .OnWaypointChange(index => {
                                if (index == currentDotWaypointIndex) {
                                    timeline.UpdateDot();

                                    // the very last dot might be the very very last time point
                                    while (index == currentDotWaypointIndex) {
                                        var dot = roadDots[currentDotIndex];
                                        var day = today + currentDotIndex + 1;
                                        if (globalData.IsFatigueDay(day)) {
                                            timeline.EmitFatigueCard(dot.transform.position);
                                        }
                                        Sound.Play_UI_map_travel_dot_pop(dot.gameObject);
                                        dot.Disappear().SetTarget(roadDots);

                                        driveDay = day;
                                        // Completes the pending special-event wait once the drive
                                        // reaches the event's day; ContinueDrive then pauses the
                                        // drive.
                                        if (day >= specialEventDay) {
                                            specialEventTcs.TrySetResult();
                                        }

                                        prevPosition = dot.transform.position;
                                        traveledSinceLastDot = 0;
                                        // Stops after the last dot so later waypoint changes match
                                        // no dot.
                                        if (++currentDotIndex >= dotWaypointIndices.Count) break;
                                        currentDotWaypointIndex = GetWaypointIndexForDot(currentDotIndex);
                                    }
                                }
                            })
                            .OnUpdate(() => {
                                // Timeline position is finished dots plus progress toward the next
                                // one. With 4 dots, one popped and 3 of 6 units travelled, it is
                                // 0.25 + 0.5 × 0.25 = 0.375. Progress is capped at one dot's
                                // share.
                                var dotFraction = (float) currentDotIndex / roadDots.Count;
                                if (dotFraction >= 1) {
                                    timeline.SetTimelinePosition(1f);
                                }
                                else {
                                    var position = truck.transform.position;
                                    traveledSinceLastDot += Vector2.Distance(position, prevPosition);

                                    var destinationIndex = currentDotIndex == 0 ? 0 : GetWaypointIndexForDot(currentDotIndex - 1);
                                    var minIndex = GetWaypointIndexForDot(currentDotIndex);

                                    var roadLength = GetDistanceFromPreviousDotWaypoint(currentDotIndex);
                                    var lerp = Mathf.Approximately(roadLength, 0) ? 0 : traveledSinceLastDot / roadLength;

                                    var timelineFraction = dotFraction + Mathf.Min(lerp, 1f) * division;
                                    timeline.SetTimelinePosition(timelineFraction);
                                    UpdateTruckFlip(position - prevPosition);
                                    prevPosition = position;
                                }

                                // Makes a triangle from 0 at the start through 100 at the halfway
                                // point back to 0; at 25% or 75% of the drive the value is 50.
                                var elapsed = tween.ElapsedPercentage() * 2f;
                                Sound.RTPC_map_caravan_move((elapsed < 1f ? elapsed : 2f - elapsed) * 100f);
                            })
                            .Pause();

                    }
                });
            }
        }

        /// <summary>
        /// Plays the queued reveals one after another with input blocked, then waits for Continue.
        /// For home after leaving it, a declined confirmation turns the button back on and waits
        /// again. It relies on a node having been selected, since Continue only becomes clickable
        /// through a node click.
        /// </summary>
        public async UniTask<Path> ChooseLocation(CancellationToken ct, List<Path> paths) {
            inputBlocker.SetActive(true);
            foreach (var t in revealTweens) {
                await t.Play().Async();
            }
            inputBlocker.SetActive(false);

            while (true) {
                await continueButton.OnClickAsync(ct);
                if (selectedNode.Id == "home" && SaveManager.Instance.LeftHome) {
                    if(await GoHomePopup.Instance.GetConfirmationAsync("Are you sure you want to return home? This will end your current trip and you won't be able to leave again until after you unpack your items.", true)) {
                        break;
                    }
                    continueButton.interactable = true;
                }
                else {
                    break;
                }
            }

            var destinationLocationId = selectedPath.Last;
            // The destination is marked for a node reveal on the next map visit only if the trip
            // fits in the remaining time and the place has never been visited.
            if(selectedPath.cost <= SaveManager.Instance.RemainingTime && SaveManager.Instance.Story.GetVisits(destinationLocationId) == 0) {
                SaveManager.Instance.revealNodes.Add(destinationLocationId);
            }
                
            // Input stays off from here through the drive; the drive methods only turn it on
            // around popups.
            eventSystem.enabled = false;
            MenuButton.Instance.button.interactable = false;
            await continueButton.WaitForClickAnimationAsync();
            superSequence.OnRewind(null);
            superSequence.PlayBackwards();

            return selectedPath;
        }

        /// <summary>
        /// Sets driving first, so UpdateTruckFlip from then on pauses the path tween during a spin
        /// instead of sliding the offset. If Unpreview returns 1.2, the wait after the 0.5 s offset
        /// slide is 700 ms.
        /// </summary>
        public async UniTask InitDrive() {
            driving = true;
            var unpreviewDuration = timeline.Unpreview(false, false) - 0.5f;
            // Duration is only valid once the path tween is initialised; the shake runs that long
            // plus the 0.5 s slide.
            tween.ForceInit(); // call Update first to populate properties
            var duration = tween.Duration();
            Sound.Play_map_travel_start(truck.gameObject);
            Sound.Play_map_travel_move_loop(truck.gameObject);
            truckShakeTween = truckSprite.transform.DOShakePosition(duration+0.5f, 0.03f, 10, 90f, false, false).SetEase(Ease.Linear);
            truckOffset.DOKill(true);
            await truckOffset.DOLocalMoveX(0, 0.5f).Async();
            if (unpreviewDuration > 0) {
                await UniTask.Delay(Mathf.CeilToInt(unpreviewDuration * 1000));
            }
            timeline.InitTravelAnimation();
            Sound.RTPC_map_caravan_move(0);
            tween.Play();
        }
        /// <summary>
        /// With a choice, this waits until the drive reaches the event's day, pauses everything,
        /// finishes pending fatigue cards, shows the event popup and resumes. It returns straight
        /// after resuming, and only a call with a null choice waits for the drive to finish and
        /// runs the arrival steps.
        /// </summary>
        public async UniTask ContinueDrive(CancellationToken ct, SpecialEventChoice specialEventChoice) {
            if (specialEventChoice != null) {
                specialEventDay = specialEventChoice.time;
                specialEventTcs = new UniTaskCompletionSource();
                await specialEventTcs.Task;
                specialEventTcs = null;
                specialEventDay = 10000;
                tween.Pause();
                truckShakeTween.Pause();
                Sound.Pause_map_travel_move_loop(truck.gameObject);

                if (Timeline.Instance.fatigueCards.Count > 0) {
                    await Timeline.Instance.WaitForEmitFatigueAsync();
                    await Timeline.Instance.FlushFatigueQueue().Async();
                }

                var popup = Instantiate(specialEventPrefab).Init(specialEventChoice.data, specialEventChoice.region);
                eventSystem.enabled = true;

                await popup.Go(ct);
                eventSystem.enabled = false;
                Destroy(popup.gameObject);

                tween.Play();
                truckShakeTween.Play();
                Sound.Resume_map_travel_move_loop(truck.gameObject);
                return;
            }

            await tween.Async();
            tween.Kill();
            // Slides the truck back to the side that matches its current facing.
            await truckOffset.DOLocalMoveX(truckOffsetX * (truckFlipped ? -1 : 1), 0.5f).Async();
            Sound.Stop_map_travel_move_loop(truck.gameObject);
            Sound.Play_map_travel_stop(truck.gameObject);
            // The event system is turned on only while the tutorial video plays inside the
            // timeline's finish callback.
            await timeline.FinishTravelAnimation(async ()=> {
                eventSystem.enabled = true;
                await TutorialVideo.Instance.Play(TutorialType.Fatigue, 1000, 500);
                eventSystem.enabled = false;
            });
            DOTween.Kill(roadDots);
        }

        /// <summary>
        /// Turns input on only while the popup is shown, then stops any remaining dot tweens.
        /// </summary>
        public async UniTask ShowForceGoHomePopup() {
            eventSystem.enabled = true;
            await GoHomePopup.Instance.GetConfirmationAsync("Your truck can't hold up on trips this long. Time to return home.", false);
            eventSystem.enabled = false;
            DOTween.Kill(roadDots);
        }

        /// <summary>
        /// Finds the point at fraction t of the polyline's length, moved by fixedOffset world
        /// units, and inserts it if it falls inside a segment. It returns the point's index, or -1
        /// for an empty path or a target past the end. t ≈ 0 returns 0 with no offset. For
        /// (0,0),(1,0),(3,0) with t 0.5 and offset -0.18: t becomes 0.44 and the target is 1.32;
        /// the second segment is hit with lerp 0.16, so (1.32,0) is inserted at index 2.
        /// </summary>
        public static int GetOrInsertPoint(List<Vector3> path, float t, float fixedOffset, out Vector3 point) {
            point = Vector3.zero;
            if (path.Count == 0) return -1;
            point = path[0];
            if (Mathf.Approximately(t, 0)) return 0;

            var fullLength = GetPathLength(path);
            t += fixedOffset / fullLength;
            var destDistance = fullLength * t;
            var accDistance = 0f;
            for (var i = 0; i < path.Count - 1; i++) {
                var ii = i + 1;
                var a = path[i];
                var b = path[ii];
                var segDistance = Vector3.Distance(b, a);
                var accPlusSeg = accDistance + segDistance;

                // A target that lands on an existing point reuses it instead of inserting a
                // duplicate.
                if (Mathf.Approximately(accPlusSeg, destDistance)) {
                    point = b;
                    return ii;
                }

                if (accPlusSeg > destDistance) {
                    var lerp = (destDistance - accDistance)/segDistance;
                    point = Vector3.Lerp(a, b, lerp);
                    path.Insert(ii, point);
                    return ii;
                }

                accDistance = accPlusSeg;
            }
            return -1;
        }

        /// <summary>
        /// Sums segment lengths from startIndex to index; equal indices give 0.
        /// </summary>
        private static float GetLengthToPoint(List<Vector3> path, int startIndex, int index) {
            var accDistance = 0f;
            for (var i = startIndex + 1; i <= index; i++) {
                accDistance += Vector3.Distance(path[i], path[i - 1]);
            }

            return accDistance;
        }

        private static float GetPathLength(List<Vector3> path) => GetLengthToPoint(path, 0, path.Count - 1);

        /// <summary>
        /// Turns the truck to face its movement. Heading within half of truckFlipRange of straight
        /// right sets the flipped state; heading within it of straight left clears it. Headings in
        /// between (mostly up or down) leave the facing as it is.
        /// </summary>
        private void UpdateTruckFlip(Vector2 v) {
            var range = (truckFlipRange * Mathf.Deg2Rad) / 2;
            var a = Mathf.Atan2(v.y, v.x);
            
            var d0 = Mathf.PI - range;
            var d1 = -d0;
            var d2 = range;
            var d3 = -d2;
            if (a > d3 && a < d2 && !truckFlipped) {
                truckFlipped = true;
                // Cancels any running spin first, so a new spin starts from no rotation.
                truckOffset.DOKill();
                truckOffset.localRotation = Quaternion.identity;
                var seq = DOTween.Sequence()
                    .AppendCallback(() => {
                        Sound.Play_map_travel_spin(truck.gameObject);
                    })
                    .Append(truckOffset.DOLocalRotate(Vector3.forward * 720, 0.5f, RotateMode.FastBeyond360));
                // Before the drive the offset slides to the other side together with the spin.
                // During the drive the path tween waits until the spin ends.
                if (!driving)
                    seq
                    .Join(truckOffset.DOLocalMoveX(-truckOffsetX, 0.5f));
                // The sprite flips three quarters of the way through the 0.5 s spin.
                seq.InsertCallback(0.5f * 0.75f, () => {
                        truckSprite.flipX = true;
                    })
                    .SetTarget(truckOffset);
                if (driving) {
                    tween.Pause();
                    seq.AppendCallback(() => tween.Play());
                }
            }
            else if(a < d1 || a > d0) {
                if (truckFlipped) {
                    truckFlipped = false;
                    truckOffset.DOKill();
                    truckOffset.localRotation = Quaternion.identity;
                    var seq2 = DOTween.Sequence()
                        .AppendCallback(() => {
                            Sound.Play_map_travel_spin(truck.gameObject);
                        })
                        .Append(truckOffset.DOLocalRotate(Vector3.forward * 720, 0.5f, RotateMode.FastBeyond360));
                    if (!driving)
                        seq2
                            .Join(truckOffset.DOLocalMoveX(truckOffsetX, 0.5f));
                    seq2.InsertCallback(0.5f * 0.75f, () => {
                            truckSprite.flipX = false;
                        })
                        .SetTarget(truckOffset);
                    if (driving) {
                        tween.Pause();
                        seq2.AppendCallback(() => tween.Play());
                    }
                }
            }
        }

        /// <summary>
        /// The route lists are static and outlive the scene, so they are emptied here.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            waypoints.Clear();
            perRoadWaypoints.Clear();
            dotWaypointIndices.Clear();
            dotWaypointDistances.Clear();
        }

        /// <summary>
        /// Clears any timeline preview left from this map, unless the application is quitting.
        /// </summary>
        private void OnDisable() {
            if (Bootstrap.quitting) {
                return;
            }
            Timeline.Instance.Unpreview(true, true);
        }

        // caravan icon system

        public struct CharacterPreviewData
        {
            public Sprite icon;
            public bool hasEvents;
            public bool isSeen;
        }

        /// <summary>
        /// Sorted NPC previews per reachable node id, built in Init and read when the card is
        /// filled.
        /// </summary>
        private Dictionary<string, List<CharacterPreviewData>> previewMap = new Dictionary<string, List<CharacterPreviewData>>();

        private Vector3 cardSideLocalPosition0;

        private UniTaskCompletionSource specialEventTcs;
    }
}

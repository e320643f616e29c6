/*
 * Holds one run's persistent progress and connects it to an Ink story. Cycle, time, current
 * location and the unlocked lists live as Ink variables and are read through the properties. The
 * deck, calendar, reveal lists, event history and random seed are plain fields written to disk.
 * Load or Create produces an instance, and InitX must then be called with the Ink story to restore
 * the saved Ink state, bind the external functions the script calls and start observing the dates
 * list. Save copies the Ink state and deck into serialized fields, passes the JSON through
 * XtremeOR.Go and writes it, then empties the temporary Ink field again. Instance points at the
 * instance last passed through InitX, and the static external functions read it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Ink;
using Ink.Runtime;
using DG.Tweening;
using Random = UnityEngine.Random;

namespace Mivitec
{
    public class SaveManager
    {
        /// <summary>
        /// Written into every save and restored by Reset; nothing shown here compares it on load.
        /// </summary>
        public const int kCurrentVersion = 1;
        public const int kMaxDay = 50;
        public const int kMaxCycle = 5;
        public const int kDefaultHandSize = 5;

        public const int kCataclysmStart = 4;
        public const int kMiriamCycle = 5;

        public static SaveManager Instance { get; private set; }

        public int version;

        [NonSerialized] public List<PlayerCardDef> playerDeck;
        /// <summary>
        /// Serialized form of playerDeck, one string per card. Save rebuilds it from playerDeck and
        /// Load rebuilds playerDeck from it, because playerDeck itself is excluded from
        /// serialization.
        /// </summary>
        [SerializeField] private List<string> deck;

        public FlowState flowState;

        public List<string> revealRoads;
        public List<string> revealNodes;
        public string currentEvent;
        public CalendarCycleData[] calendar;
        public List<string> seenSpecialEvents;
        public TutorialType tutorialFlags;
        public bool hasEvents;
        public int ss;
        public List<string> mad;
        public List<EventHistory> eventHistory; 
        public bool gotFatigue;
        public List<string> seen;
        /// <summary>
        /// Holds the Ink story's JSON state only while Save is writing or between Load and InitX.
        /// Both of them set it back to null afterwards.
        /// </summary>
        [SerializeField] private string inkState;
        public string runId;

        public StoryPlus story;

        public StoryPlus Story => story;

        public string CurrentLocation
        {
            get => story.GetVariable<string>("current_location");
            set => story.SetVariable("current_location", value);
        }

        public InkList NPCsMet => story.GetVariable<InkList>("npcs_met");
        public InkList Items => story.GetVariable<InkList>("items");
        public InkList HiddenNPCs => story.GetVariable<InkList>("hidden_npcs");
        public InkList Locations => story.GetVariable<InkList>("locations");
        public InkList Roads => story.GetVariable<InkList>("roads");
        public InkList Dates => story.GetVariable<InkList>("dates");

        public int Cycle
        {
            get => story.GetVariable<int>("cycle");
            set => story.SetVariable("cycle", value);
        }

        public int Time
        {
            get => story.GetVariable<int>("time");
            set
            {
                // Reads the current value first so that setting the same value does nothing and
                // does not notify the story.
                int old = Time;
                if (old != value)
                {
                    story.SetVariable("time", value);

                    // Only forward moves call DidAdvanceTime, with the old value. Setting time
                    // backwards just stores the new value.
                    if (value > old)
                    {
                        story.DidAdvanceTime(old);
                    }
                }
            }
        }

        /// <summary>
        /// Days left before kMaxDay, e.g. Time 12 gives 50 - 12 = 38.
        /// </summary>
        public int RemainingTime => kMaxDay - Time;
        public bool LeftHome => Utilities.Bool(story.GetVariable<int>("left_home"));

        /// <summary>
        /// True for cycles 4 and 5, the range from kCataclysmStart up to kMaxCycle.
        /// </summary>
        public bool IsCataclysm
        {
            get
            {
                int cycle = Cycle;
                return cycle >= kCataclysmStart && cycle <= kMaxCycle;
            }
        }
        public bool IsFirstCataclysmCycle => Cycle == kCataclysmStart;
        /// <summary>
        /// Passed into route search by GetCost; true only in cycles 3 and 5.
        /// </summary>
        public bool RailroadMode {
            get
            {
                int cycle = Cycle;
                return cycle == 3 || cycle == 5;
            }
        }

        public static string GamePath => Application.persistentDataPath + "/save.sots";
        public static string Path => GamePath;

        /// <summary>
        /// Shared static scratch buffers. Each travel-cost call clears and refills them, so their
        /// contents are only valid until the next such call.
        /// </summary>
        private static List<RoadData> roads = new List<RoadData>(10);
        private static List<Lib.Path> paths = new List<Lib.Path>(10);
        private static List<LocationData> locationData = new List<LocationData>(10);
        private static List<string> locations = new List<string>(10);

        /// <summary>
        /// Must run after Load or Create and before any property that reads story. It applies a
        /// pending saved Ink state, binds the external functions and wraps the story. It then seeds
        /// the list caches that VariableObserver diffs against and sets Instance to this object.
        /// </summary>
        public SaveManager InitX(Story inkStory)
        {
            Instance = this;

            // A freshly created save has no stored Ink state, so the story keeps its own starting
            // state.
            if (!string.IsNullOrEmpty(inkState))
            {
                inkStory.state.LoadJson(inkState);
            }

            inkStory.BindExternalFunction<string, string>("get_travel_cost", GetTravelCost);
            inkStory.BindExternalFunction<string, string>("get_current_travel_cost", GetCurrentTravelCost);
            inkStory.BindExternalFunction<string>("is_mad", IsMadExternal);
            inkStory.BindExternalFunction<string>("seen_mad", SeenMadExternal);
            inkStory.BindExternalFunction<string>("get_location_name", GetLocationName);
            inkStory.BindExternalFunction("has_fatigue", HasFatigue);

            var keys = new string[]
            {
                "dates",
            };

            // Only "dates" is observed. Changes to it are turned into per-cycle calendar entries
            // by VariableObserver.
            inkStory.ObserveVariables(keys, VariableObserver);

            story = new StoryPlus
            {
                story = inkStory
            }.Init();

            // Snapshots the current lists so the first observed change to dates is compared
            // against the loaded state, not against nothing.
            locationsCache = Locations;
            roadsCache = Roads;
            datesCache = Dates;

            // The state now lives in the story, so the copy is dropped until the next Save.
            inkState = null;

            return this;
        }

        /// <summary>
        /// Starts a new run from the given cards. The story is still null here, so Reset skips the
        /// Ink reset and InitX must follow.
        /// </summary>
        public static SaveManager Create(List<CardDef> playerDeck)
        {
            var save = new SaveManager();
            save.Reset(playerDeck);

            return save;
        }

        /// <summary>
        /// Every collection is allocated here so Reset can clear them instead of replacing them.
        /// </summary>
        public SaveManager()
        {
            this.playerDeck = null;

            version = kCurrentVersion;

            deck = new List<string>(20);
            flowState = FlowState.Tutorial0;
            inkState = null;
            revealRoads = new List<string>();
            revealNodes = new List<string>();
            seenSpecialEvents = new List<string>();
            currentEvent = null;
            hasEvents = false;
            // Six entries, one per cycle value from 0 to kMaxCycle, so calendar[Cycle] indexes
            // directly by cycle number.
            calendar = new CalendarCycleData[kMaxCycle + 1];
            tutorialFlags = TutorialType.None;
            
            for (int i = 0; i < calendar.Length; i++)
            {
                calendar[i] = new CalendarCycleData();
            }

            mad = new List<string>();
            eventHistory = new List<EventHistory>(100);
            seen = new List<string>(kMaxCycle * 8);

            gotFatigue = false;
            runId = null;
        }

        /// <summary>
        /// Wraps each CardDef in a new PlayerCardDef, replacing any existing deck list.
        /// </summary>
        public void InitDeck(List<CardDef> playerDeck)
        {
            this.playerDeck = new List<PlayerCardDef>(playerDeck.Count);

            for (int i = 0; i < playerDeck.Count; i++)
            {
                this.playerDeck.Add(new PlayerCardDef(playerDeck[i]));
            }
        }

        /// <summary>
        /// Returns every field to a new-run state in place. If the story is already bound, it also
        /// resets the Ink state and refreshes the list caches so later diffs start from the reset
        /// values.
        /// </summary>
        public void Reset(List<CardDef> playerDeck)
        {
            version = kCurrentVersion;
            
            InitDeck(playerDeck);

            flowState = FlowState.Tutorial0;
            inkState = null;
            revealRoads.Clear();
            revealNodes.Clear();
            seenSpecialEvents.Clear();
            currentEvent = null;
            hasEvents = false;
            tutorialFlags = TutorialType.None;
            
            for (int i = 0; i < calendar.Length; i++)
            {
                calendar[i].Clear();
            } 

            if (story != null)
            {
                story.story.ResetState();
                locationsCache = Locations;
                roadsCache = Roads;
                datesCache = Dates;
            }

            // New seed for the ImportantRandom methods, drawn from the global generator.
            ss = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            mad.Clear();
            eventHistory.Clear();
            deck.Clear();
            gotFatigue = false;
            seen.Clear();
            runId = null;
        }

        /// <summary>
        /// When set, VariableObserver returns without recording anything.
        /// </summary>
        [NonSerialized] public bool ignoreInkUpdates = false;
        private InkList locationsCache;
        private InkList roadsCache;
        private InkList datesCache;

        /// <summary>
        /// Ink callback for observed variables. For "dates", the items in the new list that are
        /// missing from the cached list are recorded as unlocked in the current cycle's calendar,
        /// and the cache is updated. For example, going from {a} to {a, b} adds only b.
        /// </summary>
        public void VariableObserver(string key, object value)
        {
            if (ignoreInkUpdates)
            {
                return;
            }

            var list = value as InkList;

            if (key == "dates")
            {
                // The cache is replaced right after the diff, so the same date is never recorded
                // twice.
                var newDates = list.Without(datesCache);
                datesCache = list;

                foreach (var kv in newDates)
                {
                    calendar[Cycle].dates.Add(new DateUnlockData
                    {
                        id = kv.Key.itemName
                    });
                }
            }
        }

        public List<string> GetInventory()
        {
            return Items.Select(kv => kv.Key.itemName).ToList();
        }

        /// <summary>
        /// Marks that fatigue was ever gained and adds one fatigue card to the deck.
        /// </summary>
        public void AddFatigue()
        {
            gotFatigue = true;
            playerDeck.Add(new PlayerCardDef(CardDef.Fatigue));
        }

        public void ClearFatigue()
        {
            // Walks backwards so RemoveAt does not shift cards that are still unvisited.
            for (var cardIndex = playerDeck.Count - 1; cardIndex >= 0; cardIndex--)
            {
                var pcd = playerDeck[cardIndex];
                
                if (pcd.def.IsFatigue)
                {
                    playerDeck.RemoveAt(cardIndex);
                }
            }
        }

        /// <summary>
        /// Skipped while the application is quitting. onSave listeners and the analytics flush run
        /// before anything is written, so their changes to this object are included in the file.
        /// </summary>
        public void Save()
        {
            if (Bootstrap.quitting)
            {
                return;
            }

            onSave?.Invoke();

            Analytics.FlushEvents();
            
            string json;
            
            // Ink state and the deck strings are copied into serialized fields just for the JSON
            // write.
            inkState = story.story.state.ToJson();

            deck.Clear();

            foreach (var pcd in playerDeck)
            {
                deck.Add(pcd.GetString());
            }

            // JsonUtility serializes this object's public and [SerializeField] fields; playerDeck
            // is skipped because it is [NonSerialized].
            json = JsonUtility.ToJson(this, false);
            json = XtremeOR.Go(json);

            File.WriteAllText(Path, json);

            // Clears the state copy again so the object does not hold a stale Ink snapshot.
            inkState = null;
        }

        /// <summary>
        /// Returns false with save null if the file is missing or empty. Otherwise it reverses
        /// Save's XtremeOR.Go step, deserializes, and rebuilds playerDeck from the deck strings.
        /// The result still needs InitX before its story is usable.
        /// </summary>
        public static bool Load(out SaveManager save)
        {
            save = null;

            if (File.Exists(Path) == false)
                return false;
            string json = File.ReadAllText(Path);

            if (string.IsNullOrEmpty(json) == false)
            {
                json = XtremeOR.Go(json);

                save = JsonUtility.FromJson<SaveManager>(json);

                save.playerDeck = new List<PlayerCardDef>(20);

                foreach (var s in save.deck)
                {
                    save.playerDeck.Add(PlayerCardDef.FromString(s));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Appends to the caller's list the master data for each location in the Ink locations
        /// list, without clearing it first.
        /// </summary>
        public void GetUnlockedLocations(List<LocationData> locations)
        {
            foreach (var kv in Locations)
            {
                var id = kv.Key.itemName;
                locations.Add(MasterLocationData.Instance.Get(id));
            }
        }

        /// <summary>
        /// Appends the master road whose Id matches each item in the Ink roads list. An id with no
        /// match appends null.
        /// </summary>
        public void GetUnlockedRoads(List<RoadData> roads)
        {
            foreach (var kv in Roads)
            {
                var id = kv.Key.itemName;
                roads.Add(MasterRoadData.Instance.data.Find(rd => rd.Id == id));
            }
        }

        /// <summary>
        /// Ink external: cost between two locations over every location and road in the master
        /// data, ignoring what is unlocked.
        /// </summary>
        public static object GetTravelCost(string location0, string location1)
        {
            locations.Clear();

            foreach (var ld1 in MasterLocationData.Instance.data)
            {
                locations.Add(ld1.Id);
            }

            return GetCost(location0, location1, locations, MasterRoadData.Instance.data);
        }

        /// <summary>
        /// Ink external: the same cost search limited to the roads and locations unlocked in the
        /// Ink lists.
        /// </summary>
        public static object GetCurrentTravelCost(string location0, string location1)
        {
            roads.Clear();
            Instance.GetUnlockedRoads(roads);

            locationData.Clear();
            Instance.GetUnlockedLocations(locationData);

            locations.Clear();

            foreach (var ld1 in locationData)
            {
                locations.Add(ld1.Id);
            }

            return GetCost(location0, location1, locations, roads);
        }

        /// <summary>
        /// Fills paths with the routes from location0, using the current cycle's RailroadMode. It
        /// returns the cost of the first path ending at location1. The result is boxed as object
        /// for Ink.
        /// </summary>
        public static object GetCost(string location0, string location1, List<string> locations, List<RoadData> roads)
        {
            paths.Clear();

            Lib.GetAvailableLocations(location0, locations, roads, paths, Instance.RailroadMode);

            foreach (var path in paths)
            {
                if (path.locationIds.Last() == location1)
                {
                    return path.cost;
                }
            }

            // int.MaxValue means location1 was not reached.
            return int.MaxValue;
        }

        /// <summary>
        /// Ink external: true when the NPC has reached its madness threshold but has not yet been
        /// marked as seen mad.
        /// </summary>
        public static object IsMadExternal(string npcId)
        {
            var nd = MasterNPCData.Instance.Get(npcId);
            return Instance.IsNewlyMad(nd);
        }

        public static object SeenMadExternal(string npcId)
        {
            return Instance.IsSeenMad(npcId);
        }

        public static object GetLocationName(string locationId)
        {
            return MasterLocationData.Instance.Get(locationId).locationName;
        }

        public static object HasFatigue()
        {
            return Instance.GetFatigueCount() > 0;
        }

        /// <summary>
        /// Returns false if the flag was already set. Otherwise it sets the flag and returns
        /// Settings.Tutorials, so true is returned at most once per flag and only while that
        /// setting is on.
        /// </summary>
        public bool SetTutorialFlag(TutorialType type)
        {
            if (tutorialFlags.HasFlag(type))
            {
                return false;
            }

            tutorialFlags |= type;
            return Settings.Tutorials;
        }

        public bool HasTutorialFlag(TutorialType type)
        {
            return tutorialFlags.HasFlag(type);
        }

        public LocationData GetCurrentLocationData()
        {
            return MasterLocationData.Instance.Get(CurrentLocation);
        }

        /// <summary>
        /// True once the player is back at "home" after left_home has been set.
        /// </summary>
        public bool WillEndCycle()
        {
            return CurrentLocation == "home" && LeftHome;
        }

        /// <summary>
        /// Adds a fatigue card for each fatigue day passed, then stores the new time. For example,
        /// Time 3 with t = 2 checks days 4 and 5, but not day 3.
        /// </summary>
        public void AddTime(int t)
        {
            var globalData = GlobalData.Instance;
            var oldTime = Time;
            var nextTime = oldTime + t;

            for (var time = oldTime + 1; time <= nextTime; time++)
            {
                if (globalData.IsFatigueDay(time))
                {
                    AddFatigue();
                }
            }

            Time = nextTime;
        }

        /// <summary>
        /// Returns no events for a location once any seen special event belongs to it; otherwise
        /// the current cycle's events for that location.
        /// </summary>
        public List<SpecialEventData> GetLocationEvents(LocationData locationData)
        {
            if (seenSpecialEvents.Any(
                    id => MasterSpecialEventData.Instance.Get(id).location ==
                          locationData))
            {
                return new List<SpecialEventData>();
            }

            return MasterSpecialEventData.Instance.GetLocationEvents(Cycle, locationData);
        }

        /// <summary>
        /// Builds a display copy of the deck in which all fatigue cards collapse into at most one
        /// unshielded and one shielded card, and returns the real counts. For example, 2 unshielded
        /// and 1 shielded fatigue give two extra cards and counts 2 and 1. The stored deck is
        /// unchanged, because Where and ToList build a new list.
        /// </summary>
        public (List<PlayerCardDef>, int, int) GetStackedFatigueDeck()
        {
            var playerDeck = this.playerDeck;

            var fatigueCount = playerDeck.Count(pcd => pcd.def.IsFatigue && !pcd.shield);
            var shieldFatigueCount = playerDeck.Count(pcd => pcd.def.IsFatigue && pcd.shield);

            playerDeck = playerDeck.Where(pcd => !pcd.def.IsFatigue).ToList();

            if (fatigueCount > 0)
            {
                playerDeck.Add(new PlayerCardDef
                {
                    def = CardDef.Fatigue,
                });
            }

            if (shieldFatigueCount > 0)
            {
                playerDeck.Add(new PlayerCardDef
                {
                    def = CardDef.Fatigue,
                    shield = true
                });
            }

            return (playerDeck, fatigueCount, shieldFatigueCount);
        }

        public int GetFatigueCount()
        {
            return playerDeck.Count(pcd => pcd.def.IsFatigue);
        }

        public bool HasSeenCalendarAnim()
        {
            return calendar[Cycle].seen;
        }

        /// <summary>
        /// Marks the current cycle's calendar animation as seen and always returns true.
        /// </summary>
        public bool SetSeenCalendarAnim()
        {
            return calendar[Cycle].seen = true;
        }

        /// <summary>
        /// Holds the global Random state between ImportantRandomStart and ImportantRandomEnd.
        /// </summary>
        private Random.State cachedRandomState;

        /// <summary>
        /// Switches the global Random to the saved seed ss, keeping the previous state aside. Must
        /// be paired with ImportantRandomEnd.
        /// </summary>
        public void ImportantRandomStart()
        {
            cachedRandomState = Random.state;
            Random.InitState(ss);
        }

        public void ImportantRandomEnd()
        {
            // The next seed is drawn from the seeded sequence before restoring the global state,
            // so important draws follow a repeatable chain from ss that survives save and load.
            ss = Random.Range(int.MinValue, int.MaxValue);
            Random.state = cachedRandomState;
            cachedRandomState = default;
        }

        public float ImportantRandomValue()
        {
            ImportantRandomStart();
            var result = UnityEngine.Random.value;
            ImportantRandomEnd();

            return result;
        }

        public T ImportantRandomElement<T>(IEnumerable<T> collection)
        {
            ImportantRandomStart();
            var result = collection.RandomElement();
            ImportantRandomEnd();

            return result;
        }

        /// <summary>
        /// End day of the first main-type date unlocked in this cycle, or -1 if there is none or
        /// the cycle is past kMaxCycle.
        /// </summary>
        public int GetCurrentMainQuestEndDay()
        {
            var cycle = Cycle;

            if (cycle > kMaxCycle)
            {
                return -1;
            }

            var dates = calendar[cycle].dates;
            var mdd = MasterDateData.Instance;

            foreach (var unlock in dates)
            {
                if (mdd.Get(unlock.id).type == DateType.Main)
                {
                    return story.GetDateEnd(unlock.id);
                }
            }

            return -1;
        }

        /// <summary>
        /// Wins in the event history for this NPC; GetDiscordanceCount counts the losses for the
        /// same events.
        /// </summary>
        public int GetConcordanceCount(string npcId)
        {
            var med = MasterEventData.Instance;

            return eventHistory.Where(eh => med.Get(eh.id).npc.id == npcId)
                .Sum(eh => Utilities.Int(eh.win));
        }

        public int GetDiscordanceCount(string npcId)
        {
            var med = MasterEventData.Instance;

            return eventHistory.Where(eh => med.Get(eh.id).npc.id == npcId)
                .Sum(eh => 1 - Utilities.Int(eh.win));
        }

        /// <summary>
        /// True when the NPC is not yet marked mad and its losses meet data.mad. With data.mad = 3,
        /// two losses give false and three give true.
        /// </summary>
        public bool IsNewlyMad(NPCData data)
        {
            return !mad.Contains(data.id) && GetDiscordanceCount(data.id) >= data.mad;
        }

        public bool IsSeenMad(string npcId)
        {
            return mad.Contains(npcId);
        }

        public void SeeMad(string id)
        {
            mad.Add(id);
        }

        /// <summary>
        /// Records an event result together with the current location, cycle and day taken from the
        /// Ink variables.
        /// </summary>
        public void AddEventHistory(string id, bool win, string itemId, bool surprise)
        {
            var eh = new EventHistory
            {
                id = id,
                lid = CurrentLocation,
                iid = itemId,
                cycle = Cycle,
                day = Time,
                win = win,
                surprise = surprise,
            };

            eventHistory.Add(eh);
        }

        /// <summary>
        /// Numbered from 1, one event per line.
        /// </summary>
        public string GetEventHistoryString()
        {
            return string.Join("\n", eventHistory.Select((eh, i) => $"{i + 1}. {eh.ToString()}"));
        }

        public void GetPlayedEvents(string npcId, List<EventHistory> results)
        {
            var med = MasterEventData.Instance;

            foreach (var eh in eventHistory)
            {
                var ed = med.Get(eh.id);

                if (ed.npc.id == npcId)
                {
                    results.Add(eh);
                }
            }
        }

        /// <summary>
        /// Records a location or road reveal in the current cycle's calendar with the current day.
        /// An id already revealed is ignored, so each id appears in the calendar at most once.
        /// </summary>
        public void Unlock(BarkLine line)
        {
            var id = line.unlockId;
            var npc = line.unlockNpc;

            if (line.IsLocation)
            {
                if (revealNodes.Contains(id))
                {
                    return;
                }

                calendar[Cycle].locations.Add(new CalendarUnlockData
                {
                    day = Time,
                    id = id,
                    npc = npc,
                });

                revealNodes.Add(id);
            }
            else
            {
                if (revealRoads.Contains(id))
                {
                    return;
                }

                calendar[Cycle].roads.Add(new CalendarUnlockData
                {
                    day = Time,
                    id = id,
                    npc = npc,
                    rev = line.rev,
                });

                revealRoads.Add(id);
            }
        }

        public void SeeNPC(string id)
        {
            if (seen.Contains(id) == false)
            {
                seen.Add(id);
            }
        }

        /// <summary>
        /// New only if not in the local seen list and not in the Ink npcs_met list.
        /// </summary>
        public bool IsCharacterNew(string id)
        {
            return !seen.Contains(id) && !NPCsMet.ContainsItemNamed(id);
        }

        public Action onSave;

        /// <summary>
        /// A run counts as started once StartRun has given it an id; Reset clears the id.
        /// </summary>
        public bool StartedRun => !string.IsNullOrEmpty(runId);

        public void StartRun()
        {
            runId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Picks the location with the most recorded events, leaving out the excluded ones. The
        /// score is events × 100000 plus Ink visits, so visits only break ties. For example, 2
        /// events and 7 visits score 200007, which beats 1 event and 50 visits at 100050.
        /// </summary>
        public LocationData GetLocationDataWithHighestEventCount(HashSet<LocationData> exclude)
        {
            var mld = MasterLocationData.Instance;
            var groups = eventHistory
                .GroupBy(eh => mld.Get(eh.lid))
                .Where(g => !exclude.Contains(g.Key))
                .Select(g => new
                {
                    ld = g.Key,
                    count = g.Count() * 100000 + story.GetVisits(g.Key.id)
                })
                .OrderByDescending(e => e.count);

            // With no eligible history, the location with id "pachenco" is returned.
            if (groups.Count() == 0)
            {
                return mld.Get("pachenco");
            }

            return groups.First().ld;
        }
    }
}

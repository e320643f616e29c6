using System;
using System.Collections.Generic;
using System.Linq;
using Ink.Runtime;
using UnityEngine.AddressableAssets;

namespace Mivitec
{
    /// <summary>
    /// Wraps the Ink story. Events are knots named event_&lt;id&gt;; what is where and when is asked
    /// of the story's functions (npcs_at, npc_event, enter_event, exit_event...), so everything
    /// lives in the Ink state and a reloaded state needs nothing rebuilt.
    /// </summary>
    public class StoryPlus
    {
        const string kEventPrefix = "event_";

        public Story story;

        readonly InkTagParser parser = new InkTagParser();
        readonly Dictionary<object, Dictionary<string, List<string>>> observed = new Dictionary<object, Dictionary<string, List<string>>>();
        string knot;
        string mood;
        string soldTo;
        string soldExpression;

        public StoryPlus()
        {
            parser.onMood += m => mood = m;
            parser.onSold += (id, expression) =>
            {
                soldTo = id;
                soldExpression = expression;
            };
            parser.onUnsold += () => soldTo = null;
        }

        public StoryPlus Init()
        {
            return this;
        }

        public static string KnotToEventID(string knotName) => knotName.Substring(kEventPrefix.Length);

        public T GetVariable<T>(string name) => (T)story.variablesState[name];

        public void SetVariable(string name, object value) => story.variablesState[name] = value;

        public void AddListItem(string listName, string itemName)
        {
            // A copy, so a list still shared with the story's defaults is never changed in place.
            var list = new InkList(GetVariable<InkList>(listName));
            list.AddItem(itemName);
            SetVariable(listName, list);
        }

        public void RemoveListItem(string listName, string itemName)
        {
            var list = new InkList(GetVariable<InkList>(listName));
            list.Remove(new InkListItem(listName, itemName));
            SetVariable(listName, list);
        }

        public void DidAdvanceTime(int previousTime) => story.EvaluateFunction("did_advance_time", previousTime);

        public void TryFailCaravanRoute(int day) => story.EvaluateFunction("try_fail_caravan_route", day);

        public bool WillEnterLocation(string locationId, out string knotName) => EventKnot("enter_event", locationId, out knotName);

        public void DidEnterLocation(string locationId) => story.EvaluateFunction("did_enter_location", locationId);

        public bool WillExitLocation(string locationId, out string knotName) => EventKnot("exit_event", locationId, out knotName);

        /// <summary>
        /// Visits are counted on leaving, so a first arrival always reads 0.
        /// </summary>
        public void DidExitLocation(string locationId) => SetVariable("visits_" + locationId, GetVisits(locationId) + 1);

        public int GetVisits(string locationId) => GetVariable<int>("visits_" + locationId);

        public bool HasKnownContent(LocationData location) =>
            location.special
                ? SaveManager.Instance.GetLocationEvents(location).Count > 0
                : GetNPCsAtLocation(location.id).Any(kv => HasKnownContent(kv.Key.itemName));

        public bool HasKnownContent(string npcId) => PeekEvent(npcId, out _);

        /// <summary>
        /// At most one event per character at the location: the next one on its thread.
        /// </summary>
        public List<EventData> GetAvailableEvents(string locationId, List<EventData> allEvents)
        {
            var events = new List<EventData>();
            foreach (var kv in GetNPCsAtLocation(locationId))
            {
                if (PeekEvent(kv.Key.itemName, out var eventId))
                {
                    events.Add(allEvents.Find(e => e.id == eventId));
                }
            }

            return events;
        }

        /// <summary>
        /// The next event id on a character's thread.
        /// </summary>
        public bool PeekEvent(string threadId, out string eventId)
        {
            eventId = (string)story.EvaluateFunction("npc_event", threadId);
            return !string.IsNullOrEmpty(eventId);
        }

        public void StartEvent(EventData eventData, bool surprise)
        {
            knot = kEventPrefix + eventData.id;
        }

        /// <summary>
        /// Runs the event's exit(won, symbol) stitch: its first line is the dialogue, any further
        /// lines the consequence.
        /// </summary>
        public (string dialogue, string continueText) EndEvent(EventData eventData, GameState state, ConnectorType finalSymbol)
        {
            mood = null;
            SetStitch("exit", state == GameState.Win, (int)finalSymbol);
            var lines = new List<string>();

            while (story.canContinue)
            {
                lines.Add(story.Continue().Trim());
                parser.ParseTags(story);
            }

            return (lines.FirstOrDefault(), string.Join("\n", lines.Skip(1)));
        }

        public void SetKnot(string knotName) => knot = knotName;

        /// <summary>
        /// Goes to a stitch of the current knot; its lines are read with GetBarkText.
        /// </summary>
        public void SetStitch(string stitchName, params object[] args) => story.ChoosePathString(knot + "." + stitchName, true, args);

        public string GetStitchText(string stitchName) => GetKnotText(knot + "." + stitchName);

        /// <summary>
        /// The first line at the path. A mood tag on it is kept for SetMoodFromTag.
        /// </summary>
        public string GetKnotText(string knotName)
        {
            mood = null;
            return parser.ParseTags(story, knotName).Trim();
        }

        public void SetMoodFromTag()
        {
            if (mood != null)
            {
                Sound.SetMoodFromString(mood);
            }
        }

        public StoryText GetBarkText()
        {
            return new StoryText
            {
                text = story.Continue().Trim(),
                dropdown = story.currentTags.FirstOrDefault(t => t.StartsWith("locations ") || t.StartsWith("roads "))
            };
        }

        /// <summary>
        /// A line tagged "locations id" or "roads id" unlocks that item: it is added to the list
        /// here. Items already known give no dropdown.
        /// </summary>
        public bool GetDropdown(string dropdown, string npcId, string npcName, string locationId, ref BarkLine line)
        {
            var tokens = dropdown?.Split(' ');

            if (tokens == null || GetVariable<InkList>(tokens[0]).ContainsItemNamed(tokens[1]))
            {
                return false;
            }

            AddListItem(tokens[0], tokens[1]);
            line.unlockSource = tokens[0];
            line.unlockId = tokens[1];
            line.unlockNpc = npcId;

            if (line.IsLocation)
            {
                line.sticker = MasterLocationData.Instance.Get(line.unlockId).sticker;
                line.dropdownText = GetUnlockedLocationText(npcName, line.unlockId);
            }
            else
            {
                var road = MasterRoadData.Instance.Get(line.unlockId);
                // Told from the far end, the road is read backwards.
                line.rev = road.location1.id == locationId;
                line.sticker = road.sticker;
                line.dropdownText = GetUnlockedRoadText(npcName, line.unlockId, line.rev);
            }

            return true;
        }

        public void StartObserveLists(object owner, string[] listNames)
        {
            observed[owner] = listNames.ToDictionary(n => n, ItemNames);
        }

        /// <summary>
        /// The items added to each observed list since StartObserveLists.
        /// </summary>
        public Dictionary<string, List<string>> StopObserveLists(object owner)
        {
            var start = observed[owner];
            observed.Remove(owner);
            return start.ToDictionary(kv => kv.Key, kv => ItemNames(kv.Key).Except(kv.Value).ToList());
        }

        List<string> ItemNames(string listName) => GetVariable<InkList>(listName).Keys.Select(k => k.itemName).ToList();

        public string GetNPCName(NPCData npc) => GetNPCName(npc.id);

        public string GetNPCName(string npcId) => Text("npc_name", npcId);

        public string GetNPCOrVisitorName(string npcOrVisitorId) => npcOrVisitorId == null ? null : GetNPCName(npcOrVisitorId);

        public string GetDescription(string locationOrNpcId) => Text("description", locationOrNpcId);

        public string GetEndingText(string npcId) => Text("ending_text", npcId);

        /// <summary>
        /// After the last cycle characters show their later look (prefab2) where they have one.
        /// </summary>
        public AssetReferenceGameObject GetPortraits(NPCData npc) =>
            GetVariable<int>("cycle") > SaveManager.kMaxCycle ? npc.prefab2 ?? npc.prefab : npc.prefab;

        public InkList GetNPCsAtLocation(string locationId) => (InkList)story.EvaluateFunction("npcs_at", locationId);

        public List<NPCData> GetCharactersAtLocation(string locationId) =>
            GetNPCsAtLocation(locationId).Select(kv => MasterNPCData.Instance.Get(kv.Key.itemName)).ToList();

        /// <summary>
        /// Null unless the character is at a location the player knows.
        /// </summary>
        public LocationData GetKnownNPCLocation(string npcId)
        {
            var known = GetVariable<InkList>("locations");
            return MasterLocationData.Instance.data.FirstOrDefault(
                l => known.ContainsItemNamed(l.id) && GetNPCsAtLocation(l.id).ContainsItemNamed(npcId));
        }

        public MapController.InfoCardText GetMapInfoCardText(string locationId)
        {
            return new MapController.InfoCardText
            {
                location = Text("map_info", locationId, "location"),
                main = Text("map_info", locationId, "main"),
                side = Text("map_info", locationId, "side"),
                caravan = Text("map_info", locationId, "caravan"),
            };
        }

        public string GetUnlockedLocationText(string npcName, string locationId) =>
            $"{npcName} told me about {MasterLocationData.Instance.Get(locationId).locationName}.";

        public string GetUnlockedRoadText(string npcName, string roadId, bool rev)
        {
            var road = MasterRoadData.Instance.Get(roadId);
            var from = rev ? road.location1 : road.location0;
            var to = rev ? road.location0 : road.location1;
            return $"{npcName} showed me the road from {from.locationName} to {to.locationName}.";
        }

        public string GetDateText(string dateId, out bool check)
        {
            check = Convert.ToBoolean(story.EvaluateFunction("date_text", out var text, dateId));
            return text.Trim();
        }

        public int GetDateStart(string dateId) => (int)story.EvaluateFunction("date_start", dateId);

        public int GetDateEnd(string dateId) => (int)story.EvaluateFunction("date_end", dateId);

        public int GetEliasReputation() => GetVariable<int>("elias_reputation");

        public Reputation GetStoreReputation() => (Reputation)GetVariable<int>("store_reputation");

        /// <summary>
        /// Reads the item's knot (item_&lt;id&gt;). A "sold buyer [expression]" tag names who bought it:
        /// a character or a visitor. Unlocks on its lines are added as they are read.
        /// </summary>
        public bool GetSoldItem(string itemId, List<BarkLine> lines, out NPCData npc, out ExpressionType expression, out string visitorId)
        {
            soldTo = soldExpression = null;
            story.ChoosePathString("item_" + itemId);
            var texts = new List<StoryText>();

            while (story.canContinue)
            {
                texts.Add(GetBarkText());
                parser.ParseTags(story);
            }

            var name = GetNPCOrVisitorName(soldTo);

            foreach (var text in texts)
            {
                var line = new BarkLine { text = text.text };
                GetDropdown(text.dropdown, soldTo, name, MasterLocationData.kStoreLocationId, ref line);
                lines.Add(line);
            }

            npc = soldTo == null ? null : MasterNPCData.Instance.Get(soldTo);
            visitorId = npc == null ? soldTo : null;
            expression = soldExpression == null ? ExpressionType.Neutral : NPCView.GetExpression(soldExpression);
            return soldTo != null;
        }

        bool EventKnot(string function, string locationId, out string knotName)
        {
            var eventId = (string)story.EvaluateFunction(function, locationId);
            knotName = string.IsNullOrEmpty(eventId) ? null : kEventPrefix + eventId;
            return knotName != null;
        }

        string Text(string function, params object[] args)
        {
            story.EvaluateFunction(function, out var text, args);
            return text.Trim();
        }
    }
}

/*
 * Collects gameplay analytics as named events whose payload struct is turned into JSON when it is
 * enqueued, and sends them later as a batch. Each payload carries ver, pid, cyc and day, copied
 * from SaveManager.Instance's version, run id, cycle and time when the event is built. Events wait
 * in a static queue until FlushEvents sends them through Unity's AnalyticsEvent.Custom as a single
 * parameter named p, or until ClearEvents discards them. Event-end data is built in two steps:
 * EndEvent0 returns the struct, and EndEvent1 adds the card fields and enqueues it.
 */
using System.Collections.Generic;
using System.Linq;
using Ink.Runtime;
using UnityEngine;
using UnityEngine.Analytics;


namespace Mivitec
{
    public static class Analytics
    {
        /// <summary>
        /// A queued entry holds the event name and its payload already serialized, so later changes
        /// to game state don't alter it.
        /// </summary>
        public struct CustomEvent
        {
            public string name;
            public string data;  // json
        }

        [System.Serializable]
        public struct StartRunData
        {
            public int ver;
            public string pid;
            public int cyc;
            public int day;
        }

        [System.Serializable]
        public struct EndRunData
        {
            public int ver;
            public string pid;
            public int cyc;
            public int day;
            public int erep;
        }

        [System.Serializable]
        public struct EndEventData
        {
            public string id;
            public string loc;
            public int win;
            public int sup;
            public int chk;
            public int strk;
            public string[] deck;
            public int ftg;
            public string locget;
            public string rdget;
            public string itget;
            public string itlose;
            public string crdget;
            public string crdlose;
            public int ver;
            public string pid;
            public int cyc;
            public int day;
        }

        [System.Serializable]
        public struct BeginCycleData
        {
            public string[] locs;
            public string[] rds;
            public string[] deck;
            public int ver;
            public string pid;
            public int cyc;
            public int day;
        }

        [System.Serializable]
        public struct DateProgressData
        {
            /// <summary>
            /// d is the date key that was found, and v holds the integer values of that Ink list's
            /// items.
            /// </summary>
            public string d;
            public int[] v;
        }

        [System.Serializable]
        public struct EndCycleData
        {
            public List<DateProgressData> dates;
            public int ver;
            public string pid;
            public int cyc;
            public int day;
        }

        /// <summary>
        /// Pending events in the order they were enqueued. FlushEvents removes the ones it sends,
        /// and ClearEvents drops them all.
        /// </summary>
        private static List<CustomEvent> queue = new List<CustomEvent>();
        /// <summary>
        /// A single reused parameter dictionary; FlushEvents overwrites its only key "p" for each
        /// event before sending.
        /// </summary>
        private static Dictionary<string,object> p = new Dictionary<string, object>(1);
        /// <summary>
        /// Scratch list reused by EndCycle, which clears it both before and after use.
        /// </summary>
        private static List<DateProgressData> dateProgress = new List<DateProgressData>();

        public static SaveManager SM { get { return SaveManager.Instance; } }

        private static string[] GetDeckArray()
        {
            // Fatigue cards are left out of the deck listing; event-end data reports them
            // separately as a count in ftg.
            return SM.playerDeck.Where(cd => !cd.def.IsFatigue).Select(cd => cd.def.ToString()).ToArray();
        }

        public static void StartRun()
        {
            EnqueueEvent("run_start", new StartRunData {
                ver = SM.version,
                pid = SM.runId,
                cyc = SM.Cycle,
                day = SM.Time
            });
        }

        public static void EndRun()
        {
            EnqueueEvent("run_end", new EndRunData {
                ver = SM.version,
                pid = SM.runId,
                cyc = SM.Cycle,
                day = SM.Time,
                erep = SM.story.GetEliasReputation()
            });
        }

        /// <summary>
        /// Nothing is queued here; the returned struct reaches the queue only through EndEvent1,
        /// which fills crdget and crdlose. Deck, fatigue and the common fields are captured now,
        /// not when EndEvent1 runs.
        /// </summary>
        public static EndEventData EndEvent0(string eventId, bool win, bool surprise, int checks, int strikes, string locationId,
            string locationUnlock, string roadUnlock, string itemGet, string itemLose)
        {
            return new EndEventData {
                id = eventId,
                loc = locationId,
                win = Utilities.Int(win),
                sup = Utilities.Int(surprise),
                chk = checks,
                strk = strikes,
                deck = GetDeckArray(),
                ftg = SM.GetFatigueCount(),
                locget = locationUnlock,
                rdget = roadUnlock,
                itget = itemGet,
                itlose = itemLose,
                ver = SM.version,
                pid = SM.runId,
                cyc = SM.Cycle,
                day = SM.Time
            };
        }

        public static void EndEvent1(EndEventData endEventData, CardDef cardGet, CardDef cardLose)
        {
            // A card that IsNone is recorded as null instead of its name. endEventData is a struct
            // copy, so these assignments don't change the caller's value.
            endEventData.crdget = cardGet.IsNone ? null : cardGet.ToString();
            endEventData.crdlose = cardLose.IsNone ? null : cardLose.ToString();
            EnqueueEvent("event_end", endEventData);
        }

        public static void BeginCycle(string[] locationUnlocks, string[] roadUnlocks)
        {
            EnqueueEvent("cycle_start", new BeginCycleData {
                locs = locationUnlocks,
                rds = roadUnlocks,
                deck = GetDeckArray(),
                ver = SM.version,
                pid = SM.runId,
                cyc = SM.Cycle,
                day = SM.Time
            });
        }

        private static readonly Dictionary<string,string> caravanDates = new Dictionary<string,string> {
            ["caravan_pachenco"] = "date_caravan",
            ["secondroute_pachenco"] = "date_secondroute",
            ["fullroute_pachenco"] = "date_fullroute",
            ["lastroute_pachenco"] = "date_lastroute"
        };


        public static void EndCycle()
        {
            dateProgress.Clear();
            int cycle = SM.Cycle;
            // Each date listed in the calendar entry for the current cycle yields at most one
            // progress record.
            foreach (DateUnlockData dateUnlockData in SM.calendar[cycle].dates)
            {
                string dateId = dateUnlockData.id;
                // The Ink variable is first looked up as "date_" plus the id. If that is missing
                // and the id is a caravan key, dateId is replaced by the mapped variable name. For
                // "caravan_pachenco", "date_caravan_pachenco" is tried first, then "date_caravan",
                // and d is recorded as "date_caravan". Dates with neither variable are skipped.
                InkList inkList = SM.story.GetVariable<InkList>("date_" + dateId);
                if (inkList == null && caravanDates.TryGetValue(dateId, out dateId))
                    inkList = SM.story.GetVariable<InkList>(dateId);
                if (inkList != null)
                    dateProgress.Add(new DateProgressData { d = dateId, v = inkList.Values.ToArray() });
            }
            EnqueueEvent("cycle_end", new EndCycleData {
                dates = dateProgress,
                ver = SM.version,
                pid = SM.runId,
                cyc = SM.Cycle,
                day = SM.Time
            });
            // EnqueueEvent has already turned the list into JSON, so clearing it here leaves the
            // queued event intact.
            dateProgress.Clear();
        }

        private static void EnqueueEvent(string name, object data)
        {
            // Serializing right away freezes the payload; JsonUtility writes the public fields of
            // the serializable struct.
            string json = JsonUtility.ToJson(data);
            queue.Add(new CustomEvent {name = name, data = json});
        }

        public static void FlushEvents()
        {
            // Counts the events accepted so far in this pass, so the queue can be trimmed on
            // failure.
            int sent = 0;
            foreach (CustomEvent customEvent in queue)
            {
                string name = customEvent.name;
                p["p"] = customEvent.data;
                AnalyticsResult result = AnalyticsEvent.Custom(name, p);
                // On the first failure it stops and keeps the events not yet sent for the next flush.
                if (result != AnalyticsResult.Ok)
                {
                    Debug.LogError($"Error sending {name}: {result}");
                    // Example: with five queued events and the third one failing, sent is 2, so
                    // the first two are removed and the failed event plus the last two stay.
                    // Returning straight after RemoveRange keeps the foreach from advancing over
                    // the changed list.
                    queue.RemoveRange(0, sent);
                    return;
                }
                sent++;
            }

            // Reached only when every event returned Ok, so the whole queue is emptied.
            ClearEvents();
        }

        public static void ClearEvents()
        {
            queue.Clear();
        }
    }
}

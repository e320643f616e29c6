using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ink.Runtime;
using UnityEngine;
using Xunit;

namespace Mivitec.Tests
{
    /// <summary>
    /// Saving and loading a run, old saves, and the travel costs over the roads.
    /// </summary>
    public class SaveTests
    {
        static Story NewStory() => new Story(Resources.Load<TextAsset>("story").text);

        /// <summary>
        /// A new save on the current data, as Bootstrap makes one.
        /// </summary>
        static SaveManager NewSave()
        {
            TestSetup.InitData();
            return SaveManager.Create(PlayerData.Instance.tutorialCards).InitX(NewStory());
        }

        [Fact]
        public void SavedRunLoadsBackAsItWas()
        {
            var save = NewSave();
            var flow = new FlowRunner(save);
            flow.BeginCycle();
            flow.EndCycle();
            flow.BeginCycle();
            save.InitDeck(PlayerData.Instance.cards);
            save.AddTime(10);
            save.CurrentLocation = "pachenco";
            save.story.AddListItem("items", "bone");
            save.Unlock(new BarkLine { unlockSource = "roads", unlockId = "home_pachenco", unlockNpc = "elias" });
            save.AddEventHistory("dog_intro", true, "bone", false);
            save.SeeMad("nadine");
            save.SeeNPC("dog");
            save.SetTutorialFlag(TutorialType.Chain);
            save.seenSpecialEvents.Add("special_add_effect");
            save.flowState = FlowState.ChooseEvent;
            save.currentEvent = "nadine_welcome";
            save.StartRun();

            // The analytics queued so far go out with the save, once.
            Analytics.StartRun();
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                save.Save();
                save.Save();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("Analytics run_start") && l.Contains(save.runId));
            var file = File.ReadAllText(SaveManager.Path);
            Assert.DoesNotContain("flowState", file);
            Assert.StartsWith("{\"version\":1,\"deck\":[\"1,1,0,0\",", XtremeOR.Go(file));

            Assert.True(SaveManager.Load(out var loaded));
            loaded.InitX(NewStory());
            Assert.Equal(save.playerDeck, loaded.playerDeck);
            Assert.Equal(1, loaded.GetFatigueCount());
            Assert.Equal((FlowState.ChooseEvent, "nadine_welcome", TutorialType.Chain), (loaded.flowState, loaded.currentEvent, loaded.tutorialFlags));
            Assert.Equal((1, 11, "pachenco"), (loaded.Cycle, loaded.Time, loaded.CurrentLocation));
            Assert.Equal(new[] { "bone" }, loaded.GetInventory());
            Assert.Equal(new[] { "elias_birthday", "caravan_pachenco" }, loaded.calendar[1].dates.Select(d => d.id));
            Assert.Equal(("home_pachenco", "elias", 11), (loaded.calendar[1].roads[0].id, loaded.calendar[1].roads[0].npc, loaded.calendar[1].roads[0].day));
            Assert.Equal("dog_intro 1 11 pachenco concordance bone ", loaded.GetEventHistoryString().Substring(3));
            Assert.True(loaded.IsSeenMad("nadine") && !loaded.IsCharacterNew("dog"));

            // Saving the loaded run writes the same file, and its seeded draws go on as they would have.
            loaded.Save();
            Assert.Equal(file, File.ReadAllText(SaveManager.Path));
            Assert.Equal(save.ImportantRandomValue(), loaded.ImportantRandomValue());
        }

        /// <summary>
        /// A version 0 save still in the tutorial starts over; any other runs on the version 0 story
        /// and events until the next new save.
        /// </summary>
        [Fact]
        public void Version0SaveRunsOnVersion0Data()
        {
            var save = NewSave();
            var current = MasterEventData.Instance;
            var go = new GameObject("Bootstrap");
            go.SetActive(false);
            var bootstrap = go.AddComponent<Bootstrap>();
            bootstrap.inkJson = Resources.Load<TextAsset>("story");

            save.version = 0;
            save.Save();
            Assert.True(bootstrap.ReinitializeSaveAndFlow());
            Assert.NotSame(save, SaveManager.Instance);
            Assert.Equal((1, FlowState.Tutorial0), (SaveManager.Instance.version, SaveManager.Instance.flowState));
            Assert.Equal("story", bootstrap.inkJson.name);

            // A version 0 run out of the tutorial, made on the version 0 story.
            save = SaveManager.Create(PlayerData.Instance.cards).InitX(new Story(Resources.Load<TextAsset>("Version 0/story_0").text));
            save.version = 0;
            save.flowState = FlowState.Map;
            save.Save();
            Assert.True(bootstrap.ReinitializeSaveAndFlow());
            Assert.Equal((0, FlowState.Map), (SaveManager.Instance.version, SaveManager.Instance.flowState));
            Assert.Equal("story_0", bootstrap.inkJson.name);
            Assert.Same(Resources.Load<MasterEventData>("Version 0/event_data_0"), MasterEventData.Instance);
            Assert.Equal("tutorial_intro", MasterEventData.Instance.data[0].id);

            // Loading again keeps the current data aside only once.
            Assert.True(bootstrap.ReinitializeSaveAndFlow());
            bootstrap.ResetAndReinitializeSaveAndFlow();
            Assert.Equal("story", bootstrap.inkJson.name);
            Assert.Same(current, MasterEventData.Instance);
            Assert.True(SaveManager.Load(out var fresh));
            Assert.Equal((1, FlowState.Tutorial0), (fresh.version, fresh.flowState));
            UnityEngine.Object.DestroyImmediate(go);
        }

        /// <summary>
        /// The story's get_travel_cost goes over the whole map; get_current_travel_cost only over
        /// what is unlocked.
        /// </summary>
        [Fact]
        public void TravelCostsForTheStory()
        {
            var save = NewSave();
            save.Cycle = 1;
            Assert.Equal(5, SaveManager.GetTravelCost("home", "old_marae"));
            Assert.Equal(0, SaveManager.GetTravelCost("pachenco", "pachenco"));
            Assert.Equal(int.MaxValue, SaveManager.GetCurrentTravelCost("home", "pachenco"));
            save.story.AddListItem("locations", "pachenco");
            save.story.AddListItem("roads", "home_pachenco");
            Assert.Equal(3, SaveManager.GetCurrentTravelCost("home", "pachenco"));
            Assert.Equal(int.MaxValue, SaveManager.GetCurrentTravelCost("home", "old_marae"));
            save.story.AddListItem("locations", "old_marae");
            save.story.AddListItem("roads", "home_old_marae");
            Assert.Equal(6, SaveManager.GetCurrentTravelCost("home", "old_marae"));

            // Every road joins the very location assets the map lists.
            var locations = MasterLocationData.Instance.data;
            Assert.All(MasterRoadData.Instance.data, r => Assert.True(locations.Contains(r.location0) && locations.Contains(r.location1)));
            Assert.Equal(Region.Home | Region.Delta, MasterRoadData.Instance.Get("home_old_marae").Region);
        }

        /// <summary>
        /// One cheapest path per reachable unlocked location over the shipped map, the start first; ties go
        /// to fewer stops; the anka to bukam_boro road costs cost2 by rail, stored in that order only.
        /// </summary>
        [Fact]
        public void CheapestPathsAndRailroadCosts()
        {
            TestSetup.InitData();
            var roads = MasterRoadData.Instance.data.ToList();
            var unlocked = MasterLocationData.Instance.data.Select(l => l.id).ToList();

            string Paths(string start, bool railroad)
            {
                var paths = new List<Lib.Path>();
                Lib.GetAvailableLocations(start, unlocked, roads, paths, railroad);
                return string.Join(" ", paths.Select(p => $"{string.Join(">", p.locationIds)}:{p.cost}"));
            }

            Assert.Equal("home:0 pachenco:3 pachenco>old_marae:5 pachenco>anka:9 pachenco>anka>bukam_boro:17", Paths("home", false));
            Assert.Equal("bukam_boro:0 anka:2 anka>pachenco:8 anka>pachenco>old_marae:10 anka>pachenco>home:11", Paths("bukam_boro", true));

            // As dear as the way through Pachenco, the straight road wins by its fewer stops.
            var i = roads.FindIndex(r => r.Id == "home_old_marae");
            roads[i] = new RoadData { location0 = roads[i].location0, location1 = roads[i].location1, cost = 5 };
            Assert.StartsWith("home:0 pachenco:3 old_marae:5 ", Paths("home", false));
            // A place not yet unlocked is not passed through.
            unlocked.Remove("pachenco");
            Assert.Equal("home:0 old_marae:5", Paths("home", true));

            unlocked.Add("pachenco");
            var rail = roads.FindIndex(r => r.IsRailroadRoad);
            roads[rail] = new RoadData { location0 = roads[rail].location1, location1 = roads[rail].location0, cost = roads[rail].cost, cost2 = roads[rail].cost2 };
            Assert.EndsWith(" pachenco>anka>bukam_boro:17", Paths("home", true));
        }
    }
}

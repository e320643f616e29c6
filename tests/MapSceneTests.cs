using System;
using System.IO;
using System.Linq;
using Ink.Runtime;
using Mivitec.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Mivitec.Tests
{
    /// <summary>
    /// The map jobs through the host as the player runs them: FlowRunner's Map state, FlowMan and the
    /// "Map" scene's MapController from the scene table, driven by typed commands.
    /// </summary>
    public class MapSceneTests : HostTest
    {
        /// <summary>
        /// A run in cycle 1 waiting on the map at Pachenco on the given day, Old Marae and its two roads just
        /// unlocked (queued for their reveal) and this cycle's roadside events all seen.
        /// </summary>
        static SaveManager OnMapAtPachenco(int day)
        {
            TestSetup.InitData();
            var save = SaveManager.Create(PlayerData.Instance.cards).InitX(new Story(Resources.Load<TextAsset>("story").text));
            var flow = new FlowRunner(save);
            flow.BeginCycle();
            flow.EndCycle();
            flow.BeginCycle();
            save.InitDeck(PlayerData.Instance.cards);
            save.AddTime(day - 1);
            save.story.AddListItem("locations", "pachenco");
            save.story.AddListItem("roads", "home_pachenco");
            save.CurrentLocation = "pachenco";
            save.story.DidEnterLocation("pachenco");
            foreach (var (list, id) in new[] { ("locations", "old_marae"), ("roads", "old_marae_pachenco"), ("roads", "home_old_marae") }) {
                save.story.AddListItem(list, id);
                save.Unlock(new BarkLine { unlockSource = list, unlockId = id, unlockNpc = "nadine" });
            }
            save.seenSpecialEvents.AddRange(MasterSpecialEventData.Instance.data.Where(d => !d.IsLocationEvent).Select(d => d.id));
            save.flowState = FlowState.Map;
            save.StartRun();
            return save;
        }

        /// <summary>Saves the run and continues it from the title, inside the test method so that the game's
        /// continuations post to the frame loop.</summary>
        static void Boot(SaveManager save)
        {
            save.Save();
            Program.Boot();
            Assert.True(Program.RunUntilIdle());
            Do("click Continue");
        }


        static FlowState SavedState()
        {
            Assert.True(SaveManager.Load(out var save));
            return save.flowState;
        }

        /// <summary>The run as the next start loads it.</summary>
        static SaveManager Reloaded()
        {
            Program.Reset();
            Program.Boot();
            Assert.True(Program.RunUntilIdle());
            return SaveManager.Instance;
        }

        [Fact]
        public void ATripToAChosenPlaceSpendsItsCostInDays()
        {
            Boot(OnMapAtPachenco(5));
            Assert.NotNull(SceneController<MapController>.Instance);
            // The new place and roads were revealed before the map took input.
            Assert.Empty(SaveManager.Instance.revealNodes.Concat(SaveManager.Instance.revealRoads));
            Do("click old_marae");
            Assert.Contains("| An old meeting house by the sea.", Program.Screen());
            Assert.Equal(7, Timeline.Instance.target);
            // Out of the railroad cycles the plain road stays.
            Assert.True(SceneController<MapController>.Instance.railroad == null);

            Do("click continueButton");
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            var save = Reloaded();
            Assert.Equal((7, "old_marae", FlowState.ChooseEvent), (save.Time, save.CurrentLocation, save.flowState));
            // A first visit within the days left is revealed on the next map.
            Assert.Equal(new[] { "old_marae" }, save.revealNodes);
        }

        [Fact]
        public void InARailroadCycleTheMapKeepsTheRailroadAndTheRideCostsItsFareWithoutARoadsideEvent()
        {
            var save = OnMapAtPachenco(11);
            save.Cycle = 3;
            foreach (var (list, id) in new[] { ("locations", "anka"), ("locations", "bukam_boro"), ("roads", "anka_pachenco"), ("roads", "anka_bukam_boro") })
                save.story.AddListItem(list, id);
            Boot(save);
            var map = SceneController<MapController>.Instance;
            Assert.True(map.notRailroad == null);
            Assert.Contains(map.railroad, map.allRoads);
            Do("click bukam_boro");
            Assert.Equal(11 + 6 + 2, Timeline.Instance.target);
            Do("click continueButton");
            Assert.Contains("Rolling for anka_pachenco", log.ToString());
            Assert.DoesNotContain("Rolling for anka_bukam_boro", log.ToString());
            Assert.Equal((19, "bukam_boro"), (Reloaded().Time, SaveManager.Instance.CurrentLocation));
        }

        [Fact]
        public void ATripPastDay50EndsAtHome()
        {
            Boot(OnMapAtPachenco(49));
            Do("click old_marae");
            Do("click continueButton");
            Assert.Contains("| Your truck can't hold up on trips this long. Time to return home.", Program.Screen());
            Assert.Equal(FlowState.Map, SavedState());

            Do("click continueButton");
            var save = Reloaded();
            Assert.Equal((50, "home"), (save.Time, save.CurrentLocation));
            Assert.NotEqual(FlowState.Map, save.flowState);
        }

        [Fact]
        public void ARoadsideEventIsRolledWithTheSavesSeededDrawsAndChangesTheDeck()
        {
            var save = OnMapAtPachenco(5);
            save.seenSpecialEvents.Remove("special_remove_and_copy");
            save.ss = 12345;
            var deck = save.playerDeck.ToList();
            Boot(save);
            Do("click old_marae");
            Do("click continueButton");
            Assert.Contains("| A hitchhiker wants to trade stories.", Program.Screen());
            // The drive stopped on the event's day, a day of this two-day road.
            Assert.Equal(6, SaveManager.Instance.Time);

            // Remove one card and copy another: circle>square's slot takes a copy of a card drawn from the save's seed.
            Do("click ok");
            Do("click circle>square");
            Do("click chooseCardContinue");
            Do("click continueButton");
            save = Reloaded();
            Assert.Equal(7, save.Time);
            Assert.Contains("special_remove_and_copy", save.seenSpecialEvents);
            var slot = deck.FindIndex(c => c.def.input == ConnectorType.Circle && c.def.output == ConnectorType.Square);
            deck[slot] = deck[1];
            Assert.Equal(deck, save.playerDeck);
        }

        [Fact]
        public void TheTimelinePreviewsTheArrivalAndCountsTheFatigueGained()
        {
            Boot(OnMapAtPachenco(28));
            var timeline = Timeline.Instance;
            // The main quest's day is marked on the strip.
            Assert.StartsWith(timeline.mainQuestTooltip, timeline.dayNumbers[29].tooltip.text);
            Assert.Equal("x2", timeline.fatigueCountText.text);
            Do("click home");
            Assert.Equal(31, timeline.target);
            Do("click old_marae");
            Assert.Equal(30, timeline.target);

            // Day 30 is a fatigue day: its card is added on arrival, after the fatigue tutorial's first showing.
            Do("click continueButton");
            Assert.True(TutorialVideo.Instance.root.activeSelf);
            Do("click closeTutorial");
            Assert.Equal("x3", timeline.fatigueCountText.text);
            Assert.Equal(-29 * timeline.elementWidth, timeline.daysParent.localPosition.x);
            var save = Reloaded();
            Assert.Equal((30, 3), (save.Time, save.GetFatigueCount()));
            Assert.True(save.HasTutorialFlag(TutorialType.Fatigue));
        }

        [Fact]
        public void GoingHomeMidTripAsksFirst()
        {
            Boot(OnMapAtPachenco(5));
            Do("click home");
            Do("click continueButton");
            Assert.Contains("| Are you sure you want to return home?", Program.Screen());
            Do("click cancelButton");
            Assert.Equal((5, "pachenco"), (SaveManager.Instance.Time, SaveManager.Instance.CurrentLocation));

            Do("click continueButton");
            Do("click continueButton");
            Assert.Equal("home", Reloaded().CurrentLocation);
        }

        [Fact]
        public void StopsPreviewWhoWillBeThereAndUnreachableOnesSayHowToGetThere()
        {
            var save = OnMapAtPachenco(5);
            save.story.RemoveListItem("roads", "old_marae_pachenco");
            save.story.RemoveListItem("roads", "home_old_marae");
            save.revealRoads.Clear();
            save.story.AddListItem("hidden_npcs", "nadine");
            save.story.AddListItem("locations", "hara");
            save.SeeNPC("dog");
            Boot(save);

            var map = SceneController<MapController>.Instance;
            string[] Icons() => map.characterIcons.Where(i => i.sprite != null)
                .Select(i => i.sprite.name + (i.sharedMaterial == map.characterDesaturateMaterial ? " (nothing new)" : "")).ToArray();
            Do("click pachenco");
            Assert.Equal(new[] { "dog" }, Icons());
            Do("click home");
            Assert.Equal(new[] { "unseen (nothing new)" }, Icons());
            Assert.Equal(5, SaveManager.Instance.Time);

            Do("hover old_maraeNoContent");
            Assert.Contains("| Folks in nearby towns may be able to tell you how to get here.", Program.Screen());
            // An end location has no way to it to be told of.
            Assert.DoesNotContain("haraNoContent", Program.Hoverables().Keys);
        }
    }
}

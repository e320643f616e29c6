/*
 * Drives the ink story through a save's Story object without any scene, making the calls the flow
 * and the scenes would make. The static constructor loads the story text and the master data once.
 * NewSave builds a save on a new Story and advances its cycles. Play walks one event's stitches in
 * the fixed order start, sequence or strike steps, then EndEvent, calling Bark after each stitch.
 * It returns the list items the event added. The facts check cycle progress, location events,
 * dates, getters, sales and special knots against the story's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ink.Runtime;
using UnityEngine;
using Xunit;

namespace Mivitec.Tests
{
    /// <summary>
    /// The story (Resources/story.ink) with the data set, asked what the flow and the scenes ask.
    /// </summary>
    public class StoryTests
    {
        /// <summary>
        /// Each save gets its own Story built from this text, so tests share no ink state.
        /// </summary>
        static readonly string storyJson;

        /// <summary>
        /// Runs before any test here, so the master data that Events and every Get call read is
        /// filled.
        /// </summary>
        static StoryTests()
        {
            storyJson = Resources.Load<TextAsset>("story").text;
            TestSetup.InitData();
        }

        static List<EventData> Events => MasterEventData.Instance.data;

        /// <summary>
        /// A new save as Bootstrap makes one, moved past the tutorial's cycle change as FlowRunner
        /// does it.
        /// </summary>
        static SaveManager NewSave(int cycle = 1)
        {
            // An empty deck is enough, since these tests never play cards.
            var save = SaveManager.Create(new List<CardDef>()).InitX(new Story(storyJson));
            var flow = new FlowRunner(save);
            flow.BeginCycle();

            // The loop repeats the end/begin pair until Cycle reaches the requested value. With 0
            // it runs no pair and leaves the save as the first BeginCycle left it; one more pair
            // then gives cycle 1.
            while (save.Cycle < cycle)
            {
                flow.EndCycle();
                flow.BeginCycle();
            }

            return save;
        }

        /// <summary>
        /// One encounter as FlowRunner.DoEvent and GameController ask it of the story, won by
        /// completing every sequence or lost on every strike. Returns the outro texts and the items
        /// and dates it granted.
        /// </summary>
        static (string dialogue, string consequence, Dictionary<string, List<string>> granted) Play(SaveManager save, string eventId, bool win)
        {
            var story = save.Story;
            var eventData = MasterEventData.Instance.Get(eventId);
            story.StartEvent(eventData, false);
            // Observing starts before any stitch, so StopObserveLists at the end reports every
            // item and date the event added.
            story.StartObserveLists(save, new[] { "items", "dates" });
            story.GetStitchText("init");
            story.SetMoodFromTag();
            Assert.NotEmpty(story.GetStitchText("title"));
            Assert.NotEmpty(story.GetStitchText("intro"));
            // Each SetStitch is followed by Bark, which reads the stitch's lines and applies their
            // unlocks before the next stitch.
            story.SetStitch("sequence_0_start");
            Bark(save, eventData);

            // A win walks the sequences and a loss walks the strikes. For example, with
            // sequenceCount 3 a win visits sequence_0_end, sequence_1_start, sequence_1_end,
            // sequence_2_start and sequence_2_end; the i + 1 guard skips a sequence_3_start.
            for (int i = 0; i < (win ? eventData.sequenceCount : eventData.strikeCount); i++)
            {
                if (win)
                {
                    story.SetStitch($"sequence_{i}_end");
                    Bark(save, eventData);

                    if (i + 1 < eventData.sequenceCount)
                    {
                        story.SetStitch($"sequence_{i + 1}_start");
                        Bark(save, eventData);
                    }
                }
                else
                {
                    // The second argument alternates 0, 1, 0 with the strike index.
                    story.SetStitch($"strike_{i}", i % 2);
                    Bark(save, eventData);
                }
            }

            var (dialogue, consequence) = story.EndEvent(eventData, win ? GameState.Win : GameState.Lose, ConnectorType.Circle);
            story.SetMoodFromTag();
            Assert.NotEmpty(story.GetStitchText("title"));
            // The result is keyed by list name, such as "items" and "dates".
            return (dialogue, consequence, story.StopObserveLists(save));
        }

        /// <summary>
        /// Reads lines as GameController does: each must show something, and unlocks go to the save.
        /// </summary>
        static void Bark(SaveManager save, EventData eventData)
        {
            // A do-while reads at least one line even when the story cannot continue on entry.
            do
            {
                var text = save.Story.GetBarkText();
                Assert.NotEmpty(text.text);
                var line = new BarkLine();

                // GetDropdown fills line and returns true only when the text carries an unlock,
                // which is then applied to the save.
                if (save.Story.GetDropdown(text.dropdown, eventData.npc.id, "Someone", save.CurrentLocation, ref line))
                {
                    save.Unlock(line);
                }
            } while (save.Story.story.canContinue);
        }

        [Fact]
        public void NewSavePlaysTheFirstCycle()
        {
            // Cycle 0 here, so Events 0 and 1 are played before the first cycle change, and one
            // end/begin pair then reaches cycle 1.
            var save = NewSave(0);
            var story = save.Story;
            var flow = new FlowRunner(save);
            Play(save, Events[0].id, true);
            Play(save, Events[1].id, false);
            flow.EndCycle();
            flow.BeginCycle();
            Assert.Equal(1, save.Cycle);
            Assert.Equal("elias_birthday", save.calendar[1].dates.Single().id);
            Assert.Equal(30, save.GetCurrentMainQuestEndDay());
            save.CurrentLocation = "store";
            Play(save, Events[2].id, true);

            // Arriving home, Elias's enter event tells of Pachenco and the road there, even when lost.
            save.CurrentLocation = "home";
            // The knot's name is turned into an event id to compare it with the data.
            Assert.True(story.WillEnterLocation("home", out var knot));
            Assert.Equal("elias_home", StoryPlus.KnotToEventID(knot));
            Play(save, "elias_home", false);
            Assert.Equal("sad", Sound.GetMood());
            Assert.Equal(0, story.GetEliasReputation());
            Assert.True(story.story.state.VisitCountAtPathString("event_elias_home.exit") > 0);
            // Once its exit stitch is visited, the enter event is not offered again.
            Assert.False(story.WillEnterLocation("home", out _));
            story.DidEnterLocation("home");
            Assert.Equal(new[] { "pachenco" }, save.revealNodes);
            Assert.Equal(new[] { "home_pachenco" }, save.revealRoads);
            // GetVisits reads 0 after this first arrival; after the second arrival below, the
            // loaded save reads 1.
            Assert.Equal(0, story.GetVisits("home"));
            Assert.Empty(story.GetAvailableEvents("home", Events));
            Assert.False(story.WillExitLocation("home", out _));
            story.DidExitLocation("home");
            Assert.False(save.WillEndCycle());

            // The drive to Pachenco passes day 10, when word of the caravan comes.
            save.CurrentLocation = "pachenco";
            // The arrival day is passed before Time moves to 11, and the caravan date is then
            // found on cycle 1's calendar.
            story.TryFailCaravanRoute(11);
            save.Time = 11;
            Assert.Equal("caravan_pachenco", save.calendar[1].dates.Last().id);
            story.DidEnterLocation("pachenco");
            // The ids are sorted, so the order GetAvailableEvents returns them in is not tested.
            Assert.Equal(new[] { "dog_intro", "nadine_welcome" }, story.GetAvailableEvents("pachenco", Events).Select(e => e.id).OrderBy(id => id));
            var won = Play(save, "dog_intro", true);
            var lost = Play(save, "nadine_welcome", false);
            Assert.Equal(new[] { "bone" }, won.granted["items"]);
            Assert.Empty(lost.granted["items"]);
            Assert.Equal("", lost.consequence);
            // Both Pachenco events are played, won or lost, so none is left on offer.
            Assert.Empty(story.GetAvailableEvents("pachenco", Events));

            // Back home, leaving again ends the cycle.
            story.DidExitLocation("pachenco");
            save.CurrentLocation = "home";
            story.DidEnterLocation("home");
            Assert.True(save.WillEndCycle());

            // A round trip through the save file keeps time, visits, unlocked places, inventory
            // and the pending cycle end. The loaded save needs a new Story through InitX before
            // any story read.
            save.Save();
            Assert.True(SaveManager.Load(out var loaded));
            loaded.InitX(new Story(storyJson));
            Assert.Equal(11, loaded.Time);
            Assert.Equal(1, loaded.Story.GetVisits("home"));
            Assert.True(loaded.Locations.ContainsItemNamed("pachenco"));
            Assert.Equal(new[] { "bone" }, loaded.GetInventory());
            Assert.True(loaded.WillEndCycle());
        }

        [Fact]
        public void EveryEventPlaysToItsEndWonOrLost()
        {
            var save = NewSave();

            foreach (var eventData in Events)
            {
                foreach (var win in new[] { true, false })
                {
                    // Reset between plays keeps one event's state from changing the next.
                    save.Reset(new List<CardDef>());
                    Assert.NotEmpty(Play(save, eventData.id, win).dialogue);
                }
            }
        }

        [Fact]
        public void ThreadsGiveExitEventsSecretEndingAndEpilogue()
        {
            // In cycle 2 home offers no enter event but has an exit event, elias_materials, which
            // is played once.
            var save = NewSave(2);
            var story = save.Story;
            save.CurrentLocation = "home";
            Assert.False(story.WillEnterLocation("home", out _));
            Assert.True(story.WillExitLocation("home", out var knot));
            Assert.Equal("elias_materials", StoryPlus.KnotToEventID(knot));
            Play(save, "elias_materials", false);
            Assert.False(story.WillExitLocation("home", out _));
            story.DidExitLocation("home");
            Assert.False(save.WillEndCycle());

            // Cycle is set directly rather than through FlowRunner. At 5 Klaus's secret ending is
            // offered and Elias has none; at 6 Elias's epilogue appears.
            save.Cycle = 5;
            Assert.Contains(story.GetAvailableEvents("pachenco", Events), e => e.id == "klaus_secret" && e.IsEnding);
            Assert.NotEmpty(story.GetEndingText("klaus"));
            Assert.False(story.PeekEvent("elias", out _));

            save.Cycle = 6;
            Assert.True(story.PeekEvent("elias", out var eventId));
            Assert.Equal("elias_epilogue", eventId);
        }

        [Fact]
        public void DatesFollowTimeAndArrivals()
        {
            var save = NewSave();
            var story = save.Story;
            // The check flag starts false; the birthday's check becomes true only after the save
            // arrives home below.
            Assert.Equal("Elias's birthday", story.GetDateText("elias_birthday", out var check));
            Assert.False(check);
            save.Time = 25;
            // The caravan runs from day 12 to day 20, so arriving on day 25 leaves it unchecked.
            Assert.Equal((12, 20), (story.GetDateStart("caravan_pachenco"), story.GetDateEnd("caravan_pachenco")));
            save.CurrentLocation = "pachenco";
            story.TryFailCaravanRoute(25);
            story.DidEnterLocation("pachenco");
            story.GetDateText("caravan_pachenco", out check);
            Assert.False(check);
            save.CurrentLocation = "home";
            story.DidEnterLocation("home");
            story.GetDateText("elias_birthday", out check);
            Assert.True(check);

            // Arriving within the caravan's days meets it.
            save = NewSave();
            save.Time = 15;
            save.CurrentLocation = "pachenco";
            save.Story.TryFailCaravanRoute(15);
            save.Story.DidEnterLocation("pachenco");
            save.Story.GetDateText("caravan_pachenco", out check);
            Assert.True(check);
            Assert.Equal(1, (int)save.Story.story.EvaluateFunction("get_caravan_complete"));
        }

        [Fact]
        public void GettersFollowTheStoryState()
        {
            var save = NewSave();
            var story = save.Story;
            var nadine = MasterNPCData.Instance.Get("nadine");
            // Before she is met, Nadine's name shows as "A stranger" and she has no known
            // location.
            Assert.Equal("A stranger", story.GetNPCName(nadine));
            Assert.Null(story.GetKnownNPCLocation("nadine"));
            Assert.True(story.HasKnownContent("nadine"));
            // Sorted, so only which characters are there is checked.
            Assert.Equal(new[] { "dog", "nadine" }, story.GetCharactersAtLocation("pachenco").Select(n => n.id).OrderBy(id => id));
            var card = story.GetMapInfoCardText("pachenco");
            Assert.Equal(story.GetDescription("pachenco"), card.location);
            Assert.NotEmpty(card.side);
            Assert.Empty(card.main);
            Assert.Equal(Reputation.Decent, story.GetStoreReputation());
            Assert.Same(nadine.prefab, story.GetPortraits(nadine));

            // Pachenco is unlocked first, so winning the event below can tie Nadine to it.
            story.AddListItem("locations", "pachenco");
            var won = Play(save, "nadine_welcome", true);
            Assert.Equal("You joined the circle.", won.consequence);
            Assert.Equal(new[] { "ribbon" }, won.granted["items"]);
            Assert.Equal(1, story.GetVariable<int>("joined_circle"));
            Assert.True(story.story.state.VisitCountAtPathString("event_nadine_welcome.sequence_0_start") > 0);
            Assert.Equal("Nadine", story.GetNPCName("nadine"));
            Assert.Equal("Nadine", story.GetNPCOrVisitorName("nadine"));
            // A null id gives null rather than a name.
            Assert.Null(story.GetNPCOrVisitorName(null));
            Assert.Equal("pachenco", story.GetKnownNPCLocation("nadine").id);
            Assert.False(story.HasKnownContent("nadine"));
            Assert.Empty(story.GetMapInfoCardText("pachenco").side);
            var description = story.GetDescription("nadine");
            // Marking her as seen mad changes the description the story gives.
            save.SeeMad("nadine");
            Assert.NotEqual(description, story.GetDescription("nadine"));

            var oldMarae = MasterLocationData.Instance.Get("old_marae");
            Assert.True(story.HasKnownContent(oldMarae));
            // Adding special_add_shield to the seen special events removes Old Marae's known
            // content.
            save.seenSpecialEvents.Add("special_add_shield");
            Assert.False(story.HasKnownContent(oldMarae));
        }

        [Fact]
        public void SoldItemsNameTheirBuyerAndUnlock()
        {
            var save = NewSave(2);
            var story = save.Story;
            var lines = new List<BarkLine>();
            // Selling the bone to Nadine yields exactly one line with an unlock, and the road is
            // already in the save's Roads when the call returns.
            Assert.True(story.GetSoldItem("bone", lines, out var npc, out var expression, out var visitorId));
            Assert.Equal(("nadine", ExpressionType.Happy, null), (npc.id, expression, visitorId));
            var unlock = lines.Single(l => l.HasDropdown);
            Assert.Equal(("roads", "home_old_marae", "nadine", false), (unlock.unlockSource, unlock.unlockId, unlock.unlockNpc, unlock.rev));
            Assert.True(save.Roads.ContainsItemNamed("home_old_marae"));

            Assert.True(story.GetSoldItem("ribbon", lines, out npc, out _, out visitorId));
            // The ribbon has no NPC buyer, only a visitor id.
            Assert.Equal((null, "trader"), (npc, visitorId));
            Assert.Contains(lines, l => l.IsLocation && l.unlockId == "old_marae" && l.dropdownText.StartsWith("A trader"));

            // StoreController takes the unlocks back until SellPopup shows their lines.
            story.RemoveListItem("locations", "old_marae");
            Assert.False(save.Locations.ContainsItemNamed("old_marae"));
            story.AddListItem("locations", "old_marae");
            Assert.True(save.Locations.ContainsItemNamed("old_marae"));
        }

        [Fact]
        public void SpecialEventKnotsAndCycleEndText()
        {
            var story = NewSave().Story;
            // current_region is an ink int, so the flag value is cast before the intro is read.
            story.SetVariable("current_region", (int)Region.Home);
            story.SetKnot("special_add_shield");
            Assert.StartsWith("Near home", story.GetStitchText("intro"));
            // Joined into one string, this only checks that at least one of the three stitches has
            // text.
            Assert.NotEmpty(story.GetStitchText("ok") + story.GetStitchText("cancel") + story.GetStitchText("body"));
            story.story.EvaluateFunction("instruction_add_effect", out var text, "Listen");
            Assert.Contains("Listen", text);
            // The default NewSave is in cycle 1, matching the "trip 1." ending checked here.
            Assert.EndsWith("trip 1.", story.GetKnotText("outro"));
        }
    }
}

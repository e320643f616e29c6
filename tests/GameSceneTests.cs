using System;
using System.Linq;
using Mivitec.Host;
using UnityEngine;
using Xunit;

namespace Mivitec.Tests
{
    /// <summary>
    /// The "Game" scene's jobs through the host as the player runs them: the tutorial, a visit to a location,
    /// the card encounter with its results and deck building, and a special location. A later state is reached
    /// by setting up a save with SaveManager's own API and booting it.
    /// </summary>
    public class GameSceneTests : HostTest
    {
        public override void Dispose()
        {
            base.Dispose();
            // The scene ran without an error logged.
            Assert.DoesNotContain("Exception", log.ToString());
        }

        /// <summary>
        /// A run in cycle 1 at the location, choosing whom to talk to, with the deck given (cards named as
        /// the host names them), set up further, saved, then booted and continued from the title.
        /// </summary>
        static void StartAt(string location, string[] deck, Action<SaveManager> setUp = null) => ContinueRun((save, flow) => {
            save.playerDeck = deck.Select(Def).ToList();
            save.CurrentLocation = location;
            save.flowState = FlowState.ChooseEvent;
            setUp?.Invoke(save);
        });

        /// <summary>Five cards that always hold a match for circle, triangle and square.</summary>
        static readonly string[] Five = { "circle>square", "square>circle", "circle>circle", "circle>triangle", "triangle>circle" };

        /// <summary>A deck card by the host's name for it, e.g. square>circle:chain.</summary>
        static PlayerCardDef Def(string name)
        {
            if (name == "fatigue") return new PlayerCardDef(CardDef.Fatigue);
            var parts = name.Split(':', '>');
            ConnectorType Symbols(string s) => s.Split('+').Aggregate(ConnectorType.None, (t, n) => t | Enum.Parse<ConnectorType>(n, true));
            return new PlayerCardDef(new CardDef {
                input = Symbols(parts[0]), output = Symbols(parts[1]),
                effect = parts.Length > 2 ? Enum.Parse<EffectType>(parts[2], true) : EffectType.None });
        }

        static string[] Names(SaveManager save) => save.playerDeck.Select(d => Program.CardName(new Card(-1, d))).ToArray();

        /// <summary>
        /// Plays the encounter on screen until its outro: pages through text and tutorial videos and plays a
        /// card that matches the table's last card, or to lose one that does not; first the card named, if given.
        /// </summary>
        static void Play(bool win, string first = null, Func<bool> until = null)
        {
            for (int i = 0; i < 100 && !(until?.Invoke() ?? false); i++) {
                var clicks = Program.Clickables().Keys;
                var hand = Program.Hand();
                if (clicks.Contains("closeTutorial")) Do("click closeTutorial");
                else if (clicks.Contains("advanceTextButton")) Do("click advanceTextButton");
                else if (clicks.Contains("introButton")) Do("click introButton");
                else if (hand != null) {
                    var sequence = hand.gameController.runner.game.sequence;
                    var cards = hand.cards.Select(v => v.Card).ToList();
                    var card = first ?? Program.CardName(cards.Where(c => sequence.Last().MatchesNext(c) == win).Concat(cards).First());
                    first = null;
                    Do($"drag {card} {sequence.Count}");
                } else {
                    if (until == null) Assert.Contains("continueButton", clicks);
                    return;
                }
            }
        }

        [Fact]
        public void TheTutorialPlaysThreeEventsThenDealsTheStartingDeckAndGoesHome()
        {
            Boot();
            Do("click Continue");
            Assert.Contains("| Mom wants to know where you were all night.", Program.Screen());
            Play(true);
            Do("click continueButton");
            Assert.Equal(FlowState.Tutorial1, Saved().flowState);

            // The second skips the intro panel and starts on the first line.
            Assert.Contains("| Tell me a story!", Program.Screen());
            Play(true);
            Do("click continueButton");
            var save = Saved();
            Assert.Equal(FlowState.Tutorial2, save.flowState);
            Assert.Equal(PlayerData.Instance.cards, save.playerDeck.Select(d => d.def));
            Assert.Equal(2, save.eventHistory.Count);

            Assert.Contains("| Mom shows you how to run the store.", Program.Screen());
            Play(true);
            Do("click continueButton");
            // Home, where Elias's event plays on arrival by itself.
            save = Saved();
            Assert.Equal((FlowState.DoEnterEvents, "home", "elias_home"), (save.flowState, SaveManager.Instance.CurrentLocation, save.currentEvent));
            Assert.Contains("| Elias is packing a bag.", Program.Screen());
        }

        [Fact]
        public void AtALocationThePlayerPicksWhomToTalkToOrMovesOn()
        {
            StartAt("pachenco", Five);
            var screen = Program.Screen();
            Assert.Contains("| Pachenco", screen);
            // The dog is shown first; the other character is a click away.
            Assert.Contains("| A scruffy dog that sleeps by the inn.", screen);
            Assert.Contains("continueButton", Program.Clickables().Keys);
            Do("click nadine");
            Assert.Contains("| Nadine keeps the inn.", Program.Screen());
            // The bubble shows the symbols of Nadine's first card.
            Assert.Contains("| [triangle][circle]", Program.Screen());
            Assert.Contains("dog", Program.Clickables().Keys);

            Do("click moveOnButton");
            Assert.Equal(FlowState.Map, Saved().flowState);
        }

        [Fact]
        public void ATalkChosenIsSavedAndResumedAfterAQuit()
        {
            StartAt("pachenco", Five);
            Do("click continueButton");
            Assert.Equal("dog_intro", Saved().currentEvent);
            Do("click introButton");
            Do("click advanceTextButton");
            Do("drag circle>circle 1");
            Assert.Null(Program.Command("quit"));
            Assert.False(Program.RunUntilIdle());

            Program.Reset();
            Boot();
            Do("click Continue");
            Assert.Contains("| A scruffy dog guards the inn door.", Program.Screen());
            Do("click introButton");
            Do("click advanceTextButton");
            // The talk starts over: only the anchor is on the table.
            Assert.Single(Program.Hand().gameController.runner.game.sequence);
        }

        [Fact]
        public void ARivalWhoHasLostTooOftenRefusesToTalk()
        {
            // Nadine stays angry after a single loss.
            StartAt("pachenco", Five, save => save.AddEventHistory("nadine_welcome", false, null, false));
            Do("click nadine");
            Do("click continueButton");
            Assert.True(SaveManager.Instance.IsSeenMad("nadine"));
            Assert.DoesNotContain("continueButton", Program.Clickables().Keys);
            Assert.Contains("| Nadine will not speak to me.", Program.Screen());
            Assert.True(string.IsNullOrEmpty(SaveManager.Instance.currentEvent));
        }

        [Fact]
        public void LeavingHomeInTheSecondTripRunsItsExitEvent()
        {
            StartAt("home", Five, save => new FlowRunner(save).EndCycle());
            Assert.Equal(2, SaveManager.Instance.Cycle);
            Do("click moveOnButton");
            Assert.Equal((FlowState.DoExitEvents, "elias_materials"), (Saved().flowState, Saved().currentEvent));
            Assert.Contains("| Elias stops you at the door.", Program.Screen());
        }

        [Fact]
        public void AnEncounterIsWonByFinishingTheSequenceBeforeAStrike()
        {
            StartAt("pachenco", Five);
            Do("click continueButton");
            Assert.Contains("| A scruffy dog guards the inn door.", Program.Screen());
            Do("click introButton");
            Assert.Contains("| Woof.", Program.Screen());
            // Triangle leads the dog to its card that takes it, not to its chain card, so no deck building follows.
            Play(true, "circle>triangle");
            Assert.Contains("| The dog drops a bone at your feet.", Program.Screen());
            Do("click continueButton");
            var save = Saved();
            Assert.Equal(("dog_intro", true), (save.eventHistory.Last().id, save.eventHistory.Last().win));
            Assert.True(SaveManager.Instance.Items.ContainsItemNamed("bone"));
            Assert.True(string.IsNullOrEmpty(save.currentEvent));
        }

        [Fact]
        public void AnEncounterIsLostOnAStrike()
        {
            StartAt("pachenco", Five);
            Do("click continueButton");
            Play(false);
            Assert.Contains("| The dog wanders off.", Program.Screen());
            Do("click continueButton");
            var save = Saved();
            Assert.Equal(("dog_intro", false), (save.eventHistory.Last().id, save.eventHistory.Last().win));
            Assert.Empty(SaveManager.Instance.Items);
            // Back to choosing whom to talk to; the dog has nothing more to say.
            Assert.Contains("| Nadine keeps the inn.", Program.Screen());
        }

        [Fact]
        public void TheOutroShowsWhatTheTalkUnlockedAndTheEventHistoryKeepsIt()
        {
            StartAt("home", Five, save => save.flowState = FlowState.DoEnterEvents);
            Play(true);
            var screen = Program.Screen();
            Assert.Contains("| Elias gives you Mom's locket.", screen);
            Assert.Contains("| Take it with you.", screen);
            Assert.Contains("hover: ", screen);
            foreach (var sticker in new[] { "itemSprite", "locationSticker", "roadSticker" })
                Assert.Contains(sticker, Program.Hoverables().Keys);
            Do("click continueButton");
            var save = Saved();
            Assert.True(SaveManager.Instance.Locations.ContainsItemNamed("pachenco"));
            Assert.True(SaveManager.Instance.Roads.ContainsItemNamed("home_pachenco"));
            Assert.Equal(("elias_home", "home"), (save.eventHistory.Single().id, save.eventHistory.Single().lid));
        }

        [Fact]
        public void TheDogTakesAFatigueCardAfterItsTalk()
        {
            StartAt("pachenco", new[] { "circle>triangle", "triangle>circle", "circle>circle", "fatigue", "fatigue" });
            Do("click continueButton");
            Play(true, "circle>triangle");
            Do("click continueButton");
            Assert.Equal(1, Saved().GetFatigueCount());
        }

        [Fact]
        public void AfterATalkTheDeckGainsOneOfTheRivalsCardsAndLosesOne()
        {
            // Two equal cards: removing one of them keeps the other.
            StartAt("pachenco", new[] { "circle>square", "square>circle", "triangle>circle", "circle>triangle", "triangle>circle" });
            Do("click continueButton");
            // Square leads the dog to its only card that takes it, which chains.
            Play(true, "circle>square");
            Do("click continueButton");
            Assert.DoesNotContain("continueButton", Program.Clickables().Keys);
            Do("click square>circle:chain");
            Do("click triangle>circle#2");
            Do("click continueButton");
            var deck = Names(Saved());
            Assert.Contains("square>circle:chain", deck);
            Assert.Single(deck, "triangle>circle");
            Assert.Equal(5, deck.Length);
        }

        [Fact]
        public void AnEffectsTutorialVideoPlaysTheFirstTimeItIsPlayed()
        {
            StartAt("pachenco", Five);
            Do("click continueButton");
            Do("click introButton");
            Do("click advanceTextButton");
            Do("drag circle>square 1");
            Assert.Contains("| Chain", Program.Screen());
            Assert.True(SaveManager.Instance.HasTutorialFlag(TutorialType.Chain));
            Do("click closeTutorial");
            Assert.DoesNotContain("| Chain", Program.Screen());
        }

        [Fact]
        public void LinesAreWrittenOneAtATimeAndASequencesLinesCanBeReadAgain()
        {
            StartAt("pachenco", Five.Concat(new[] { "triangle>triangle", "triangle>square", "square>triangle" }).ToArray());
            Do("click nadine");
            Do("click continueButton");
            Do("click introButton");
            Assert.Contains("| New in town?", Program.Screen());
            Do("click advanceTextButton");
            Assert.DoesNotContain("| New in town?", Program.Screen());
            // Finish the first of the two sequences.
            Play(true, until: () => Program.Clickables().ContainsKey("check"));
            Do("click check");
            var screen = Program.Screen();
            Assert.Contains("| 1/2", screen);
            Assert.Contains("| New in town?", screen);
            Do("click advanceTextButton");
            Assert.Contains("| 2/2", Program.Screen());
            Assert.Contains("| Then you'll need a room.", Program.Screen());
        }

        [Fact]
        public void InTheLastCycleMiriamIsAnObituaryAtBukamBoro()
        {
            StartAt("bukam_boro", Five, save => save.Cycle = 5);
            Assert.Contains("| Miriam, who taught the whole valley to read, died this spring.", Program.Screen());
            Assert.True(SaveManager.Instance.IsCharacterNew("miriam"));
            Do("click moveOnButton");
            Assert.Equal(FlowState.Map, Saved().flowState);
        }

        [Fact]
        public void TheSpecialLocationsEventGivesACardAnAccord()
        {
            StartAt("old_marae", Five);
            Assert.Contains("| Far from home, the old meeting house stands open.", Program.Screen());
            Do("click ok");
            Assert.Contains("| Shield one card.", Program.Screen());
            Do("click circle>square");
            Do("click chooseCardContinue");
            Do("click continueButton");
            var save = Saved();
            Assert.Equal("circle>square*", Names(save)[0]);
            Assert.Contains("special_add_shield", save.seenSpecialEvents);
            Assert.Equal(FlowState.Map, save.flowState);
        }
    }
}

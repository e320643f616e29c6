using System;
using System.Collections.Generic;
using System.Linq;
using Mivitec.Host;
using UnityEngine;
using Xunit;

namespace Mivitec.Tests
{
    /// <summary>
    /// The end and start of a cycle at the store, the cycle-end illustration, the endings and the credits,
    /// quitting to the title and the menu's progress pages, through the host as the player runs them. A late
    /// state is reached by setting up a save with SaveManager's own API and booting it.
    /// </summary>
    public class StoreSceneTests : HostTest
    {
        static uint State(uint group)
        {
            AkSoundEngine.GetState(group, out var state);
            return state;
        }

        /// <summary>
        /// A run in cycle 1 with the starting deck and a fixed seed, set up further and saved, then booted
        /// and continued from the title.
        /// </summary>
        static void StartFrom(Action<SaveManager, FlowRunner> setUp) => ContinueRun((save, flow) => {
            save.InitDeck(PlayerData.Instance.cards);
            setUp(save, flow);
        });

        /// <summary>The second cycle's start at the store, with the ribbon to unpack.</summary>
        static void StartAtTheStoreWithTheRibbon() => StartFrom((save, flow) => {
            NextCycle(flow);
            save.story.AddListItem("items", "ribbon");
            save.flowState = FlowState.BeginCycleStore;
        });

        /// <summary>The next cycle, as the cycle-end illustration leaves it.</summary>
        static void NextCycle(FlowRunner flow)
        {
            flow.EndCycle();
            flow.BeginCycle();
        }

        /// <summary>
        /// Plays the talk on screen until its outro: pages through text and plays the hand's first card (with
        /// AllMatch's deck every card matches).
        /// </summary>
        static void Play()
        {
            for (int i = 0; i < 100; i++) {
                var clicks = Program.Clickables().Keys;
                var hand = Program.Hand();
                if (clicks.Contains("closeTutorial")) Do("click closeTutorial");
                else if (clicks.Contains("advanceTextButton")) Do("click advanceTextButton");
                else if (clicks.Contains("introButton")) Do("click introButton");
                else if (hand != null) Do($"drag {Program.CardName(hand.cards[0].Card)} {hand.gameController.runner.game.sequence.Count}");
                else return;
            }
        }

        /// <summary>Five cards that take and give every symbol, so that every card played matches.</summary>
        static List<PlayerCardDef> AllMatch()
        {
            var any = ConnectorType.Circle | ConnectorType.Triangle | ConnectorType.Square;
            return Enumerable.Range(0, 5).Select(_ => new PlayerCardDef(new CardDef { input = any, output = any })).ToList();
        }

        /// <summary>Home again after a trip on day 26 with two fatigue cards and the ribbon.</summary>
        static void BackHome(SaveManager save)
        {
            save.AddTime(25);
            save.story.SetVariable("left_home", 1);
            save.story.AddListItem("items", "ribbon");
            save.flowState = FlowState.EndCycleStore;
        }

        [Fact]
        public void AfterTheFifthCycleTheEpiloguePlaysAndTheCreditsLeaveAFreshSave()
        {
            StartFrom((save, flow) => {
                for (int c = 1; c < 5; c++)
                    NextCycle(flow);
                save.AddTime(20);
                save.playerDeck = AllMatch();
                save.flowState = FlowState.EndCycleIllustration;
            });
            Do("click continueButton");
            Do("click continueButton");
            Assert.Equal(FlowState.End, Saved().flowState);
            Assert.Equal(Sound.GameCycle_cycle_06, State(Sound.GameCycle));
            Assert.Equal(("10 Years Later", "pachenco"), (Bootstrap.Instance.overlayText.text, SaveManager.Instance.CurrentLocation));
            Assert.Contains("| Elias is grown and home for a visit.", Program.Screen());

            Play();
            Do("click continueButton");
            Assert.NotNull(SceneController<CreditsController>.Instance);
            Assert.Contains("Analytics run_end", log.ToString());
            var saved = Saved();
            Assert.Equal((FlowState.Tutorial0, false), (saved.flowState, saved.StartedRun));
            Do("click backButton");
            Assert.Contains("| BEGIN STORY", Program.Screen());
        }

        [Fact]
        public void AWonEndingEventLeadsToItsSecretEnding()
        {
            StartFrom((save, flow) => {
                for (int c = 1; c < 5; c++)
                    NextCycle(flow);
                save.CurrentLocation = "pachenco";
                save.playerDeck = AllMatch();
                save.flowState = FlowState.ChooseEvent;
            });
            Do("click klaus");
            Do("click continueButton");
            Play();
            Do("click continueButton");
            Assert.Equal((FlowState.SecretEnd, "klaus_secret"), (Saved().flowState, Saved().currentEvent));
            Assert.Equal(Sound.Location_ending_ride_off, State(Sound.Location));
            Assert.Contains("| I rode off with Klaus and never looked back.", Program.Screen());

            Do("click continueButton");
            Assert.NotNull(SceneController<CreditsController>.Instance);
            Assert.Equal(FlowState.Tutorial0, Saved().flowState);
        }

        [Fact]
        public void TheEarthquakeShakesTheStoreInCycleFourAndDropsEveryOtherItem()
        {
            StartFrom((save, flow) => {
                for (int c = 1; c < 4; c++)
                    NextCycle(flow);
                save.story.AddListItem("items", "bone");
                save.story.AddListItem("items", "ribbon");
                save.flowState = FlowState.BeginCycleStore;
            });
            Assert.Equal(Sound.Location_event_postearthquake, State(Sound.Location));
            Assert.Equal(new[] { -25f, 0f }, SceneController<StoreController>.Instance.items.Select(i => i.transform.localPosition.y));
            // Both were sold, the bone to Nadine and the ribbon to a trader.
            Assert.Equal(2, Program.Clickables().Keys.Count(k => k.StartsWith("item")));
        }

        [Fact]
        public void ACycleEndsAtTheStoreAndTheNextBeginsThereOnDayOne()
        {
            StartFrom((save, flow) => BackHome(save));
            Assert.Equal(Sound.Location_store, State(Sound.Location));
            Assert.Equal(2, SaveManager.Instance.GetFatigueCount());
            // The trip's items are unpacked; the timeline rewinds to day 1 behind the scrim.
            Do("click continueButton");
            Assert.Equal(0, Timeline.Instance.daysParent.localPosition.x);
            Assert.Equal(Sound.Location_trip_over, State(Sound.Location));
            Assert.Equal(FlowState.EndCycleIllustration, Saved().flowState);
            Assert.Contains("| The truck rolls home at the end of trip 1.", Program.Screen());
            // The story's illustration_dog picks the layer without the dog, who was never met.
            Assert.Equal("trip", CycleEndController.Instance.renderers[0].sprite.name);

            // One click plays the illustration, the next leaves it.
            Do("click continueButton");
            Do("click continueButton");
            var save = SaveManager.Instance;
            Assert.Equal(FlowState.BeginCycleStore, Saved().flowState);
            Assert.Equal((2, 1, 0), (save.Cycle, save.Time, save.GetFatigueCount()));
            Assert.Contains("Analytics cycle_end", log.ToString());
            Assert.Equal(Sound.GameCycle_cycle_02, State(Sound.GameCycle));

            // A trader bought the ribbon and tells of the Old Marae.
            Do("click item1");
            Assert.Contains("| A trader took the ribbon.", Program.Screen());
            Do("click next");
            Assert.Contains("| A trader told me about Old Marae.", Program.Screen());
            Do("click next");
            Do("click continueButton");
            Assert.Equal(FlowState.ChooseEvent, Saved().flowState);
            Assert.Equal("home", save.CurrentLocation);
            Assert.Empty(save.GetInventory());
            Assert.True(save.Locations.ContainsItemNamed("old_marae"));
            Assert.Contains("Analytics cycle_start", log.ToString());
        }

        [Fact]
        public void WhatABuyerToldIsKeptOnlyIfTheSaleIsRead()
        {
            StartAtTheStoreWithTheRibbon();
            Do("click continueButton");
            Assert.Equal(FlowState.ChooseEvent, Saved().flowState);
            Assert.False(SaveManager.Instance.Locations.ContainsItemNamed("old_marae"));
            Assert.Empty(Saved().calendar[2].locations);
        }

        [Fact]
        public void QuittingToTheTitleReloadsTheLastSave()
        {
            StartAtTheStoreWithTheRibbon();
            Do("click item1");
            Do("click next");
            Do("click next");
            Assert.True(SaveManager.Instance.Locations.ContainsItemNamed("old_marae"));

            Do("click menuButton");
            Do("click settingsTab");
            Do("click quitToTitle");
            Do("click continueButton");
            Assert.True(TitleController.Instance != null);
            Assert.False(SaveManager.Instance.Locations.ContainsItemNamed("old_marae"));

            Do("click Continue");
            Assert.NotNull(SceneController<StoreController>.Instance);
            Do("click continueButton");
            Assert.Equal(FlowState.ChooseEvent, Saved().flowState);
        }

        [Fact]
        public void TheMenuShowsTheRunsCharactersDeckAndItems()
        {
            StartFrom((save, flow) => {
                foreach (var npc in new[] { "elias", "dog", "nadine" })
                    save.SeeNPC(npc);
                save.AddEventHistory("dog_intro", true, "bone", false);
                save.story.AddListItem("items", "bone");
                BackHome(save);
            });
            Do("click menuButton");
            Do("click cardsTab");
            var screen = Program.Screen();
            Assert.Contains("| Elias", screen);
            Assert.Contains("| Dog", screen);
            Assert.Contains("| A stranger", screen);
            // Eight cards and the two fatigue cards stacked as one.
            var menu = Bootstrap.Instance.menu;
            Assert.Equal(9, menu.grid.views.Count);
            Assert.Equal("2", menu.grid.fatigueCounts[0].text);
            // The unseen rider's silhouette is on the next page.
            Do("click charactersNext");
            Assert.Contains("charactersPrev", Program.Clickables().Keys);

            Do("click itemsTab");
            Assert.Equal(2, menu.itemsGrid.Count);
        }

        [Fact]
        public void TheCalendarStrikesOutTheOldCycleOnlyTheFirstTime()
        {
            StartFrom((save, flow) => {
                NextCycle(flow);
                save.CurrentLocation = "pachenco";
                save.Unlock(new BarkLine { unlockSource = "roads", unlockId = "home_old_marae", unlockNpc = "nadine" });
                // Met Nadine, so the cycle number shows.
                save.story.SetKnot("event_nadine_welcome");
                save.story.GetStitchText("init");
                save.story.GetStitchText("sequence_0_start");
                save.flowState = FlowState.BeginCycleStore;
            });
            Do("click menuButton");
            var calendar = Bootstrap.Instance.menu.calendarGroup.GetComponentsInChildren<Calendar>()[0];
            Assert.Equal(("2", 1f), (calendar.cycleText.text, calendar.cycleHighlight.color.a));
            Do("hover roadTooltip");
            Assert.Contains("| Nadine showed me the road from Bartow to Old Marae.", Program.Screen());

            Do("click menuButton");
            Do("click menuButton");
            calendar = Bootstrap.Instance.menu.calendarGroup.GetComponentsInChildren<Calendar>()[0];
            Assert.Equal(("2", 0f), (calendar.cycleText.text, calendar.cycleHighlight.color.a));
        }
    }
}

/*
 * Tests of the title screen and the start of a run, driven the way a player would drive them. Each
 * test boots the host, issues typed commands through Do, and checks the screen text, the clickable
 * and hoverable names, live singletons, and the save as reloaded from disk. Reboot resets the
 * engine and boots again, so whatever survives it was persisted. After a quit, RunUntilIdle is
 * expected to return false; Boot expects it to return true.
 */
using System;
using System.Linq;
using Mivitec.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Mivitec.Tests
{
    /// <summary>
    /// The start jobs through the host as the player runs it: its scene table, frames until the game
    /// waits, and typed commands.
    /// </summary>
    public class HostTests : HostTest
    {


        /// <summary>
        /// Drops the running engine and boots again from disk, so only what the save file or
        /// PlayerPrefs kept reaches the checks that follow.
        /// </summary>
        static void Reboot()
        {
            Program.Reset();
            Boot();
        }



        [Fact]
        public void TheFirstBootWritesANewRunAndTheNextLoadsIt()
        {
            // The base constructor deletes the save, so this first boot writes a Tutorial0 run at
            // once and Saved() can load it before any click.
            Boot();
            Assert.Equal(FlowState.Tutorial0, Saved().flowState);
            Assert.Contains("| BEGIN STORY", Program.Screen());
            Assert.DoesNotContain("StartOver", Program.Clickables().Keys);

            // Progress is written straight through SaveManager rather than played, so the next
            // boot's title reads a state past Tutorial0.
            SaveManager.Instance.flowState = FlowState.Tutorial1;
            SaveManager.Instance.Save();
            Reboot();
            Assert.Equal(FlowState.Tutorial1, SaveManager.Instance.flowState);
            Assert.Contains("| CONTINUE STORY", Program.Screen());
            Assert.Contains("StartOver", Program.Clickables().Keys);
        }

        [Fact]
        public void SettingsChangedInTheMenuAreThereOnTheNextBoot()
        {
            Boot();
            Do("click Settings");
            // The slider is dragged to 0.25, the value that must come back after the reboot.
            Do("drag musicSlider 0.25");
            Do("click tooltipsToggle");
            Do("click windowedToggle");
            Do("click prevResolution");
            Do("click applyResolution");
            // The title's menu is settings only, without the quit buttons, and covers the title's own.
            Assert.DoesNotContain("quitGame", Program.Clickables().Keys);
            Assert.DoesNotContain("Continue", Program.Clickables().Keys);
            Do("click menuButton");
            Assert.False(MenuButton.Instance.gameObject.activeSelf);

            // All five changes are read back here from what was persisted.
            Reboot();
            Assert.False(Settings.Tooltips);
            Assert.False(Bootstrap.Instance.menu.tooltipsToggle.IsOn);
            Assert.Equal(0.25f, Bootstrap.Instance.menu.musicSlider.Value, 3);
            // The stored 0.25 reaches the sound engine's parameter as 25.
            Assert.Equal(25f, AkSoundEngine.GetRTPCValue(3891337659u), 3);
            // The player keeps the screen mode itself.
            Assert.True(Bootstrap.Instance.menu.windowedToggle.IsOn);
            Assert.Equal("1280 x 720", Bootstrap.Instance.menu.resolutionText.text);
        }

        [Fact]
        public void BeginStoryStartsTheRunAtTheFirstLocation()
        {
            Boot();
            Do("click Continue");
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.NotNull(SceneController<LocationController>.Instance);
            Assert.True(Saved().StartedRun);
            Assert.True(MenuButton.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void StartOverAsksFirstThenLeavesAFreshRun()
        {
            Boot();
            // StartRun gives the save a run id, which is kept so the last check can tell a new run
            // from the old one.
            SaveManager.Instance.StartRun();
            SaveManager.Instance.flowState = FlowState.Tutorial2;
            SaveManager.Instance.Save();
            var runId = SaveManager.Instance.runId;
            Reboot();

            Do("click StartOver");
            Assert.Contains("| Are you sure you want to start over?", Program.Screen());
            Do("click cancelButton");
            // Cancelling leaves the save untouched at Tutorial2.
            Assert.Equal(FlowState.Tutorial2, Saved().flowState);

            Do("click StartOver");
            Do("click continueButton");
            var save = Saved();
            Assert.Equal(FlowState.Tutorial0, save.flowState);
            Assert.NotEqual(runId, save.runId);
        }

        [Fact]
        public void CreditsOpenBehindTheOverlayAndGoBackToTheTitle()
        {
            Boot();
            Do("click Credits");
            Assert.NotNull(SceneController<CreditsController>.Instance);
            // While the credits show, the title controller is gone and the overlay is hidden.
            Assert.True(TitleController.Instance == null);
            Assert.False(Bootstrap.Instance.overlay.gameObject.activeSelf);

            Do("click website");
            Assert.Contains("OpenURL https://example.com/", log.ToString());

            Do("click backButton");
            Assert.True(TitleController.Instance != null);
            // Going back must not leave a second Bootstrap among the scene roots.
            Assert.Single(GameObject.AllRoots, g => g.GetComponent<Bootstrap>() != null);
        }

        [Fact]
        public void QuitEndsTheProgramWithoutSaving()
        {
            Boot();
            // A null reply means the command was accepted; RunUntilIdle's false return is the loop
            // stopping.
            Assert.Null(Program.Command("click Quit"));
            Assert.False(Program.RunUntilIdle());
            Assert.True(Bootstrap.quitting);
            // A save made while quitting writes nothing: the last save stands.
            SaveManager.Instance.flowState = FlowState.Tutorial1;
            SaveManager.Instance.Save();
            Assert.Equal(FlowState.Tutorial0, Saved().flowState);
        }

        [Fact]
        public void TheInGameMenuQuitsOnlyAfterConfirmation()
        {
            Boot();
            Do("click Continue");
            Do("click menuButton");
            Do("click quitGame");
            Do("click cancelButton");
            // The first quit is cancelled; only the confirmed second one stops the loop.
            Assert.False(Program.Quitting);
            Do("click quitGame");
            Assert.Null(Program.Command("click continueButton"));
            Assert.False(Program.RunUntilIdle());
        }

        [Fact]
        public void TooltipsShowOnHoverUnlessTurnedOff()
        {
            Boot();
            Do("click Continue");
            Do("hover menuButton");
            Assert.Contains("| Menu", Program.Screen());
            // The pointer leaves it for the next command.
            Do("click introButton");
            Assert.DoesNotContain("| Menu", Program.Screen());
            // day10 is a day marker whose tooltip tells of the fatigue card added on that day.
            Do("hover day10");
            Assert.Contains("| A fatigue card is added to your deck on this day.", Program.Screen());

            // The setting is switched off directly rather than through the menu, and the next
            // hover must show no tooltip.
            Settings.Tooltips = false;
            Do("hover menuButton");
            Assert.DoesNotContain("| Menu", Program.Screen());
        }
    }
}

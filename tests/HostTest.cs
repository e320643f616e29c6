using System;
using System.IO;
using Mivitec.Host;
using UnityEngine;
using Xunit;

namespace Mivitec.Tests
{
    /// <summary>
    /// Runs the game through the host from a clean start: no save and no settings, and the engine reset after.
    /// </summary>
    [Collection("EngineLoop")]
    public abstract class HostTest : IDisposable
    {
        protected HostTest()
        {
            File.Delete(SaveManager.GamePath);
            PlayerPrefs.DeleteAll();
        }

        public virtual void Dispose() => Program.Reset();

        /// <summary>Inside the test method, so that the game's continuations post to the frame loop.</summary>
        protected static void Boot()
        {
            Program.Boot();
            Assert.True(Program.RunUntilIdle());
        }

        protected static void Do(string command)
        {
            Assert.Null(Program.Command(command));
            Program.RunUntilIdle();
        }

        protected static SaveManager Saved()
        {
            Assert.True(SaveManager.Load(out var save));
            return save;
        }
    }
}

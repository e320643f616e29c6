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
        /// <summary>What the game printed (logs, analytics, opened links) during the test.</summary>
        protected readonly StringWriter log = new StringWriter();
        readonly TextWriter console = Console.Out;

        protected HostTest()
        {
            File.Delete(SaveManager.GamePath);
            PlayerPrefs.DeleteAll();
            Console.SetOut(log);
        }

        public virtual void Dispose()
        {
            Console.SetOut(console);
            Program.Reset();
        }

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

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

        /// <summary>
        /// A run in cycle 1 with a fixed seed (the shuffles and the rival's choices draw from it), set up further
        /// and saved, then booted and continued from the title.
        /// </summary>
        protected static void ContinueRun(Action<SaveManager, FlowRunner> setUp)
        {
            Boot();
            var save = SaveManager.Instance;
            var flow = new FlowRunner(save);
            flow.BeginCycle();
            flow.EndCycle();
            flow.BeginCycle();
            save.StartRun();
            save.ss = 1;
            setUp(save, flow);
            save.Save();
            Program.Reset();
            Boot();
            Do("click Continue");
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

/*
 * Checks three pieces of shared logic: flag-to-index conversion, the Mod and GetProbability
 * extensions, and CommandMan's queue. Step commands write their begin and end into a shared log,
 * so each assertion reads the order of execution straight from that list.
 */
using System.Collections.Generic;
using Mivitec;
using UniRx.Async;
using Xunit;

namespace Mivitec.Tests
{
    public class RulesTests
    {
        [Fact]
        public void FlagsMapToOneBasedIndicesAndBack()
        {
            // Zero has no set bit and maps to 0 both ways; the loop below starts at 1.
            Assert.Equal(0, Utilities.FlagToIndex(0));
            Assert.Equal(0, Utilities.IndexToFlag(0));
            // A round trip for every index from 1 to 32 shows that each flag holds one bit and
            // indices are one-based.
            for (int i = 1; i <= 32; i++)
                Assert.Equal(i, Utilities.FlagToIndex(Utilities.IndexToFlag(i)));
            // Only the lowest set bit counts.
            Assert.Equal(2, Utilities.FlagToIndex(2 | 8));
        }

        [Fact]
        public void ModTakesTheSignOfTheDivisorAndProbabilityCompoundsRolls()
        {
            // C#'s % would give -1 here; Mod gives 4.
            Assert.Equal(4, (-1).Mod(5));
            Assert.Equal(2, 7.Mod(5));
            // The expected 0.75 is 1 - 0.5 × 0.5, the chance of at least one hit in two rolls.
            Assert.Equal(0.75f, 0.5f.GetProbability(2), 5);
            Assert.Equal(0f, 0.5f.GetProbability(0));
        }

        class Step : Command
        {
            public string name;
            public List<string> log;
            /// <summary>
            /// When set, Execute suspends on it, holding every later command in the queue.
            /// </summary>
            public UniTaskCompletionSource gate;
            /// <summary>
            /// Logs "begins" and then throws, so no "ends" entry appears.
            /// </summary>
            public bool cancelled;

            public override async UniTask Execute(ICommander commander)
            {
                log.Add(name + " begins");
                if (cancelled)
                    throw new System.OperationCanceledException();
                if (gate != null)
                    await gate.Task;
                log.Add(name + " ends");
            }
        }

        [Fact]
        public void CommandManRunsQueuedCommandsInOrderOneAtATime()
        {
            var log = new List<string>();
            var man = new CommandMan(null, () => log.Add("start"), () => log.Add("idle"));
            var gate = new UniTaskCompletionSource();
            // Enqueue starts "a" at once, and "a" parks on the gate; "b" waits behind it.
            man.Enqueue(new Step { name = "a", log = log, gate = gate });
            man.Enqueue(new Step { name = "b", log = log });
            Assert.Equal(new[] { "start", "a begins" }, log);

            // Completing the gate finishes "a", then "b" runs and the idle callback fires within
            // this call.
            gate.TrySetResult();
            Assert.Equal(new[] { "start", "a begins", "a ends", "b begins", "b ends", "idle" }, log);

            man.Enqueue(new Step { name = "c", log = log });
            // The first run left six entries, so "c" starts at index 6.
            Assert.Equal(new[] { "start", "c begins", "c ends", "idle" }, log.GetRange(6, 4));

            // A cancelled command ends the run, and the next Enqueue starts the queue again.
            man.Enqueue(new Step { name = "d", log = log, cancelled = true });
            man.Enqueue(new Step { name = "e", log = log });
            // Ten entries precede "d"; the throw ends the run with "idle", and "e" starts a new
            // run.
            Assert.Equal(new[] { "start", "d begins", "idle", "start", "e begins", "e ends", "idle" }, log.GetRange(10, 7));
        }
    }
}

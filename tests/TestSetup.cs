using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The game keeps its state in statics (singletons, the engine loop), so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mivitec.Tests
{
    static class TestSetup
    {
        /// <summary>
        /// The save file and PlayerPrefs go to a temporary folder, never the user's.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "mivitec-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
        }

        /// <summary>
        /// Every data singleton that has an asset in Resources, initialised as Bootstrap does for the game.
        /// </summary>
        internal static void InitData()
        {
            foreach (var type in typeof(ScriptableSingleton).Assembly.GetTypes().Where(t => typeof(ScriptableSingleton).IsAssignableFrom(t) && !t.IsAbstract))
                (Resources.Load(type.Name, type) as ScriptableSingleton)?.Init();
        }
    }
}

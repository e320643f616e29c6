/*
 * Times named code sections with stopwatches stored by id and logs elapsed seconds when stopped;
 * the Conditional attributes remove these calls outside the editor and development builds.
 */
using Debug = UnityEngine.Debug;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

namespace Mivitec {
	public static class Timer {

		private static string previous;
		private static Dictionary<string, Stopwatch> timers = new Dictionary<string, Stopwatch>();
		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void Start(string id) {
			// A repeated id replaces the earlier stopwatch, so timing restarts from zero.
			timers[previous = id] = Stopwatch.StartNew();
		}

		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void Stop(string id) {
			// Start must have run with this id first, or the lookup throws.
			Stopwatch sw = timers[id];
			sw.Stop();
			Debug.Log($"{id}: {sw.Elapsed.TotalSeconds} seconds");
		}

		[Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
		public static void Stop() {
		}
	}
}

/*
 * Counts wins and losses across a list of event records by turning each win flag into an integer
 * and summing.
 */
using System.Collections.Generic;

namespace Mivitec {
	
	/* -------------------------------------------------
	 *  Extensions to make win/loss counts easier
	 * ----------------------------------------------- */
	
	public static class ListEventHistoryExtensions {
		
		/* --------------------------------
		 *  Number of wins
		 * ------------------------------ */
		
		public static int GetConcordanceCount(this List<EventHistory> events) {
			// An empty list gives 0 here and in the loss count.
			int total = 0;
			foreach (var evt in events) 
				total += Utilities.Int(evt.win);
			return total;
		}
		
		/* --------------------------------
		 *  Number of losses
		 * ------------------------------ */

		public static int GetDiscordanceCount(this List<EventHistory> events) {
			int total = 0;
			foreach (var evt in events) 
				total += (1 - Utilities.Int(evt.win));
			return total;
		}
	}
}

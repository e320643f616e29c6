using System.Collections.Generic;

namespace Mivitec {
	
	/* ------------------------------------------
	 *  Calendar unlock data
	 * ---------------------------------------- */
	
	[System.Serializable]
	public class CalendarUnlockData {
		/// <summary>
		/// Each entry records one unlock and whether the player has already seen its notice.
		/// </summary>
		public bool seen; //has viewed unlock
		
		public int day;   //unlock on day
		public string id; //id unlocked
		
		public string npc;
		
		public bool rev;
	}

	/* ------------------------------------------
	 *  Date unlock data
	 * ---------------------------------------- */

	[System.Serializable]
	public class DateUnlockData {
		public bool seen; //has viewed unlock

		public string id; //date unlocked
	}

	/* ------------------------------------------
	 *  Calendar data
	 * ---------------------------------------- */

	[System.Serializable]
	public class CalendarCycleData {
		public bool seen; //has viewed the calendar this cycle
		
		/// <summary>
		/// Lists start empty rather than null so callers can add items without a null check.
		/// </summary>
		public List<CalendarUnlockData> locations = new List<CalendarUnlockData>();
		public List<CalendarUnlockData> roads     = new List<CalendarUnlockData>();
		public List<DateUnlockData> dates         = new List<DateUnlockData>();

		/// <summary>
		/// Resets the record for reuse in a new cycle while keeping the same list instances.
		/// </summary>
		public void Clear() {
			seen = false;
			locations.Clear();
			roads.Clear();
			dates.Clear();
		}
	}
}

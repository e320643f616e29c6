/*
 * Holds one serializable record of an event: its cycle and day, the ids it involved, whether it
 * was won, and whether it was a surprise.
 */
namespace Mivitec {
	/* -------------------------------------------------
	 *  A recorded event
	 * ----------------------------------------------- */
	
	[System.Serializable]
	public class EventHistory {
		public string id;
		public int cycle, day;
		
		public string lid;
		public string iid;   //item id; can be blank
		
		public bool win, surprise;

		public override string ToString() {
			// A blank item id prints as [no item], and a false surprise leaves an empty last
			// field, so the string then ends with a space.
			return string.Format("{0} {1} {2} {3} {4} {5} {6}", id, cycle, day, lid, win ? "concordance" : "discordance", string.IsNullOrEmpty(iid) ? "[no item]" : iid, surprise ? "surprise" : "");
		}
	}
}

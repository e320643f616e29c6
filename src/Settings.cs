/*
 * Exposes player options as static properties read from and written to PlayerPrefs on each access,
 * with no copy kept here. Both volumes default to 1 and every toggle reads its key with a default
 * of 1 when nothing was saved.
 */
using UnityEngine;

namespace Mivitec {
	
	/* -------------------------------------------------
	 *  Player settings data
	 * ----------------------------------------------- */
	
	public static class Settings {
		public static float MusicVolume {
			get { return PlayerPrefs.GetFloat("music_volume", 1f); }
			// Values are stored as given, without clamping.
			set { PlayerPrefs.SetFloat("music_volume", value); }
		}
		
		public static float SFXVolume {
			get { return PlayerPrefs.GetFloat("sfx_volume", 1f); }
			set { PlayerPrefs.SetFloat("sfx_volume", value); }
		}
		
		public static bool MuteInBackground {
			// Booleans are stored as integers through the Utilities conversions, so a missing key
			// reads the default 1.
			get { return Utilities.Bool(PlayerPrefs.GetInt("mute_in_background", 1)); }
			set { PlayerPrefs.SetInt("mute_in_background", Utilities.Int(value)); }
		}
		
		public static bool Tutorials {
			get { return Utilities.Bool(PlayerPrefs.GetInt("tutorials", 1)); }
			set { PlayerPrefs.SetInt("tutorials", Utilities.Int(value)); }
		}

		public static bool Tooltips {
			get { return Utilities.Bool(PlayerPrefs.GetInt("tooltips", 1)); }
			set { PlayerPrefs.SetInt("tooltips", Utilities.Int(value)); }
		}

		public static bool TextAnimation {
			get { return Utilities.Bool(PlayerPrefs.GetInt("text_animation", 1)); }
			set { PlayerPrefs.SetInt("text_animation", Utilities.Int(value)); }
		}

		public static bool ScreenShake {
			get { return Utilities.Bool(PlayerPrefs.GetInt("screen_shake", 1)); }
			set { PlayerPrefs.SetInt("screen_shake", Utilities.Int(value)); }
		}
	}
}

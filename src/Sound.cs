/*
 * Gives the game one static entry point to the AkSoundEngine audio engine: numeric ids for state
 * groups and their states, helpers that switch states, wrappers that post events and set RTPC
 * values, and bank loading through AkBankManager. The constants are laid out as a group id
 * followed by that group's state ids. The id-based helpers pass a group/state pair down to
 * SetState, and every Play_, Stop_, Pause_ and Resume_ wrapper passes a fixed event id and the
 * caller's GameObject to PostEvent. The only state the class keeps itself is globalMood, which
 * lets ResetMood revert a temporary mood. Some helpers address groups and states by string name
 * instead of id, so those names must exist in the engine's data.
 */
namespace Mivitec
{
	public static class Sound
	{
		/// <summary>
		/// card_select_total is the group id and the three ids after it are its states;
		/// cardSelectStates lists them in index order so SetCardSelectState can pick one by number.
		/// </summary>
		public const uint card_select_total = 3874703725;
		/// <summary>
		/// Every *_None constant in this class has this same value, so a None id compares equal
		/// across groups and only the group id passed with it tells them apart.
		/// </summary>
		public const uint card_select_total_None = 748895195;
		public const uint card_select_total_one = 1064933119;
		public const uint card_select_total_two = 678209053;
		
		/// <summary>
		/// Group id for the character state; SetNoCharacter posts it with character_None, while
		/// SetCharacter reaches the same group by the name "character" and a state name instead of
		/// these ids.
		/// </summary>
		public const uint character = 436743010;
		public const uint character_airat = 3358825716;
		public const uint character_alexis = 971063929;
		public const uint character_aurora = 1707964461;
		public const uint character_bigbasilio = 4283040618;
		public const uint character_deion = 1130224990;
		public const uint character_dog = 546651181;
		public const uint character_elias = 1782872039;
		public const uint character_elias_adult = 3327373894;
		public const uint character_eremite = 4266120850;
		public const uint character_gull = 722511485;
		public const uint character_haruto = 4011187668;
		public const uint character_isabella = 3017396746;
		public const uint character_klaus = 3978826385;
		public const uint character_lars = 473191053;
		public const uint character_lilbasilio = 832842921;
		public const uint character_marques = 608370905;
		public const uint character_masha = 1727470031;
		public const uint character_matilde = 1326791075;
		public const uint character_maya = 2893467077;
		public const uint character_mimi = 2559194505;
		public const uint character_miriam = 2202412922;
		public const uint character_nadine = 212674796;
		public const uint character_newcomer = 177036865;
		public const uint character_None = 748895195;
		public const uint character_ophelia = 512386665;
		public const uint character_oscar = 695483087;
		public const uint character_paramour = 57501846;
		public const uint character_ramir = 2616775822;
		public const uint character_riddler = 1872262487;
		public const uint character_salem = 2663219337;
		public const uint character_samuel = 684975320;
		public const uint character_seaman = 2613393582;
		public const uint character_stranger = 3066086423;
		public const uint character_talia = 2067169254;
		public const uint character_tariq = 1593158764;
		public const uint character_theo = 3392728565;
		public const uint character_tomas = 1739500687;
		public const uint character_tosuto = 3482202661;
		public const uint character_tutorial = 3762955427;
		public const uint character_xn220 = 3001934209;
		
		/// <summary>
		/// Group for Elias's instrument; SetEliasInstrument maps index -1 to None and 0, 1, 2 to
		/// recorder, synth and viola in the order listed below.
		/// </summary>
		public const uint elias_instrument = 2833032133;
		public const uint elias_instrument_None = 748895195;
		public const uint elias_instrument_recorder = 1745032475;
		public const uint elias_instrument_synth = 3928024197;
		public const uint elias_instrument_viola = 3135074692;
		
		/// <summary>
		/// SetCycle reaches this group by the string "GameCycle" and a state name built from the
		/// cycle number, so it does not read these ids; the listed states cover cycles 0 through 6.
		/// </summary>
		public const uint GameCycle = 2985748667;
		public const uint GameCycle_cycle_00 = 2723187696;
		public const uint GameCycle_cycle_01 = 2723187697;
		public const uint GameCycle_cycle_02 = 2723187698;
		public const uint GameCycle_cycle_03 = 2723187699;
		public const uint GameCycle_cycle_04 = 2723187700;
		public const uint GameCycle_cycle_05 = 2723187701;
		public const uint GameCycle_cycle_06 = 2723187702;
		public const uint GameCycle_None = 748895195;
		
		/// <summary>
		/// Group for the overall game state; the class has setters for default, in_game_low and
		/// results, so in_game_high and narrative can only be set through SetState with these
		/// constants.
		/// </summary>
		public const uint GameState = 4091656514;
		public const uint GameState_default = 782826392;
		public const uint GameState_in_game_high = 796309680;
		public const uint GameState_in_game_low = 2677062234;
		public const uint GameState_narrative = 1047870521;
		public const uint GameState_None = 748895195;
		public const uint GameState_results = 3780578133;
		
		/// <summary>
		/// Group for the current location; the uint SetLocation overload and its named shortcuts
		/// post these ids, while the string overload goes by state name.
		/// </summary>
		public const uint Location = 1176052424;
		public const uint Location_aldhurst = 478168922;
		public const uint Location_anka = 3654555764;
		public const uint Location_bukam_boro = 1258002062;
		public const uint Location_clifton = 3485422436;
		public const uint Location_credits = 2201105581;
		public const uint Location_desert_oasis = 4158575380;
		public const uint Location_ending_revolution = 4103822742;
		public const uint Location_ending_ride_off = 1101025443;
		public const uint Location_ending_settle_down = 3146099469;
		public const uint Location_event_earthquake = 2084968633;
		public const uint Location_event_postearthquake = 3572681631;
		public const uint Location_gray_cambet = 1757090925;
		public const uint Location_hara = 3599861387;
		public const uint Location_home = 3181406844;
		/// <summary>
		/// This is the state SetLocationIfNoMusic checks for before it switches location.
		/// </summary>
		public const uint Location_home_nomusic = 3975984239;
		public const uint Location_home_past = 2887472939;
		public const uint Location_long_gate = 2771300207;
		public const uint Location_map = 1048449605;
		public const uint Location_None = 748895195;
		public const uint Location_oasis_gardens = 2327020263;
		public const uint Location_old_marae = 505339395;
		public const uint Location_pachenco = 2929274414;
		public const uint Location_persarrey = 648014896;
		public const uint Location_rimina = 531742159;
		public const uint Location_splash = 160038168;
		public const uint Location_store = 1686739432;
		public const uint Location_tosende_canals = 1075938980;
		public const uint Location_trip_over = 2339944285;
		public const uint Location_wave_dancer = 2865393604;
		
		/// <summary>
		/// Group toggled by SetMenuOnScreen, which maps true and false to the two ids below.
		/// </summary>
		public const uint menu_on_screen = 1079563483;
		public const uint menu_on_screen_false = 2452206122;
		public const uint menu_on_screen_None = 748895195;
		public const uint menu_on_screen_true = 3053630529;
		
		/// <summary>
		/// Group read back by GetMood and written by SetMood; globalMood starts at mood_None from
		/// this block.
		/// </summary>
		public const uint mood = 3128647864;
		public const uint mood_angry = 1206605712;
		public const uint mood_distressed = 2170227479;
		public const uint mood_None = 748895195;
		public const uint mood_sad = 443572635;
		
		/// <summary>
		/// Group set by SetLaserState: yellow when the tether matches, gray when it does not.
		/// </summary>
		public const uint tether_type = 2078592576;
		public const uint tether_type_gray = 906520804;
		public const uint tether_type_None = 748895195;
		public const uint tether_type_yellow = 2774173721;
		
		/// <summary>
		/// Text effect group; SetTextStateNormal sets normal, and SetTextEffectState takes any id
		/// from the caller without checking it belongs here.
		/// </summary>
		public const uint text_effect = 517733356;
		public const uint text_effect_anxious = 3823044812;
		public const uint text_effect_glitch = 1380965534;
		public const uint text_effect_None = 748895195;
		public const uint text_effect_normal = 1160234136;
		public const uint text_effect_spooky = 1769061634;
		public const uint text_effect_whisper = 3611874997;
		
		/// <summary>
		/// Tutorial speaker group with one setter per state: SetTutorialElias, SetTutorialMom and
		/// SetTutorialNone.
		/// </summary>
		public const uint tutorial_speaker = 436649753;
		public const uint tutorial_speaker_elias_kid = 405949382;
		public const uint tutorial_speaker_mom = 1082004790;
		public const uint tutorial_speaker_None = 748895195;
		
		/// <summary>
		/// Picks one of four numbered boop events by index, 0 to 3 giving boop_01 to boop_04; any
		/// other index matches no case and plays nothing.
		/// </summary>
		public static void PlayBoop(int index, UnityEngine.GameObject go)
		{
			switch(index)
			{
			case 0: Play_UI_sequence_start_score_slide_in_boop_01(go); break;
			case 1: Play_UI_sequence_start_score_slide_in_boop_02(go); break;
			case 2: Play_UI_sequence_start_score_slide_in_boop_03(go); break;
			case 3: Play_UI_sequence_start_score_slide_in_boop_04(go); break;
			}
		}
		
		public static void SetCycle(int cycle)
		{
			// The state name is "cycle_0" plus the number, so cycle 3 gives "cycle_03"; 10 would
			// give "cycle_010" and -1 "cycle_0-1", neither of which matches a listed GameCycle
			// state.
			SetState("GameCycle", $"cycle_0{cycle}");
		}
		
		/// <summary>
		/// Sets the Location group by name, so locationId must be a state name defined in that
		/// group rather than a numeric id.
		/// </summary>
		public static void SetLocation(string locationId)
		{
			SetState("Location", locationId);
		}

		/// <summary>
		/// Takes one of the Location_ ids; every named shortcut below routes through this overload.
		/// </summary>
		public static void SetLocation(uint id)
		{
			SetState(Location, id);
		}

		public static void SetLocationNone()
		{
			SetLocation(Location_None);
		}
		
		/// <summary>
		/// The title screen is mapped to the splash location state.
		/// </summary>
		public static void SetLocationTitle()
		{
			SetLocation(Location_splash);
		}

		public static void SetLocationStore()
		{
			SetLocation(Location_store);
		}

		public static void SetLocationTripOver()
		{
			SetLocation(Location_trip_over);
		}

		public static void SetLocationCredits()
		{
			SetLocation(Location_credits);
		}

		public static void SetLocationMap()
		{
			SetLocation(Location_map);
		}

		public static void SetLocationEarthquake()
		{
			SetLocation(Location_event_earthquake);
		}

		public static void SetLocationPostEarthquake()
		{
			SetLocation(Location_event_postearthquake);
		}

		public static void SetLocationHomeNoMusic()
		{
			SetLocation(Location_home_nomusic);
		}

		/// <summary>
		/// Maps three secret-ending event ids to their ending locations, e.g. "oscar_retire" to
		/// Location_ending_settle_down; any other id is logged as an error and leaves the Location
		/// state as it was.
		/// </summary>
		public static void SetLocationSecretEnding(string eventId)
		{
			switch(eventId)
			{
			case "klaus_secret":
				SetLocation(Location_ending_ride_off);
				break;
			case "oscar_retire":
				SetLocation(Location_ending_settle_down);
				break;
			case "tariq_martyr":
				SetLocation(Location_ending_revolution);
				break;
			default:
				UnityEngine.Debug.LogError("Invalid secret ending event: " + eventId);
				break;
			}
		}
		
		/// <summary>
		/// Switches location only while the current Location state is home_nomusic, so a caller can
		/// bring location audio back after SetLocationHomeNoMusic without overriding any location
		/// set since then.
		/// </summary>
		public static void SetLocationIfNoMusic(string locationId)
		{
			// Reads the Location group's current state id from the engine; it is compared by id
			// even though the new location is given by name.
			AkSoundEngine.GetState(Location, out uint curLocation);
			if(curLocation == Location_home_nomusic)
			{
				SetLocation(locationId);
			}
		}
		
		/// <summary>
		/// Mood that ResetMood returns to; only SetGlobalMood changes it, so SetMood alone makes a
		/// temporary mood that the next ResetMood undoes.
		/// </summary>
		private static uint globalMood = mood_None; 
		
		/// <summary>
		/// Passes npcId as a state name in the "character" group, so it must match a state name the
		/// engine knows.
		/// </summary>
		public static void SetCharacter(string npcId)
		{
			SetState("character", npcId);
		}
		
		public static void SetNoCharacter()
		{
			SetState(character, character_None);
		}
		
		/// <summary>
		/// Reads the current mood state back from the engine and turns it into the same short
		/// strings SetMoodFromString accepts, so the result can be fed back in; angry maps to "mad"
		/// and distressed to "dis".
		/// </summary>
		public static string GetMood()
		{
			AkSoundEngine.GetState(mood, out uint curMood);
			switch(curMood)
			{
			case mood_sad: return "sad";
			case mood_angry: return "mad";
			case mood_distressed: return "dis";
			case mood_None: return "none";
			}
			// A state id outside the four mood constants gives this marker, which
			// SetMoodFromString does not recognise and so ignores.
			return "[bad value]";
		}
		
		/// <summary>
		/// Applies the mood without touching globalMood, so the next ResetMood undoes it.
		/// </summary>
		public static void SetMood(uint moodState)
		{
			SetState(mood, moodState);
		}
		
		/// <summary>
		/// Stores the mood before applying it so that later ResetMood calls come back to it.
		/// </summary>
		public static void SetGlobalMood(uint moodState)
		{
			globalMood = moodState;
			SetMood(moodState);
		}
		
		public static void ResetMood()
		{
			// Re-applies globalMood, which is mood_None until SetGlobalMood has been called.
			SetMood(globalMood);
		}
		
		/// <summary>
		/// Accepts "dis", "mad", "sad" and "none"; any other string, null included, matches no case
		/// and changes nothing. With permanent true the mood also becomes the one ResetMood
		/// restores.
		/// </summary>
		public static void SetMoodFromString(string moodString, bool permanent = false)
		{
			// Nullable so an unrecognised string can be told apart from a valid request for
			// mood_None.
			uint? newMood = null;
			switch(moodString)
			{
			case "dis": newMood = mood_distressed; break;
			case "mad": newMood = mood_angry; break;
			case "sad": newMood = mood_sad; break;
			case "none": newMood = mood_None; break;
			}
			
			if(newMood != null)
			{
				if(permanent)
				{
					SetGlobalMood(newMood.Value);
				}
				else
				{
					SetMood(newMood.Value);
				}
			}
		}
		
		/// <summary>
		/// Index -1 clears the instrument and 0, 1, 2 select recorder, synth and viola; other
		/// values match no case and leave the state unchanged.
		/// </summary>
		public static void SetEliasInstrument(int i)
		{
			switch(i)
			{
			case -1: SetState(elias_instrument, elias_instrument_None); break;
			case 0: SetState(elias_instrument, elias_instrument_recorder); break;
			case 1: SetState(elias_instrument, elias_instrument_synth); break;
			case 2: SetState(elias_instrument, elias_instrument_viola); break;
			}
		}
		
		public static void SetLaserState(bool match)
		{
			uint laserState = match ? tether_type_yellow : tether_type_gray;
			SetState(tether_type, laserState);
		}
		
		public static void SetGameStateDefault()
		{
			SetState(GameState, GameState_default);
		}
		
		public static void SetGameStateLow()
		{
			SetState(GameState, GameState_in_game_low);
		}
		
		public static void SetGameStateResults()
		{
			SetState(GameState, GameState_results);
		}
		
		public static void SetMenuOnScreen(bool onScreen)
		{
			SetState(menu_on_screen, onScreen ? menu_on_screen_true : menu_on_screen_false);
		}
		
		public static void SetTextStateNormal()
		{
			SetState(text_effect, text_effect_normal);
		}

		/// <summary>
		/// The state id is not checked against the text_effect group, so the caller must pass one
		/// of the text_effect_ constants.
		/// </summary>
		public static void SetTextEffectState(uint state)
		{
			SetState(text_effect, state);
		}
		
		public static void SetTutorialElias()
		{
			SetState(tutorial_speaker, tutorial_speaker_elias_kid);
		}
		
		public static void SetTutorialMom()
		{
			SetState(tutorial_speaker, tutorial_speaker_mom);
		}
		
		public static void SetTutorialNone()
		{
			SetState(tutorial_speaker, tutorial_speaker_None);
		}
		
		/// <summary>
		/// Ordered so index i selects the state named for count i: 0 gives None, 1 gives one, 2
		/// gives two.
		/// </summary>
		private static readonly uint[] cardSelectStates = 
		{
			card_select_total_None, 
			card_select_total_one, 
			card_select_total_two
		};
		
		/// <summary>
		/// i indexes cardSelectStates directly, so only 0, 1 and 2 are valid; any other value
		/// throws IndexOutOfRangeException before any state is set.
		/// </summary>
		public static void SetCardSelectState(int i)
		{
			SetState(card_select_total, cardSelectStates[i]);
		}
		
		/// <summary>
		/// Loads the Card bank by name; UnloadCardBank releases it under the same name, and
		/// PreloadBanks also loads "Card".
		/// </summary>
		public static void LoadCardBank()
		{
			LoadBank("Card");
		}
		
		public static void UnloadCardBank()
		{
			UnloadBank("Card");
		}
		
		/// <summary>
		/// All bank loading in this class goes through here, always with false for both flag
		/// arguments of AkBankManager.LoadBank.
		/// </summary>
		public static void LoadBank(string name)
		{
			AkBankManager.LoadBank(name, false, false);
		}
		
		/// <summary>
		/// Takes the same name that was given to LoadBank.
		/// </summary>
		public static void UnloadBank(string name)
		{
			AkBankManager.UnloadBank(name);
		}
		
		/// <summary>
		/// Scales a 0 to 1 slider value to the 0 to 100 range the music volume RTPC is set on, e.g.
		/// 0.75 becomes 75; values outside 0 to 1 are scaled the same way and not clamped.
		/// </summary>
		public static void SetMusicVolume01(float normalizedVolume)
		{
			RTPC_volume_music(normalizedVolume * 100);
		}
		
		/// <summary>
		/// Same scaling for the SFX volume RTPC, e.g. 0.2 becomes 20.
		/// </summary>
		public static void SetSFXVolume01(float normalizedVolume)
		{
			RTPC_volume_sfx(normalizedVolume * 100);
		}
		
		/// <summary>
		/// Returns whatever AkSoundEngine.PostEvent returns for the event on go; every Play_,
		/// Stop_, Pause_ and Resume_ wrapper below goes through this overload and hands that value
		/// to its caller.
		/// </summary>
		public static uint PostEvent(uint id, UnityEngine.GameObject go)
		{
			return AkSoundEngine.PostEvent(id, go);
		}
		
		/// <summary>
		/// Posts an event by its name instead of its numeric id.
		/// </summary>
		public static uint PostEvent(string id, UnityEngine.GameObject go)
		{
			return AkSoundEngine.PostEvent(id, go);
		}
		
		/// <summary>
		/// Funnel for the id-based state setters above; the string overload beside it serves
		/// SetCycle, SetLocation(string) and SetCharacter.
		/// </summary>
		public static void SetState(uint groupId, uint id)
		{
			AkSoundEngine.SetState(groupId, id);
		}
		
		public static void SetState(string groupId, string id)
		{
			AkSoundEngine.SetState(groupId, id);
		}
		
		/// <summary>
		/// Used by every RTPC_ wrapper, and called with no game object, unlike PostEvent.
		/// </summary>
		public static void SetRTPC(uint id, float value)
		{
			AkSoundEngine.SetRTPCValue(id, value);
		}
		
		/// <summary>
		/// Each wrapper from here on posts one fixed event id on the given GameObject and returns
		/// PostEvent's result unchanged.
		/// </summary>
		public static uint Play_card_generic_slide(UnityEngine.GameObject go)
		{
			return PostEvent(2316939788u, go);
		}
		
		public static uint Play_card_NPC_draw_starting_hand(UnityEngine.GameObject go)
		{
			return PostEvent(2019040276u, go);
		}
		
		public static uint Play_cardChain(UnityEngine.GameObject go)
		{
			return PostEvent(775541951u, go);
		}
		
		public static uint Play_cardChooseNext(UnityEngine.GameObject go)
		{
			return PostEvent(3615597368u, go);
		}
		
		public static uint Play_cardCollapse(UnityEngine.GameObject go)
		{
			return PostEvent(1121725737u, go);
		}
		
		public static uint Play_cardDraw(UnityEngine.GameObject go)
		{
			return PostEvent(1404151714u, go);
		}
		
		public static uint Play_cardDupe(UnityEngine.GameObject go)
		{
			return PostEvent(1421370696u, go);
		}
		
		/// <summary>
		/// Stop_cardHoldMove_loop posts its own separate id, so the loop and its stop are two
		/// events rather than one toggled call.
		/// </summary>
		public static uint Play_cardHoldMove_loop(UnityEngine.GameObject go)
		{
			return PostEvent(2961055529u, go);
		}
		
		public static uint Play_cardInherit(UnityEngine.GameObject go)
		{
			return PostEvent(4096881893u, go);
		}
		
		public static uint Play_cardInsert(UnityEngine.GameObject go)
		{
			return PostEvent(1614513435u, go);
		}
		
		public static uint Play_cardPlace(UnityEngine.GameObject go)
		{
			return PostEvent(1334241957u, go);
		}
		
		public static uint Play_cardRedraw(UnityEngine.GameObject go)
		{
			return PostEvent(751701857u, go);
		}
		
		/// <summary>
		/// Its stop is the separate Stop_cardTether_loop event further down.
		/// </summary>
		public static uint Play_cardTether_loop(UnityEngine.GameObject go)
		{
			return PostEvent(2116855161u, go);
		}
		
		public static uint Play_cardViewHand(UnityEngine.GameObject go)
		{
			return PostEvent(2308517960u, go);
		}
		
		/// <summary>
		/// The sequence_end_fail and sequence_end_win wrappers are independent events, so the order
		/// they sound in is set entirely by the calling code.
		/// </summary>
		public static uint Play_sequence_end_fail_card_placed(UnityEngine.GameObject go)
		{
			return PostEvent(3314174653u, go);
		}
		
		public static uint Play_sequence_end_fail_cards_collapse_left(UnityEngine.GameObject go)
		{
			return PostEvent(3772418324u, go);
		}
		
		public static uint Play_sequence_end_win_card_slide(UnityEngine.GameObject go)
		{
			return PostEvent(2185126735u, go);
		}
		
		/// <summary>
		/// Its stop is the separate Stop_sequence_end_win_charge_LOOP event.
		/// </summary>
		public static uint Play_sequence_end_win_charge_LOOP(UnityEngine.GameObject go)
		{
			return PostEvent(3353308144u, go);
		}
		
		public static uint Play_sequence_end_win_stack_lands_left(UnityEngine.GameObject go)
		{
			return PostEvent(4356098u, go);
		}
		
		public static uint Play_sequence_end_win_stack_move_left(UnityEngine.GameObject go)
		{
			return PostEvent(2425395449u, go);
		}
		
		public static uint Stop_cardHoldMove_loop(UnityEngine.GameObject go)
		{
			return PostEvent(87093579u, go);
		}
		
		public static uint Stop_cardTether_loop(UnityEngine.GameObject go)
		{
			return PostEvent(381651691u, go);
		}
		
		public static uint Stop_sequence_end_win_charge_LOOP(UnityEngine.GameObject go)
		{
			return PostEvent(1961078370u, go);
		}
		
		public static uint Start_Ambience(UnityEngine.GameObject go)
		{
			return PostEvent(3626999974u, go);
		}
		
		/// <summary>
		/// ALL_pause and ALL_stop still take a GameObject, because every event in this class is
		/// posted on one.
		/// </summary>
		public static uint ALL_pause(UnityEngine.GameObject go)
		{
			return PostEvent(2000901973u, go);
		}
		
		public static uint ALL_stop(UnityEngine.GameObject go)
		{
			return PostEvent(3691838317u, go);
		}
		
		public static uint Start_MusicSystem(UnityEngine.GameObject go)
		{
			return PostEvent(206882740u, go);
		}
		
		public static uint Play_char_tariq_glass_break(UnityEngine.GameObject go)
		{
			return PostEvent(1341498277u, go);
		}
		
		/// <summary>
		/// Pause_, Resume_ and Stop_map_travel_move_loop each post their own id, separate from
		/// Play_map_travel_move_loop further down.
		/// </summary>
		public static uint Pause_map_travel_move_loop(UnityEngine.GameObject go)
		{
			return PostEvent(1309733892u, go);
		}
		
		public static uint Play_card_fatigue_gain(UnityEngine.GameObject go)
		{
			return PostEvent(4253309048u, go);
		}
		
		public static uint Play_card_fatigue_remove(UnityEngine.GameObject go)
		{
			return PostEvent(1387914657u, go);
		}
		
		public static uint Play_deck_building_card_select(UnityEngine.GameObject go)
		{
			return PostEvent(3686652568u, go);
		}
		
		/// <summary>
		/// Its stop is the separate Stop_deck_building_card_select_loop event.
		/// </summary>
		public static uint Play_deck_building_card_select_loop(UnityEngine.GameObject go)
		{
			return PostEvent(1077667321u, go);
		}
		
		public static uint Play_item_throw(UnityEngine.GameObject go)
		{
			return PostEvent(3065584282u, go);
		}
		
		public static uint Play_item_unpack_box(UnityEngine.GameObject go)
		{
			return PostEvent(2619889414u, go);
		}
		
		public static uint Play_item_unpack_drum(UnityEngine.GameObject go)
		{
			return PostEvent(1088438591u, go);
		}
		
		public static uint Play_item_unpack_glass_jar(UnityEngine.GameObject go)
		{
			return PostEvent(2189925931u, go);
		}
		
		public static uint Play_item_unpack_metal(UnityEngine.GameObject go)
		{
			return PostEvent(529885940u, go);
		}
		
		public static uint Play_item_unpack_plant(UnityEngine.GameObject go)
		{
			return PostEvent(1432543782u, go);
		}
		
		public static uint Play_item_unpack_strings(UnityEngine.GameObject go)
		{
			return PostEvent(2053884683u, go);
		}
		
		public static uint Play_item_unpack_synth(UnityEngine.GameObject go)
		{
			return PostEvent(2875199907u, go);
		}
		
		public static uint Play_map_day_tick(UnityEngine.GameObject go)
		{
			return PostEvent(1815664073u, go);
		}
		
		public static uint Play_map_travel_move_loop(UnityEngine.GameObject go)
		{
			return PostEvent(3949800098u, go);
		}
		
		public static uint Play_map_travel_spin(UnityEngine.GameObject go)
		{
			return PostEvent(3106536342u, go);
		}
		
		public static uint Play_map_travel_start(UnityEngine.GameObject go)
		{
			return PostEvent(3017574710u, go);
		}
		
		public static uint Play_map_travel_stop(UnityEngine.GameObject go)
		{
			return PostEvent(3207893686u, go);
		}
		
		public static uint Play_new_item_received(UnityEngine.GameObject go)
		{
			return PostEvent(2745128948u, go);
		}
		
		public static uint Play_quest_panel_appear(UnityEngine.GameObject go)
		{
			return PostEvent(4123520297u, go);
		}
		
		public static uint Play_shield_break(UnityEngine.GameObject go)
		{
			return PostEvent(2516359593u, go);
		}
		
		public static uint Play_shield_break_half(UnityEngine.GameObject go)
		{
			return PostEvent(232123447u, go);
		}
		
		public static uint Play_shield_form(UnityEngine.GameObject go)
		{
			return PostEvent(260307310u, go);
		}
		
		public static uint Play_sots_UI_caravan_arrives(UnityEngine.GameObject go)
		{
			return PostEvent(2031889674u, go);
		}
		
		public static uint Play_sots_ui_suprise_event_bark(UnityEngine.GameObject go)
		{
			return PostEvent(174017404u, go);
		}
		
		/// <summary>
		/// Its stop is Stop_text_print_loop; Play_text_print_single posts a different id of its
		/// own.
		/// </summary>
		public static uint Play_text_print_loop(UnityEngine.GameObject go)
		{
			return PostEvent(804615376u, go);
		}
		
		public static uint Play_text_print_single(UnityEngine.GameObject go)
		{
			return PostEvent(325175854u, go);
		}
		
		/// <summary>
		/// Its stop is Stop_text_VO_loop; Play_text_VO_single and Play_text_VO_screen_shake post
		/// their own ids.
		/// </summary>
		public static uint Play_text_VO_loop(UnityEngine.GameObject go)
		{
			return PostEvent(1591108988u, go);
		}
		
		public static uint Play_text_VO_screen_shake(UnityEngine.GameObject go)
		{
			return PostEvent(3387801473u, go);
		}
		
		public static uint Play_text_VO_single(UnityEngine.GameObject go)
		{
			return PostEvent(3592928482u, go);
		}
		
		public static uint Play_textBubble_appear(UnityEngine.GameObject go)
		{
			return PostEvent(517714099u, go);
		}
		
		public static uint Play_UI_burn_transition(UnityEngine.GameObject go)
		{
			return PostEvent(3235734558u, go);
		}
		
		public static uint Play_UI_button_back(UnityEngine.GameObject go)
		{
			return PostEvent(3217946907u, go);
		}
		
		public static uint Play_UI_button_click(UnityEngine.GameObject go)
		{
			return PostEvent(1661558166u, go);
		}
		
		public static uint Play_UI_button_hover(UnityEngine.GameObject go)
		{
			return PostEvent(310530060u, go);
		}
		
		public static uint Play_UI_button_invalid(UnityEngine.GameObject go)
		{
			return PostEvent(4082118291u, go);
		}
		
		public static uint Play_UI_button_press(UnityEngine.GameObject go)
		{
			return PostEvent(2464326587u, go);
		}
		
		public static uint Play_UI_calendar_newCycle(UnityEngine.GameObject go)
		{
			return PostEvent(738800488u, go);
		}
		
		/// <summary>
		/// The newCycle_02 parts pt1 to pt3 and the newCycle parts pt1 and pt2 are separate events,
		/// so a caller plays them in its own order; newCycle_full is a single event of its own.
		/// </summary>
		public static uint Play_UI_calendar_newCycle_02_pt1_yellowSlideOver(UnityEngine.GameObject go)
		{
			return PostEvent(2482796141u, go);
		}
		
		public static uint Play_UI_calendar_newCycle_02_pt2_strikeOut(UnityEngine.GameObject go)
		{
			return PostEvent(1706472781u, go);
		}
		
		public static uint Play_UI_calendar_newCycle_02_pt3_yellowHighlite(UnityEngine.GameObject go)
		{
			return PostEvent(933886326u, go);
		}
		
		public static uint Play_UI_calendar_newCycle_full(UnityEngine.GameObject go)
		{
			return PostEvent(2637555700u, go);
		}
		
		public static uint Play_UI_calendar_newCycle_pt1_strikeOut(UnityEngine.GameObject go)
		{
			return PostEvent(1615808291u, go);
		}
		
		public static uint Play_UI_calendar_newCycle_pt2_yellowHighlite(UnityEngine.GameObject go)
		{
			return PostEvent(1211879146u, go);
		}
		
		public static uint Play_UI_char_refuse_to_speak(UnityEngine.GameObject go)
		{
			return PostEvent(1109983417u, go);
		}
		
		public static uint Play_UI_character_new(UnityEngine.GameObject go)
		{
			return PostEvent(2750483259u, go);
		}
		
		public static uint Play_UI_character_select(UnityEngine.GameObject go)
		{
			return PostEvent(3803419887u, go);
		}
		
		public static uint Play_UI_checkMark(UnityEngine.GameObject go)
		{
			return PostEvent(3055882622u, go);
		}
		
		public static uint Play_UI_location_intro(UnityEngine.GameObject go)
		{
			return PostEvent(1112938677u, go);
		}
		
		public static uint Play_UI_map_convoEnd(UnityEngine.GameObject go)
		{
			return PostEvent(311527950u, go);
		}
		
		public static uint Play_UI_map_cycle_counter_reset(UnityEngine.GameObject go)
		{
			return PostEvent(1046269117u, go);
		}
		
		/// <summary>
		/// Its stop is Stop_UI_map_icon_reveal_loop.
		/// </summary>
		public static uint Play_UI_map_icon_reveal_loop(UnityEngine.GameObject go)
		{
			return PostEvent(394173852u, go);
		}
		
		public static uint Play_UI_map_node_reveal(UnityEngine.GameObject go)
		{
			return PostEvent(3316083074u, go);
		}
		
		/// <summary>
		/// Its stop is Stop_UI_map_reset_timer; RTPC_map_reset_timer_speed sets a separate
		/// parameter.
		/// </summary>
		public static uint Play_UI_map_reset_timer(UnityEngine.GameObject go)
		{
			return PostEvent(894799781u, go);
		}
		
		/// <summary>
		/// Its stop is Stop_UI_map_road_reveal_loop.
		/// </summary>
		public static uint Play_UI_map_road_reveal_loop(UnityEngine.GameObject go)
		{
			return PostEvent(712026713u, go);
		}
		
		public static uint Play_UI_map_travel_dot_appear(UnityEngine.GameObject go)
		{
			return PostEvent(913934674u, go);
		}
		
		public static uint Play_UI_map_travel_dot_pop(UnityEngine.GameObject go)
		{
			return PostEvent(2314602474u, go);
		}
		
		public static uint Play_UI_pauseMenu_close(UnityEngine.GameObject go)
		{
			return PostEvent(2519903191u, go);
		}
		
		public static uint Play_UI_pauseMenu_open(UnityEngine.GameObject go)
		{
			return PostEvent(3144731297u, go);
		}
		
		public static uint Play_UI_pauseMenu_pageSide(UnityEngine.GameObject go)
		{
			return PostEvent(46500773u, go);
		}
		
		public static uint Play_UI_pauseMenu_pageUp(UnityEngine.GameObject go)
		{
			return PostEvent(1202367299u, go);
		}
		
		public static uint Play_UI_popup(UnityEngine.GameObject go)
		{
			return PostEvent(3140369431u, go);
		}
		
		public static uint Play_UI_redX(UnityEngine.GameObject go)
		{
			return PostEvent(2389167388u, go);
		}
		
		public static uint Play_UI_reward_fly(UnityEngine.GameObject go)
		{
			return PostEvent(3810939588u, go);
		}
		
		public static uint Play_UI_reward_small(UnityEngine.GameObject go)
		{
			return PostEvent(1727275618u, go);
		}
		
		public static uint Play_UI_sequence_end_progress_slide(UnityEngine.GameObject go)
		{
			return PostEvent(3955544130u, go);
		}
		
		public static uint Play_UI_sequence_end_stamp_buildUp(UnityEngine.GameObject go)
		{
			return PostEvent(471434316u, go);
		}
		
		public static uint Play_UI_sequence_end_stamp_pop_negative(UnityEngine.GameObject go)
		{
			return PostEvent(1080232548u, go);
		}
		
		public static uint Play_UI_sequence_end_stamp_pop_positive(UnityEngine.GameObject go)
		{
			return PostEvent(3938838668u, go);
		}
		
		public static uint Play_UI_sequence_end_win_lastCardHighlight(UnityEngine.GameObject go)
		{
			return PostEvent(323973942u, go);
		}
		
		public static uint Play_UI_sequence_end_win_matchShake(UnityEngine.GameObject go)
		{
			return PostEvent(3012122411u, go);
		}
		
		public static uint Play_UI_sequence_start_score_slide_in(UnityEngine.GameObject go)
		{
			return PostEvent(2289661538u, go);
		}
		
		/// <summary>
		/// These four boop wrappers are what PlayBoop chooses between by index.
		/// </summary>
		public static uint Play_UI_sequence_start_score_slide_in_boop_01(UnityEngine.GameObject go)
		{
			return PostEvent(2504231493u, go);
		}
		
		public static uint Play_UI_sequence_start_score_slide_in_boop_02(UnityEngine.GameObject go)
		{
			return PostEvent(2504231494u, go);
		}
		
		public static uint Play_UI_sequence_start_score_slide_in_boop_03(UnityEngine.GameObject go)
		{
			return PostEvent(2504231495u, go);
		}
		
		public static uint Play_UI_sequence_start_score_slide_in_boop_04(UnityEngine.GameObject go)
		{
			return PostEvent(2504231488u, go);
		}
		
		public static uint Play_UI_swipe(UnityEngine.GameObject go)
		{
			return PostEvent(3380768651u, go);
		}
		
		/// <summary>
		/// Counterpart to Pause_map_travel_move_loop above.
		/// </summary>
		public static uint Resume_map_travel_move_loop(UnityEngine.GameObject go)
		{
			return PostEvent(1680468451u, go);
		}
		
		public static uint Stop_deck_building_card_select_loop(UnityEngine.GameObject go)
		{
			return PostEvent(3163608659u, go);
		}
		
		public static uint Stop_map_travel_move_loop(UnityEngine.GameObject go)
		{
			return PostEvent(847682652u, go);
		}
		
		/// <summary>
		/// Counterpart to Play_sots_UI_caravan_arrives above.
		/// </summary>
		public static uint Stop_sots_UI_caravan_arrives(UnityEngine.GameObject go)
		{
			return PostEvent(2211110308u, go);
		}
		
		public static uint Stop_text_print_loop(UnityEngine.GameObject go)
		{
			return PostEvent(3043647298u, go);
		}
		
		public static uint Stop_text_VO_loop(UnityEngine.GameObject go)
		{
			return PostEvent(3889958354u, go);
		}
		
		public static uint Stop_UI_map_icon_reveal_loop(UnityEngine.GameObject go)
		{
			return PostEvent(1189498554u, go);
		}
		
		public static uint Stop_UI_map_reset_timer(UnityEngine.GameObject go)
		{
			return PostEvent(4286418331u, go);
		}
		
		public static uint Stop_UI_map_road_reveal_loop(UnityEngine.GameObject go)
		{
			return PostEvent(2134742931u, go);
		}
		
		/// <summary>
		/// Each RTPC_ wrapper sets one fixed parameter id to value through SetRTPC, with no range
		/// check here.
		/// </summary>
		public static void RTPC_azimuth(float value)
		{
			SetRTPC(1437246667u, value);
		}
		
		public static void RTPC_card_movespeed(float value)
		{
			SetRTPC(1533497774u, value);
		}

		public static void RTPC_sequence_win_chargeup(float value)
		{
			SetRTPC(3672529079u, value);
		}
		
		public static void RTPC_meter_hdr(float value)
		{
			SetRTPC(2232177527u, value);
		}
		
		/// <summary>
		/// No 0-to-1 helper calls this one, so callers pass the value on the engine's scale
		/// themselves.
		/// </summary>
		public static void RTPC_volume_master(float value)
		{
			SetRTPC(3695994288u, value);
		}
		
		/// <summary>
		/// Reached from SetMusicVolume01 with values on a 0 to 100 scale.
		/// </summary>
		public static void RTPC_volume_music(float value)
		{
			SetRTPC(3891337659u, value);
		}
		
		/// <summary>
		/// Reached from SetSFXVolume01 with values on a 0 to 100 scale.
		/// </summary>
		public static void RTPC_volume_sfx(float value)
		{
			SetRTPC(3673881719u, value);
		}
		
		public static void RTPC_map_caravan_move(float value)
		{
			SetRTPC(2815938322u, value);
		}
		
		public static void RTPC_map_reset_timer_speed(float value)
		{
			SetRTPC(2012129791u, value);
		}
		
		public static void RTPC_VO_print_speed(float value)
		{
			SetRTPC(461260500u, value);
		}
		
		/// <summary>
		/// Loads a fixed list of banks one after another through LoadBank, starting with "Global".
		/// </summary>
		public static void PreloadBanks()
		{
			LoadBank("Global");
			LoadBank("amb_shared");
			LoadBank("endingRevolution");
			LoadBank("endingRideOff");
			LoadBank("endingSettleDown");
			LoadBank("eventEarthquake");
			LoadBank("metaMap");
			LoadBank("metaTripOver");
			LoadBank("townAldhurst");
			LoadBank("townAnka");
			LoadBank("townBartow");
			LoadBank("townClifton");
			LoadBank("townDesertOasis");
			LoadBank("townGrayCambet");
			LoadBank("townHara");
			LoadBank("townLongGate");
			LoadBank("townOasisGardens");
			LoadBank("townOldMarae");
			LoadBank("townPachenco");
			LoadBank("townPersarrey");
			LoadBank("townRimina");
			LoadBank("townTosendeCanals");
			LoadBank("townWaveDancer");
			LoadBank("Music");
			// The same bank that LoadCardBank and UnloadCardBank handle by name, so it is loaded
			// here as well as by LoadCardBank.
			LoadBank("Card");
			LoadBank("Character");
		}
	}
}

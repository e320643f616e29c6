/*
 * Maps named sound cues to numeric event ids. Every public method of the UnitySound asset takes a
 * GameObject and makes one call to Sound.PostEvent with its own fixed unsigned id and that object,
 * with no branching, no fields and no return value. Because the methods read no state, any
 * instance behaves the same and calls may come in any order. A Play_..._loop method and its
 * Stop_... method post two different ids, so this class never tracks whether a loop is running;
 * starting and stopping it is up to the callers.
 */
using UnityEngine;

namespace Mivitec
{
/// <summary>
/// The attribute adds a "Project Thunder/Sound" entry to the editor's Create asset menu, so
/// instances are made as asset files rather than attached to scene objects. Public methods that
/// take a single GameObject, like these, can be chosen as targets of UnityEvent fields in the
/// inspector.
/// </summary>
[CreateAssetMenu(menuName = "Project Thunder/Sound")]
public class UnitySound : ScriptableObject
{ 
/// <summary>
/// The GameObject is forwarded unchanged as the second argument, and nothing here checks it for
/// null, so what a null object does is decided by Sound.PostEvent.
/// </summary>
public void Play_card_generic_slide(GameObject go)
{
    Sound.PostEvent(2316939788u, go);
}
public void Play_card_NPC_draw_starting_hand(GameObject go)
{
    Sound.PostEvent(2019040276u, go);
}
public void Play_cardChain(GameObject go)
{
    Sound.PostEvent(775541951u, go);
}
public void Play_cardChooseNext(GameObject go)
{
    Sound.PostEvent(3615597368u, go);
}
public void Play_cardCollapse(GameObject go)
{
    Sound.PostEvent(1121725737u, go);
}
public void Play_cardDraw(GameObject go)
{
    Sound.PostEvent(1404151714u, go);
}
public void Play_cardDupe(GameObject go)
{
    Sound.PostEvent(1421370696u, go);
}
/// <summary>
/// Posts the start event for the card hold-move loop. The matching Stop_cardHoldMove_loop posts a
/// different id, and nothing here prevents calling this twice before a stop.
/// </summary>
public void Play_cardHoldMove_loop(GameObject go)
{
    Sound.PostEvent(2961055529u, go);
}
public void Play_cardInherit(GameObject go)
{
    Sound.PostEvent(4096881893u, go);
}
public void Play_cardInsert(GameObject go)
{
    Sound.PostEvent(1614513435u, go);
}
public void Play_cardPlace(GameObject go)
{
    Sound.PostEvent(1334241957u, go);
}
public void Play_cardRedraw(GameObject go)
{
    Sound.PostEvent(751701857u, go);
}
/// <summary>
/// Paired by name with Stop_cardTether_loop, which posts its own id rather than reusing this one.
/// </summary>
public void Play_cardTether_loop(GameObject go)
{
    Sound.PostEvent(2116855161u, go);
}
public void Play_cardViewHand(GameObject go)
{
    Sound.PostEvent(2308517960u, go);
}
public void Play_sequence_end_fail_card_placed(GameObject go)
{
    Sound.PostEvent(3314174653u, go);
}
public void Play_sequence_end_fail_cards_collapse_left(GameObject go)
{
    Sound.PostEvent(3772418324u, go);
}
public void Play_sequence_end_win_card_slide(GameObject go)
{
    Sound.PostEvent(2185126735u, go);
}
/// <summary>
/// Start half of the win-charge loop; Stop_sequence_end_win_charge_LOOP is its counterpart, with a
/// separate id.
/// </summary>
public void Play_sequence_end_win_charge_LOOP(GameObject go)
{
    Sound.PostEvent(3353308144u, go);
}
public void Play_sequence_end_win_stack_lands_left(GameObject go)
{
    Sound.PostEvent(4356098u, go);
}
public void Play_sequence_end_win_stack_move_left(GameObject go)
{
    Sound.PostEvent(2425395449u, go);
}
public void Stop_cardHoldMove_loop(GameObject go)
{
    Sound.PostEvent(87093579u, go);
}
public void Stop_cardTether_loop(GameObject go)
{
    Sound.PostEvent(381651691u, go);
}
public void Stop_sequence_end_win_charge_LOOP(GameObject go)
{
    Sound.PostEvent(1961078370u, go);
}
/// <summary>
/// Start_Ambience and Start_MusicSystem post their events the same way as every Play method; the
/// Start prefix changes nothing in how the call is made.
/// </summary>
public void Start_Ambience(GameObject go)
{
    Sound.PostEvent(3626999974u, go);
}
/// <summary>
/// ALL_pause and ALL_stop, like every method here, only forward their id and the given object. Any
/// wider effect comes from the event itself, not from this code.
/// </summary>
public void ALL_pause(GameObject go)
{
    Sound.PostEvent(2000901973u, go);
}
public void ALL_stop(GameObject go)
{
    Sound.PostEvent(3691838317u, go);
}
public void Start_MusicSystem(GameObject go)
{
    Sound.PostEvent(206882740u, go);
}
public void Play_char_tariq_glass_break(GameObject go)
{
    Sound.PostEvent(1341498277u, go);
}
/// <summary>
/// One of four methods for the map travel move loop: Play_map_travel_move_loop, this Pause,
/// Resume_map_travel_move_loop and Stop_map_travel_move_loop each post a distinct id. No check here
/// enforces that a pause follows a play or that a resume follows a pause.
/// </summary>
public void Pause_map_travel_move_loop(GameObject go)
{
    Sound.PostEvent(1309733892u, go);
}
public void Play_card_fatigue_gain(GameObject go)
{
    Sound.PostEvent(4253309048u, go);
}
public void Play_card_fatigue_remove(GameObject go)
{
    Sound.PostEvent(1387914657u, go);
}
public void Play_deck_building_card_select(GameObject go)
{
    Sound.PostEvent(3686652568u, go);
}
/// <summary>
/// The looping select event has its own stop, Stop_deck_building_card_select_loop, while the
/// one-shot Play_deck_building_card_select has none.
/// </summary>
public void Play_deck_building_card_select_loop(GameObject go)
{
    Sound.PostEvent(1077667321u, go);
}
public void Play_item_throw(GameObject go)
{
    Sound.PostEvent(3065584282u, go);
}
/// <summary>
/// Each unpack method differs only in the id it posts, so choosing the unpack sound for an item
/// means choosing which of these methods to call.
/// </summary>
public void Play_item_unpack_box(GameObject go)
{
    Sound.PostEvent(2619889414u, go);
}
public void Play_item_unpack_drum(GameObject go)
{
    Sound.PostEvent(1088438591u, go);
}
public void Play_item_unpack_glass_jar(GameObject go)
{
    Sound.PostEvent(2189925931u, go);
}
public void Play_item_unpack_metal(GameObject go)
{
    Sound.PostEvent(529885940u, go);
}
public void Play_item_unpack_plant(GameObject go)
{
    Sound.PostEvent(1432543782u, go);
}
public void Play_item_unpack_strings(GameObject go)
{
    Sound.PostEvent(2053884683u, go);
}
public void Play_item_unpack_synth(GameObject go)
{
    Sound.PostEvent(2875199907u, go);
}
public void Play_map_day_tick(GameObject go)
{
    Sound.PostEvent(1815664073u, go);
}
public void Play_map_travel_move_loop(GameObject go)
{
    Sound.PostEvent(3949800098u, go);
}
public void Play_map_travel_spin(GameObject go)
{
    Sound.PostEvent(3106536342u, go);
}
public void Play_map_travel_start(GameObject go)
{
    Sound.PostEvent(3017574710u, go);
}
public void Play_map_travel_stop(GameObject go)
{
    Sound.PostEvent(3207893686u, go);
}
public void Play_new_item_received(GameObject go)
{
    Sound.PostEvent(2745128948u, go);
}
public void Play_quest_panel_appear(GameObject go)
{
    Sound.PostEvent(4123520297u, go);
}
public void Play_shield_break(GameObject go)
{
    Sound.PostEvent(2516359593u, go);
}
public void Play_shield_break_half(GameObject go)
{
    Sound.PostEvent(232123447u, go);
}
public void Play_shield_form(GameObject go)
{
    Sound.PostEvent(260307310u, go);
}
/// <summary>
/// Unlike most one-shot cues, the caravan arrival has a Stop counterpart,
/// Stop_sots_UI_caravan_arrives, with its own id.
/// </summary>
public void Play_sots_UI_caravan_arrives(GameObject go)
{
    Sound.PostEvent(2031889674u, go);
}
public void Play_sots_ui_suprise_event_bark(GameObject go)
{
    Sound.PostEvent(174017404u, go);
}
/// <summary>
/// The text print and text VO cues each come as a loop with a matching Stop method and as a
/// single-shot version with no stop. Stop_text_print_loop and Stop_text_VO_loop end the loops by
/// posting their own ids.
/// </summary>
public void Play_text_print_loop(GameObject go)
{
    Sound.PostEvent(804615376u, go);
}
public void Play_text_print_single(GameObject go)
{
    Sound.PostEvent(325175854u, go);
}
public void Play_text_VO_loop(GameObject go)
{
    Sound.PostEvent(1591108988u, go);
}
public void Play_text_VO_screen_shake(GameObject go)
{
    Sound.PostEvent(3387801473u, go);
}
public void Play_text_VO_single(GameObject go)
{
    Sound.PostEvent(3592928482u, go);
}
public void Play_textBubble_appear(GameObject go)
{
    Sound.PostEvent(517714099u, go);
}
public void Play_UI_burn_transition(GameObject go)
{
    Sound.PostEvent(3235734558u, go);
}
public void Play_UI_button_back(GameObject go)
{
    Sound.PostEvent(3217946907u, go);
}
public void Play_UI_button_click(GameObject go)
{
    Sound.PostEvent(1661558166u, go);
}
public void Play_UI_button_hover(GameObject go)
{
    Sound.PostEvent(310530060u, go);
}
public void Play_UI_button_invalid(GameObject go)
{
    Sound.PostEvent(4082118291u, go);
}
public void Play_UI_button_press(GameObject go)
{
    Sound.PostEvent(2464326587u, go);
}
/// <summary>
/// The calendar new-cycle cue exists as one whole event, a full event, a two-part set and a
/// three-part _02 set. Each part is its own event, so callers that use the parts must call them in
/// the order they should be heard.
/// </summary>
public void Play_UI_calendar_newCycle(GameObject go)
{
    Sound.PostEvent(738800488u, go);
}
public void Play_UI_calendar_newCycle_02_pt1_yellowSlideOver(GameObject go)
{
    Sound.PostEvent(2482796141u, go);
}
public void Play_UI_calendar_newCycle_02_pt2_strikeOut(GameObject go)
{
    Sound.PostEvent(1706472781u, go);
}
public void Play_UI_calendar_newCycle_02_pt3_yellowHighlite(GameObject go)
{
    Sound.PostEvent(933886326u, go);
}
public void Play_UI_calendar_newCycle_full(GameObject go)
{
    Sound.PostEvent(2637555700u, go);
}
public void Play_UI_calendar_newCycle_pt1_strikeOut(GameObject go)
{
    Sound.PostEvent(1615808291u, go);
}
public void Play_UI_calendar_newCycle_pt2_yellowHighlite(GameObject go)
{
    Sound.PostEvent(1211879146u, go);
}
public void Play_UI_char_refuse_to_speak(GameObject go)
{
    Sound.PostEvent(1109983417u, go);
}
public void Play_UI_character_new(GameObject go)
{
    Sound.PostEvent(2750483259u, go);
}
public void Play_UI_character_select(GameObject go)
{
    Sound.PostEvent(3803419887u, go);
}
public void Play_UI_checkMark(GameObject go)
{
    Sound.PostEvent(3055882622u, go);
}
public void Play_UI_location_intro(GameObject go)
{
    Sound.PostEvent(1112938677u, go);
}
public void Play_UI_map_convoEnd(GameObject go)
{
    Sound.PostEvent(311527950u, go);
}
public void Play_UI_map_cycle_counter_reset(GameObject go)
{
    Sound.PostEvent(1046269117u, go);
}
/// <summary>
/// The map icon reveal loop, the road reveal loop and the map reset timer each have a Stop method
/// near the end of the class, and each of those posts a separate id.
/// </summary>
public void Play_UI_map_icon_reveal_loop(GameObject go)
{
    Sound.PostEvent(394173852u, go);
}
public void Play_UI_map_node_reveal(GameObject go)
{
    Sound.PostEvent(3316083074u, go);
}
public void Play_UI_map_reset_timer(GameObject go)
{
    Sound.PostEvent(894799781u, go);
}
public void Play_UI_map_road_reveal_loop(GameObject go)
{
    Sound.PostEvent(712026713u, go);
}
public void Play_UI_map_travel_dot_appear(GameObject go)
{
    Sound.PostEvent(913934674u, go);
}
public void Play_UI_map_travel_dot_pop(GameObject go)
{
    Sound.PostEvent(2314602474u, go);
}
public void Play_UI_pauseMenu_close(GameObject go)
{
    Sound.PostEvent(2519903191u, go);
}
public void Play_UI_pauseMenu_open(GameObject go)
{
    Sound.PostEvent(3144731297u, go);
}
public void Play_UI_pauseMenu_pageSide(GameObject go)
{
    Sound.PostEvent(46500773u, go);
}
public void Play_UI_pauseMenu_pageUp(GameObject go)
{
    Sound.PostEvent(1202367299u, go);
}
public void Play_UI_popup(GameObject go)
{
    Sound.PostEvent(3140369431u, go);
}
public void Play_UI_redX(GameObject go)
{
    Sound.PostEvent(2389167388u, go);
}
public void Play_UI_reward_fly(GameObject go)
{
    Sound.PostEvent(3810939588u, go);
}
public void Play_UI_reward_small(GameObject go)
{
    Sound.PostEvent(1727275618u, go);
}
public void Play_UI_sequence_end_progress_slide(GameObject go)
{
    Sound.PostEvent(3955544130u, go);
}
public void Play_UI_sequence_end_stamp_buildUp(GameObject go)
{
    Sound.PostEvent(471434316u, go);
}
public void Play_UI_sequence_end_stamp_pop_negative(GameObject go)
{
    Sound.PostEvent(1080232548u, go);
}
public void Play_UI_sequence_end_stamp_pop_positive(GameObject go)
{
    Sound.PostEvent(3938838668u, go);
}
public void Play_UI_sequence_end_win_lastCardHighlight(GameObject go)
{
    Sound.PostEvent(323973942u, go);
}
public void Play_UI_sequence_end_win_matchShake(GameObject go)
{
    Sound.PostEvent(3012122411u, go);
}
public void Play_UI_sequence_start_score_slide_in(GameObject go)
{
    Sound.PostEvent(2289661538u, go);
}
/// <summary>
/// The four boop methods post four different ids and share no counter, so stepping through them in
/// sequence is done by the caller picking each method in turn.
/// </summary>
public void Play_UI_sequence_start_score_slide_in_boop_01(GameObject go)
{
    Sound.PostEvent(2504231493u, go);
}
public void Play_UI_sequence_start_score_slide_in_boop_02(GameObject go)
{
    Sound.PostEvent(2504231494u, go);
}
public void Play_UI_sequence_start_score_slide_in_boop_03(GameObject go)
{
    Sound.PostEvent(2504231495u, go);
}
public void Play_UI_sequence_start_score_slide_in_boop_04(GameObject go)
{
    Sound.PostEvent(2504231488u, go);
}
public void Play_UI_swipe(GameObject go)
{
    Sound.PostEvent(3380768651u, go);
}
public void Resume_map_travel_move_loop(GameObject go)
{
    Sound.PostEvent(1680468451u, go);
}
public void Stop_deck_building_card_select_loop(GameObject go)
{
    Sound.PostEvent(3163608659u, go);
}
public void Stop_map_travel_move_loop(GameObject go)
{
    Sound.PostEvent(847682652u, go);
}
public void Stop_sots_UI_caravan_arrives(GameObject go)
{
    Sound.PostEvent(2211110308u, go);
}
public void Stop_text_print_loop(GameObject go)
{
    Sound.PostEvent(3043647298u, go);
}
public void Stop_text_VO_loop(GameObject go)
{
    Sound.PostEvent(3889958354u, go);
}
public void Stop_UI_map_icon_reveal_loop(GameObject go)
{
    Sound.PostEvent(1189498554u, go);
}
public void Stop_UI_map_reset_timer(GameObject go)
{
    Sound.PostEvent(4286418331u, go);
}
/// <summary>
/// Last of the Stop methods. Like the rest, it posts once per call, so calling it when the loop is
/// not running still posts the event.
/// </summary>
public void Stop_UI_map_road_reveal_loop(GameObject go)
{
    Sound.PostEvent(2134742931u, go);
}
}
}

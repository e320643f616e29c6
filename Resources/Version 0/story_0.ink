// Version 0 of the story, for saves made before joined_circle existed: story.ink without it.
// The story. The data set (Resources/*.json) uses the ids defined here:
//   locations: home_past, store (neither on the map), home, pachenco, old_marae (special), anka,
//     bukam_boro, hara (an end location: no road goes there)
//   roads: home_pachenco, home_old_marae, old_marae_pachenco, anka_pachenco,
//     anka_bukam_boro (the railroad in cycles 3 and 5)
//   npcs: mom, elias, dog, nadine, klaus, miriam (at bukam_boro; an obituary in cycle 5);
//     store visitor: trader
//   events, in MasterEventData order (npc, where, cycle); each has 1 sequence and 1 strike,
//   nadine_welcome has 2 of each:
//     tutorial_intro (mom, home_past, 0), tutorial_elias (elias, home_past, 0),
//     tutorial_store (mom, store, 0), elias_home (elias, on entering home, 1),
//     dog_intro (dog, pachenco), nadine_welcome (nadine, pachenco),
//     elias_materials (elias, on leaving home, 2), klaus_secret (klaus, pachenco, 5; an ending),
//     elias_epilogue (elias, after cycle 5)
//   items: bone, ribbon
//   dates: elias_birthday (Main), caravan_pachenco (Caravan)
//   special events, one per effect kind: special_copy_and_replace, special_add_effect,
//     special_add_shield (at old_marae), special_remove_and_copy, special_remove_fatigue
//   illustration layer function: illustration_dog
// Knots: event_<id> (stitches init, title, intro, sequence_N_start/end, strike_N(by_player),
// exit(won, symbol)), <special event id> (intro, ok, cancel, body), item_<id>, outro.
// Every location has a visits_<id> variable. A bark or item line tagged "locations <id>" or
// "roads <id>" unlocks that place or road.

VAR current_location = "home_past"
VAR cycle = 0
VAR time = 1
VAR left_home = 0
VAR strikes = 0
VAR current_region = 0
VAR elias_reputation = 0
VAR store_reputation = 2
VAR visits_home_past = 0
VAR visits_store = 0
VAR visits_home = 0
VAR visits_pachenco = 0
VAR visits_old_marae = 0
VAR visits_anka = 0
VAR visits_bukam_boro = 0
VAR visits_hara = 0

LIST locations = (home), pachenco, old_marae, anka, bukam_boro, hara
LIST roads = home_pachenco, home_old_marae, old_marae_pachenco, anka_pachenco, anka_bukam_boro
LIST npcs = mom, elias, dog, nadine, klaus, miriam
VAR npcs_met = ()
VAR hidden_npcs = ()
LIST items = bone, ribbon
LIST dates = elias_birthday, caravan_pachenco
LIST date_elias_birthday = kept
LIST date_caravan_pachenco = met, failed

EXTERNAL seen_mad(npc)

=== function begin_cycle ===
{ cycle == 1:
    ~ dates += elias_birthday
}

=== function end_cycle ===
~ cycle++
~ dates = ()
~ left_home = 0

=== function did_advance_time(previous) ===
{ cycle == 1 && previous < 10 && time >= 10:
    ~ dates += caravan_pachenco
}

=== function did_enter_location(loc) ===
{ loc != "home":
    ~ left_home = 1
}
{ loc == "home" && left_home && time <= 30 && dates ? elias_birthday:
    ~ date_elias_birthday += kept
}
{ loc == "pachenco" && time >= 12 && dates ? caravan_pachenco && not (date_caravan_pachenco ? failed):
    ~ date_caravan_pachenco += met
}

=== function try_fail_caravan_route(day) ===
{ current_location == "pachenco" && day > 20 && dates ? caravan_pachenco && not (date_caravan_pachenco ? met):
    ~ date_caravan_pachenco += failed
}

// Who is where: a list of npcs.
=== function npcs_at(loc) ===
~ temp here = ()
{ loc == "home":
    ~ here += elias
}
{ loc == "pachenco":
    ~ here += (dog, nadine)
    { cycle == 5:
        ~ here += klaus
    }
}
{ loc == "bukam_boro":
    ~ here += miriam
}
~ return here

// The next event id on an npc's thread, or "".
=== function npc_event(npc) ===
{
- npc == "dog" && not event_dog_intro.exit:
    ~ return "dog_intro"
- npc == "nadine" && not event_nadine_welcome.exit:
    ~ return "nadine_welcome"
- npc == "klaus" && cycle == 5 && not event_klaus_secret.exit:
    ~ return "klaus_secret"
- npc == "elias" && cycle > 5:
    ~ return "elias_epilogue"
}
~ return ""

// The event that plays on arriving at, or leaving, a location, or "".
=== function enter_event(loc) ===
{ loc == "home" && cycle == 1 && not event_elias_home.exit:
    ~ return "elias_home"
}
~ return ""

=== function exit_event(loc) ===
{ loc == "home" && cycle == 2 && not event_elias_materials.exit:
    ~ return "elias_materials"
}
~ return ""

=== function npc_name(id) ===
{ id:
- "mom": Mom
- "elias": Elias
- "dog": Dog
- "nadine": {npcs_met ? nadine:Nadine|A stranger}
- "klaus": Klaus
- "miriam": Miriam
- "trader": A trader
}

=== function description(id) ===
{ id:
- "home": The house in Bartow, quieter every year.
- "pachenco": A river town with an inn and a noisy market.
- "old_marae": An old meeting house by the sea.
- "anka": A timber town where the railroad begins.
- "bukam_boro": A mining town at the end of the line.
- "hara": A town past the hills. The road there washed out long ago.
- "elias": My son. He wants to see the world.
- "dog": A scruffy dog that sleeps by the inn.
- "nadine": {seen_mad("nadine"):Nadine will not speak to me.|Nadine keeps the inn.}
- "klaus": A rider passing through.
- "miriam": {cycle == 5:Miriam, who taught the whole valley to read, died this spring.|My old teacher keeps the schoolhouse open.}
}

=== function ending_text(npc) ===
{ npc:
- "klaus": I rode off with Klaus and never looked back.
}

// The map info card: tab is location, main, side or caravan.
=== function map_info(loc, tab) ===
{
- tab == "location":
    ~ description(loc)
- tab == "main" && loc == "home" && dates ? elias_birthday:
    Be home for Elias's birthday.
- tab == "side" && loc == "pachenco" && npc_event("nadine") != "":
    Someone at the inn wants a word.
- tab == "caravan" && loc == "pachenco" && dates ? caravan_pachenco:
    The caravan stops here.
}

// Prints the date's text and returns whether it is done.
=== function date_text(id) ===
{ id:
- "elias_birthday":
    Elias's birthday
    ~ return date_elias_birthday ? kept
- "caravan_pachenco":
    The caravan at Pachenco
    ~ return date_caravan_pachenco ? met
}
~ return false

=== function date_start(id) ===
{ id == "caravan_pachenco":
    ~ return 12
}
~ return 1

=== function date_end(id) ===
{ id == "caravan_pachenco":
    ~ return 20
}
~ return 30

=== function illustration_2_elias ===
~ return MIN(elias_reputation, 2)

=== function illustration_dog ===
~ return MIN(event_dog_intro.exit, 1)

=== function get_caravan_complete ===
{ date_caravan_pachenco ? met:
    ~ return 1
}
~ return 0

=== function instruction_add_effect(effect_name) ===
Give one card {effect_name}.

=== function instruction_add_shield ===
Shield one card.

=== function instruction_copy_and_replace ===
Copy one card over another.

=== function instruction_remove_and_copy ===
Remove one card and copy another.

=== function instruction_remove_fatigue ===
Remove one fatigue.

=== outro ===
The truck rolls home at the end of trip {cycle}. -> DONE

=== event_tutorial_intro ===
= init
-> DONE
= title
Ten Years Earlier -> DONE
= intro
Mom wants to know where you were all night. -> DONE
= sequence_0_start
Where were you? # exp mad
-> DONE
= sequence_0_end
Fine. Go to bed. # exp neutral
-> DONE
= strike_0(by_player)
That's not an answer. # exp mad
-> DONE
= exit(won, symbol)
{won:Mom lets it go.|Mom sends you to your room.}
-> DONE

=== event_tutorial_elias ===
= init
-> DONE
= title
Little Elias -> DONE
= intro
Elias can't sleep. -> DONE
= sequence_0_start
Tell me a story! # exp happy
-> DONE
= sequence_0_end
And then? # exp happy
-> DONE
= strike_0(by_player)
That's boring. # exp sad
-> DONE
= exit(won, symbol)
{won:Elias falls asleep smiling.|Elias sulks.}
-> DONE

=== event_tutorial_store ===
= init
-> DONE
= title
The Store -> DONE
= intro
Mom shows you how to run the store. -> DONE
= sequence_0_start
Greet every customer. # exp neutral
-> DONE
= sequence_0_end
You'll do. # exp happy
-> DONE
= strike_0(by_player)
Not like that. # exp confused
-> DONE
= exit(won, symbol)
The store is yours now.
-> DONE

=== event_elias_home ===
= init
# mood sad
-> DONE
= title
Elias at Home -> DONE
= intro
Elias is packing a bag. -> DONE
= sequence_0_start
I heard about a town called Pachenco. # exp happy # locations pachenco
The road starts right outside. # exp neutral # roads home_pachenco
-> DONE
= sequence_0_end
Let's go before it gets dark. # exp happy
-> DONE
= strike_0(by_player)
You never listen. # exp mad
-> DONE
= exit(won, symbol)
{won:
    ~ elias_reputation++
}
Elias gives you Mom's locket.
{won:Take it with you.|Just take it.}
-> DONE

=== event_dog_intro ===
= init
~ npcs_met += dog
-> DONE
= title
A Dog at the Inn -> DONE
= intro
A scruffy dog guards the inn door. -> DONE
= sequence_0_start
Woof. # exp neutral
-> DONE
= sequence_0_end
Woof woof! # exp happy
-> DONE
= strike_0(by_player)
{by_player:Grr.|Whine.} # exp mad
-> DONE
= exit(won, symbol)
{won:
    ~ items += bone
}
{won:The dog drops a bone at your feet.|The dog wanders off.}
-> DONE

=== event_nadine_welcome ===
= init
~ npcs_met += nadine
-> DONE
= title
Welcome to Pachenco -> DONE
= intro
The innkeeper looks you over. -> DONE
= sequence_0_start
New in town? # exp neutral
-> DONE
= sequence_0_end
Then you'll need a room. # exp happy
-> DONE
= sequence_1_start
There's a path to the Old Marae from here. # exp neutral # roads old_marae_pachenco
-> DONE
= sequence_1_end
Come to the circle tonight. # exp happy
-> DONE
= strike_0(by_player)
Hm. # exp confused
-> DONE
= strike_1(by_player)
I've heard enough. # exp mad
-> DONE
= exit(won, symbol)
{won:
    ~ items += ribbon
}
{won:Nadine ties a ribbon to your mirror.|Nadine turns back to the bar.}
{won:You joined the circle.}
-> DONE

=== event_elias_materials ===
= init
# mood sad
-> DONE
= title
Elias Needs Wood -> DONE
= intro
Elias stops you at the door. -> DONE
= sequence_0_start
Can you bring back wood for my boat? # exp neutral
They cut timber at Anka, up the river from Pachenco. # exp neutral # locations anka
The river road leaves from the market there. # exp neutral # roads anka_pachenco
Miriam still teaches in Bukam Boro, past Anka. # exp happy # locations bukam_boro
The railroad runs there, some years. # exp neutral # roads anka_bukam_boro
Past it lies Hara, but no road goes there now. # exp sad # locations hara
-> DONE
= sequence_0_end
Thanks! # exp happy
-> DONE
= strike_0(by_player)
Never mind. # exp sad
-> DONE
= exit(won, symbol)
{won:
    ~ elias_reputation++
}
{won:Elias waves you off.|Elias slams the door.}
-> DONE

=== event_klaus_secret ===
= init
~ npcs_met += klaus
-> DONE
= title
The Rider -> DONE
= intro
A rider offers you a seat on his cart. -> DONE
= sequence_0_start
Coming along? # exp neutral
-> DONE
= sequence_0_end
Then let's go. # exp happy
-> DONE
= strike_0(by_player)
Suit yourself. # exp sad
-> DONE
= exit(won, symbol)
{won:You climb onto the cart.|Klaus rides off alone.}
-> DONE

=== event_elias_epilogue ===
= init
# mood none
-> DONE
= title
Ten Years Later -> DONE
= intro
Elias is grown and home for a visit. -> DONE
= sequence_0_start
You kept the store going. # exp happy
-> DONE
= sequence_0_end
I'm glad I came back. # exp happy
-> DONE
= strike_0(by_player)
Some things never change. # exp sad
-> DONE
= exit(won, symbol)
{won:Elias stays for dinner.|Elias leaves before dark.}
-> DONE

=== special_copy_and_replace ===
= intro
A mimic on the road repeats whatever you say. -> DONE
= ok
Listen -> DONE
= cancel
Drive on -> DONE
= body
You learn to say one thing twice. -> DONE

=== special_add_effect ===
= intro
A storyteller waves you over. -> DONE
= ok
Stop -> DONE
= cancel
Drive on -> DONE
= body
She teaches you a new turn of phrase. -> DONE

=== special_add_shield ===
= intro
{current_region == 1:Near home|Far from home}, the old meeting house stands open. -> DONE
= ok
Go in -> DONE
= cancel
Leave -> DONE
= body
The elders share their patience. -> DONE

=== special_remove_and_copy ===
= intro
A hitchhiker wants to trade stories. -> DONE
= ok
Trade -> DONE
= cancel
Drive on -> DONE
= body
You give one story away and keep another. -> DONE

=== special_remove_fatigue ===
= intro
A hot spring steams by the road. -> DONE
= ok
Rest -> DONE
= cancel
Drive on -> DONE
= body
You feel rested. -> DONE

=== item_bone ===
Nadine bought the bone for her old hound. # sold nadine happy
She told me of a path from home to the Old Marae. # roads home_old_marae
-> DONE

=== item_ribbon ===
A trader took the ribbon. # sold trader
He spoke of the Old Marae by the sea. # locations old_marae
-> DONE

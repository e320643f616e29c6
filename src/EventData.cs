using UnityEngine;
using System;
using System.Collections.Generic;


namespace Mivitec
{
    [Serializable]
    public class EventData : IIdentifier
    {
        public string id;

        public NPCData npc;
        public int sequenceCount; // number of content in the sequence
        public int strikeCount; // number of cards to count before triggering event
        /// <summary>
        /// Each step is a value from 1 to 5 (inspector range). The default holds three steps of 5.
        /// </summary>
        [Range(1f, 5f)] public int[] sequence = new int[3] { 5, 5, 5 };

        public bool overrideDeck;
        public DeckDef deck; // overrides default deck

        public bool overrideDeckBuilding;
        public List<CardFilterData> deckBuilding;

        public Sprite endingSprite;

        public string Id => id;

        /// <summary>
        /// Any event that has an ending sprite counts as an ending.
        /// </summary>
        public bool IsEnding => endingSprite != null;

        /// <summary>
        /// Uses the NPC's deck for this cycle unless overrideDeck is set, in which case the deck
        /// field here is returned.
        /// </summary>
        public DeckDef GetDeck(int cycle) => overrideDeck == false ? npc.GetDeck(cycle) : deck;
    }
}

/*
 * Asset holding one NPC's id, sprites, prefab references, description, play parameters and one
 * deck per cycle. GetDeck picks the deck for a given cycle, and the menu reads that deck's preview
 * card.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Mivitec
{
    [CreateAssetMenu(fileName = "npc_data", menuName = "Project Thunder/NPC Data")]
    public class NPCData : ScriptableObject, IIdentifier
    {
        public string id;
        public string Id => id;
        public Sprite headshot;
        public Sprite icon;
        public Sprite unseen;
        public Sprite unseenIcon;
        public AssetReferenceGameObject prefab;
        public AssetReferenceGameObject prefab2;
        [TextArea]
        public string desc;
        public bool active = true;
        public int priority;
        /// <summary>
        /// The range limits inspector editing only; values set in code are not clamped.
        /// </summary>
        [Range(0, 5)]
        public int handSize = 5;
        public bool prefersDoubles = true;
        public int mad = 5;

        public DeckDef deck0;
        public DeckDef deck1;
        public DeckDef deck2;
        public DeckDef deck3;
        public DeckDef deck4;
        public DeckDef deck5;

        /// <summary>
        /// True only for one fixed id at cycle 5.
        /// </summary>
        public bool IsObituary(int cycle) => id == "miriam" && cycle == 5;

        /// <summary>
        /// Cycles 1 to 5 return their own deck, and 6 reuses deck5; every other value, such as 0,
        /// -1 or 7, falls back to deck0.
        /// </summary>
        public DeckDef GetDeck(int cycle)
        {
            switch (cycle)
            {
                case 1: return deck1;
                case 2: return deck2;
                case 3: return deck3;
                case 4: return deck4;
                case 5: return deck5;
                case 6: return deck5; // hack
                default: return deck0;
            }
        }
    }
}

using System;
using UnityEngine;
using System.Collections.Generic;
using static Mivitec.ConnectorType;

namespace Mivitec
{
    [Serializable]
    public class EffectData
    {
        public Sprite sprite;
        public Color color;
        public string label;
        public string tooltip;
    }
    
    [CreateAssetMenu(fileName = "card_view_data", menuName = "Project Thunder/Card View Data")]
    public class CardViewData : ScriptableObject
    {
        [Header("References")]
        public Sprite fatigueSprite;
        public List<EffectData> effectData = new List<EffectData>();

        /// <summary>
        /// Frames run from closed to fully extended; showing tweens toward the last frame and
        /// hiding tweens back to frame zero.
        /// </summary>
        public List<Sprite> wedgeLaserFramesLeft = new List<Sprite>(5);
        public List<Sprite> wedgeLaserFramesRight = new List<Sprite>(5);

        /// <summary>
        /// The list is indexed by the enum's integer value, so entries must stay in EffectType
        /// order and cover every value, or this throws or returns the wrong effect.
        /// </summary>
        public EffectData GetEffectData(EffectType type) => effectData[(int)type];
    }

    /// <summary>
    /// One dealt card. def stays as authored; Input, Output and effect are what the card is now,
    /// which Inherit and Duplicate change when it is played. Ids start at 1, so only a default
    /// Card lacks IsSome, and -1 marks a card shown from a definition rather than dealt.
    /// </summary>
    public struct Card
    {
        public int id;
        public CardDef def;
        public PlayerType playerType;
        public EffectType effect;
        public ShieldType shieldType;
        public bool revealed;

        public ConnectorType Input { get; set; }
        public ConnectorType Output { get; set; }

        public Card(int id, CardDef def, PlayerType playerType) : this()
        {
            this.id = id;
            this.def = def;
            this.playerType = playerType;
            effect = def.effect;
            Input = def.input;
            Output = def.output;
        }

        /// <summary>
        /// A card of the player's deck; its single-use accord shows as a OneTime shield.
        /// </summary>
        public Card(int id, PlayerCardDef def) : this(id, def.def, PlayerType.PC)
        {
            shieldType = def.shield ? ShieldType.OneTime : ShieldType.None;
        }

        public bool IsSome => id != 0;
        public bool IsPC => playerType == PlayerType.PC;
        public bool IsNPC => playerType == PlayerType.NPC;
        public bool Shield => shieldType != ShieldType.None;

        /// <summary>
        /// Each symbol of Input, then of Output, duplicates kept.
        /// </summary>
        public IEnumerable<ConnectorType> AllConnectors => System.Linq.Enumerable.Concat(Input.GetIterator(), Output.GetIterator());

        /// <summary>
        /// True when this card's right side shares a symbol with next's left side.
        /// </summary>
        public bool MatchesNext(Card next) => (Output & next.Input) != None;

        public PlayerCardDef GetPlayerCardDef() => new PlayerCardDef { def = def, shield = shieldType == ShieldType.OneTime };

        public static TutorialType GetTutorialType(EffectType effect) => GetTutorialType((int)effect);

        public static TutorialType GetTutorialType(int index) => (TutorialType)Utilities.IndexToFlag(index);
    }
}

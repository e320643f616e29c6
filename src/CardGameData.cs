/*
 * Holds shared card-game settings in a ScriptableObject asset: expression choices, two materials,
 * and effect entries that pair a visual effect with a sound event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Mivitec
{
    [System.Serializable]
    public class EffectGameData
    {
        public GameObject vfx;
        public AK.Wwise.Event sfx;
    }

    [CreateAssetMenu(fileName = "card_game_data", menuName = "Project Thunder/Card Game Data")]
    public class CardGameData : ScriptableObject
    {
        public ExpressionType pcMatchExpression;
        public ExpressionType npcMatchExpression;
        public ExpressionType blockExpression;

        public Material symbolMaterial;
        public Material additiveColorMaterial;
        
        public List<EffectGameData> effectData = new List<EffectGameData>();

        public EffectGameData GetEffectData(EffectType type) {
            // The list is indexed by the enum's integer value, so its order must match EffectType
            // and cover every value used.
            return effectData[(int)type];
        }
    }
}

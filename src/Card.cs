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
}

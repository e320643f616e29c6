/*
 * A designer-editable asset of tint colours and timings for the card effect animations, grouped by
 * effect under inspector headers. It holds only serialized fields with default values and has no
 * logic, so changing a default affects only assets created after the change.
 */
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// Adds an entry to the editor's Create menu, so new instances can be made as asset files with
    /// this default name.
    /// </summary>
    [CreateAssetMenu(fileName = "effect_visual_data", menuName = "Project Thunder/Effect Visual Data")]
    public class EffectVisualData : ScriptableObject
    {
        [Header("Backtrack / Reconsider")]
        public Color backtrackTintColor = new Color(1f, 0.6f, 0.6f, 1f);
        public Color reconsiderTintColor = new Color(0.6f, 0.8f, 1f, 1f);
        [Header("Observe")]
        public Color observeCardTintColor = new Color(0.8f, 0.8f, 1f, 1f);
        public float observeCardTintDuration = 0.25f;
        [Tooltip("Random delay range (x to y) before each card moves")]
        public Vector2 observeCardMoveDelayRange = new Vector2(0f, 0.1f);
        public float observeCardMoveDistanceY = 0.5f;
        public float observeCardMoveDuration = 0.25f;
        public float observeCardRotateStagger = 0.1f;
        public float observeCardRotateDuration = 0.5f;
        /// <summary>
        /// The range attribute only limits the inspector slider to 0–1; a value set from script is
        /// not clamped.
        /// </summary>
        [Range(0, 1)]
        public float observeCardFadeToFrontPercentage = 0.5f;
        public float observeIconFadePeriod = 1f;
        public float observeIconHalfMoveDistanceY = 0.1f;
        public float observeIconMovePeriod = 2f;
        public float observeIconFadeAndScaleOutDuration = 0.25f;
        public float observeIconScaleOutScale = 1.5f;
        [Header("Prepare")]
        public float prepareCardStagger = 0.1f;
        public float prepareCardFlyStartX = 5f;
        public float prepareCardFlyAndFadeDuration = 0.5f;
        public float prepareCardRowStagger = 0.1f;
        public float prepareHandDropDuration = 0.5f;
        public float prepareHandRiseDelay = 0.25f;
        public float preparePromptRevealDelay = 0.25f;
        public float preparePromptRevealDuration = 0.5f;
        [Header("Listen")]
        public float listenPromptRevealDuration = 0.5f;
        /// <summary>
        /// Like the fraction above, this alpha is kept between 0 and 1 only when edited in the
        /// inspector.
        /// </summary>
        [Range(0, 1)]
        public float listenPromptFadeAlpha = 0.5f;
    }
}

/*
 * Holds the tunable durations, delays, slide curves and a Wwise slide event for the character
 * select screen's intro and for choosing a character. The values are plain serialized asset
 * fields.
 */
using UnityEngine;

namespace Mivitec
{
    [CreateAssetMenu(fileName = "character_select_animation_data", menuName = "Project Thunder/Character Select Animation Data")]
    public class CharacterSelectAnimationData : ScriptableObject
    {
        [Header("Intro Animation")]
        public float infoTextFadeInDuration = 1f;
        public float infoTextMoveUpDuration = 1f;
        public float moveOnButtonFadeInDuration = .5f;
        public float characterButtonSlideInDuration = 1f;
        [Tooltip("This accumulates with successive buttons")]
        public float characterButtonSlideInDelay = .2f;
        public float infoGroupSlideInDuration = 1.25f;
        /// <summary>
        /// These curves shape the button and info group slide-ins whose durations are set above.
        /// </summary>
        public AnimationCurve characterButtonSlideInCurve;
        public AnimationCurve infoGroupSlideInCurve;
        [Header("Audio")]
        public AK.Wwise.Event slideEvent;
        [Header("Character Selection")]
        public float characterTextFadeOutDuration = .5f;
        public float characterTextFadeInDuration = .5f;
        public float characterButtonSlideDuration = .5f;
        [Tooltip("Delay before unselected charater buttons begin sliding")]
        public float characterButtonUnselectedDelay = .2f;
        public float symbolBubbleFadeInDelay = .5f;
        public float symbolBubbleFadeInDuration = .5f;
        public float symbolBubbleFadeOutDuration = .5f;
    }
}

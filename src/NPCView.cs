/*
 * Maps expression names to sprites for an NPC's renderer. A string becomes an ExpressionType, its
 * integer value indexes the sprites array, and the chosen sprite is assigned to the renderer.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using UnityEngine.AddressableAssets;
using UniRx.Async;

namespace Mivitec
{
    public class NPCView : MonoBehaviour
    {
        public Sprite[] sprites = new Sprite[5];
        public SpriteRenderer sprite;
        public FrameAnimation strikeAnimation;
        public SortingGroup sortingGroup;

        /// <summary>
        /// Matching is exact and case-sensitive, so "Happy" or an empty string throws.
        /// </summary>
        public static ExpressionType GetExpression(string exp)
        {
            switch (exp)
            {
                case "neutral":
                    return ExpressionType.Neutral;
                case "happy":
                    return ExpressionType.Happy;
                case "sad":
                    return ExpressionType.Sad;
                case "mad":
                    return ExpressionType.Mad;
                case "confused":
                    return ExpressionType.Confused;
                default:
                    throw new Exception("Invalid expression " + exp);
            }
        }

        /// <summary>
        /// The sprites array must follow the ExpressionType order; a value outside its length
        /// throws IndexOutOfRangeException.
        /// </summary>
        public Sprite GetSprite(ExpressionType expressionType)
        {
            return sprites[(int)expressionType];
        }

        public void SetSprite(ExpressionType expressionType)
        {
            sprite.sprite = GetSprite(expressionType);
        }

        public void SetSprite(string expression)
        {
            SetSprite(GetExpression(expression));
        }
    }
}

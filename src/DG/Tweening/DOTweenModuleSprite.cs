using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    /// <summary>
    /// Methods that extend SpriteRenderer and enable DOTween's shortcuts to be used as extensions
    /// (By using these the 'Modules' dropdown in the DOTween Utility Panel will automatically show the Sprite module as active)
    /// </summary>
    public static class DOTweenModuleSprite
    {
        #region Shortcuts

        #region Color/Fade

        /// <summary>Tweens a SpriteRenderer's color to the given value.
        /// Also stores the SpriteRenderer as the tween's target so it can be used for filtered operations</summary>
        /// <param name="endValue">The end value to reach</param><param name="duration">The duration of the tween</param>
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            TweenerCore<Color, Color, ColorOptions> t = DOTween.To(() => target.color, x => target.color = x, endValue, duration);
            // The target lets DOTween find or kill the tween by its SpriteRenderer.
            t.SetTarget(target);
            return t;
        }

        /// <summary>Tweens a SpriteRenderer's alpha color to the given value.
        /// Also stores the SpriteRenderer as the tween's target so it can be used for filtered operations</summary>
        /// <param name="endValue">The end value to reach</param><param name="duration">The duration of the tween</param>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            TweenerCore<Color, Color, ColorOptions> t = DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration);
            t.SetTarget(target);
            return t;
        }

        /// <summary>
        /// Tweens a SpriteRenderer's color using the given gradient and duration
        /// (NOTE 1: only uses the colors of the gradient, not the alphas - NOTE 2: creates a Sequence, not a Tweener)
        /// Also stores the SpriteRenderer as the tween's target so it can be used for filtered operations
        /// </summary>
        /// <param name="duration">The duration of the tween</param>
        public static Sequence DOGradientColor(this SpriteRenderer target, Gradient gradient, float duration)
        {
            Sequence s = DOTween.Sequence();
            GradientColorKey[] colors = gradient.colorKeys;
            int len = colors.Length;
            for (int i = 0; i < len; ++i) {
                GradientColorKey c = colors[i];
                // A first key at time 0 or earlier is applied at once rather than tweened.
                if (i == 0 && c.time <= 0) {
                    target.color = c.color;
                    continue;
                }

                // Each step lasts the gap to the previous key, and the last takes what remains so
                // the sequence lasts duration. With keys at 0, 0.25 and 1 over 4 s, the colour is
                // set at once, then steps take 1 s and 3 s.
                float colorDuration = i == len - 1
                    ? duration - s.Duration(false)
                    : duration * (i == 0 ? c.time : c.time - colors[i - 1].time);
                s.Append(target.DOColor(c.color, colorDuration).SetEase(Ease.Linear));
            }
            s.SetTarget(target);
            return s;
        }

        /// <summary>
        /// Tweens a SpriteRenderer's color to the given value,
        /// in a way that allows other DOBlendableColor tweens to work together on the same target,
        /// instead than fight each other as multiple DOColor would do.
        /// Also stores the SpriteRenderer as the tween's target so it can be used for filtered operations
        /// </summary>
        /// <param name="endValue">The value to tween to</param>
        /// <param name="duration">The duration of the tween</param>
        public static Tweener DOBlendableColor(this SpriteRenderer target, Color endValue, float duration)
        {
            // Tweens an offset from zero to the remaining difference and adds each frame's change
            // to the colour, so blendable tweens sum instead of overwriting. For example, red at
            // 0.2 heading to 1 tweens 0 to 0.8.
            endValue = endValue - target.color;
            Color to = new Color(0, 0, 0, 0);
            return DOTween.To(() => to, x => {
                Color diff = x - to;
                to = x;
                target.color += diff;
            }, endValue, duration)
                .Blendable()
                .SetTarget(target);
        }

        #endregion

        #endregion
    }
}

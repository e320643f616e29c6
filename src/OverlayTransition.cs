/*
 * Fades a full-screen quad in or out over kFadeDuration, using either a plain alpha fade or a
 * texture-driven transition. Init must run first to take the quad's material instance, which every
 * fade animates. When the mode switches between plain and textured, the current opacity moves
 * between the material colour alpha and the _AlphaTint property, so the visible level carries
 * over.
 */
using UnityEngine;
using DG.Tweening;
using UniRx.Async;
using AK.Wwise;
using Event = AK.Wwise.Event;

namespace Mivitec
{
    public class OverlayTransition : MonoBehaviour
    {
        public const float kFadeDuration = 1;
        public MeshRenderer quad;
        public AnimationCurve curve;
        public Texture2D splotch;
        public Texture2D wave;
        public Event fadeEvent;

        public static OverlayTransition instance;
        public Material material;
        private OverlayTransitionType currentType;

        public void Init()
        {
            material = quad.material;
        }

        private Tweener Fade(OverlayTransitionType type, float value)
        {
            fadeEvent.Post(gameObject);

            // Coming from a textured mode at alpha 0.6, entering Fade sets _AlphaTint to 0.6 and
            // colour alpha to 1. Leaving Fade moves _AlphaTint back into the colour alpha and
            // resets _AlphaTint to 1.
            if (type == OverlayTransitionType.Fade && currentType != OverlayTransitionType.Fade)
            {
                var col = this.material.color;
                this.material.SetFloat("_AlphaTint", col.a);
                this.material.color = ColorHelpers.SetAlpha(col, 1f);
            }
            else if (type != OverlayTransitionType.Fade && currentType == OverlayTransitionType.Fade)
            {
                var alpha = this.material.GetFloat("_AlphaTint");
                this.material.color = ColorHelpers.SetAlpha(this.material.color, alpha);
                this.material.SetFloat("_AlphaTint", 1);
            }
            currentType = type;

            if (type == OverlayTransitionType.Fade)
                return this.material.DOFloat(value, "_AlphaTint", kFadeDuration);

            // Textured modes swap in the splotch or wave texture and tween colour alpha along the
            // curve; plain fade uses the default ease.
            material.mainTexture = type == OverlayTransitionType.Splotch ? splotch : wave;
            return material.DOFade(value, kFadeDuration).SetEase(curve);
        }

        /// <summary>
        /// FadeIn targets 1 and FadeOut targets 0; each returns the running tween.
        /// </summary>
        public Tweener FadeIn(OverlayTransitionType type = OverlayTransitionType.Splotch) => Fade(type, 1);
        public Tweener FadeOut(OverlayTransitionType type = OverlayTransitionType.Splotch) => Fade(type, 0);
    }
}

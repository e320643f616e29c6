/*
 * Fades a placemat's overlay and text with DOTween, in opposite orders: fading in runs the overlay
 * then the text, and fading out runs the text then the overlay. Every tween is targeted at this
 * component, so it can be killed by target.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Mivitec
{
    public class Placemat : MonoBehaviour
    {
        public TextMeshPro text;
        public SpriteAlphaGroup alphaGroup;
        public Writer writer;
        public BarkDropdown dropdown;

        public Tweener FadeOverlay(float endValue, float duration = 0.5f)
        {
            return alphaGroup.DOFade(endValue, duration).SetTarget(this);
        }

        public Sequence FadeAllIn(float duration = 0.2f, float textDuration = 0.2f)
        {
            var seq = DOTween.Sequence();
            seq.Append(FadeOverlay(1f, duration));
            seq.Append(text.DOFade(1f, textDuration));
            // The ease applies to the whole sequence timeline, so with the defaults the 0.4 s in
            // or out follows one OutQuad curve.
            return seq.SetEase(Ease.OutQuad).SetTarget(this);
        }

        public Sequence FadeAllOut(float duration = 0.2f, float textDuration = 0.2f)
        {
            var seq = DOTween.Sequence();
            seq.Append(text.DOFade(0f, textDuration));
            seq.Append(FadeOverlay(0f, duration));
            return seq.SetEase(Ease.OutQuad).SetTarget(this);
        }
    }
}

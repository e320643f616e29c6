using DG.Tweening;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// Lays the "Blur Fade" layer over the blurred image at alpha: FadeOut hides that layer while
    /// the blur rises and FadeIn brings it back.
    /// </summary>
    public class TextureCombiner : MonoBehaviour
    {
        [Range(0, 1)] public float alpha = 1f;

        public Tweener FadeIn(float duration) => DOTween.To(() => alpha, x => alpha = x, 1f, duration).SetTarget(this);

        public Tweener FadeOut(float duration) => DOTween.To(() => alpha, x => alpha = x, 0f, duration).SetTarget(this);
    }
}

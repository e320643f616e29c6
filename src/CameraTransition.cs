using DG.Tweening;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// Dissolve between the character select screen and what lies under it: t 0 shows none of the
    /// screen, 1 all of it.
    /// </summary>
    public class CameraTransition : MonoBehaviour
    {
        [Range(0, 1)] public float t = 1f;

        public Tweener DissolveIn(float duration) => DOTween.To(() => t, x => t = x, 1f, duration).SetTarget(this);

        public Tweener DissolveOut(float duration) => DOTween.To(() => t, x => t = x, 0f, duration).SetTarget(this);
    }
}

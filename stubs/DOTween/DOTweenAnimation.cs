// Stand-in for DOTween Pro's DOTweenAnimation component: holds its settings (defaults here, as no scene sets
// them) and builds its tween only when asked.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType { None, LocalMove, Scale, Fade }

        public AnimationType animationType;
        public Component target;
        public float delay, duration = 1, endValueFloat;
        public Vector3 endValueV3;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool isRelative, isFrom, autoKill = true;
        Tween tween;

        /// <summary>A new tween with these settings, playing: a tween of the target, or with no target
        /// (or no animation type) an empty interval lasting delay + duration.</summary>
        public Tween CreateTween()
        {
            Tweener t = null;
            if (target != null) {
                var tr = target.transform;
                var c = target as SpriteRenderer;
                var text = target as TMP_Text;
                switch (animationType) {
                    case AnimationType.LocalMove: t = tr.DOLocalMove(endValueV3, duration); break;
                    case AnimationType.Scale: t = tr.DOScale(endValueV3, duration); break;
                    case AnimationType.Fade when c != null: t = DOTween.ToAlpha(() => c.color, x => c.color = x, endValueFloat, duration); break;
                    case AnimationType.Fade when text != null: t = text.DOFade(endValueFloat, duration); break;
                }
            }
            if (t == null) return DOTween.Sequence().AppendInterval(delay + duration).SetTarget(this).SetAutoKill(autoKill);
            t.SetTarget(this).SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetRelative(isRelative).SetAutoKill(autoKill);
            return isFrom ? t.From() : t;
        }

        /// <summary>Plays the animation again from its start, building its tween first if there is none alive.</summary>
        public void DORestart()
        {
            if (tween == null || !tween.active) tween = CreateTween();
            tween.DoRestart();
        }
    }
}

using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UniRx.Async;
using UnityEngine;

namespace Mivitec
{
    public static class DOTweenExtensions
    {
        /// <summary>
        /// TMP's default maxVisibleCharacters.
        /// </summary>
        const int kAllCharacters = 99999;

        /// <summary>
        /// Completes when the tween completes or is killed (killing never throws at the awaiter),
        /// at once if it is already complete or dead. The tween's own callbacks are kept.
        /// </summary>
        public static UniTask Async(this Tween tween)
        {
            if (tween == null || !tween.IsActive() || tween.IsComplete()) return UniTask.CompletedTask;
            var tcs = new UniTaskCompletionSource();
            TweenCallback done = () => tcs.TrySetResult();
            tween.onComplete += done;
            tween.onKill += done;
            return tcs.Task;
        }

        /// <summary>
        /// Restarts every DOTweenAnimation on the animation's object together, as one sequence
        /// that ends with the longest of them.
        /// </summary>
        public static Sequence PlayAsSequence(this DOTweenAnimation animation)
        {
            DOTween.Kill(animation);
            var sequence = DOTween.Sequence().SetTarget(animation);
            foreach (var a in animation.GetComponents<DOTweenAnimation>())
                sequence.Insert(0, a.CreateTween());
            return sequence;
        }

        /// <summary>
        /// Shows the text from left to right behind a fade band size characters wide, as
        /// Writer.RevealColor does; speedBased makes duration a speed in characters per second.
        /// The text ends fully opaque whatever its alpha was. hideNow hides it when the tween is
        /// made instead of when it starts.
        /// </summary>
        public static Tween DOReveal(this TMP_Text text, float size, float duration, bool speedBased = false, bool hideNow = false)
        {
            if (hideNow) text.maxVisibleCharacters = 0;
            return Sweep(text, size, duration, speedBased, false);
        }

        /// <summary>
        /// DOReveal backwards; the text ends hidden (alpha 0).
        /// </summary>
        public static Tween DOUnreveal(this TMP_Text text, float size, float duration, bool speedBased = false)
        {
            return Sweep(text, size, duration, speedBased, true);
        }

        /// <summary>
        /// Sets maxVisibleCharacters to the characters the band has reached (for a reveal) or not
        /// yet reached (for an unreveal), and leaves it unlimited at the end.
        /// </summary>
        static Tween Sweep(TMP_Text text, float size, float duration, bool speedBased, bool hide)
        {
            if (speedBased) duration = (CharacterCount(text) + size) / duration;
            float t = 0;
            return DOTween.To(() => t, x =>
                {
                    t = x;
                    int count = CharacterCount(text);
                    int reached = Mathf.Clamp(Mathf.FloorToInt(Mathf.Lerp(-size, count, t) + size), 0, count);
                    text.alpha = hide && reached >= count ? 0 : 1;
                    text.maxVisibleCharacters = reached >= count ? kAllCharacters : hide ? count - reached : reached;
                }, 1f, duration)
                .SetEase(Ease.Linear)
                .SetTarget(text);
        }

        static int CharacterCount(TMP_Text text) => text.textInfo.characterCount;

        public static Tweener DOSize(this SpriteRenderer target, Vector2 endValue, float duration)
        {
            return DOTween.To(() => target.size, x => target.size = x, endValue, duration).SetTarget(target);
        }

        /// <summary>
        /// Steps through frames from the shown one (the first if it is not among them) to endFrame.
        /// Speed-based, duration is frames per second.
        /// </summary>
        public static Tweener DOSprites(this SpriteRenderer target, List<Sprite> frames, int endFrame, float duration)
        {
            return DOTween.To(() => Mathf.Max(0, frames.IndexOf(target.sprite)), x =>
                {
                    if (frames.Count > 0) target.sprite = frames[Mathf.Clamp(Mathf.RoundToInt(x), 0, frames.Count - 1)];
                }, endFrame, duration)
                .SetTarget(target);
        }
    }
}

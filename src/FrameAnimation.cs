using System.Collections.Generic;
using DG.Tweening;
using UniRx.Async;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// Plays frames once on spriteRenderer at frameRate frames per second, from the first frame to
    /// the last, which stays shown.
    /// </summary>
    public class FrameAnimation : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        public List<Sprite> frames = new List<Sprite>();
        public float frameRate = 24f;

        /// <summary>
        /// Parameterless so it can be passed as a TweenCallback.
        /// </summary>
        public void Play()
        {
            PlayTween();
        }

        public UniTask PlayAsync() => PlayTween().Async();

        Tween PlayTween()
        {
            gameObject.SetActive(true);
            // Restarts from the first frame; a running play is dropped.
            spriteRenderer.DOKill();
            if (frames.Count > 0) spriteRenderer.sprite = frames[0];
            return spriteRenderer.DOSprites(frames, frames.Count - 1, Mathf.Max(0, frames.Count - 1) / frameRate)
                .SetEase(Ease.Linear);
        }
    }
}

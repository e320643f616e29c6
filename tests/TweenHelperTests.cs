using System;
using DG.Tweening;
using Mivitec;
using UniRx.Async;
using UnityEngine;
using Xunit;

namespace Mivitec.Tests
{
    /// <summary>
    /// The .Async() and PlayAsSequence rules the game's awaits rest on. Frames run in engine time.
    /// </summary>
    [Collection("EngineLoop")]
    public class TweenHelperTests
    {
        static bool Done(UniTask task) => task.GetAwaiter().IsCompleted;

        /// <summary>
        /// Finished without an exception.
        /// </summary>
        static void AssertFinished(UniTask task)
        {
            Assert.True(Done(task));
            task.GetAwaiter().GetResult();
        }

        static void RunFor(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds / EngineLoop.FrameTime);
            for (int i = 0; i < frames; i++) EngineLoop.RunFrame();
        }

        [Fact]
        public void AsyncCompletesWithTheTweenAndKeepsItsCallbacks()
        {
            var t = new GameObject("t").transform;
            bool completed = false, killed = false;
            var task = t.DOLocalMoveX(1, 1f).OnComplete(() => completed = true).OnKill(() => killed = true).Async();
            RunFor(0.5f);
            Assert.False(Done(task));
            RunFor(0.6f);
            AssertFinished(task);
            Assert.True(completed && killed);
            Assert.Equal(1f, t.localPosition.x, 3);
        }

        [Fact]
        public void AsyncGoesOnWhenTheTweenIsKilled()
        {
            var t = new GameObject("t").transform;
            var byTarget = t.DOLocalMoveX(1, 1f).Async();
            var s = DOTween.Sequence().Append(t.DOScale(2, 1f));
            var byKill = s.Async();
            RunFor(0.2f);
            t.DOKill();
            s.Kill();
            // Killing ends the wait without an exception, and leaves the value where it was.
            AssertFinished(byTarget);
            AssertFinished(byKill);
            Assert.True(t.localPosition.x < 1f);
        }

        [Fact]
        public void AsyncReturnsAtOnceForFinishedTweensAndWaitsForPausedOnes()
        {
            var t = new GameObject("t").transform;
            var kept = t.DOLocalMoveX(1, 0.1f).SetAutoKill(false);
            RunFor(0.2f);
            Assert.True(kept.IsActive());
            Assert.True(Done(kept.Async()));
            Assert.True(Done(kept.Async()));

            var paused = t.DOLocalMoveY(1, 0.1f).Pause();
            var task = paused.Async();
            RunFor(0.2f);
            Assert.False(Done(task));
            paused.Play();
            RunFor(0.2f);
            Assert.True(Done(task));

            var completedEarly = t.DOScale(3, 1f);
            task = completedEarly.Async();
            completedEarly.Complete();
            Assert.True(Done(task));
            Assert.True(Done(DOTweenExtensions.Async(null)));
        }

        static DOTweenAnimation AddAnimation(GameObject go, DOTweenAnimation.AnimationType type, Vector3 end, float delay, float duration)
        {
            var a = go.AddComponent<DOTweenAnimation>();
            a.target = go.transform;
            a.animationType = type;
            a.endValueV3 = end;
            a.delay = delay;
            a.duration = duration;
            a.easeType = Ease.Linear;
            return a;
        }

        [Fact]
        public void PlayAsSequencePlaysAllOfTheObjectsAnimationsTogether()
        {
            var go = new GameObject("panel");
            var move = AddAnimation(go, DOTweenAnimation.AnimationType.LocalMove, new Vector3(4, 0, 0), 0, 0.5f);
            AddAnimation(go, DOTweenAnimation.AnimationType.Scale, new Vector3(2, 2, 2), 0.25f, 0.5f);

            var task = move.PlayAsSequence().Async();
            RunFor(0.5f);
            Assert.Equal(4f, go.transform.localPosition.x, 3);
            Assert.False(Done(task));
            RunFor(0.3f);
            Assert.True(Done(task));
            Assert.Equal(2f, go.transform.localScale.x, 3);

            // Playing again starts over; a play still running is dropped and its awaiter goes on.
            go.transform.localPosition = Vector3.zero;
            var first = move.PlayAsSequence().Async();
            RunFor(0.1f);
            var second = move.PlayAsSequence().Async();
            Assert.True(Done(first));
            Assert.False(Done(second));
            RunFor(0.8f);
            Assert.True(Done(second));
            Assert.Equal(4f, go.transform.localPosition.x, 3);
        }
    }
}

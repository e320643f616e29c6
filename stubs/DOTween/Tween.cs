// Stand-in for DOTween's Tween, Tweener and Sequence: tweens advance on EngineLoop.Update in engine time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target, id;
        /// <summary>Set by OnComplete/OnKill; public so that helpers can chain onto them.</summary>
        public TweenCallback onComplete, onKill;
        internal TweenCallback onStart, onPlay, onUpdate, onRewind;
        internal TweenCallback<int> onWaypointChange;
        /// <summary>Time within the current loop, delay excluded.</summary>
        public float position { get; internal set; }
        internal float delay, duration, elapsedDelay, full, seqLocal = -1;
        internal int loops = 1, loop, wp = -1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal EaseFunction easeFunc;
        internal bool active = true, playing = true, backwards, started, startFired, playFired, completed, autoKill = true,
            isRelative, isSpeedBased, isFrom, unscaled;
        internal Sequence parent;

        internal float FullDuration => duration <= 0 ? 0 : loops < 0 ? float.PositiveInfinity : duration * loops;
        internal float Span => delay + FullDuration;

        /// <summary>Reads start values (once); a speed-based tween turns its speed into a duration here.</summary>
        internal virtual void Capture() { }
        /// <summary>Sets the state at fraction t of a loop (before easing).</summary>
        internal abstract void Apply(float t, bool newLoop, bool cbs);

        internal void Init()
        {
            if (!started) { started = true; Capture(); }
        }

        /// <summary>Moves to elapsed time p (delay excluded, loops included), firing callbacks on the way.</summary>
        internal void Goto(float p, bool cbs)
        {
            Init();
            if (!startFired) { startFired = true; DOTween.Fire(onStart); }
            float fd = FullDuration, prev = full;
            full = p = Math.Clamp(p, 0, fd);
            int prevLoop = loop;
            loop = duration <= 0 ? 0 : p >= fd ? loops - 1 : (int)(p / duration);
            position = duration <= 0 ? 0 : p - loop * duration;
            float t = duration <= 0 ? 1 : position / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            Apply(t, loop != prevLoop, cbs);
            if (!active || full != p) return;
            DOTween.Fire(onUpdate);
            if (!active || full != p) return;
            if (p >= fd) {
                if (!completed) { completed = true; playing = false; DOTween.Fire(onComplete); }
            } else {
                completed = false;
                if (p <= 0 && prev > 0) { playing = false; DOTween.Fire(onRewind); }
            }
        }

        /// <summary>One frame of a tween that is not nested.</summary>
        internal void Step(float dt)
        {
            if (!playing) return;
            if (!backwards && elapsedDelay < delay) {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            if (backwards ? full <= 0 : completed) { playing = false; return; }
            if (!playFired) { playFired = true; DOTween.Fire(onPlay); }
            Goto(full + (backwards ? -dt : dt), true);
            if (completed && !playing && autoKill) Die();
        }

        /// <summary>Driven by the parent Sequence: l is the time since the tween's start there, delay included.</summary>
        internal void SeqGoto(float l, bool cbs)
        {
            seqLocal = l;
            if (l < delay && !startFired) return;
            Goto(Math.Max(l - delay, 0), cbs);
        }

        internal void DoPlay(bool back)
        {
            if (!active || parent != null) return;
            if (!playing) playFired = false;
            playing = true;
            backwards = back;
        }

        internal void DoRestart()
        {
            if (!active || parent != null) return;
            if (startFired) Goto(0, false);
            elapsedDelay = 0;
            wp = -1;
            DoPlay(false);
        }

        internal void DoComplete(bool cbs)
        {
            if (!active || parent != null || completed || float.IsInfinity(FullDuration)) return;
            elapsedDelay = delay;
            Goto(FullDuration, cbs);
            if (completed && !playing && autoKill) Die();
        }

        internal void DoKill(bool complete)
        {
            if (parent != null) return;
            if (complete) DoComplete(false);
            Die();
        }

        /// <summary>Kills this tween and, for a Sequence, every tween nested in it; each fires OnKill once.</summary>
        internal void Die()
        {
            if (!active) return;
            active = playing = false;
            if (this is Sequence s) {
                foreach (var i in s.items) i.t?.Die();
            }
            DOTween.Fire(onKill);
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void DoFrom();
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween t, TweenCallback cb)> items = new List<(float, Tween, TweenCallback)>();
        /// <summary>Start of the last thing added: where Join puts the next tween.</summary>
        internal float last;
        float inner = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null) {
                if (!t.active || t.parent != null || t == this) return this;
                t.parent = this;
                if (t.isSpeedBased) t.Init();
                duration = Math.Max(duration, at + t.Span);
            } else {
                duration = Math.Max(duration, at);
            }
            last = at;
            int i = items.Count;
            while (i > 0 && items[i - 1].at > at) i--;
            items.Insert(i, (at, t, cb));
            return this;
        }

        internal override void Apply(float t, bool newLoop, bool cbs)
        {
            if (newLoop) {
                MoveTo(loopType == LoopType.Yoyo && loop % 2 == 0 ? 0 : duration, cbs);
                if (loopType == LoopType.Restart) MoveTo(0, false);
            }
            MoveTo(EaseManager.Evaluate(this, t) * duration, cbs);
        }

        /// <summary>Moves the inner timeline to time to. Nested tweens are applied in start order going
        /// forward (callbacks fire only forward) and in reverse order going back.</summary>
        void MoveTo(float to, bool cbs)
        {
            float from = inner;
            if (to >= from) {
                for (int i = 0; i < items.Count && active; i++) {
                    var (at, t, cb) = items[i];
                    if (at > to) break;
                    if (t == null) {
                        if (cbs && at > from) DOTween.Fire(cb);
                    } else {
                        float l = Math.Min(to - at, t.Span);
                        if (l != t.seqLocal) t.SeqGoto(l, cbs);
                    }
                }
                inner = to;
            } else {
                for (int i = items.Count - 1; i >= 0 && active; i--) {
                    var (at, t, _) = items[i];
                    if (t == null || t.seqLocal < 0) continue;
                    float l = Math.Clamp(to - at, 0, t.Span);
                    if (l != t.seqLocal) t.SeqGoto(l, cbs);
                }
                inner = to <= 0 ? -1 : to;
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal T2 startValue, endValue;
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal Plug<T1, T2, TPlugOptions> plug;

        internal override void Capture()
        {
            if (!isFrom) {
                startValue = plug.start(getter(), endValue);
                if (isRelative) endValue = plug.add(startValue, endValue);
            }
            if (isSpeedBased) duration = plug.dist(startValue, endValue) / duration;
        }

        internal override void DoFrom()
        {
            var cur = plug.start(getter(), endValue);
            startValue = isRelative ? plug.add(cur, endValue) : endValue;
            endValue = cur;
            isFrom = true;
            setter(plug.lerp(startValue, endValue, 0));
        }

        internal override void Apply(float t, bool newLoop, bool cbs) =>
            setter(plug.lerp(startValue, endValue, EaseManager.Evaluate(this, t)));
    }
}

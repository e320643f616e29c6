// Stand-in for DOTween's static API (DOTween, DOVirtual) and its settings and control extensions.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTween : IDOTweenInit
    {
        /// <summary>Tweens not nested in a Sequence, in creation order.</summary>
        static readonly List<Tween> roots = new List<Tween>();

        static DOTween() { EngineLoop.Update += Tick; }

        static void Tick()
        {
            foreach (var t in roots.ToArray()) {
                if (!t.active || t.parent != null) continue;
                try {
                    t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                } catch (Exception e) {
                    // As DOTween's safe mode: a tween that throws is logged and killed.
                    Debug.LogException(e);
                    t.Die();
                }
            }
            roots.RemoveAll(t => !t.active || t.parent != null);
        }

        internal static void Fire(TweenCallback c)
        {
            try { c?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Fire(TweenCallback<int> c, int i)
        {
            try { c?.Invoke(i); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static T Add<T>(T t) where T : Tween
        {
            roots.Add(t);
            return t;
        }

        internal static TweenerCore<T1, T2, O> Make<T1, T2, O>(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue,
            float duration, Plug<T1, T2, O> plug, object target = null) where O : struct =>
            Add(new TweenerCore<T1, T2, O> { getter = getter, setter = setter, endValue = endValue, duration = duration, plug = plug, target = target });

        /// <summary>
        /// All three arguments are ignored in this stub, which just returns a new instance; DOTween
        /// itself applies the recycling, safe-mode and logging settings passed to Init.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) =>
            new DOTween();

        /// <summary>
        /// The capacities are ignored in this stub, whereas DOTween grows its tweener and sequence
        /// pools to the given sizes.
        /// </summary>
        IDOTweenInit IDOTweenInit.SetCapacity(int tweenersCapacity, int sequencesCapacity) => this;

        public static Sequence Sequence() => Add(new Sequence());

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(getter, setter, endValue, duration, Plugs.F);

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Make(getter, setter, endValue, duration, Plugs.V2);

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Make(getter, setter, endValue, duration, Plugs.V3);

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Make(getter, setter, endValue, duration, Plugs.C);

        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            Make(getter, setter, new Color(0, 0, 0, endValue), duration, Plugs.Alpha(getter));

        /// <summary>Kills the tweens (not nested ones) whose target or id is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            if (targetOrId == null) return 0;
            foreach (var t in roots.ToArray()) {
                if (t.active && t.parent == null && (ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId))) {
                    t.DoKill(complete);
                    n++;
                }
            }
            return n;
        }

        /// <summary>The tweens (not nested ones) that are active and playing.</summary>
        public static List<Tween> PlayingTweens() => roots.FindAll(t => t.active && t.playing && t.parent == null);

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in roots.ToArray()) {
                if (t.active && t.parent == null) {
                    t.DoKill(complete);
                    n++;
                }
            }
            return n;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence().AppendInterval(delay).AppendCallback(callback);
            s.unscaled = ignoreTimeScale;
            return s;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; t.easeFunc = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; t.easeFunc = null; return t; }
        public static T SetEase<T>(this T t, EaseFunction f) where T : Tween { t.easeFunc = f; t.curve = null; return t; }
        /// <summary>The end value is added to the start value when the tween starts.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        /// <summary>The duration given is a speed in units per second.</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.isSpeedBased = isSpeedBased; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        /// <summary>
        /// Does nothing in this stub; DOTween marks a recyclable tween so that it goes back to its
        /// pool for reuse once killed, instead of being discarded.
        /// </summary>
        public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween => t;
        /// <summary>Swaps start and end: the target jumps to the given value now and tweens back to where it was.</summary>
        public static T From<T>(this T t) where T : Tweener { t.DoFrom(); return t; }
        public static Tweener Blendable(this TweenerCore<Color, Color, ColorOptions> t) => t;

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { t.onRewind = action; return t; }
        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween { t.onWaypointChange = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) => s.Add(s.duration, t, null);
        /// <summary>Starts with the last thing appended or inserted.</summary>
        public static Sequence Join(this Sequence s, Tween t) => s.Add(s.last, t, null);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Add(atPosition, t, null);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.Add(s.duration, null, callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s.Add(atPosition, null, callback);
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.last = s.duration;
            s.duration += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Sets the end state and fires OnComplete now; withCallbacks also fires a Sequence's own callbacks on the way.</summary>
        public static void Complete(this Tween t, bool withCallbacks = false) => t.DoComplete(withCallbacks);
        public static void Kill(this Tween t, bool complete = false) => t.DoKill(complete);
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { t.DoPlay(t.backwards); return t; }
        public static void PlayForward(this Tween t) => t.DoPlay(false);
        /// <summary>Plays towards the start; reaching it fires OnRewind.</summary>
        public static void PlayBackwards(this Tween t) => t.DoPlay(true);
        public static void Restart(this Tween t) => t.DoRestart();
        public static void ForceInit(this Tween t) => t.Init();
        public static float Duration(this Tween t, bool includeLoops = true) => includeLoops ? t.FullDuration : t.duration;
        public static float Elapsed(this Tween t, bool includeLoops = true) => includeLoops ? t.full : t.position;
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            float d = includeLoops ? t.FullDuration : t.duration;
            return d > 0 ? (includeLoops ? t.full : t.position) / d : t.completed ? 1 : 0;
        }
        public static int Loops(this Tween t) => t.loops;
        public static bool IsActive(this Tween t) => t.active;
        public static bool IsComplete(this Tween t) => t.completed;
    }
}

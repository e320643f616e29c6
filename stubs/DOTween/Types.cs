// Stand-in for DOTween's enums, delegates, plugin options, path and easing.
using System;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    /// <summary>Returns the eased fraction (0 to 1) for the given time.</summary>
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);

    /// <summary>
    /// Only these twelve eases exist here. DOTween's Ease also has the Bounce, Elastic, Circ and
    /// Flash families, among others.
    /// </summary>
    public enum Ease { Linear, InSine, InQuad, OutQuad, InOutQuad, OutCubic, OutQuart, OutQuint, InExpo, OutExpo, InBack, OutBack }
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd, which this stub lacks.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
    public struct PathOptions { }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>Waypoints joined by straight segments. Waypoint 0 is the start position, added in front unless the first waypoint is already there.</summary>
    public class Path
    {
        internal Vector3[] wps;
        internal float[] lens;
        internal Tween tw;

        internal Path Start(Vector3 from)
        {
            var p = wps;
            if (p.Length == 0 || p[0] != from) {
                p = new Vector3[wps.Length + 1];
                p[0] = from;
                wps.CopyTo(p, 1);
                wps = p;
            }
            lens = new float[p.Length];
            for (int i = 1; i < p.Length; i++) lens[i] = lens[i - 1] + Vector3.Distance(p[i - 1], p[i]);
            return this;
        }

        internal float Length => lens[lens.Length - 1];

        /// <summary>Point at fraction t of the length; reports each waypoint reached, in order.</summary>
        internal Vector3 Eval(float t)
        {
            float d = Mathf.Clamp01(t) * Length;
            int k = 0;
            while (k + 1 < wps.Length && lens[k + 1] <= d + 1e-5f) k++;
            if (k < tw.wp) tw.wp = k;
            while (tw.wp < k && tw.active) DOTween.Fire(tw.onWaypointChange, ++tw.wp);
            if (k + 1 >= wps.Length) return wps[k];
            float seg = lens[k + 1] - lens[k];
            return Vector3.LerpUnclamped(wps[k], wps[k + 1], seg > 0 ? (d - lens[k]) / seg : 0);
        }
    }
}

namespace DG.Tweening.Core
{
    using DG.Tweening.Plugins.Core.PathCore;

    /// <summary>How a value type is read, offset, interpolated and measured (for speed-based tweens).</summary>
    internal sealed class Plug<T1, T2, O> where O : struct
    {
        internal Func<T1, T2, T2> start;
        internal Func<T2, T2, T2> add;
        internal Func<T2, T2, float, T1> lerp;
        internal Func<T2, T2, float> dist;

        internal Plug(Func<T1, T2, T2> start, Func<T2, T2, T2> add, Func<T2, T2, float, T1> lerp, Func<T2, T2, float> dist)
        {
            this.start = start; this.add = add; this.lerp = lerp; this.dist = dist;
        }
    }

    internal static class Plugs
    {
        internal static readonly Plug<float, float, FloatOptions> F = new Plug<float, float, FloatOptions>(
            (c, e) => c, (a, b) => a + b, (a, b, t) => a + (b - a) * t, (a, b) => Math.Abs(b - a));
        internal static readonly Plug<int, int, NoOptions> I = new Plug<int, int, NoOptions>(
            (c, e) => c, (a, b) => a + b, (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => Math.Abs(b - a));
        internal static readonly Plug<Vector2, Vector2, VectorOptions> V2 = new Plug<Vector2, Vector2, VectorOptions>(
            (c, e) => c, (a, b) => a + b, Vector2.LerpUnclamped, Vector2.Distance);
        internal static readonly Plug<Vector3, Vector3, VectorOptions> V3 = new Plug<Vector3, Vector3, VectorOptions>(
            (c, e) => c, (a, b) => a + b, Vector3.LerpUnclamped, Vector3.Distance);
        internal static readonly Plug<Vector4, Vector4, VectorOptions> V4 = new Plug<Vector4, Vector4, VectorOptions>(
            (c, e) => c, (a, b) => a + b, Vector4.LerpUnclamped, (a, b) => ((Vector3)(b - a)).magnitude);
        internal static readonly Plug<Color, Color, ColorOptions> C = new Plug<Color, Color, ColorOptions>(
            (c, e) => c, (a, b) => a + b, Color.LerpUnclamped, (a, b) => ((Vector3)(Vector4)(b - a)).magnitude);
        internal static readonly Plug<Quaternion, Quaternion, NoOptions> Q = new Plug<Quaternion, Quaternion, NoOptions>(
            (c, e) => c, (a, b) => b * a, Quaternion.SlerpUnclamped, Quaternion.Angle);
        /// <summary>Euler rotation the short way round on each axis.</summary>
        internal static readonly Plug<Quaternion, Vector3, QuaternionOptions> Fast = new Plug<Quaternion, Vector3, QuaternionOptions>(
            (c, e) => c.eulerAngles, (a, b) => a + b,
            (a, b, t) => Quaternion.Euler(a.x + Turn(a.x, b.x) * t, a.y + Turn(a.y, b.y) * t, a.z + Turn(a.z, b.z) * t),
            (a, b) => Vector3.Distance(a, b));
        /// <summary>Euler rotation straight from start to end angles, so 720 is two turns.</summary>
        internal static readonly Plug<Quaternion, Vector3, QuaternionOptions> Beyond360 = new Plug<Quaternion, Vector3, QuaternionOptions>(
            (c, e) => c.eulerAngles, (a, b) => a + b, (a, b, t) => Quaternion.Euler(a + (b - a) * t), (a, b) => Vector3.Distance(a, b));
        internal static readonly Plug<Vector3, Path, PathOptions> P = new Plug<Vector3, Path, PathOptions>(
            (c, e) => e.Start(c), null, (a, b, t) => b.Eval(t), (a, b) => b.Length);

        static float Turn(float a, float b)
        {
            float d = (b - a) % 360;
            return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
        }

        /// <summary>Alpha only: the other channels are read back each time.</summary>
        internal static Plug<Color, Color, ColorOptions> Alpha(DOGetter<Color> g) => new Plug<Color, Color, ColorOptions>(
            (c, e) => c, (a, b) => a + b, (a, b, t) => { var c = g(); c.a = a.a + (b.a - a.a) * t; return c; }, (a, b) => Math.Abs(b.a - a.a));
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        /// <summary>Eased fraction for fraction t of a loop; 0 and 1 map to 0 and 1.</summary>
        internal static float Evaluate(Tween tw, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            // Custom ease functions always get overshoot 1.70158 and period 0. Unlike DOTween, a
            // tween here has no way to set its own overshoot, amplitude or period, and the Back
            // eases below also use the fixed overshoot.
            if (tw.easeFunc != null) return tw.easeFunc(t * tw.duration, tw.duration, 1.70158f, 0);
            if (tw.curve != null) return tw.curve.Evaluate(t);
            const float s = 1.70158f;
            float u = t - 1;
            switch (tw.ease) {
                case Ease.InSine: return 1 - MathF.Cos(t * MathF.PI / 2);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * u * u;
                case Ease.OutCubic: return u * u * u + 1;
                case Ease.OutQuart: return 1 - u * u * u * u;
                case Ease.OutQuint: return u * u * u * u * u + 1;
                case Ease.InExpo: return MathF.Pow(2, 10 * u);
                case Ease.OutExpo: return 1 - MathF.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: return u * u * ((s + 1) * u + s) + 1;
                default: return t;
            }
        }
    }
}

// Stand-in for DOTween's shortcut extensions (ShortcutExtensions, the UI module, DOTween Pro's TMP module).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Kills the tweens targeting this object; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>
        /// The snapping argument is ignored here and in every other snapping overload in this file,
        /// so values are never rounded to whole numbers as DOTween does when snapping is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Make(() => target.position, x => target.position = x, endValue, duration, Plugs.V3, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, false, 0, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, false, 1, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Make(() => target.localPosition, x => target.localPosition = x, endValue, duration, Plugs.V3, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, true, 0, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, true, 1, endValue, duration);

        /// <summary>Tweens one axis: the other axes read as zero (so speed and relative values use that axis only) and are left alone.</summary>
        static TweenerCore<Vector3, Vector3, VectorOptions> Axis(Transform t, bool local, int axis, float endValue, float duration)
        {
            var end = Vector3.zero;
            end[axis] = endValue;
            return DOTween.Make(() => {
                var v = Vector3.zero;
                v[axis] = (local ? t.localPosition : t.position)[axis];
                return v;
            }, x => {
                var p = local ? t.localPosition : t.position;
                p[axis] = x[axis];
                if (local) t.localPosition = p; else t.position = p;
            }, end, duration, Plugs.V3, t);
        }

        /// <summary>Moves position along the waypoints, in straight segments from the start position.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathType, pathMode, resolution and gizmoColor are ignored, so the tween always
            // follows straight segments between waypoints, whereas DOTween draws a curve for
            // PathType.CatmullRom and uses pathMode for orientation.
            var p = new Path { wps = path };
            var t = DOTween.Make(() => target.position, x => target.position = x, p, duration, Plugs.P, target);
            p.tw = t;
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Make(() => target.localScale, x => target.localScale = x, endValue, duration, Plugs.V3, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make(() => target.rotation, x => target.rotation = x, endValue, duration, mode == RotateMode.Fast ? Plugs.Fast : Plugs.Beyond360, target);
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make(() => target.localRotation, x => target.localRotation = x, endValue, duration, mode == RotateMode.Fast ? Plugs.Fast : Plugs.Beyond360, target);
        public static TweenerCore<Quaternion, Quaternion, NoOptions> DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            DOTween.Make(() => target.localRotation, x => target.localRotation = x, endValue, duration, Plugs.Q, target);

        /// <summary>Adds the tween's change each frame to localPosition, so several such tweens sum.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            var done = Vector3.zero;
            return DOTween.Make(() => done, x => {
                target.localPosition += x - done;
                done = x;
            }, byValue, duration, Plugs.V3, target);
        }

        /// <summary>Shakes localPosition in x and y with a fixed pattern that ends where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90,
            bool snapping = false, bool fadeOut = true) =>
            Wave(target, target, duration, new Vector3(strength, strength, 0), new Vector3(vibrato, vibrato + 1, 0), fadeOut);
        /// <summary>
        /// Both shake overloads ignore randomness. The offset follows a fixed sine in x and y with
        /// vibrato whole cycles on x, whereas DOTween shakes in random directions.
        /// </summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            Wave(target.transform, target, duration, new Vector3(strength, strength, 0), new Vector3(vibrato, vibrato + 1, 0), fadeOut);
        /// <summary>Swings localPosition towards punch and back, fading out to the start position.</summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) =>
            Wave(target, target, duration, punch, new Vector3(vibrato, vibrato, vibrato) * 0.5f, true);

        /// <summary>Offsets localPosition by amp * sin(2 pi freq x) per axis over x = 0..1; whole cycles end at the start.</summary>
        static Tweener Wave(Transform tr, object target, float duration, Vector3 amp, Vector3 freq, bool fadeOut)
        {
            // Punch ignores elasticity in the same way, so its swing is a plain sine on every
            // axis. DOTween shapes the punch by elasticity instead.
            var start = Vector3.zero;
            return DOTween.Make(() => {
                start = tr.localPosition;
                return 0f;
            }, x => {
                float f = fadeOut ? 1 - x : 1, w = 2 * MathF.PI * x;
                tr.localPosition = start + new Vector3(amp.x * MathF.Sin(w * freq.x), amp.y * MathF.Sin(w * freq.y), amp.z * MathF.Sin(w * freq.z)) * f;
            }, 1f, duration, Plugs.F, target);
        }

        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration) =>
            DOTween.Make(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration, Plugs.F, target);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, string property, float duration) =>
            DOTween.Make(() => target.GetColor(property), x => target.SetColor(property, x), endValue, duration, Plugs.C, target);
        public static TweenerCore<Vector4, Vector4, VectorOptions> DOVector(this Material target, Vector4 endValue, int propertyID, float duration) =>
            DOTween.Make(() => target.GetVector(propertyID), x => target.SetVector(propertyID, x), endValue, duration, Plugs.V4, target);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);

        public static TweenerCore<float, float, FloatOptions> DOOrthoSize(this Camera target, float endValue, float duration) =>
            DOTween.Make(() => target.orthographicSize, x => target.orthographicSize = x, endValue, duration, Plugs.F, target);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Make(() => new Vector2(0, target.anchoredPosition.y), x => target.anchoredPosition = new Vector2(target.anchoredPosition.x, x.y),
                new Vector2(0, endValue), duration, Plugs.V2, target);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this TMP_Text target, Color endValue, float duration) =>
            DOTween.Make(() => target.color, x => target.color = x, endValue, duration, Plugs.C, target);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        public static TweenerCore<int, int, NoOptions> DOMaxVisibleCharacters(this TMP_Text target, int endValue, float duration) =>
            DOTween.Make(() => target.maxVisibleCharacters, x => target.maxVisibleCharacters = x, endValue, duration, Plugs.I, target);
    }
}

// Stand-in for Unity's small engine services: Screen, Input (set by the host), Cursor, SystemInfo,
// QualitySettings, layers, sorting layers, ColorUtility, AnimationCurve and Gradient.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>The resolution and full-screen mode are kept between runs, as Unity's player keeps them, with the PlayerPrefs.</summary>
    public static class Screen
    {
        /// <summary>
        /// Unlike Unity, where width and height report the current window size, these read the last
        /// values saved in PlayerPrefs, falling back to 1920 by 1080 on a first run; resolutions is
        /// a fixed pair of sizes rather than the monitor's supported modes.
        /// </summary>
        public static int width { get => PlayerPrefs.GetInt("Screenmanager Resolution Width", 1920); private set => PlayerPrefs.SetInt("Screenmanager Resolution Width", value); }
        public static int height { get => PlayerPrefs.GetInt("Screenmanager Resolution Height", 1080); private set => PlayerPrefs.SetInt("Screenmanager Resolution Height", value); }
        public static bool fullScreen { get => PlayerPrefs.GetInt("Screenmanager Fullscreen mode", 1) == 1; set => PlayerPrefs.SetInt("Screenmanager Fullscreen mode", value ? 1 : 0); }
        public static Resolution[] resolutions => new[] {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1920, height = 1080 } };

        /// <summary>
        /// The new size takes effect at once and is written to the prefs file straight away, while
        /// Unity applies a resolution change at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    /// <summary>The host sets the pointer position.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        /// <summary>
        /// This does nothing, whereas Unity replaces the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class SystemInfo
    {
        public static OperatingSystemFamily operatingSystemFamily =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? OperatingSystemFamily.Windows
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? OperatingSystemFamily.MacOSX
            : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
    }

    public static class QualitySettings
    {
        static int level;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }

    /// <summary>Layer numbers: Unity's built-in ones, then other names from 8 up in the order asked.</summary>
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>
        /// An unknown non-empty name gets the next free number (8, then 9, and so on up to 31),
        /// unlike Unity, which returns -1 for a layer that is not defined.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            lock (names) {
                int i = names.IndexOf(layerName);
                if (i < 0 && !string.IsNullOrEmpty(layerName) && names.Count < 32) { i = names.Count; names.Add(layerName); }
                return i;
            }
        }
    }

    /// <summary>Sorting layers: "Default" (id 0), then names in the order first used.</summary>
    public struct SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default" };

        public int id { get; private set; }
        public string name => IDToName(id);

        public static SortingLayer[] layers => Enumerable.Range(0, names.Count).Select(i => new SortingLayer { id = i }).ToArray();

        /// <summary>
        /// Ids here are list positions, so they also give the draw order. In Unity, sorting layer
        /// ids are unique values that do not follow the order.
        /// </summary>
        public static int NameToID(string name)
        {
            lock (names) {
                int i = names.IndexOf(name ?? "Default");
                if (i < 0) { i = names.Count; names.Add(name); }
                return i;
            }
        }

        public static string IDToName(int id) => id >= 0 && id < names.Count ? names[id] : "";
    }

    public static class ColorUtility
    {
        /// <summary>#RGB, #RGBA, #RRGGBB or #RRGGBBAA.</summary>
        public static bool TryParseHtmlString(string s, out Color color)
        {
            // Only '#' forms are parsed. Unity also accepts colour names such as "red", which
            // return false here.
            color = Color.white;
            if (string.IsNullOrEmpty(s) || s[0] != '#') return false;
            var h = s.Substring(1);
            if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
            if ((h.Length != 6 && h.Length != 8) || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
            if (h.Length == 6) v = v << 8 | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }

        public static string ToHtmlStringRGBA(Color c) { var k = (Color32)c; return $"{k.r:X2}{k.g:X2}{k.b:X2}{k.a:X2}"; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Evaluates linearly between keys, clamped at the ends; no keys gives 0.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        /// <summary>
        /// Between keys, the value follows a straight line. Unity interpolates with each key's
        /// tangents, so values between keys differ unless the curve is linear.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) {
                    var a = keys[i - 1];
                    var b = keys[i];
                    return Mathf.Lerp(a.value, b.value, Mathf.InverseLerp(a.time, b.time, t));
                }
            return keys[keys.Length - 1].value;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
    }
}

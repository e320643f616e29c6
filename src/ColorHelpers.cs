/*
 * Small colour utilities: fixed colour constants, hex parsing and formatting, alpha-only changes
 * for colours, sprites and TextMeshPro text, and a weighted luminance used to pick black or white
 * text for a background.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Mivitec {
    public static class ColorHelpers {
        public static readonly Color chartreuse = new Color(0.847f, 1f, 0.231f);
        public static readonly Color white0 = new Color(1f, 1f, 1f, 0f);
        public static readonly Color whiteThird = new Color(1f / 3f, 1f / 3f, 1f / 3f, 1f);
        public static Color FromHex(string hexString) {
            ColorUtility.TryParseHtmlString(hexString, out var color);
            return color;
        }

        public static void SetAlpha(this SpriteRenderer spriteRenderer, float alpha) {
            spriteRenderer.color = spriteRenderer.color.SetAlpha(alpha);
        }

        public static void SetAlpha(this TMP_Text text, float alpha) {
            text.color = text.color.SetAlpha(alpha);
        }

        /// <summary>
        /// Color is a struct, so this returns a changed copy; the renderer and text overloads
        /// assign that copy back to apply it.
        /// </summary>
        public static Color SetAlpha(this Color color, float alpha) {
            return new Color(color.r, color.g, color.b, alpha);
        }

        public static Color32 SetAlpha(this Color32 color, byte alpha) {
            return new Color32(color.r, color.g, color.b, alpha);
        }

        public static string GetHex(this Color color) {
            return ColorUtility.ToHtmlStringRGBA(color);
        }

        /// <summary>
        /// Weights for red, green and blue; alpha has weight 0, so Luminance ignores it. Changing
        /// this field changes every later Luminance result.
        /// </summary>
        public static Vector4 luminance = new Vector4(0.22f, 0.707f, 0.071f, 0f);
        public static float Luminance(this Color color) {
            return Vector4.Dot(color, luminance);
        }

        /// <summary>
        /// Example: pure blue gives 0.071, below the default 0.1, so the result is white; white
        /// gives 0.998, so the result is black.
        /// </summary>
        public static Color GetBWForegroundFromBGLuminance(this Color backgroundColor, float threshold = 0.1f) {
            return backgroundColor.Luminance() > threshold ? Color.black : Color.white;
        }
    }
}

// Stand-in for TextMesh Pro: text components hold their text and colour and lay the characters out on a
// simple grid (rich-text tags stripped; <link> and <color>/<alpha> read), so textInfo, preferred sizes and
// vertex colours read back consistently. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

    [Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index, vertexIndex;
        public bool isVisible;
        public Color32 color;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public int vertexCount;
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex, linkTextLength;
        internal string linkID;
        public string GetLinkID() => linkID;
    }

    public class TMP_TextInfo
    {
        public int characterCount, linkCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[1];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] float m_fontSize = 36;
        [SerializeField] float m_characterSpacing;
        [SerializeField] FontStyles m_fontStyle;
        [SerializeField] int m_maxVisibleCharacters = 99999;
        [SerializeField] Material m_sharedMaterial = new Material((Shader)null);
        [NonSerialized] bool ownMaterial, dirty = true;
        [NonSerialized] TMP_TextInfo m_textInfo;
        [NonSerialized] Vector2 m_preferred;

        public virtual string text { get => m_text; set { m_text = value ?? ""; dirty = true; } }
        public override Color color { get => m_Color; set { m_Color = value; dirty = true; } }
        public float alpha { get => m_Color.a; set { m_Color.a = value; dirty = true; } }
        public float fontSize { get => m_fontSize; set { m_fontSize = value; dirty = true; } }
        public float characterSpacing { get => m_characterSpacing; set { m_characterSpacing = value; dirty = true; } }
        /// <summary>
        /// Stored only: the style never changes layout or textInfo here, whereas TextMesh Pro
        /// renders it.
        /// </summary>
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        /// <summary>
        /// Stored only: it has no effect here, whereas TextMesh Pro stops rendering characters past
        /// this count.
        /// </summary>
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }

        public Material fontSharedMaterial { get => m_sharedMaterial; set { m_sharedMaterial = value; ownMaterial = false; } }
        public Material fontMaterial
        {
            get
            {
                if (!ownMaterial && m_sharedMaterial != null) { m_sharedMaterial = UnityEngine.Object.Instantiate(m_sharedMaterial); ownMaterial = true; }
                return m_sharedMaterial;
            }
            set => fontSharedMaterial = value;
        }

        /// <summary>Rebuilt when the text, colour or size changed since the last build.</summary>
        public TMP_TextInfo textInfo { get { if (dirty || m_textInfo == null) ForceMeshUpdate(); return m_textInfo; } }
        public float renderedWidth { get { var _ = textInfo; return m_preferred.x; } }
        /// <summary>
        /// Metrics are fixed here, not read from a font as in TextMesh Pro: at fontSize 36 a line
        /// is 3.6 high and a character 1.8 wide plus characterSpacing/100, so "abc" prefers (5.4,
        /// 3.6).
        /// </summary>
        float LineHeight => m_fontSize * 0.1f;
        float CharWidth => LineHeight * 0.5f + m_characterSpacing * 0.01f;

        public Vector2 GetPreferredValues() { var _ = textInfo; return m_preferred; }
        public Vector2 GetPreferredValues(string text) => Measure(Parse(text, out _).Count, text);

        Vector2 Measure(int count, string raw)
        {
            var lines = Regex.Replace(raw ?? "", "<[^>]*>", "").Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Math.Max(longest, l.Length);
            return count == 0 ? Vector2.zero : new Vector2(longest * CharWidth, lines.Length * LineHeight);
        }

        public void ForceMeshUpdate()
        {
            dirty = false;
            var chars = Parse(m_text, out var links);
            var info = m_textInfo ?? new TMP_TextInfo();
            info.characterCount = chars.Count;
            info.characterInfo = new TMP_CharacterInfo[chars.Count];
            int visible = 0, line = 0, column = 0;
            var vertices = new List<Vector3>();
            var colors = new List<Color32>();
            for (int i = 0; i < chars.Count; i++) {
                var (ch, col) = chars[i];
                bool vis = !char.IsWhiteSpace(ch);
                info.characterInfo[i] = new TMP_CharacterInfo {
                    character = ch, index = i, isVisible = vis, vertexIndex = visible * 4, color = col };
                if (vis) {
                    float x = column * CharWidth, y = -line * LineHeight;
                    vertices.Add(new Vector3(x, y - LineHeight));
                    vertices.Add(new Vector3(x, y));
                    vertices.Add(new Vector3(x + CharWidth, y));
                    vertices.Add(new Vector3(x + CharWidth, y - LineHeight));
                    for (int k = 0; k < 4; k++) colors.Add(col);
                    visible++;
                }
                // Lines break only at '\n'; unlike TextMesh Pro, nothing wraps at the rect width.
                if (ch == '\n') { line++; column = 0; } else column++;
            }
            var mesh = info.meshInfo[0].mesh ?? new Mesh();
            mesh.vertices = vertices.ToArray();
            info.meshInfo[0] = new TMP_MeshInfo { mesh = mesh, vertexCount = vertices.Count, vertices = vertices.ToArray(), colors32 = colors.ToArray() };
            info.linkInfo = links.ToArray();
            info.linkCount = links.Count;
            m_textInfo = info;
            m_preferred = Measure(chars.Count, m_text);
        }

        /// <summary>
        /// Empty here: TextMesh Pro uploads edited meshInfo arrays such as colors32 to the mesh,
        /// but this mesh keeps what ForceMeshUpdate set.
        /// </summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        /// <summary>
        /// Every tag of this form is removed from the shown text, known or not, and only color,
        /// alpha and link have an effect; TextMesh Pro shows unrecognised tags as literal text and
        /// applies others such as b or size.
        /// </summary>
        static readonly Regex tag = new Regex("<(/?)([a-zA-Z]+)(?:=\"?([^\">]*)\"?)?>");

        /// <summary>The characters shown (tags removed) with their colours; links found on the way.</summary>
        List<(char, Color32)> Parse(string s, out List<TMP_LinkInfo> links)
        {
            var result = new List<(char, Color32)>();
            links = new List<TMP_LinkInfo>();
            var colorStack = new Stack<Color>();
            Color current = m_Color;
            int linkStart = -1;
            string linkId = null;
            for (int i = 0; i < (s ?? "").Length; i++) {
                var m = s[i] == '<' ? tag.Match(s, i) : null;
                if (m != null && m.Success && m.Index == i) {
                    bool close = m.Groups[1].Value == "/";
                    string name = m.Groups[2].Value.ToLowerInvariant(), arg = m.Groups[3].Value;
                    if (name == "color") {
                        if (close) current = colorStack.Count > 0 ? colorStack.Pop() : m_Color;
                        else if (ColorUtility.TryParseHtmlString(arg, out var c)) { colorStack.Push(current); current = new Color(c.r, c.g, c.b, c.a * m_Color.a); }
                    } else if (name == "alpha" && !close && arg.Length >= 3) {
                        current.a = int.Parse(arg.Substring(1), NumberStyles.HexNumber) / 255f;
                    } else if (name == "link") {
                        if (!close) { linkStart = result.Count; linkId = arg; }
                        else if (linkStart >= 0) {
                            links.Add(new TMP_LinkInfo { linkTextfirstCharacterIndex = linkStart, linkTextLength = result.Count - linkStart, linkID = linkId });
                            linkStart = -1;
                        }
                    }
                    i += m.Length - 1;
                    continue;
                }
                result.Add((s[i], (Color32)current));
            }
            return result;
        }
    }

    /// <summary>World-space text; its sorting is its MeshRenderer's.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        public Renderer renderer => GetComponent<MeshRenderer>();
        public int sortingLayerID { get => renderer.sortingLayerID; set => renderer.sortingLayerID = value; }
        public int sortingOrder { get => renderer.sortingOrder; set => renderer.sortingOrder = value; }
    }
}

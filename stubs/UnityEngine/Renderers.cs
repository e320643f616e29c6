// Stand-in for Unity's rendering objects (renderers, sprites, materials, textures, meshes, cameras,
// colliders, particles): they hold their values and draw nothing. Bounds are computed from sprite sizes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = { new Material((Shader)null) };
        [SerializeField] int m_SortingOrder, m_SortingLayerID;
        [NonSerialized] bool m_OwnMaterial;
        [NonSerialized] MaterialPropertyBlock m_Block;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        public string sortingLayerName { get => SortingLayer.IDToName(m_SortingLayerID); set => m_SortingLayerID = SortingLayer.NameToID(value); }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_OwnMaterial = false; }
        }

        /// <summary>This renderer's own copy of its material, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!m_OwnMaterial && sharedMaterial != null) {
                    m_Materials[0] = Object.Instantiate(sharedMaterial);
                    m_OwnMaterial = true;
                }
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }

        public void GetPropertyBlock(MaterialPropertyBlock block) => block.CopyFrom(m_Block);
        public void SetPropertyBlock(MaterialPropertyBlock block)
        {
            m_Block = m_Block ?? new MaterialPropertyBlock();
            m_Block.CopyFrom(block);
        }

        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>World-space box around the local bounds.</summary>
        public Bounds bounds => WorldBounds(transform, LocalBounds);

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            var b = new Bounds(t.TransformPoint(local.min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? local.min.x : local.max.x,
                    (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z)));
            return b;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] bool m_FlipX;
        [SerializeField] SpriteDrawMode m_DrawMode;
        [SerializeField] SpriteMaskInteraction m_MaskInteraction;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public SpriteMaskInteraction maskInteraction { get => m_MaskInteraction; set => m_MaskInteraction = value; }

        /// <summary>The drawn size: set explicitly (sliced/tiled drawing) or the sprite's size.</summary>
        public Vector2 size
        {
            get => m_DrawMode != SpriteDrawMode.Simple || m_Sprite == null ? m_Size : (Vector2)m_Sprite.bounds.size;
            // Setting a size in Simple mode switches the renderer to Sliced. In Unity, drawMode
            // stays as it was and the size only matters in Sliced or Tiled mode.
            set { m_Size = value; if (m_DrawMode == SpriteDrawMode.Simple) m_DrawMode = SpriteDrawMode.Sliced; }
        }

        internal override Bounds LocalBounds =>
            m_DrawMode != SpriteDrawMode.Simple ? new Bounds(Vector3.zero, m_Size)
            : m_Sprite != null ? m_Sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteMask : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        internal override Bounds LocalBounds => m_Sprite != null ? m_Sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 100, 100);
        [SerializeField] Vector2 m_Pivot = new Vector2(50, 50);
        [SerializeField] float m_PixelsPerUnit = 100;

        /// <summary>A blank 1x1-unit sprite.</summary>
        public Sprite() { }

        /// <summary>pivot is relative to rect (0..1), as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = Vector2.Scale(pivot, rect.size), m_PixelsPerUnit = pixelsPerUnit };

        public Texture2D texture => m_Texture ?? (m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height));
        public Rect textureRect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public Bounds bounds => new Bounds((m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit, m_Rect.size / m_PixelsPerUnit);
    }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width = 100, m_Height = 100;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public sealed class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
    }

    public class RenderTexture : Texture
    {
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary does nothing, unlike Unity, which
        /// reuses textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        public static int PropertyToID(string name)
        {
            lock (ids) {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }

        public static void SetGlobalVector(string name, Vector4 value) => globals[name] = value;
        public static void SetGlobalVectorArray(string name, Vector4[] values) => globals[name] = values.Clone();
    }

    /// <summary>Holds property values by id (names map through Shader.PropertyToID).</summary>
    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<int, object> props = new Dictionary<int, object>();
        [NonSerialized] readonly HashSet<string> keywords = new HashSet<string>();
        static readonly int colorId = Shader.PropertyToID("_Color"), mainTexId = Shader.PropertyToID("_MainTex");

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.props) props[p.Key] = p.Value is Array a ? a.Clone() : p.Value;
            keywords.UnionWith(source.keywords);
        }

        public Shader shader { get; set; }

        internal override Object CloneAsset() => new Material(this);

        T Get<T>(int id, T fallback = default) => props.TryGetValue(id, out var v) ? (T)v : fallback;

        public Color color { get => GetColor(colorId); set => SetColor(colorId, value); }
        public Texture mainTexture { get => GetTexture(mainTexId); set => SetTexture(mainTexId, value); }

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => props[id] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => Get(id, id == colorId ? Color.white : default);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => props[id] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => props.TryGetValue(id, out var v) ? v is Color c ? (Vector4)c : (Vector4)v : default;
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int id, Vector4 value) => props[id] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => Get<Texture>(id);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int id, Texture value) => props[id] = value;
        public void SetMatrix(string name, Matrix4x4 value) => props[Shader.PropertyToID(name)] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<int, object> props = new Dictionary<int, object>();
        internal void CopyFrom(MaterialPropertyBlock o)
        {
            props.Clear();
            if (o != null) foreach (var p in o.props) props[p.Key] = p.Value;
        }
        public void Clear() => props.Clear();
        public void SetColor(string name, Color value) => props[Shader.PropertyToID(name)] = value;
        public Color GetColor(string name) => props.TryGetValue(Shader.PropertyToID(name), out var v) ? (Color)v : default;
        public void SetFloat(string name, float value) => props[Shader.PropertyToID(name)] = value;
        public float GetFloat(string name) => props.TryGetValue(Shader.PropertyToID(name), out var v) ? (float)v : 0;
        public void SetTexture(string name, Texture value) => props[Shader.PropertyToID(name)] = value;
        public void SetVector(string name, Vector4 value) => props[Shader.PropertyToID(name)] = value;
    }

    public sealed class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] int[] m_Triangles = new int[0];
        [NonSerialized] readonly Dictionary<int, List<Vector3>> uvs = new Dictionary<int, List<Vector3>>();

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])value.Clone(); }
        public int vertexCount => m_Vertices.Length;
        public void SetUVs(int channel, List<Vector3> uvs) => this.uvs[channel] = new List<Vector3>(uvs);
        /// <summary>
        /// Empty body: the mesh stays readable even when markNoLongerReadable is true, whereas
        /// Unity frees the CPU copy.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }

    public sealed class TextAsset : Object
    {
        [SerializeField] string m_Text = "";
        public TextAsset() { }
        public TextAsset(string text) { m_Text = text; }
        public string text => m_Text;
        public override string ToString() => m_Text;
    }

    /// <summary>An orthographic camera: converts between screen, viewport and world points.</summary>
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        public Camera() { cameras.Add(this); }

        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.m_Destroyed);
                // When no enabled camera is tagged MainCamera, this falls back to any active,
                // enabled camera. Unity returns null in that case.
                return cameras.Find(c => c.gameObject.tag == "MainCamera" && c.isActiveAndEnabled) ?? cameras.Find(c => c.isActiveAndEnabled);
            }
        }

        public float orthographicSize = 5f;
        public bool orthographic = true;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);

        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        public float aspect => (float)pixelWidth / pixelHeight;

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        /// <summary>
        /// The projection is always orthographic, even when orthographic is false, and z passes
        /// through as local depth. For example, with size 5 on a 1920x1080 screen, the aspect is
        /// about 1.78, so the viewport point (1, 1) maps to the local point (8.89, 5) before the
        /// transform is applied.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 p) =>
            transform.TransformPoint(new Vector3((p.x - 0.5f) * 2 * orthographicSize * aspect, (p.y - 0.5f) * 2 * orthographicSize, p.z));
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = transform.InverseTransformPoint(p);
            return new Vector3(l.x / (2 * orthographicSize * aspect) + 0.5f, l.y / (2 * orthographicSize) + 0.5f, l.z);
        }

        public bool TryGetCullingParameters(bool stereoAware, out Rendering.ScriptableCullingParameters cullingParameters)
        {
            // The parameters stay at their defaults and the method always reports success, while
            // Unity fills them from the camera.
            cullingParameters = default;
            return true;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder, sortingLayerID;
        public string sortingLayerName { get => SortingLayer.IDToName(sortingLayerID); set => sortingLayerID = SortingLayer.NameToID(value); }
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal virtual Vector2 Size => Vector2.zero;
        public Bounds bounds => Renderer.WorldBounds(transform, new Bounds(offset, Size));
        /// <summary>
        /// The test uses the axis-aligned world box, so a circle counts as its bounding square and
        /// a rotated box as its enclosing box. Unity tests the real shape, so points near corners
        /// can differ.
        /// </summary>
        public bool OverlapPoint(Vector2 point) => bounds.Contains(new Vector3(point.x, point.y, bounds.center.z));
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 Size => Vector2.one * (radius * 2);
    }

    public sealed class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}

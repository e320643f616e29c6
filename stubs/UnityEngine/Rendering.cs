// Stand-in for UnityEngine.Rendering: SortingGroup holds its values; the render pipeline types record
// nothing and draw nothing.
using System;

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        [SerializeField] int m_SortingOrder, m_SortingLayerID;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        public string sortingLayerName { get => SortingLayer.IDToName(m_SortingLayerID); set => m_SortingLayerID = SortingLayer.NameToID(value); }
    }

    public enum BuiltinRenderTextureType { None = 0, CurrentActive = 1, CameraTarget = 2 }
    public enum RenderBufferLoadAction { Load, Clear, DontCare }
    public enum RenderBufferStoreAction { Store, Resolve, StoreAndResolve, DontCare }
    public enum SortingCriteria { None = 0, CommonOpaque = 59, CommonTransparent = 23 }

    public struct RenderTargetIdentifier
    {
        readonly int id;
        readonly Texture texture;
        RenderTargetIdentifier(int id, Texture texture) { this.id = id; this.texture = texture; }
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID, null);
        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(-(int)type, null);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(0, tex);
    }

    /// <summary>
    /// Every method here has an empty body. Unity's CommandBuffer records each call as a command to
    /// run later, but this one records nothing, so no temporary texture exists and no draw happens.
    /// </summary>
    public class CommandBuffer
    {
        public string name { get; set; }
        public void Clear() { }
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) { }
        public void ReleaseTemporaryRT(int nameID) { }
        public void SetRenderTarget(RenderTargetIdentifier rt) { }
        public void SetRenderTarget(RenderTargetIdentifier rt, RenderBufferLoadAction loadAction, RenderBufferStoreAction storeAction) { }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass) { }
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) { }
    }

    public struct ScriptableCullingParameters { }
    public struct CullingResults { }

    public struct ShaderTagId
    {
        public ShaderTagId(string name) { this.name = name; }
        public string name { get; }
    }

    public struct SortingSettings
    {
        public SortingSettings(Camera camera) { criteria = SortingCriteria.None; }
        public SortingCriteria criteria { get; set; }
    }

    public struct DrawingSettings
    {
        /// <summary>
        /// Both arguments are ignored here. Unity's constructor stores the shader pass name and the
        /// sorting settings.
        /// </summary>
        public DrawingSettings(ShaderTagId shaderPassName, SortingSettings sortingSettings)
        {
            enableDynamicBatching = false;
            enableInstancing = false;
        }
        public bool enableDynamicBatching { get; set; }
        public bool enableInstancing { get; set; }
    }

    public struct RenderQueueRange
    {
        public int lowerBound, upperBound;
        public static RenderQueueRange all => new RenderQueueRange { lowerBound = 0, upperBound = 5000 };
        public static RenderQueueRange opaque => new RenderQueueRange { lowerBound = 0, upperBound = 2500 };
        public static RenderQueueRange transparent => new RenderQueueRange { lowerBound = 2501, upperBound = 5000 };
    }

    public struct FilteringSettings
    {
        public FilteringSettings(RenderQueueRange? renderQueueRange = null, int layerMask = -1)
        {
            this.renderQueueRange = renderQueueRange ?? RenderQueueRange.all;
            this.layerMask = layerMask;
        }
        public RenderQueueRange renderQueueRange { get; set; }
        public int layerMask { get; set; }
    }

    public struct ScriptableRenderContext
    {
        /// <summary>
        /// Cull returns an empty default result and the other methods do nothing. Unity culls,
        /// draws and submits the work.
        /// </summary>
        public CullingResults Cull(ref ScriptableCullingParameters parameters) => default;
        public void SetupCameraProperties(Camera camera) { }
        public void ExecuteCommandBuffer(CommandBuffer commandBuffer) { }
        public void DrawRenderers(CullingResults cullingResults, ref DrawingSettings drawingSettings, ref FilteringSettings filteringSettings) { }
        public void Submit() { }
    }

    public abstract class RenderPipeline
    {
        protected abstract void Render(ScriptableRenderContext context, Camera[] cameras);
        /// <summary>
        /// These four do nothing here. In Unity they raise the RenderPipelineManager begin and end
        /// events.
        /// </summary>
        protected static void BeginFrameRendering(ScriptableRenderContext context, Camera[] cameras) { }
        protected static void EndFrameRendering(ScriptableRenderContext context, Camera[] cameras) { }
        protected static void BeginCameraRendering(ScriptableRenderContext context, Camera camera) { }
        protected static void EndCameraRendering(ScriptableRenderContext context, Camera camera) { }
    }

    public abstract class RenderPipelineAsset : ScriptableObject
    {
        protected abstract RenderPipeline CreatePipeline();
    }
}

/*
 * Custom scriptable render pipeline whose asset creates the pipeline. For each camera it culls,
 * clears, and draws transparent-queue renderers using the SRPDefaultUnlit pass with transparent
 * sorting. When the camera has a WiseOldBlur, the scene goes into a temporary texture that the
 * component's Bufferizer writes to the camera target. Each camera is submitted separately.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Mivitec
{
    [CreateAssetMenu(menuName = "Project Thunder/Render Pipeline")]
    [ExecuteInEditMode]
    public class ProjectThunderPipelineAsset : RenderPipelineAsset
    {
        protected override RenderPipeline CreatePipeline()
        {
            return new ProjectThunderPipeline();
        }
    }
    
    public class ProjectThunderPipeline : RenderPipeline
    {
        /// <summary>
        /// Shader property id naming the temporary render texture used when blur is on.
        /// </summary>
        static readonly int renderTextureId = Shader.PropertyToID("_ProjectThunderPipelineTexture");

        /// <summary>
        /// One command buffer is reused for every camera; it is cleared after each execute so
        /// commands don't run twice.
        /// </summary>
        CommandBuffer buffer = new CommandBuffer { name = "Render Camera" };
        
        protected override void Render (ScriptableRenderContext context, Camera[] cameras) {
            BeginFrameRendering(context, cameras);
            
            foreach (var c in cameras) {
                BeginCameraRendering(context, c);

                if (!c.TryGetCullingParameters(false, out var p))
                    continue;

                var cull = context.Cull(ref p);
                context.SetupCameraProperties(c);

                var gb = c.GetComponent<WiseOldBlur>();
                bool isBlurEnabled = gb != null;
                if (isBlurEnabled) {
                    // The temporary texture matches the camera's pixel size and has a 24-bit depth
                    // buffer.
                    buffer.GetTemporaryRT(renderTextureId, c.pixelWidth, c.pixelHeight, 24, FilterMode.Bilinear);
                    buffer.SetRenderTarget(renderTextureId, loadAction: RenderBufferLoadAction.DontCare, storeAction: RenderBufferStoreAction.Store);
                }

                var clearFlags = c.clearFlags;
                // This relies on the enum order Skybox, SolidColor (Color), Depth, Nothing. Depth
                // is cleared for the first three, and colour, with backgroundColor, only for
                // Skybox and SolidColor; no skybox is drawn.
                buffer.ClearRenderTarget(clearFlags <= CameraClearFlags.Depth, clearFlags <= CameraClearFlags.Color, c.backgroundColor);

                context.ExecuteCommandBuffer(buffer);
                buffer.Clear();

                var s = new SortingSettings(c) {
                    criteria = SortingCriteria.CommonTransparent
                };

                var d = new DrawingSettings(new ShaderTagId("SRPDefaultUnlit"), s) {
                    enableDynamicBatching = true,
                    enableInstancing = false
                };

                // Only the transparent queue range is drawn, on all layers (~0).
                var f = new FilteringSettings(RenderQueueRange.transparent, ~0);
                context.DrawRenderers(cull, ref d, ref f);

                if (isBlurEnabled) {
                    gb.Bufferizer(buffer, renderTextureId, BuiltinRenderTextureType.CameraTarget, c);
                    // Released after Bufferizer's commands are queued, so they run together in the
                    // execute below.
                    buffer.ReleaseTemporaryRT(renderTextureId);
                    context.ExecuteCommandBuffer(buffer);
                    buffer.Clear();
                }
                
                context.Submit();
                EndCameraRendering(context, c);
            }

            EndFrameRendering(context, cameras);
        }
    }
}

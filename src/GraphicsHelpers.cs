/*
 * Builds one triangle mesh that covers the whole screen, adds command buffer helpers that draw it
 * with a material, and converts a sprite's texture rect into 0 to 1 coordinates.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Mivitec
{
    public static class GraphicsHelpers
    {
        // full screen triangle
        public static Mesh triangle;
        public static Material blitMaterial;

        static GraphicsHelpers()
        {
            // Corners at (-1,-1), (-1,3) and (3,-1) enclose the whole -1 to 1 square, with the far
            // edge passing through (1,1). Uploading with true frees the CPU-side copy, so scripts
            // can no longer read the mesh.
            var tri = new Mesh();
            tri.vertices = new Vector3[]
            {
                new Vector3(-1, -1, 0), // bottom left corner
                new Vector3(-1, 3, 0), // top left is off
                new Vector3(3, -1, 0), // bottom right is off
            };
            tri.triangles = new int[]{ 0, 1, 2 };

            triangle = tri;
            triangle.UploadMeshData(true);
        }

        /// <summary>
        /// Divides the sprite's pixel rect by the texture size: a rect starting at x 64 on a 256
        /// pixel wide texture gives xMin 0.25.
        /// </summary>
        public static Rect GetNormalizedSpriteCoords(Sprite sprite)
        {
            var width = sprite.texture.width;
            var height = sprite.texture.height;
            var rect = sprite.textureRect;

            return Rect.MinMaxRect(rect.xMin / width, rect.yMin / height, rect.xMax / width, rect.yMax / height);
        }

        public static void SetBounds(this Material mat, Sprite sprite)
        {
            var width = sprite.texture.width;
            var height = sprite.texture.height;
            var rect = sprite.textureRect;

            var bounds = new Vector4(rect.xMin / width, rect.yMin / height, rect.xMax / width, rect.yMax / height);
            mat.SetVector("_Bounds", bounds);
        }

        public static void BlitFullScreenTriangle(this CommandBuffer buffer, RenderTargetIdentifier source, Material material, int pass = 0)
        {
            buffer.SetGlobalTexture("_MainTex", source);
            buffer.DrawMesh(triangle, Matrix4x4.identity, material, 0, pass);
        }

        public static void BlitFullScreenTriangle(this CommandBuffer buffer, RenderTargetIdentifier source, RenderTargetIdentifier dest, Material material, int pass = 0)
        {
            buffer.SetRenderTarget(dest);
            BlitFullScreenTriangle(buffer, source, material, pass);
        }

        /// <summary>
        /// blitMaterial is never assigned in this class, so it must be set before this overload is
        /// used.
        /// </summary>
        public static void BlitFullScreenTriangle(this CommandBuffer buffer, RenderTargetIdentifier source)
        {
            buffer.BlitFullScreenTriangle(source, blitMaterial, 0);
        }
    }
}

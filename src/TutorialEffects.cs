/*
 * An image effect, also run in edit mode, that makes three material passes each frame. Pass 0
 * renders to a full-size buffer, pass 1 downsamples that to half size, and pass 2 composites the
 * full-size result with the half-size one bound as _BlurTex.
 */
using UnityEngine;

namespace Mivitec
{
    [ExecuteInEditMode]
    public class TutorialEffects : MonoBehaviour {
        public Material mat;

        void OnRenderImage (RenderTexture source, RenderTexture destination) {
            RenderTexture temp1 = RenderTexture.GetTemporary(source.width, source.height);
            RenderTexture temp2 = RenderTexture.GetTemporary(source.width >> 1, source.height >> 1);
            
            // render source to temp1 using pass 0
            Graphics.Blit(source, temp1, mat, 0);
            // render temp1 to temp2 using pass 1 (blit)
            Graphics.Blit(temp1, temp2, mat, 1);

            // The offsets are one texel at a 2160-pixel-tall reference, with x scaled by the
            // aspect. At 16:9, x is 1/3840 and y is 1/2160.
            float aspect =(float) Screen.width / Screen.height;
            var texSize = 1f / (aspect * 2160);
            var halfTexSize = 1f / 2160;
            mat.SetVector("_BlurOffset", new Vector4(texSize, halfTexSize, -texSize, -halfTexSize));
            mat.SetTexture("_BlurTex", temp2);
            Graphics.Blit(temp1, destination, mat, 2);

            // Both temporaries are returned each frame, after the final blit has used them.
            RenderTexture.ReleaseTemporary(temp1);
            RenderTexture.ReleaseTemporary(temp2);
        }
    }
}

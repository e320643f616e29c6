using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

namespace Mivitec
{
    /// <summary>
    /// Camera blur. The pipeline renders the camera into a texture whenever this component exists,
    /// so Bufferizer always writes that texture to the target; T (0 sharp, 1 fully blurred) only
    /// counts while enabled.
    /// </summary>
    public class WiseOldBlur : MonoBehaviour
    {
        static readonly int tId = Shader.PropertyToID("_T");

        public Material material;
        [Range(0, 1)] [SerializeField] float t;

        public float T
        {
            get => t;
            set => t = value;
        }

        public void Bufferizer(CommandBuffer buffer, RenderTargetIdentifier source, RenderTargetIdentifier dest, Camera camera)
        {
            material.SetFloat(tId, enabled ? t : 0f);
            buffer.BlitFullScreenTriangle(source, dest, material);
        }

        public Tweener BlurIn(float duration) => DOTween.To(() => T, x => T = x, 1f, duration).SetTarget(this);

        public Tweener BlurOut(float duration) => DOTween.To(() => T, x => T = x, 0f, duration).SetTarget(this);
    }
}

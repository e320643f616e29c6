using DG.Tweening;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// Dissolves one sprite through the "_T" value of its own material copy: 1 is whole, 0 is gone.
    /// </summary>
    public class Dissolver : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        Material mat;

        Material Mat => mat != null ? mat : (mat = spriteRenderer.material);

        float T
        {
            get => Mat.GetFloat("_T");
            set => Mat.SetFloat("_T", value);
        }

        /// <summary>
        /// Rotation is in degrees around Z, as in WorldSpaceDissolver.SetMaterialDissolveTransforms.
        /// </summary>
        public void SetDissolveTransform(Vector3 scale, float rotation)
        {
            Mat.SetMatrix("_DissolveTransform", Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(rotation, Vector3.forward), scale));
        }

        public Tween Dissolve(float duration)
        {
            return DOTween.To(() => T, f => T = f, 0f, duration).SetTarget(this);
        }

        /// <summary>
        /// Stops a running dissolve and shows the sprite whole again, ready for reuse.
        /// </summary>
        public void Reset()
        {
            DOTween.Kill(this);
            T = 1f;
        }
    }
}

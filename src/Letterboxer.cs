/*
 * Fits the camera viewport at startup so aspect ratios outside 16:10 to 16:9 are letterboxed, with
 * side bars or a shorter centered view.
 */
using DG.Tweening;
using UnityEngine;

namespace Mivitec
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class Letterboxer : MonoBehaviour
    {
        public float targetHeight = 1f;
        
        public const float kMaxAspect = 16f / 9f;
        public const float kMinAspect = 16f / 10f;
        
        private void Awake()
        {
            Apply((float) Screen.width / Screen.height);
        }
        
        private void Apply(float aspect)
        {
            var cam = GetComponent<Camera>();

            var rect = new Rect(0f, 0f, 1f, targetHeight);

            if (aspect > kMaxAspect)
            {
                // For example, aspect 2.0 gives f of about 0.889, a viewport 0.889 wide starting
                // at x 0.056.
                float f = kMaxAspect / aspect;
                rect.width = f;
                rect.x = (1f - f) * 0.5f;
            }
            else if (aspect < kMinAspect)
            {
                // For example, 4:3 gives f2 of about 0.833, a viewport 0.833 times targetHeight
                // tall starting at y 0.083.
                float f2 = aspect / kMinAspect;
                rect.height = f2 * targetHeight;
                rect.y = (1f - f2) * 0.5f;
            }

            cam.rect = rect;
            Canvas.ForceUpdateCanvases();
        }
    }
}

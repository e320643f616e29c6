using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// Custom eases for looping tweens: sin goes 0, 1, 0 over one loop and sinFull goes 0, 1, 0,
    /// -1, 0, so both loop without a jump.
    /// </summary>
    public static class Easing
    {
        public static float sin(float time, float duration, float overshootOrAmplitude, float period) =>
            Mathf.Sin(Mathf.PI * time / duration);

        public static float sinFull(float time, float duration, float overshootOrAmplitude, float period) =>
            Mathf.Sin(2 * Mathf.PI * time / duration);
    }
}

/*
 * Bobs its object up and down along local Y. Start records the resting height, then Update
 * alternates between a rest period and one wave whose size and duration are drawn with
 * Random.Range from the inspector ranges. The object returns to the recorded height at the end of
 * every wave.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace Mivitec
{
    public class Waver : MonoBehaviour
    {
        [Tooltip("How many world units the boat will move upward")]
        public Vector2 waveSizeRange;

        [Tooltip("Duration of 1 cycle (going up and back down)")]
        public Vector2 waveDurationRange;

        [Tooltip("Duration of stasis between waves")]
        public Vector2 restDurationRange;

        /// <summary>
        /// nextWaveTime starts at 0, so the first wave begins on the first frame.
        /// </summary>
        float nextWaveTime;
        float nextWaveDuration;
        float nextWaveSize;

        float accum;
        bool waving;

        float startY;

        void Start()
        {
            startY = transform.localPosition.y;
        }

        // Update is called once per frame
        void Update()
        {
            accum += Time.deltaTime;
            if (waving) {
                // Progress runs from 0 to 1 over the wave. Sin(progress * PI) rises to
                // nextWaveSize above startY at 0.5 and falls back to startY at 1.
                var progress = accum / nextWaveDuration;
                // Snapping back to startY here keeps the last frame's partial sine value from
                // leaving the object slightly offset. The rest time is drawn anew because accum
                // restarts at zero.
                if (progress > 1.0f) {
                    waving = false;
                    accum = 0.0f;
                    this.transform.SetLocalY(startY);
                    nextWaveTime = UnityEngine.Random.Range(restDurationRange.x, restDurationRange.y);
                    return;
                }

                // Example: with size 0.5 at progress 0.25, Sin(PI/4) ≈ 0.707 lifts the object
                // about 0.35 units.
                float w = Mathf.Sin(progress * Mathf.PI) * nextWaveSize;
                this.transform.SetLocalY(startY + w);
            } else {
                if (accum >= nextWaveTime) {
                    waving = true;
                    accum = 0.0f;
                    nextWaveDuration = UnityEngine.Random.Range(waveDurationRange.x, waveDurationRange.y);
                    nextWaveSize = UnityEngine.Random.Range(waveSizeRange.x, waveSizeRange.y);
                    nextWaveTime = nextWaveDuration + UnityEngine.Random.Range(restDurationRange.x, restDurationRange.y);
                }
            }
        }
    }
}

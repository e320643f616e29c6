/*
 * Plays a highlight outline as timed sprite sequences: a coroutine shows the intro once, repeats
 * the loop, then plays the outro and deactivates the object. SetHighlighted activates the object,
 * which restarts the coroutine, or queues the next sequence, which is taken up only when the
 * current one ends. With noOutroQueue set, hiding jumps straight into the outro through a frame
 * table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mivitec
{
    public class OutlineAnimation : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;

        public bool noOutroQueue;

        public List<Sprite> intro;

        public List<Sprite> loop;

        public List<Sprite> outro;

        // Hacking this in here
        public int[] frameSkipTable;

        public float frameTime = 0.1f;

        private OutlineState state = OutlineState.Intro;

        private OutlineState enqueued = OutlineState.None;

        private bool skipToOutro;

        private void Awake()
        {
            // Replaces any renderer assigned in the inspector with the one on this object.
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        private void OnEnable()
        {
            StartCoroutine(Go());
        }

        private void OnDisable()
        {
            // Deactivation stops the coroutine, so resetting here makes the next OnEnable start
            // from the intro with nothing queued.
            state = OutlineState.Intro;
            enqueued = OutlineState.None;
        }

        public void SetHighlighted(bool highlighted)
        {
            if (highlighted)
            {
                // A skip to the outro asked for by an earlier SetHighlighted(false) no longer holds.
                skipToOutro = false;
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
                else if (state == OutlineState.Outro || enqueued != 0)
                {
                    // The intro is queued to follow the current sequence rather than interrupt it.
                    enqueued = OutlineState.Intro;
                }
            }
            else if (gameObject.activeSelf)
            {
                if (state == OutlineState.Outro)
                {
                    // The outro deactivates the object when it ends with nothing queued, so a
                    // pending intro is dropped.
                    enqueued = OutlineState.None;
                    return;
                }
                if (noOutroQueue)
                {
                    enqueued = OutlineState.None;
                    skipToOutro = true;
                    return;
                }
                // From the intro this still passes through the loop first.
                enqueued = OutlineState.Outro;
            }
        }

        private IEnumerator Go()
        {
            var i = 0;
            var sprites = GetSprites();
            while (i < sprites.Count)
            {
                if (skipToOutro && state != OutlineState.Outro)
                {
                    skipToOutro = false;

                    // The table lists intro frames and then loop frames, and i is the next frame
                    // to show. With 4 intro frames and i = 2 in the loop, entry 6 gives the outro
                    // frame to continue from, so each entry must be a valid outro index.
                    var fromState = state == OutlineState.Loop ? intro.Count : 0;
                    state = OutlineState.Outro;
                    sprites = GetSprites();
                    i = frameSkipTable[fromState + i];
                }

                spriteRenderer.sprite = sprites[i++];
                yield return new WaitForSeconds(frameTime);
            }

            var restart = true;
            switch (state)
            {
                case OutlineState.Intro:
                    state = OutlineState.Loop;
                    break;
                case OutlineState.Loop:
                    if (enqueued != 0)
                    {
                        state = enqueued;
                        enqueued = OutlineState.None;
                    }

                    break;
                default:
                    if (enqueued != 0)
                    {
                        state = enqueued;
                        enqueued = OutlineState.None;
                    }
                    else
                    {
                        state = OutlineState.Intro;
                        // Clears restart and deactivates in one call.
                        gameObject.SetActive(restart = false);
                    }

                    break;
            }

            if (restart)
            {
                StartCoroutine(Go());
            }
        }

        private List<Sprite> GetSprites()
        {
            switch (state)
            {
                case OutlineState.Intro:
                    return intro;
                case OutlineState.Loop:
                    return loop;
                default:
                    return outro;
            }
        }

        public enum OutlineState
        {
            None = 0,
            Intro = 1,
            Loop = 2,
            Outro = 3,
        }
    }
}

/*
 * Plays a tutorial clip in a sliding panel and resolves when the viewer dismisses it. Play looks
 * up the clip and text for the type, and waits for the player to finish preparing. It then shows
 * an early frame paused until preDelay has passed since the call, slides the panel in over a scrim
 * and plays until the button is clicked. Finally it slides out, restores the layout and waits
 * postDelay. Init must run first, to set Instance and the default quad texture.
 */
using System;
using DG.Tweening;
using TMPro;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Mivitec
{
    public class TutorialVideo : MonoBehaviour {
        public TextMeshPro title;
        public TextMeshPro description;
        public ButtonPlus button;
        public VideoPlayer player;
        public GameObject root;
        public Transform mainGroup;
        public SpriteRenderer scrim;
        public MeshRenderer quad;
        public Texture2D defaultTexture;
        public TutorialData[] data;

        public static TutorialVideo Instance { get; private set; }
        
        public void Init() {
            Instance = this;
            var p = new MaterialPropertyBlock();
            quad.GetPropertyBlock(p);
            p.SetTexture("_MainTex", defaultTexture);
            quad.SetPropertyBlock(p);
        }

        public async UniTask Play(TutorialType type, int preDelay = 1000, int postDelay = 500) {
            var d = data[Utilities.FlagToIndex((int) type)];

            player.clip = d.clip;
            title.text = d.title;
            description.text = d.description;
            var time = Time.time;
            var tcs = new UniTaskCompletionSource();
            // Named local handlers let the same delegates be unsubscribed once preparation
            // resolves.
            void Success(VideoPlayer vp) {
                tcs.TrySetResult();
            }
            void ErrorReceived (VideoPlayer vp, string error) { 
                tcs.TrySetCanceled();
            }
            
            player.prepareCompleted += Success;
            player.errorReceived += ErrorReceived;
            player.Prepare();
            // An error cancels the completion source, and SuppressCancellationThrow turns that
            // into true. Play then returns silently without showing the panel.
            var failed = await tcs.Task.SuppressCancellationThrow();
            player.prepareCompleted -= Success;
            player.errorReceived -= ErrorReceived;

            if (failed) {
                return;
            }

            root.SetActive(true);
            player.Play();
            // The player runs for five frames and then pauses, leaving an early frame on screen
            // while the panel is still off to the side.
            await UniTask.DelayFrame(5, PlayerLoopTiming.Update);
            player.Pause();

            var elapsed = Time.time - time;
            // preDelay counts from the start of Play, including preparation. With 1000 ms and 0.3
            // s elapsed, it waits 700 ms; if more than a second has passed, it does not wait.
            var wait = preDelay - Mathf.RoundToInt(elapsed * 1000);
            if (wait > 0) {
                await UniTask.Delay(wait);
            }

            var startPosition = mainGroup.localPosition;
            Sound.Play_UI_swipe(mainGroup.gameObject);

            Sound.SetMenuOnScreen(true);
            await DOTween.Sequence()
                .Append(mainGroup.DOLocalMoveX(0f, 0.5f))
                .Join(scrim.DOFade(0.7f, 0.5f))
                .Async();
            player.Play();

            await button.OnClickAsync();
            Sound.Play_UI_swipe(mainGroup.gameObject);

            await DOTween.Sequence()
                .Append(mainGroup.DOLocalMoveX(-startPosition.x, 0.5f))
                .Join(scrim.DOFade(0f, 0.5f))
                .Async();

            root.SetActive(false);
            player.Stop();

            Sound.SetMenuOnScreen(false);
            mainGroup.localPosition = startPosition;
            scrim.SetAlpha(0);
            await UniTask.Delay(postDelay);
        }
    }

    /// <summary>
    /// Holds one tutorial entry, with its clip, title and description.
    /// </summary>
    [Serializable]
    public class TutorialData {
        public VideoClip clip;
        public string title;
        [TextArea]
        public string description;
    }
}

/*
 * Builds and runs the end-of-cycle scene. Load sets the audio location and loads the scene under a
 * splotch transition. It then awaits Init on the scene's instance before revealing, so the text
 * and illustration are in place before they are seen. GoAsync waits for a click, plays the
 * animation, waits for a second click and reports the cycle end. OnDestroy releases the
 * illustration asset that Init loaded.
 */
using System;
using System.Threading;
using DG.Tweening;
using TMPro;
using UniRx.Async;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Mivitec {
    public class CycleEndController : SceneController<CycleEndController> {
        public ButtonPlus continueButton;
        public TextMeshPro text;
        public SpriteRenderer[] renderers;
        private AssetReferenceIllustrationData dataReference;
        public DOTweenAnimation anim;
        
        public async UniTask Init() {
            Timeline.Instance.HideImmediate();
            text.text = SaveManager.Instance.Story.GetKnotText("outro");
            var save = SaveManager.Instance;
            // The save's Cycle indexes the master illustration data directly, so it must be a
            // valid index there.
            dataReference = ScriptableSingleton<MasterIllustrationData>.Instance.data[save.Cycle];
            var data = await dataReference.LoadAssetIfUnloadedAsync();
            // Layer i draws into renderers[i], so renderers needs at least as many entries as the
            // data has layers.
            for (int i = 0; i < data.layers.Length; i++) {
                var layerData = data.layers[i];
                var sprite = layerData.choices[0];
                // A single-choice layer uses that choice; with several, the named story function
                // returns the index to use.
                if (layerData.choices.Length > 1) {
                    var layerIndex = (int) save.Story.story.EvaluateFunction(layerData.functionName);
                    sprite = layerData.choices[layerIndex];
                    System.Diagnostics.Debug.Assert(sprite != null);
                    Debug.Log($"Choosing sprite {layerIndex} ({(sprite == null ? "null" : sprite.name)}) from {layerData.functionName}");
                }
                renderers[i].gameObject.SetActive(true);
                renderers[i].sprite = sprite;
            }

            // Only cycle 2 takes its Elias instrument from the story; GoAsync sets it back to -1
            // when the scene is done.
            if (save.Cycle == 2) {
                Sound.SetEliasInstrument((int)save.Story.story.EvaluateFunction("illustration_2_elias"));
            }
        }

        public async UniTask GoAsync(CancellationToken ct) {
            await continueButton.OnClickAsync(ct);
            await anim.PlayAsSequence().Async();

            await continueButton.OnClickAsync(ct);
            Analytics.EndCycle();
            if (SaveManager.Instance.Cycle == 2) {
                Sound.SetEliasInstrument(-1);
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            // Null if Init never ran, leaving nothing to release.
            if (dataReference != null) {
                dataReference.ReleaseAssetIfLoaded();
                dataReference = null;
            }
        }

        public static async UniTask Load() {
            Sound.SetLocationTripOver();
            await SceneMan.LoadIn("Cycle End", OverlayTransitionType.Splotch);
            await Instance.Init();
            await SceneMan.RevealScene(OverlayTransitionType.Splotch);
        }
    }
}

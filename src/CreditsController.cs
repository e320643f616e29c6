/*
 * Drives the credits scene. Load switches audio to the credits, fades the scene in with the menu
 * button hidden, then reveals it. Update shows a back button while the mouse keeps moving and
 * fades it out after a quiet spell. Finish stops that logic and leaves the button visible.
 */
using System;
using DG.Tweening;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

namespace Mivitec {
    public class CreditsController : SceneController<CreditsController> {
        public float mouseDistanceToButtonThreshold = 0.15f;
        public float moveMouseThreshold = 1f;
        public float backButtonShowDuration = 5f;

        public ButtonPlus backButton;
        public Camera mainCamera;

        private Vector3 prevMousePosition;
        private bool showingButton;
        private bool finished;
        private float hideAccum = 0f;

        public static async UniTask Load() {
            Sound.SetLocationCredits();
            await SceneMan.LoadIn("Credits", OverlayTransitionType.Fade);
            MenuButton.Instance.gameObject.SetActive(false);
            await SceneMan.RevealScene(OverlayTransitionType.Fade);
        }

        public void OpenURL(string url) {
            Application.OpenURL(url);
        }

        public void QuitToTitle() {
            SceneMan.LoadTitle().Forget();
        }

        private void Start() {
            // Positions are compared in viewport units, 0 to 1 across the screen, with z zeroed,
            // so the thresholds don't depend on resolution.
            prevMousePosition = mainCamera.ScreenToViewportPoint(Input.mousePosition).SetZ(0f);
        }

        private void Update() {
            if (finished) return;

            if (showingButton) hideAccum += Time.deltaTime;
            var mousePosition = mainCamera.ScreenToViewportPoint(Input.mousePosition).SetZ(0f);
            // Distance is measured from the last position that counted as movement, so slow motion
            // adds up across frames until it reaches moveMouseThreshold.
            if (Vector3.Distance(mousePosition, prevMousePosition) >= moveMouseThreshold) {
                prevMousePosition = mousePosition;
                if (!showingButton) {
                    showingButton = true;
                    // Any running fade on the button is stopped first, so an unfinished fade-out
                    // can't fight the fade-in.
                    backButton.alphaGroup.DOKill(false);
                    backButton.FadeIn(0.2f);
                }
                hideAccum = 0f;
            } else if (showingButton && hideAccum >= backButtonShowDuration) {
                hideAccum = 0f;
                showingButton = false;
                
                var buttonPos = mainCamera.WorldToViewportPoint(backButton.transform.position).SetZ(0f);
                // When the mouse is within mouseDistanceToButtonThreshold of the button, the
                // button stays visible even though showingButton is now false.
                if (Vector3.Distance(mousePosition, buttonPos) > mouseDistanceToButtonThreshold) {
                    backButton.FadeOut(0.2f);
                }
            }
        }

        public void Finish() {
            finished = true;
            showingButton = false;
            backButton.alphaGroup.DOKill(false);
            // Fades in only when the button isn't already fully shown.
            if (backButton.alphaGroup.Alpha < 1f) backButton.FadeIn(0.2f);
        }
    }
}

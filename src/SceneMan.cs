/*
 * Static helper for scene changes behind a shared overlay transition. Init must supply the overlay
 * first. UnrevealScene shows the overlay and fades it in, LoadScene swaps the scene, and
 * RevealScene fades it out and hides it. LoadIn and LoadTitle chain these steps in that order, so
 * the scene swap happens while the overlay covers the screen.
 */
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Mivitec
{
    public static class SceneMan
    {
        public static UnityEvent onWillLoadScene = new UnityEvent();
        public static OverlayTransition overlay;

        public static void Init(OverlayTransition overlay)
        {
            SceneMan.overlay = overlay;
        }

        public static async UniTask UnrevealScene(
            OverlayTransitionType outType = OverlayTransitionType.Splotch)
        {
            overlay.gameObject.SetActive(true);
            await overlay.FadeIn(outType).Async();
        }

        public static async UniTask LoadScene(string name)
        {
            onWillLoadScene?.Invoke();
            // Listeners are removed after each notification, so a subscriber hears only the next
            // scene load.
            onWillLoadScene.RemoveAllListeners();
            await SceneManager.LoadSceneAsync(name);
        }

        public static async UniTask LoadIn(string name,
            OverlayTransitionType outType = OverlayTransitionType.Splotch)
        {
            await UnrevealScene(outType);
            await LoadScene(name);
        }

        public static async UniTask RevealScene(OverlayTransitionType type =
            OverlayTransitionType.Splotch)
        {
            await overlay.FadeOut(type).Async();
            overlay.gameObject.SetActive(false);
        }

        public static async UniTaskVoid LoadTitle()
        {
            Sound.SetLocationTitle();
            await LoadIn("Title");
            // Runs after the Title scene has loaded and before the overlay is removed.
            TitleController.Instance.GoFast();
            await RevealScene();
        }

        public static async UniTaskVoid LoadCredits()
        {
            await CreditsController.Load();
        }
    }
}

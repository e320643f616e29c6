/*
 * Fades the popup in from transparent, waits for one click of the continue button, then fades it
 * out; the returned task finishes only after the fade-out.
 */
using System.Threading;
using DG.Tweening;
using TMPro;
using UniRx.Async;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// The secret ending: an illustration and its text, shown until the player continues.
    /// </summary>
    public class EndingPopup : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        public TextMeshPro text;
        public AlphaGroup alphaGroup;
        public ButtonPlus continueButton;
        public float fadeDuration = 1f;

        public async UniTask Go(CancellationToken ct)
        {
            gameObject.SetActive(true);
            // The button stays disabled during each fade, so a click is only taken once the popup
            // is fully shown.
            continueButton.interactable = false;
            alphaGroup.Alpha = 0;
            await alphaGroup.DOFade(1, fadeDuration).Async();
            continueButton.interactable = true;
            await continueButton.OnClickAsync(ct);
            continueButton.interactable = false;
            await alphaGroup.DOFade(0, fadeDuration).Async();
        }
    }
}

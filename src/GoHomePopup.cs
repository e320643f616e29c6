/*
 * Shows a singleton confirmation popup and reports whether the player confirmed; Init must
 * register the instance before Instance is used.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UniRx.Async;

namespace Mivitec
{
    public class GoHomePopup : MonoBehaviour
    {
        public Button continueButton;
        public Button cancelButton;
        public TextMeshPro body;
        public SpriteRenderer scrim;
        public Transform mainParent;
        public Transform icon;

        public float strength = 0.2f;
        public int vibrato = 22;

        public static GoHomePopup Instance { get; private set; }

        public static void Init(GoHomePopup instance)
        {
            Instance = instance;
        }

        public async UniTask<bool> GetConfirmationAsync(string text, bool showCancel = true)
        {
            body.text = text;

            gameObject.SetActive(true);
            cancelButton.gameObject.SetActive(showCancel);
            // With cancel hidden the continue button is centred at x 0, otherwise it sits at x 2.4
            // beside cancel.
            continueButton.gameObject.transform.SetLocalX(showCancel ? 2.4f : 0.0f);
            scrim.SetAlpha(0);
            mainParent.SetLocalY(17);
            icon.localScale = new Vector3(2, 2, 1);
            icon.gameObject.SetActive(false);
            continueButton.interactable = false;
            cancelButton.interactable = false;

            Sound.Play_UI_popup(gameObject);

            // The scrim fades to 0.75 in 0.1 seconds while the panel drops from local y 17 to 0,
            // the icon appears at 0.333 seconds, and the panel shakes from 0.667 seconds for 0.25
            // seconds; both buttons stay non-interactable until it ends.
            await DOTween.Sequence()
                .Append(scrim.DOFade(0.75f, 0.1f))
                .Join(mainParent.DOLocalMoveY(0, 0.417f).SetEase(Ease.OutExpo))
                .InsertCallback(0.333f, () => { icon.gameObject.SetActive(true); })
                .Join(icon.DOScale(1, 0.3f).SetEase(Ease.InExpo))
                .Insert(0.667f, mainParent.DOShakePosition(0.25f, strength, vibrato, 90, false, true))
                .Async();

            continueButton.interactable = true;
            cancelButton.interactable = true;
            // WhenAny gives the index of the first task to finish, so 0 means continue and 1
            // cancel; the popup slides back up before returning.
            int success = await UniTask.WhenAny(
                continueButton.OnClickAsync(),
                cancelButton.OnClickAsync()
            );
            continueButton.interactable = false;
            cancelButton.interactable = false;

            await DOTween.Sequence()
                .Append(scrim.DOFade(0, 0.417f))
                .Join(mainParent.DOLocalMoveY(17, 0.417f).SetEase(Ease.OutExpo))
                .Async();
            gameObject.SetActive(false);

            return success == 0;
        }
    }
}

/*
 * Popup that slides down from local y 14, types each bark line with the writer and waits for a
 * continue click. For a line with a dropdown, it adds the unlocked item to the Ink story, records
 * the unlock in SaveManager before showing the dropdown, and removes the dropdown after the click.
 * The text is cleared between lines but left in place after the last one, and then the popup
 * slides back up and deactivates.
 */
using UniRx.Async;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using Ink;
using UnityEngine.UI;

namespace Mivitec
{
    public class SellPopup : MonoBehaviour
    {
        public SpriteRenderer sprite;
        public TextMeshPro text;
        public Button continueButton;
        public Writer writer;
        public GameObject continueSquiggle;
        public BarkDropdown dropdown;

        public async UniTask Show(Sprite sprite, List<BarkLine> text)
        {
            gameObject.SetActive(true);
            this.sprite.sprite = sprite;
            this.text.text = "";

            transform.localPosition = transform.localPosition.SetY(14);
            await transform.DOLocalMoveY(0, 0.3f).SetEase(Ease.OutBack).Async();

            this.text.alpha = 0;

            for (var i = 0; i < text.Count; i++)
            {
                var line = text[i];

                await writer.WriteSimple(line.text);

                if (line.HasDropdown)
                {
                    var story = SaveManager.Instance.story;
                    story.AddListItem(line.unlockSource, line.unlockId);
                    SaveManager.Instance.Unlock(line);

                    await dropdown.Drop(line.dropdownText, line.sticker).Async();
                }

                continueSquiggle.SetActive(true);
                await continueButton.OnClickAsync();
                continueSquiggle.SetActive(false);

                if (line.HasDropdown)
                {
                    await dropdown.Undrop().Async();
                }

                // The last line stays written while the popup slides away.
                if (i < text.Count - 1)
                {
                    await writer.UnwriteSimple();
                }
            }

            await transform.DOLocalMoveY(14, 0.3f).SetEase(Ease.InBack).Async();
            gameObject.SetActive(false);
        }
    }
}

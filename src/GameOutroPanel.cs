/*
 * Runs the end-of-game panel: Init fills the texts and lays out the result timeline,
 * DoAnimationAsync reveals the earned item and stickers and then pops in the continue button, and
 * WaitForFlyIconsAsync sends what was revealed toward the menu button. Each sprite revealed in
 * DoAnimationAsync is added to the static flyers list that WaitForFlyIconsAsync reads, so the
 * flight has nothing to move until DoAnimationAsync has run. Because the list is static, every
 * panel instance shares it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UniRx.Async;
using System.Threading;

namespace Mivitec
{
    public class GameOutroPanel : MonoBehaviour
    {
        [Header("References")]
        public TextMeshPro title;
        public TextMeshPro body;
        public TextMeshPro consequence;

        public BoundingBoxFitter fitter;
        public ButtonPlus continueButton;
        public BoxTimeline boxTimeline;

        public GameObject itemGroup;
        public GameObject stickerGroup;
        public TooltipSprite itemSprite;
        public TooltipSprite locationSticker;
        public TooltipSprite roadSticker;
        public TooltipSprite dateSticker;
        public SpriteRenderer calendarIcon;
        public SpriteAlphaGroup dateStickerGroup;
        public SpriteRenderer consequenceBacking;

        public DOTweenAnimation itemAnimation;
        public DOTweenAnimation stickerAnimation;
        public Transform itemCenter;

        public float flyAnimationDuration = 1.0f;
        public float flyAnimationStagger = 0.1f;

        // caching
        static List<TooltipSprite> flyers = new List<TooltipSprite>(4);

        /// <summary>
        /// True while the shared list still holds what the latest DoAnimationAsync revealed, until
        /// a panel's OnDestroy clears it.
        /// </summary>
        public bool HasFlyers { get { return flyers.Count > 0; } }

        void Start()
        {
            continueButton.gameObject.SetActive(false);
        }

        public void Init(int checkCount, int strikeCount, string titleText, string bodyText, string metaText, List<bool> results)
        {
            title.text = titleText;
            body.text = bodyText;
            boxTimeline.LayoutOutro(results, checkCount, strikeCount);

            itemGroup.SetActive(false);
            stickerGroup.SetActive(false);
            itemSprite.gameObject.SetActive(false);
            locationSticker.gameObject.SetActive(false);
            roadSticker.gameObject.SetActive(false);
            dateSticker.gameObject.SetActive(false);

            // Without meta text the body moves to local y -1.8 and its rect height becomes 3.8,
            // taking the consequence area, whose backing is hidden and whose text is left as it
            // was.
            if (string.IsNullOrEmpty(metaText))
            {
                // move body up
                body.transform.localPosition = body.transform.localPosition.SetY(-1.8f);
                body.rectTransform.sizeDelta = body.rectTransform.sizeDelta.SetY(3.8f);
                consequenceBacking.gameObject.SetActive(false);
            }
            else
            {
                consequence.text = metaText;
            }
        }

        public async UniTask DoAnimationAsync(IconText item, IconText location, IconText road, string dateText, Color dateColor)
        {
            // Cleared first so earlier flyers are not flown again; the order of adding here (item,
            // location, road, date) is the order their staggered flights start in.
            flyers.Clear();
            if (item.HasText)
            {
                itemGroup.SetActive(true);
                itemSprite.gameObject.SetActive(true);

                // disable the collider as soon as possible to avoid double click
                itemSprite.boxCollider.enabled = false;

                // assign and fit to bounding box
                itemSprite.Set(item);
                fitter.Fit();

                // move item to the center
                var offset = fitter.spriteRenderer.bounds.center;
                // Moving by target minus the bounds centre puts the sprite's visual centre on
                // itemCenter: bounds centre (1, 2) and target (0, 0) move the fitter by (-1, -2).
                var target = itemCenter.transform.position;
                fitter.transform.Translate(target - offset);

                itemSprite.boxCollider.enabled = true;

                // fly item into center
                await itemAnimation.PlayAsSequence().Async();

                // set actual bounding box
                itemSprite.SetCollider();

                // stash it
                flyers.Add(itemSprite);
            }

            // All stickers share one reveal animation, played once after every present sticker is
            // set; with none, the group stays hidden and the quest text is not updated.
            var hasStickers = false;
            if (location.HasText)
            {
                hasStickers = true;
                locationSticker.gameObject.SetActive(true);
                locationSticker.Set(location);
                flyers.Add(locationSticker);
            }

            if (road.HasText)
            {
                hasStickers = true;
                roadSticker.gameObject.SetActive(true);
                roadSticker.Set(road);
                flyers.Add(roadSticker);
            }

            if (!string.IsNullOrEmpty(dateText))
            {
                hasStickers = true;
                dateSticker.gameObject.SetActive(true);
                dateSticker.sprite.color = dateColor;
                dateSticker.tooltip.text = dateText;
                calendarIcon.color = dateColor.GetBWForegroundFromBGLuminance(0.1f);
                flyers.Add(dateSticker);
            }

            if (hasStickers)
            {
                stickerGroup.SetActive(true);
                await stickerAnimation.PlayAsSequence().Async();
                Timeline.Instance.UpdateMainQuestText();
            }

            // show continue button
            continueButton.gameObject.SetActive(true);
            // The button grows from 0.3 scale to full size in 0.2 seconds, and only then is the
            // menu button made interactable.
            continueButton.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
            await continueButton.transform.DOScale(Vector3.one, 0.2f).Async();
            MenuButton.Instance.button.interactable = true;
        }

        public async UniTask WaitForClickAsync(CancellationToken ct)
        {
            await continueButton.OnClickAsync(ct);
            continueButton.interactable = false;
        }

        public async UniTask WaitForFlyIconsAsync(CancellationToken ct)
        {
            // Flyer i starts its move at i times flyAnimationStagger, so with the defaults three
            // flyers start at 0, 0.1 and 0.2 seconds and the sequence ends at 1.2 seconds; the
            // sound plays at the start.
            var sequence = DOTween.Sequence();

            // sounds
            TweenCallback playSounds = () =>
            {
                Sound.Play_UI_reward_fly(gameObject);
            };
            sequence.AppendCallback(playSounds);

            for(var i=0; i<flyers.Count; ++i)
            {
                var f = flyers[i];
                f.boxCollider.enabled = false;
                f.SetLayerRecursively(MenuButton.Instance.gameObject.layer);

                // move to target
                var target = MenuButton.Instance.transform.position;
                // The item is shrunk to 0.3 scale in flight, so its target drops by half that
                // shrunken height: a sprite 2 units tall ends 0.3 units below the button.
                if (f == itemSprite) target.y -= itemSprite.sprite.bounds.size.y * 0.3f * 0.5f;
                sequence.Insert(i * flyAnimationStagger, f.transform.DOMove(target, flyAnimationDuration));

                // dim
                if (f == dateSticker) sequence.Join(dateStickerGroup.DOFade(0, flyAnimationDuration));
                else sequence.Join(f.sprite.DOFade(0, flyAnimationDuration));

                // shrink
                if (f == itemSprite) sequence.Join(f.transform.DOScale(Vector3.one * 0.3f, flyAnimationDuration));
            }

            // play the animation
            await sequence.Async();
        }

        void OnDestroy()
        {
            // Clearing the static list keeps destroyed sprites from being flown or counted by a
            // later panel.
            flyers.Clear();
        }
    }
}

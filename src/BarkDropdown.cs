/*
 * Slides a bark label, with its text and sticker, down into view and back up, using DOTween local
 * Y moves.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using AK.Wwise;


namespace Mivitec
{
    public class BarkDropdown : MonoBehaviour
    {
        public TextMeshPro text;
        public SpriteRenderer sticker;

        public float yDown = -4;
        public float yUp = 0;
        public float dropDuration = 0.3f;
        public BoundingBoxFitter fitter;

        public AnimationCurve downCurve;
        public AnimationCurve upCurve;
        
        public AK.Wwise.Event dropEvent;

        public Tweener Drop(string text, Sprite sticker)
        {
            dropEvent.Post(this.gameObject);
            this.text.text = text;
            this.sticker.sprite = sticker;
            // The fitter runs after the new sticker is assigned, so the scale matches that sprite.
            fitter.Fit();
            // The tweener is returned so callers can wait on or chain the drop.
            return transform.DOLocalMoveY(yDown, dropDuration).SetEase(downCurve);
        }

        public Tweener Undrop()
        {
            return transform.DOLocalMoveY(yUp, dropDuration).SetEase(upCurve);
        }
    }
}

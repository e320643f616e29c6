/*
 * Shows an icon with hover text: Set copies icon and text into the sprite and trigger, then fits
 * the box collider to the new sprite.
 */
using UnityEngine;

namespace Mivitec
{
    public class TooltipSprite : MonoBehaviour {
        public SpriteRenderer sprite;
        public BoxCollider2D boxCollider;
        public TooltipTrigger tooltip;

        public void Set(IconText iconText) {
            sprite.sprite = iconText.icon;
            tooltip.text = iconText.text;
            SetCollider();
        }

        public void SetCollider() {
            // Offsetting to the bounds centre keeps the collider on the sprite even when its pivot
            // is not centred.
            boxCollider.offset = sprite.sprite.bounds.center;
            boxCollider.size = sprite.sprite.bounds.size;
        }
    }
}

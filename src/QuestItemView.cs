/*
 * Shows a quest item. Init copies the sprite, tooltip and sound from the asset and fits the click
 * collider to the sprite bounds. Center re-fits the collider with optional offset and padding, and
 * PlaySFX posts the stored event, so Init must run first.
 */
using UnityEngine;

namespace Mivitec {
    public class QuestItemView : MonoBehaviour {
        public Transform spriteParent;
        public SpriteRenderer spriteRenderer;
        public TooltipTrigger tooltipTrigger;
        public BoxCollider2D boxCollider;
        AK.Wwise.Event sfx;

        public void Init(QuestItem itemData) {
            spriteRenderer.sprite = itemData.sprite;
            tooltipTrigger.text = itemData.tooltip;
            sfx = itemData.sfx;
            boxCollider.offset = spriteRenderer.sprite.bounds.center;
            boxCollider.size = spriteRenderer.sprite.bounds.size;
        }

        public void Center(Vector2 offset, Vector2 padding) {
            var s = spriteRenderer.sprite;
            var extents = s.bounds.extents.y;
            // Raises the parent by half the sprite height and lowers the sprite by the same
            // amount; with an extent of 0.5, the parent goes to 0.5 and the renderer to -0.5.
            spriteParent.SetLocalY(extents);
            spriteRenderer.transform.SetLocalY(-extents);
            // Offset and padding are added to the sprite bounds, so zero values give the same
            // collider as Init.
            boxCollider.offset = s.bounds.center + (Vector3)offset;
            boxCollider.size = s.bounds.size + (Vector3)padding;
        }

        public void Center() {
            Center(Vector2.zero, Vector2.zero);
        }

        public void PlaySFX() {
            sfx.Post(gameObject);
        }
    }
}

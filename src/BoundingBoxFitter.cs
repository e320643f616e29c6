/*
 * Scales a sprite uniformly so it fits inside a target size, optionally recentres it, and draws
 * that target box as an editor gizmo.
 */
using UnityEngine;


namespace Mivitec
{
    public class BoundingBoxFitter : MonoBehaviour
    {
        public bool scaleFromCenter = true;
        public SpriteRenderer spriteRenderer;
        public Vector2 size;

        public void Fit()
        {
            var spr = spriteRenderer.sprite;
            // Without a sprite, nothing is changed.
            if (spr == null)
                return;
            
            var bounds = spr.bounds;
            var b = bounds.size;
            float x = size.x / b.x;
            float y = size.y / b.y;
            var t = spriteRenderer.transform;
            // The smaller ratio keeps both sides inside size. With size (4, 2) and sprite bounds
            // (2, 2), the ratios are 2 and 1, so the scale is 1.
            t.localScale = Vector2.one * (x < y ? x : y);
            
            if (scaleFromCenter)
                t.localPosition = -bounds.center * t.localScale.x;
        }
        
        private void OnDrawGizmos()
        {
            if (spriteRenderer == null || spriteRenderer.sprite == null)
                return;
            var color = Gizmos.color;
            var matrix = Gizmos.matrix;
            Gizmos.color = Color.black;
            Vector2 pivot = spriteRenderer.sprite.pivot;
            pivot.x /= spriteRenderer.sprite.texture.width;
            pivot.y /= spriteRenderer.sprite.texture.height;
            pivot -= Vector2.one * .5f;
            pivot = -Vector2.Scale(size - (Vector2)spriteRenderer.sprite.bounds.size * (Vector2) transform.lossyScale, pivot);
            Gizmos.matrix = Matrix4x4.TRS(spriteRenderer.bounds.center, transform.rotation, Vector3.one);
            Gizmos.DrawWireCube(pivot, size);
            // The gizmo colour and matrix are restored so later gizmo drawing is unaffected.
            Gizmos.color = color;
            Gizmos.matrix = matrix;
        }
    }
}

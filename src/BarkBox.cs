/*
 * Holds a bark box's button, sprite renderer, outline highlight and collider references, and has
 * no behaviour.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Mivitec
{
    public class BarkBox : MonoBehaviour
    {
        public ButtonPlus button;
        public SpriteRenderer spriteRenderer;
        public OutlineAnimation highlight;
        public CircleCollider2D circleCollider;
    }
}

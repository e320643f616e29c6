/*
 * Scrolls two sprites rightward as an endless strip, placing sr0 one sprite width left of sr1 each
 * frame.
 */
using UnityEngine;

namespace Mivitec
{
    public class BackgroundScroller : MonoBehaviour
    {
        public SpriteRenderer sr0;
        public SpriteRenderer sr1;
        public float speed = 1f;

        void Update()
        {
            sr1.transform.Translate(Vector3.right * speed * Time.deltaTime, Space.World);
            sr0.transform.localPosition = sr1.transform.localPosition + Vector3.left * sr0.bounds.size.x;

            // Once sr1 has moved a full width right, it jumps behind sr0, and the swap makes the
            // trailing sprite lead.
            if (sr1.transform.localPosition.x >= sr1.bounds.size.x)
            {
                sr1.transform.localPosition = sr0.transform.localPosition + Vector3.left * sr1.bounds.size.x;
                (sr0, sr1) = (sr1, sr0);
            }
        }
    }
}

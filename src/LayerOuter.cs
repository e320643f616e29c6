/*
 * Stacks the children vertically, putting child i at x 0 and y i times dy, so with dy 0.5 the
 * third child sits at 1.
 */
using UnityEngine;

namespace Mivitec
{
    public class LayerOuter
        : MonoBehaviour
    {
        public float dy;
        
        private void Layout()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                child.transform.localPosition = child.transform
                    .localPosition.SetX(0).SetY(i * dy);
            }
        }
    }
}

/*
 * Turns on two lights after their own delays in seconds, using delayed calls that ignore time
 * scale and skip any light left unassigned. Both calls target this component, so OnDestroy kills
 * any still pending.
 */
using DG.Tweening;
using UnityEngine;

namespace Mivitec
{
    public class BukamBoroCataclysm : MonoBehaviour
    {
        public GameObject leftLight;
        public int leftLightDelay = 0;

        public GameObject bigLight;
        public int bigLightDelay = 0;

        // Start is called before the first frame update
        void Start()
        {
            DOVirtual.DelayedCall(leftLightDelay, () =>
            {
                if (leftLight != null)
                    leftLight.SetActive(true);
            }, true).SetTarget(this);

            DOVirtual.DelayedCall(bigLightDelay, () =>
            {
                if (bigLight != null)
                    bigLight.SetActive(true);
            }, true).SetTarget(this);
        }

        private void OnDestroy()
        {
            DOTween.Kill(this);
        }
    }
}

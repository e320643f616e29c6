/*
 * Destroys its own GameObject as soon as it wakes.
 */
using UnityEngine;

namespace Mivitec
{
    public class Placeholder : MonoBehaviour
    {
        private void Awake()
        {
            Destroy(gameObject);
        }
    }
}

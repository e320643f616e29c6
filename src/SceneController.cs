/*
 * Base MonoBehaviour that exposes each subclass's last awakened instance as static Instance,
 * cleared on destroy.
 */
using UnityEngine;

namespace Mivitec
{
    public abstract class SceneController<T> : MonoBehaviour where T : SceneController<T>
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = this as T;
        }

        protected virtual void OnDestroy()
        {
            Instance = null;
        }
    }
}

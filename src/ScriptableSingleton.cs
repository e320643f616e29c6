/*
 * ScriptableObject base; an external Init call makes the asset its concrete type's static
 * Instance.
 */
using UnityEngine;

namespace Mivitec
{
    public abstract class ScriptableSingleton : ScriptableObject
    {
        public abstract void Init();
    }

    public abstract class ScriptableSingleton<T> : ScriptableSingleton
        where T : ScriptableSingleton<T>
    {
        public static T Instance => instance;
        private static T instance;

        public override void Init()
        {
            instance = this as T;
        }
    }
}

// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners (not copied by Instantiate).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Holds only listeners added with AddListener; this stub has no persistent, Inspector-set
        /// listeners, which Unity's UnityEvent also invokes.
        /// </summary>
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();
        internal List<Delegate> Listeners => listeners ?? (listeners = new List<Delegate>());
        public void RemoveAllListeners() => Listeners.Clear();
        public int GetListenerCount() => Listeners.Count;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Listeners.Add(call);
        public void RemoveListener(UnityAction call) => Listeners.Remove(call);
        public void Invoke() { foreach (UnityAction a in Listeners.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Listeners.ToArray()) a(arg0); }
    }
}

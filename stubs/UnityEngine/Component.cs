// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the script messages (found by
// reflection through the base-class chain, whatever their access) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal List<(object, FieldInfo, Object)> m_Placeholders;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => m_GameObject.GetComponentsInChildren(includeInactive, result);

        internal void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is MonoBehaviour mb) {
                mb.Deactivate();
                if (mb.m_Awoken) mb.Call("OnDestroy");
                mb.StopAllCoroutines();
            }
            m_Destroyed = true;
            m_GameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.activeInHierarchy) {
                    if (value) mb.Activate(); else mb.Deactivate();
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Started, m_Live;
        [NonSerialized] readonly List<Coroutine> coroutines = new List<Coroutine>();

        static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        static int startDepth;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Awake the first time, then OnEnable if enabled (the object is active in the hierarchy).</summary>
        internal void Activate()
        {
            if (!m_Awoken) {
                m_Awoken = true;
                all.Add(this);
                Placeholders.DropReplaced(this);
                Call("Awake");
            }
            if (enabled && !m_Live && !m_Destroyed && m_GameObject.activeInHierarchy) {
                m_Live = true;
                Call("OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (m_Live) {
                m_Live = false;
                Call("OnDisable");
            }
            if (!m_GameObject.activeInHierarchy || m_Destroyed) StopAllCoroutines();
        }

        /// <summary>Calls a script message if the script declares it (a coroutine message is started).</summary>
        internal void Call(string message)
        {
            var key = (GetType(), message);
            MethodInfo m;
            lock (messages) {
                if (!messages.TryGetValue(key, out m)) {
                    for (var t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                        m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                            null, Type.EmptyTypes, null);
                    messages[key] = m;
                }
            }
            if (m == null) return;
            try {
                // Any message that returns IEnumerator is started as a coroutine here, so a
                // coroutine Awake or Update runs too; Unity accepts a coroutine only for Start and
                // certain event messages, not Awake or Update.
                if (m.Invoke(this, null) is IEnumerator e) StartCoroutine(e);
            } catch (TargetInvocationException ex) {
                Debug.LogException(ex.InnerException);
            }
        }

        /// <summary>Start for scripts that have not started, then Update (the frame loop's Update phase).</summary>
        internal static void RunUpdate()
        {
            var snapshot = all.ToArray();
            foreach (var b in snapshot)
                if (b.m_Live && !b.m_Started && !b.m_Destroyed) {
                    b.m_Started = true;
                    b.Call("Start");
                }
            foreach (var b in snapshot)
                if (b.m_Live && b.m_Started && !b.m_Destroyed) b.Call("Update");
            all.RemoveAll(b => b.m_Destroyed);
        }

        internal static void RunLateUpdate()
        {
            foreach (var b in all.ToArray())
                if (b.m_Live && b.m_Started && !b.m_Destroyed) b.Call("LateUpdate");
        }

        internal static void RunCoroutines()
        {
            foreach (var b in all.ToArray())
                foreach (var c in b.coroutines.ToArray()) c.Step();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!m_GameObject.activeInHierarchy) {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            if (!m_Awoken) { m_Awoken = true; all.Add(this); }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            // Runs to its first yield now, as in Unity, unless coroutines keep starting coroutines
            // synchronously (e.g. a loop over an empty list): past 8 levels it starts next frame.
            if (startDepth < 8) {
                startDepth++;
                try { c.Step(); } finally { startDepth--; }
            }
            return c;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopCoroutine(IEnumerator routine) => coroutines.Find(c => c.routine == routine)?.Stop();
        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }
        internal void Remove(Coroutine c) => coroutines.Remove(c);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running coroutine: resumes once per frame after Update, when what it yielded is done.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        object waitingOn;
        float resumeAt;
        int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Stop()
        {
            done = true;
            owner.Remove(this);
        }

        internal void Step()
        {
            if (done || lastFrame == Time.frameCount) return;
            // WaitForEndOfFrame and other unlisted yields just resume in the next frame's
            // coroutine phase here; Unity resumes WaitForEndOfFrame at the end of the same frame,
            // after rendering.
            switch (waitingOn) {
                case WaitForSeconds _ when Time.time < resumeAt: return;
                case Coroutine c when !c.done: return;
                case AsyncOperation op when !op.isDone: return;
            }
            lastFrame = Time.frameCount;
            bool more;
            try {
                more = routine.MoveNext();
            } catch (Exception e) {
                Debug.LogException(e);
                more = false;
            }
            if (!more) { Stop(); return; }
            waitingOn = routine.Current;
            if (waitingOn is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            else if (waitingOn is IEnumerator e) waitingOn = owner.StartCoroutine(e);
        }
    }
}

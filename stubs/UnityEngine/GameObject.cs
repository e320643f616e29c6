// Stand-in for UnityEngine.GameObject: components, active state with the Awake/OnEnable/OnDisable
// messages it triggers, and a registry of live root objects for the scene loader.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        Transform m_Transform;
        internal bool m_Active = true;
        static readonly List<GameObject> live = new List<GameObject>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            var t = Array.Exists(components, c => c == typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            this.components.Add(m_Transform = t);
            live.Add(this);
            foreach (var c in components)
                if (c != typeof(RectTransform) && c != typeof(Transform)) AddComponent(c);
        }

        /// <summary>Kept across scene loads (set by DontDestroyOnLoad on root objects).</summary>
        public bool dontDestroyOnLoad { get; set; }

        /// <summary>A prefab asset: in no scene, never active in the hierarchy; Instantiate gives a live copy.</summary>
        public bool isPrefab { get; set; }

        /// <summary>Live root objects of the loaded scenes (prefab assets excluded), in creation order.</summary>
        public static List<GameObject> AllRoots => live.Where(g => g.m_Transform.m_Parent == null && !g.isPrefab).ToList();

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here, unlike Unity, which reports an error for a layer outside 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// An undefined tag is accepted here, unlike Unity, whose tag setter throws for a tag not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_Active;
        public bool activeInHierarchy =>
            m_Active && !m_Destroyed && (m_Transform.m_Parent == null ? !isPrefab : m_Transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            bool now = activeInHierarchy;
            if (now && !was) Activate();
            else if (was && !now) Deactivate();
        }

        /// <summary>Awake (first time) and OnEnable for this object's behaviours, then its active children's.</summary>
        internal void Activate()
        {
            foreach (var c in components.ToArray()) {
                if (!activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.m_Destroyed) mb.Activate();
            }
            foreach (var t in m_Transform.m_Children.ToArray())
                if (t.gameObject.m_Active && activeInHierarchy) t.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) mb.Deactivate();
            foreach (var t in m_Transform.m_Children.ToArray())
                if (t.gameObject.m_Active) t.gameObject.Deactivate();
        }

        internal void ReplaceTransform(Transform t)
        {
            var old = m_Transform;
            t.m_GameObject = this;
            t.CopyFrom(old);
            components[components.IndexOf(old)] = t;
            m_Transform = t;
            old.m_Destroyed = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the component (and those it requires), fills blank placeholders for its serialized
        /// references, then runs Awake/OnEnable if the object is active.</summary>
        public Component AddComponent(Type type)
        {
            var c = AddComponentRaw(type);
            Placeholders.Fill(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Activate();
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_Transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(includeInactive, results);
        }

        void Collect<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
                if (c is T t && !c.m_Destroyed) results.Add(t);
            foreach (var child in m_Transform.m_Children) child.gameObject.Collect(includeInactive, results);
        }

        /// <summary>Destruction proper: OnDisable, then OnDestroy, for this object and its children.</summary>
        internal void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) Deactivate();
            m_Transform.SetParentRaw(null);
            DestroyTree();
        }

        void DestroyTree()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) {
                    if (mb.m_Awoken) mb.Call("OnDestroy");
                    mb.StopAllCoroutines();
                }
            foreach (var t in m_Transform.m_Children.ToArray()) t.gameObject.DestroyTree();
            foreach (var c in components) c.m_Destroyed = true;
            m_Destroyed = true;
            live.Remove(this);
        }
    }
}

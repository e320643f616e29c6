// Stand-in for UnityEngine.Object: names, "fake null" after Destroy, Instantiate, Destroy (at the end of
// the frame) and DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int lastId;
        [NonSerialized] int m_InstanceID = ++lastId;
        [NonSerialized] internal string m_Name = "";
        [NonSerialized] internal bool m_Destroyed;
        static readonly List<Object> pendingDestroy = new List<Object>();

        public string name
        {
            get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
            set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && m_Destroyed;
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>Marks the object's root as kept across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // For a child object this marks its root. Unity only applies DontDestroyOnLoad to root
            // objects and warns for a child.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            pendingDestroy.Remove(obj);
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c && !(c is Transform)) c.DestroyNow();
            else obj.m_Destroyed = true;
        }

        /// <summary>Runs the Destroy calls made so far (the frame loop calls this at the end of each frame).</summary>
        public static void ProcessPendingDestroys()
        {
            while (pendingDestroy.Count > 0) {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyImmediate(o);
            }
        }

        internal virtual Object CloneAsset()
        {
            var c = (Object)MemberwiseClone();
            c.m_InstanceID = ++lastId;
            c.m_Destroyed = false;
            return c;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t)
        {
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            so.name = t.Name;
            return so;
        }

        internal override Object CloneAsset()
        {
            var c = CreateInstance(GetType());
            SerializationRules.CopyFields(this, c, null);
            return c;
        }
    }
}

// Stand-in for UnityEngine.Object.Instantiate (deep copy of an object with its children and components,
// references inside the copy re-pointed at the copy) and for the blank placeholders that stand in for
// serialized references a scene or prefab would fill.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Clone(original, parent, worldPositionStays);

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(go, map);
            foreach (var pair in map)
                if (pair.Key is Component c) SerializationRules.CopyFields(c, pair.Value, map);
            root.name = go.name + "(Clone)";
            var t = root.transform;
            if (parent != null) t.SetParentRaw(parent);
            if (parent == null || worldPositionStays) {
                t.position = go.transform.position;
                t.rotation = go.transform.rotation;
                t.localScale = go.transform.lossyScale;
                if (parent != null) t.localScale = new Vector3(t.localScale.x / parent.lossyScale.x,
                    t.localScale.y / parent.lossyScale.y, t.localScale.z / parent.lossyScale.z);
            }
            if (root.activeInHierarchy) root.Activate();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            g.m_Active = src.m_Active;
            g.layer = src.layer;
            g.tag = src.tag;
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var c in src.components)
                if (!(c is Transform) && !c.m_Destroyed) {
                    var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.m_GameObject = g;
                    g.components.Add(cc);
                    map[c] = cc;
                }
            foreach (var child in src.transform.m_Children)
                CloneTree(child.gameObject, map).transform.SetParentRaw(g.transform);
            return g;
        }
    }

    /// <summary>Blank stand-ins for references nothing assigned. Each null serialized field declared in game
    /// code gets: a new child object holding a component of the field's type (GameObject: a new child; a
    /// field named *prefab*: a prefab asset outside the scene), a blank Sprite/Material/Texture/Mesh/...,
    /// the ScriptableObject of the type's name from Resources, a new [Serializable] class, an empty list,
    /// array or string. Placeholder components are filled in turn, at most MaxDepth levels deep and never
    /// with a type already being filled further up, so this always ends. A scene placeholder whose field
    /// was assigned something else before the component's first Awake is destroyed then: build scene
    /// objects inactive, wire them, then activate.</summary>
    internal static class Placeholders
    {
        const int MaxDepth = 4;

        internal static void Fill(Component c) => Fill(c, c, c.transform, 0, new List<Type>());

        static void Fill(object target, Component record, Transform owner, int depth, List<Type> chain)
        {
            chain.Add(target.GetType());
            foreach (var f in SerializationRules.Fields(target.GetType())) {
                if (f.DeclaringType.Assembly == SerializationRules.StubAssembly) continue;
                var v = f.GetValue(target);
                if (v == null) {
                    v = Make(f.FieldType, f.Name, record, owner, depth, chain);
                    if (v == null) continue;
                    f.SetValue(target, v);
                    if (v is Component || v is GameObject)
                        (record.m_Placeholders ?? (record.m_Placeholders = new List<(object, FieldInfo, Object)>())).Add((target, f, (Object)v));
                } else if (!(v is Object) && !f.FieldType.IsValueType && SerializationRules.IsPlain(v.GetType())
                           && !chain.Contains(v.GetType()) && chain.Count < 10) {
                    Fill(v, record, owner, depth, chain);
                }
            }
            chain.RemoveAt(chain.Count - 1);
        }

        /// <summary>Destroys the scene placeholders made for c whose field now holds something else (the
        /// host wired it); called before c's first Awake.</summary>
        internal static void DropReplaced(Component c)
        {
            var list = c.m_Placeholders;
            c.m_Placeholders = null;
            if (list == null) return;
            foreach (var (target, f, ph) in list)
                if (!ReferenceEquals(f.GetValue(target), ph)) {
                    var go = ph as GameObject ?? ((Component)ph).gameObject;
                    if (!go.isPrefab) Object.DestroyImmediate(go);
                }
        }

        static object Make(Type t, string name, Component record, Transform owner, int depth, List<Type> chain)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return Resources.Load(t.Name, t);
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
                t = Concrete(t);
                if (t == null || depth >= MaxDepth || chain.Contains(t)) return null;
                return MakeObject(t, name, owner, depth, chain);
            }
            if (typeof(Object).IsAssignableFrom(t)) {
                if (t.IsAbstract || t == typeof(TextAsset) || t.Assembly != SerializationRules.StubAssembly) return null;
                var o = (Object)SerializationRules.New(t);
                o.name = name;
                return o;
            }
            if (SerializationRules.IsPlain(t) && !t.IsValueType && !chain.Contains(t) && chain.Count < 10) {
                var o = SerializationRules.New(t);
                Fill(o, record, owner, depth, chain);
                return o;
            }
            return null;
        }

        static object MakeObject(Type t, string name, Transform owner, int depth, List<Type> chain)
        {
            var go = t == typeof(RectTransform) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.m_Active = false;
            if (t != typeof(GameObject)) {
                var c = go.AddComponentRaw(t);
                if (!(c is Transform) && depth + 1 < MaxDepth) Fill(c, c, go.transform, depth + 1, chain);
            }
            if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) go.isPrefab = true;
            else go.transform.SetParentRaw(owner);
            go.SetActive(true);
            return t == typeof(GameObject) ? go : (object)go.GetComponent(t);
        }

        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();

        /// <summary>t itself, or for an abstract type its first concrete subclass in t's assembly.</summary>
        static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            lock (concrete) {
                if (!concrete.TryGetValue(t, out var c))
                    concrete[t] = c = t.Assembly.GetTypes().FirstOrDefault(x => !x.IsAbstract && t.IsAssignableFrom(x) && !x.ContainsGenericParameters);
                return c;
            }
        }
    }
}

// Stand-in for Unity's serialization rules, shared by Instantiate, blank placeholders and JsonUtility:
// which fields Unity serializes, and copying them the way a prefab copy does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable SYSLIB0050 // the [Serializable]/[NonSerialized] flags are read, not used to serialize
namespace UnityEngine
{
    internal static class SerializationRules
    {
        static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();
        internal static readonly Assembly StubAssembly = typeof(Object).Assembly;

        /// <summary>Instance fields Unity serializes on t (public or [SerializeField], not [NonSerialized],
        /// not readonly, of a serializable type), base classes first.</summary>
        internal static List<FieldInfo> Fields(Type t)
        {
            lock (cache) {
                if (cache.TryGetValue(t, out var list)) return list;
                list = t.BaseType != null && t.BaseType != typeof(object) ? new List<FieldInfo>(Fields(t.BaseType)) : new List<FieldInfo>();
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) list.Add(f);
                return cache[t] = list;
            }
        }

        static bool IsSerialized(FieldInfo f) =>
            (f.Attributes & (FieldAttributes.NotSerialized | FieldAttributes.InitOnly | FieldAttributes.Literal)) == 0
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType);

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return IsPlain(t);
        }

        /// <summary>A [Serializable] class or struct that is not a Unity object or collection.</summary>
        internal static bool IsPlain(Type t) =>
            (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsInterface && !t.IsPrimitive && !t.IsEnum
            && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t)
            && !t.IsGenericTypeDefinition && t.Namespace != "System";

        internal static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>Copies every serialized field of src into dst; references found in map are re-pointed.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), map, depth));
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v) {
                case null: return null;
                case Object o: return map != null && map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a: {
                    var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return r;
                }
                case IList l when v.GetType().IsGenericType: {
                    var r = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) r.Add(Copy(e, map, depth));
                    return r;
                }
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.Assembly == StubAssembly && t.IsValueType || depth >= 10 || !IsPlain(t)) return v;
            var c = t.IsValueType ? v : New(t);
            CopyFields(v, c, map, depth + 1);
            // A listener on an object of the copy is kept, on the copy's object (as Unity's persistent calls are).
            if (v is Events.UnityEventBase ev && map != null)
                foreach (var d in ev.Listeners)
                    if (d.Target is Object o && map.TryGetValue(o, out var m))
                        ((Events.UnityEventBase)c).Listeners.Add(Delegate.CreateDelegate(d.GetType(), m, d.Method));
            return c;
        }
    }
}

// Stand-in for UnityEngine.JsonUtility: Unity's field rules (public and [SerializeField] fields, no
// properties, [NonSerialized] skipped, enums as ints), handing on to Newtonsoft.Json. A reference to an
// asset (a UnityEngine.Object field) is written as the asset's name and read back with Resources.Load.
// Null strings and lists are written empty, and reading leaves no serialized string, list or plain
// class null, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                t.IsPrimitive || t == typeof(string) ? base.GetSerializableMembers(t) : SerializationRules.Fields(t).ConvertAll(f => (MemberInfo)f);

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                var t = p.PropertyType;
                if (typeof(Object).IsAssignableFrom(t)) p.Converter = AssetName.Instance;
                else if (typeof(Object).IsAssignableFrom(ElementType(t) ?? typeof(void))) p.ItemConverter = AssetName.Instance;
                p.ValueProvider = new EmptyForNull(p.ValueProvider, t);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);
                c.DefaultCreator = () => SerializationRules.New(t);
                c.DefaultCreatorNonPublic = false;
                return c;
            }
        }

        /// <summary>An asset reference: its name, loaded back through Resources.</summary>
        sealed class AssetName : JsonConverter
        {
            public static readonly AssetName Instance = new AssetName();
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s) => w.WriteValue(value is Object o && o ? o.name : "");

            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
            {
                var name = r.TokenType == JsonToken.String ? (string)r.Value : null;
                r.Skip();
                return string.IsNullOrEmpty(name) ? null : Resources.LoadReference(name, t);
            }
        }

        sealed class EmptyForNull : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;
            public EmptyForNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target) => inner.GetValue(target) ?? Empty(type, int.MaxValue);
        }

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        /// <summary>"" for a string, an empty list or array, and (under depth 10) a new plain class.</summary>
        static object Empty(Type t, int depth) =>
            t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
            : ElementType(t) != null ? Activator.CreateInstance(t)
            : depth < 10 && !t.IsValueType && SerializationRules.IsPlain(t) ? SerializationRules.New(t) : null;

        static object Fill(object o, int depth)
        {
            if (o is IList list) {
                for (int i = 0; i < list.Count; i++)
                    if (!(list[i] is Object)) list[i] = Fill(list[i], depth);
            } else if (o != null && (depth == 0 || SerializationRules.IsPlain(o.GetType()))) {
                foreach (var f in SerializationRules.Fields(o.GetType()))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && !typeof(Object).IsAssignableFrom(f.FieldType))
                        f.SetValue(o, Fill(f.GetValue(o) ?? Empty(f.FieldType, depth), depth + 1));
            }
            return o;
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
            ContractResolver = new UnityFields(), ObjectCreationHandling = ObjectCreationHandling.Replace };

        public static string ToJson(object obj) => ToJson(obj, false);
        /// <summary>
        /// A primitive or array passed directly is serialized by Newtonsoft here, unlike Unity's
        /// JsonUtility, which does not support those as the top-level object.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// Nothing here rejects a MonoBehaviour or ScriptableObject type, unlike Unity, whose
        /// FromJson throws ArgumentException for them and leaves FromJsonOverwrite as the way to
        /// fill such objects.
        /// </summary>
        public static object FromJson(string json, Type type) => Fill(JsonConvert.DeserializeObject(json, type, settings), 0);

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
            Fill(objectToOverwrite, 0);
        }
    }
}

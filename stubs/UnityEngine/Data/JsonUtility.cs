// Stand-in for UnityEngine.JsonUtility (Unity engine): Newtonsoft.Json held to Unity's serialization rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>Writes and reads fields only: public ones and [SerializeField] private ones, not static/readonly/[NonSerialized].
    /// Field types: primitives, strings, enums (as numbers), [Serializable] classes and structs, and arrays/Lists of
    /// those. Properties, dictionaries, interfaces and UnityEngine.Object references are skipped.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(settings).Serialize(writer, obj);
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            if (!json.TrimStart().StartsWith("{")) throw new ArgumentException("JSON must represent an object type.");
            // This also builds types derived from MonoBehaviour or ScriptableObject. Unity's
            // FromJson throws for those and points to FromJsonOverwrite.
            try { return JsonConvert.DeserializeObject<T>(json, settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        sealed class UnityFieldResolver : DefaultContractResolver
        {
            static bool Supported(Type t)
            {
                if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
                var element = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                    : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                if (element != null) return !element.IsArray && !(element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>)) && Supported(element);
                return t.IsSerializable && !t.IsAbstract && !t.IsInterface && !typeof(Object).IsAssignableFrom(t)
                    && !typeof(Delegate).IsAssignableFrom(t) && !typeof(System.Collections.IDictionary).IsAssignableFrom(t)
                    && t.Assembly != typeof(object).Assembly;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var chain = new List<Type>();
                for (var t = objectType; t != null && t != typeof(object) && !(typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly); t = t.BaseType)
                    chain.Insert(0, t);
                return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly
                        && !f.IsDefined(typeof(CompilerGeneratedAttribute)) && Supported(f.FieldType))
                    .Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.PropertyName = member.Name; p.Ignored = false; p.Readable = p.Writable = true; p.Converter = null;
                p.NullValueHandling = NullValueHandling.Include; p.DefaultValueHandling = DefaultValueHandling.Include;
                var type = ((FieldInfo)member).FieldType;
                // Only strings, arrays and Lists get the null-to-empty writing. A null field of a
                // [Serializable] class type is therefore written as null here. Unity's serializer
                // has no null for such fields and writes an object with default values.
                if (type == typeof(string) || type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    p.ValueProvider = new NullAsEmpty(p.ValueProvider, type);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                c.Converter = null;
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    c.DefaultCreator = () => objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is ConstructorInfo ctor
                        ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(objectType);
                return c;
            }
        }

        /// <summary>Unity writes a null string as "" and a null array or list as [].</summary>
        sealed class NullAsEmpty : IValueProvider
        {
            readonly IValueProvider inner; readonly Type type;
            public NullAsEmpty(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target) => inner.GetValue(target)
                ?? (type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
        }
    }
}

// Stand-in for Firestore's value types, attributes and object mapping (Firebase.Firestore): only what src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Firebase.Firestore
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class FirestoreDataAttribute : Attribute { }

    /// <summary>Marks a property stored as a field of the same name.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FirestorePropertyAttribute : Attribute { }

    /// <summary>A point in time, kept in UTC.</summary>
    public struct Timestamp
    {
        readonly DateTime utc;

        Timestamp(DateTime utc) { this.utc = utc; }

        /// <summary>A local time is turned into UTC; any other is taken as UTC.</summary>
        public static Timestamp FromDateTime(DateTime dateTime) =>
            new Timestamp(dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc));

        public static Timestamp GetCurrentTimestamp() => new Timestamp(DateTime.UtcNow);

        public DateTime ToDateTime() => DateTime.SpecifyKind(utc, DateTimeKind.Utc);

        public override string ToString() => ToDateTime().ToString("o", CultureInfo.InvariantCulture);
    }

    /// <summary>Write sentinels.</summary>
    public sealed class FieldValue
    {
        /// <summary>Stored as the time of the write.</summary>
        public static FieldValue ServerTimestamp { get; } = new FieldValue();
    }

    /// <summary>
    /// Between objects and the stored form. Stored values are null, bool, long (every integer and enum), double (every other
    /// number), string, Timestamp (also for DateTime), List&lt;object&gt; (arrays, lists) and Dictionary&lt;string, object&gt;
    /// (dictionaries and [FirestoreProperty] properties of other objects).
    /// </summary>
    internal static class FirestoreConvert
    {
        static IEnumerable<PropertyInfo> Properties(Type type) =>
            type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(p => p.IsDefined(typeof(FirestorePropertyAttribute), true));

        internal static Dictionary<string, object> ToDocument(object data) =>
            ToStored(data) as Dictionary<string, object> ?? throw new ArgumentException("Document data must be a map or a [FirestoreData] object.");

        internal static object ToStored(object value)
        {
            switch (value)
            {
                case null: return null;
                case string _: case bool _: case Timestamp _: return value;
                case FieldValue _: return Timestamp.GetCurrentTimestamp();
                case DateTime d: return Timestamp.FromDateTime(d);
                case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case float _: case double _: case decimal _: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case IConvertible c when value.GetType().IsPrimitive: return c.ToInt64(CultureInfo.InvariantCulture);
                case IDictionary map:
                    var stored = new Dictionary<string, object>();
                    foreach (DictionaryEntry entry in map) stored[entry.Key.ToString()] = ToStored(entry.Value);
                    return stored;
                case IEnumerable list: return list.Cast<object>().Select(ToStored).ToList();
                default: return Properties(value.GetType()).ToDictionary(p => p.Name, p => ToStored(p.GetValue(value)));
            }
        }

        internal static object FromStored(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(object)) return Copy(value);
            if (value is List<object> list)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (object item in list) items.Add(FromStored(item, element));
                if (!type.IsArray) return items;
                Array array = Array.CreateInstance(element, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            if (value is Dictionary<string, object> map)
            {
                if (typeof(IDictionary).IsAssignableFrom(type) || type.IsInterface)
                {
                    Type valueType = type.GetGenericArguments()[1];
                    var dictionary = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType));
                    foreach (var entry in map) dictionary[entry.Key] = FromStored(entry.Value, valueType);
                    return dictionary;
                }
                object target = Activator.CreateInstance(type, true);
                foreach (PropertyInfo property in Properties(type))
                {
                    if (property.CanWrite && map.TryGetValue(property.Name, out object field)) property.SetValue(target, FromStored(field, property.PropertyType));
                }
                return target;
            }
            if (type.IsInstanceOfType(value)) return value;
            if (value is Timestamp t && type == typeof(DateTime)) return t.ToDateTime();
            if (type.IsEnum) return value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>A deep copy of a stored value (maps and lists are copied; other stored values don't change).</summary>
        internal static object Copy(object value) => value switch
        {
            Dictionary<string, object> map => map.ToDictionary(e => e.Key, e => Copy(e.Value)),
            List<object> list => list.Select(Copy).ToList(),
            _ => value,
        };

        /// <summary>A new map: the old fields with the new ones written over them, nested maps merged field by field.</summary>
        internal static Dictionary<string, object> Merge(Dictionary<string, object> old, Dictionary<string, object> fields)
        {
            var merged = new Dictionary<string, object>(old);
            foreach (var entry in fields)
            {
                merged[entry.Key] = merged.GetValueOrDefault(entry.Key) is Dictionary<string, object> before && entry.Value is Dictionary<string, object> after
                    ? Merge(before, after) : entry.Value;
            }
            return merged;
        }
    }
}

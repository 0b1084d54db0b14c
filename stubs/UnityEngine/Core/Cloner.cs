// Stand-in for Unity's Object.Instantiate (Unity engine): a deep copy of a hierarchy, its components' serialized
// fields copied and references inside the copied hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)memberwise.Invoke(original, null);
                copy.NewIdentity(); copy.name = original.name + "(Clone)";
                var none = new Dictionary<Object, Object>();
                for (var t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(All))
                        if (!f.IsStatic && !f.IsLiteral && !f.IsInitOnly && (t.Assembly == engine || SceneFiller.IsSerialized(f)))
                            f.SetValue(copy, CopyValue(f.GetValue(original), none, t.Assembly == engine, 0));
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            bool outer = EngineLoop.loadingDepth == 0;
            EngineLoop.loadingDepth++;
            GameObject root;
            try
            {
                root = CopyTree(sourceGo, map);
                root.name = sourceGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
                var src = sourceGo.transform;
                if (parent != null)
                {
                    root.transform.SetParent(parent, false);
                    if (worldPositionStays && position == null) { root.transform.position = src.position; root.transform.rotation = src.rotation; }
                }
                if (position != null) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
            }
            finally { EngineLoop.loadingDepth--; }
            if (outer) EngineLoop.FlushDeferred();
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            go.layer = source.layer; go.tag = source.tag;
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go; map[source.transform] = go.transform;
            foreach (var c in source.components)
                if (!(c is Transform) && !c.destroyed) map[c] = go.AddComponentRaw(c.GetType());
            foreach (Transform child in source.transform)
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).SetEnabledRaw(b.enabled);
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    bool standIn = t.Assembly == engine;
                    if (standIn ? f.IsInitOnly && !(f.FieldType.IsValueType) : !SceneFiller.IsSerialized(f)) continue;
                    if (from is Transform && (f.Name == "parentValue" || f.Name == "children")) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, standIn, 0));
                }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, bool standIn, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                // A delegate field is copied here and, when it targets an object inside the copied
                // hierarchy, pointed at that object's copy; Unity does not serialize delegate
                // fields, so its clone keeps whatever its own field initializer gives.
                case Delegate d: return Retarget(d, map);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, standIn, depth + 1), i);
                    return arr;
                case UnityEventBase ev:
                    var copy = (UnityEventBase)Activator.CreateInstance(ev.GetType());
                    copy.persistent.AddRange(ev.persistent.Select(p => Retarget(p, map)));
                    return copy;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || depth > 8) return value;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map, standIn, depth + 1));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null && type.Assembly != typeof(string).Assembly)
            {
                var copy = Activator.CreateInstance(type);
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(All))
                        if (!f.IsStatic && !f.IsLiteral && (standIn || SceneFiller.IsSerialized(f)))
                            f.SetValue(copy, CopyValue(f.GetValue(value), map, standIn, depth + 1));
                return copy;
            }
            // Any other reference, such as a Dictionary or an object of a class without
            // [Serializable], is shared here by the original and the clone; Unity does not
            // serialize these, so its clone keeps the value of its own field initializer.
            return value;
        }

        static Delegate Retarget(Delegate d, Dictionary<Object, Object> map) =>
            d.Target is Object o && map.TryGetValue(o, out var target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d;
    }
}

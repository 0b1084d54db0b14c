// Stand-in for Unity's scene deserialization (Unity engine): fills the serialized fields that scene content leaves unset,
// as Unity does with placeholder art: strings "", empty arrays and lists, [Serializable] objects, blank engine objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneFiller
    {
        /// <summary>Concrete engine types to create for abstract field types (TMP_Text as TextMeshProUGUI, ...).</summary>
        public static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>();
        static readonly Assembly engine = typeof(Object).Assembly;
        /// <summary>Fields ("Type.field") that the scene leaves None because the code finds the object itself when it is null.</summary>
        public static readonly HashSet<string> LeftUnset = new HashSet<string>();

        /// <summary>True for a field that Unity serializes: public or [SerializeField], not static, const or [NonSerialized].</summary>
        public static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true));

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && (!f.Name.Contains("<") || f.IsDefined(typeof(SerializeField), true))) yield return f;
        }

        /// <summary>Fills every project script in the hierarchy (scene content or a prefab the host made).</summary>
        public static void Fill(GameObject root)
        {
            foreach (var t in root.GetComponentsInChildren<Transform>(true).ToList())
                foreach (var c in t.gameObject.components.ToList())
                    if (c is MonoBehaviour mb) Fill(mb);
        }

        /// <summary>Fills one script, if it is the project's.</summary>
        internal static void Fill(MonoBehaviour script)
        {
            if (script.GetType().Assembly != engine && !script.destroyed) FillObject(script, script.GetType(), script.gameObject, 0);
        }

        static void FillObject(object target, Type type, GameObject owner, int depth)
        {
            if (depth > 6) return;
            foreach (var f in SerializedFields(type))
            {
                var ft = f.FieldType; var value = f.GetValue(target);
                if (ft == typeof(string)) { if (value == null) f.SetValue(target, ""); }
                else if (ft.IsArray) { if (value == null) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0)); }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (value == null) f.SetValue(target, Activator.CreateInstance(ft)); }
                else if (typeof(Object).IsAssignableFrom(ft))
                {
                    if ((value as Object) == null && ft.Assembly == engine && !LeftUnset.Contains(type.Name + "." + f.Name))
                    {
                        var blank = Blank(ft, f.Name, owner);
                        if (blank != null) f.SetValue(target, blank);
                    }
                }
                else if (!ft.IsPrimitive && !ft.IsEnum && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false)
                         && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && ft.Assembly != typeof(string).Assembly)
                {
                    if (value == null) f.SetValue(target, value = Activator.CreateInstance(ft));
                    if (!(value is Events.UnityEventBase)) FillObject(value, ft, owner, depth + 1);
                }
            }
        }

        /// <summary>A blank object of an engine type, named after the field, under the owner's GameObject.</summary>
        static Object Blank(Type type, string name, GameObject owner)
        {
            if (Concrete.TryGetValue(type, out var concrete)) type = concrete;
            if (type.IsAbstract || type == typeof(AssetBundle) || type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = owner.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                if (type == typeof(GameObject)) return go;
                if (typeof(Transform).IsAssignableFrom(type)) return go.GetComponent(type) ?? go.AddComponent(type);
                return go.AddComponent(type);
            }
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}

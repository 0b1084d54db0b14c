// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, tags, layers and finds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        bool activeSelfValue = true;
        Transform transformValue;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneData = SceneManager.creationScene;
            all.Add(this);
            transformValue = (Transform)AddComponent(components.Any(t => typeof(Transform).IsAssignableFrom(t))
                ? components.First(t => typeof(Transform).IsAssignableFrom(t)) : typeof(Transform));
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal static IEnumerable<GameObject> AllLoaded() => all.Where(g => !g.destroyed && g.sceneData != null && g.sceneData.loaded).ToList();

        public Transform transform => transformValue;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here; Unity throws when a tag that is not defined in its Tag
        /// Manager is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// A tag that is not defined simply gives false here; Unity also reports an error for it.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;
        public Scene scene => new Scene(sceneData);
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy) EngineLoop.ActiveChanged(this, !was);
        }

        internal void MoveToScene(SceneData data)
        {
            sceneData = data;
            foreach (Transform child in transform) child.gameObject.MoveToScene(data);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && transformValue != null)
            {
                if (type.IsInstanceOfType(transformValue)) return transformValue;
                var old = transformValue; var parent = old.parent;
                transformValue = (Transform)Activator.CreateInstance(type, true);
                transformValue.Attach(this);
                components[components.IndexOf(old)] = transformValue;
                transformValue.localPosition = old.localPosition; transformValue.localRotation = old.localRotation; transformValue.localScale = old.localScale;
                foreach (var child in old.children.ToList()) child.SetParent(transformValue, false);
                if (parent != null) { old.SetParent(null, false); transformValue.SetParent(parent, false); }
                old.OnObjectDestroyed();
                return transformValue;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            return AddComponentRaw(type);
        }

        /// <summary>Adds a component without its RequireComponent companions (Instantiate copies those itself).</summary>
        internal Component AddComponentRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && !(component is Object o && !o); }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform)
                foreach (var g in child.gameObject.Descendants(includeInactive)) yield return g;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type) => Descendants(false).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToList();
            if (includeInactive || activeInHierarchy) return list.ToArray();
            return new T[0];
        }
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        /// <summary>
        /// Every ancestor is walked whether or not it is active; Unity's parameterless
        /// GetComponentsInParent skips components on inactive GameObjects.
        /// </summary>
        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in components.ToList())
                if (c is MonoBehaviour mb && !c.destroyed) any |= EngineLoop.CallMessage(mb, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>Finds an active GameObject by name, or by a path such as "Canvas/Panel/Button".</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var g in AllLoaded())
            {
                if (!g.activeInHierarchy || g.name != parts[0]) continue;
                if (parts.Length == 1 && !rooted) return g;
                if (g.transform.parent != null) continue;
                var t = parts.Length == 1 ? g.transform : g.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null) return t.gameObject; // through a path from an active root, as in Unity, inactive children are found too
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => AllLoaded().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => AllLoaded().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        internal override void OnObjectDestroyed()
        {
            base.OnObjectDestroyed();
            all.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}

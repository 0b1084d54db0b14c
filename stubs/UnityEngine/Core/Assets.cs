// Stand-in for Unity's ScriptableObject, TextAsset and Resources (Unity engine): assets the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Only Awake runs here, unlike Unity, which also calls OnEnable on the new instance.
            var m = EngineLoop.FindMethod(type, "Awake", 0);
            try { m?.Invoke(so, null); } catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly string textValue;
        public TextAsset() : this("") { }
        public TextAsset(string text) => textValue = text ?? "";
        public string text => textValue;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(textValue);
        public override string ToString() => textValue;
    }

    /// <summary>Assets loadable by path: the host registers them (Resources folders are not in src/).</summary>
    public static class Resources
    {
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object => Assets.TryGetValue(path, out var o) ? o as T : null;
        public static Object Load(string path) => Assets.TryGetValue(path, out var o) ? o : null;
        /// <summary>
        /// The operation is done before this returns, unlike Unity, which unloads asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}

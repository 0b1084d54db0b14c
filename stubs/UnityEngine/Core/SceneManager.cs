// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes built from the content the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        static int nextHandle;
        public readonly int handle = ++nextHandle;
        public string name, path; public int buildIndex = -1; public bool loaded;
    }

    public struct Scene
    {
        readonly SceneData data;
        internal Scene(SceneData data) => this.data = data;
        public string name => data?.name;
        public string path => data?.path;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.loaded;
        public int handle => data?.handle ?? 0;
        public bool IsValid() => data != null;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() { var d = data; return SceneManager.AllObjects().Where(g => g.sceneData == d && g.transform.parent == null).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        sealed class Entry { public string name, path; public Action content; }
        static readonly List<Entry> buildScenes = new List<Entry>();
        static readonly List<SceneData> loadedScenes = new List<SceneData>();
        static readonly List<(Entry entry, LoadSceneMode mode, AsyncOperation op)> pendingLoads = new List<(Entry, LoadSceneMode, AsyncOperation)>();
        internal static SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        internal static readonly SceneData prefabScene = new SceneData { name = "Prefabs" };
        static SceneData active = NewUntitled();
        internal static SceneData creationScene = active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>Calls each handler; one that throws is logged and the others still run, as in Unity.</summary>
        static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            foreach (var d in handlers.GetInvocationList())
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static SceneData NewUntitled() { var d = new SceneData { name = "", path = "", loaded = true }; loadedScenes.Add(d); return d; }

        /// <summary>Registers a scene of the build: its path (or plain name) and the code that makes its content.</summary>
        public static void AddScene(string path, Action content)
        {
            buildScenes.RemoveAll(e => e.path == path);
            buildScenes.Add(new Entry { path = path, name = Path.GetFileNameWithoutExtension(path), content = content });
        }

        /// <summary>Makes a prefab: a hierarchy outside every scene, with no lifecycle, filled as Unity fills assets,
        /// for the code to Instantiate.</summary>
        public static GameObject MakePrefab(string name, Action<GameObject> build)
        {
            var previous = creationScene;
            creationScene = prefabScene;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                SceneFiller.Fill(go);
                return go;
            }
            finally { creationScene = previous; }
        }

        internal static IEnumerable<GameObject> AllObjects() =>
            Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject);

        internal static void ResetScenes()
        {
            foreach (var d in loadedScenes) d.loaded = false;
            loadedScenes.Clear(); pendingLoads.Clear();
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            active = creationScene = NewUntitled();
        }

        public static int sceneCount => loadedScenes.Count;
        public static int sceneCountInBuildSettings => buildScenes.Count;
        public static Scene GetActiveScene() => new Scene(active);
        public static bool SetActiveScene(Scene scene)
        {
            var d = loadedScenes.FirstOrDefault(s => new Scene(s) == scene);
            if (d == null) return false;
            var old = active; active = d;
            if (old != d) Raise(activeSceneChanged, new Scene(old), new Scene(d));
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(loadedScenes[index]);
        public static Scene GetSceneByName(string name) => new Scene(loadedScenes.FirstOrDefault(s => s.name == name || s.path == name));
        public static Scene GetSceneByBuildIndex(int index) => new Scene(loadedScenes.FirstOrDefault(s => s.buildIndex == index));

        static Entry Find(string nameOrPath) =>
            buildScenes.FirstOrDefault(e => e.path == nameOrPath || e.name == nameOrPath || e.path == nameOrPath + ".unity")
            ?? throw new ArgumentException($"Scene '{nameOrPath}' couldn't be loaded because it has not been added to the build settings");
        static Entry Find(int index) =>
            index >= 0 && index < buildScenes.Count ? buildScenes[index] : throw new ArgumentException($"Scene with build index {index} is not in the build settings");

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(Find(sceneName), mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(Find(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(Find(sceneName), mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Queue(Find(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Queue(Find(sceneBuildIndex), mode);

        static AsyncOperation Queue(Entry entry, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pendingLoads.Add((entry, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(loadedScenes.FirstOrDefault(s => s.name == sceneName || s.path == sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(loadedScenes.FirstOrDefault(s => s.buildIndex == sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(loadedScenes.FirstOrDefault(s => new Scene(s) == scene));

        /// <summary>
        /// In this stub the scene is destroyed, sceneUnloaded is raised and the operation
        /// completes, all before the call returns. In Unity, UnloadSceneAsync finishes over later
        /// frames.
        /// </summary>
        static AsyncOperation Unload(SceneData data)
        {
            if (data == null || loadedScenes.Count <= 1) { Debug.LogError("Unloading the last loaded scene or an unknown scene is not supported."); return null; }
            var op = new AsyncOperation();
            DestroyScene(data);
            if (active == data) { active = loadedScenes[0]; Raise(activeSceneChanged, new Scene(data), new Scene(active)); }
            Raise(sceneUnloaded, new Scene(data));
            op.Complete();
            return op;
        }

        static void DestroyScene(SceneData data)
        {
            foreach (var go in AllObjects().Where(g => g.sceneData == data && g.transform.parent == null).ToList()) EngineLoop.DestroyNow(go);
            data.loaded = false;
            loadedScenes.Remove(data);
        }

        /// <summary>Runs the scene loads queued during the frame (called by the player loop at the end of a frame).</summary>
        internal static void ProcessLoads()
        {
            // Queued loads run one after another in the order they were asked for.
            // AsyncOperation.priority and allowSceneActivation are never read here. So in this
            // stub an operation whose allowSceneActivation is false still loads and completes.
            // Unity instead holds such a load at progress 0.9, with isDone false, until the flag
            // is set back to true.
            while (pendingLoads.Count > 0)
            {
                var (entry, mode, op) = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                var old = active;
                if (mode == LoadSceneMode.Single)
                    foreach (var s in loadedScenes.ToList()) { DestroyScene(s); Raise(sceneUnloaded, new Scene(s)); }
                var data = new SceneData { name = entry.name, path = entry.path, buildIndex = buildScenes.IndexOf(entry), loaded = true };
                loadedScenes.Add(data);
                creationScene = data;
                EngineLoop.loadingDepth++;
                try { entry.content?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { EngineLoop.loadingDepth--; }
                // Every script the content made, also those it already moved out of the scene with DontDestroyOnLoad.
                foreach (var script in EngineLoop.DeferredScripts()) SceneFiller.Fill(script);
                if (mode == LoadSceneMode.Single) { active = data; EngineLoop.levelLoadTime = EngineLoop.time; }
                EngineLoop.FlushDeferred();
                creationScene = active;
                if (active != old) Raise(activeSceneChanged, new Scene(old), new Scene(active));
                Raise(sceneLoaded, new Scene(data), mode);
                op.Complete();
            }
        }
    }
}

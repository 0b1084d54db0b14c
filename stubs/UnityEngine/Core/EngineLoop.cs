// Stand-in for Unity's player loop (Unity engine): lifecycle messages, coroutines, Invoke, destruction, scene loads and
// a loop-thread SynchronizationContext, frame by frame with simulated time. Driven by the host and the tests.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>The simulated length of one frame, in unscaled seconds.</summary>
        public static float FrameTime = 1f / 60f;
        /// <summary>Raised once per fixed step, after FixedUpdate: the physics stand-in moves bodies here.</summary>
        public static event Action FixedStep;
        public static bool QuitRequested { get; private set; }

        internal static float time, unscaledTime, deltaTime, unscaledDeltaTime, fixedDeltaTime = 0.02f, timeScale = 1f,
            fixedTime, realtime, maximumDeltaTime = 0.3333333f, levelLoadTime;
        internal static int frameCount;
        static float fixedAccumulator;
        static bool inFixed;

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(float at, Action action)> scheduled = new List<(float, Action)>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<MonoBehaviour> deferredAwake = new List<MonoBehaviour>();
        internal static int loadingDepth;
        static int pendingWork;
        static LoopContext context = new LoopContext();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Destroys every object and resets time, scenes and queues (for a fresh start, as in a test).</summary>
        public static void Reset()
        {
            Install();
            foreach (var go in GameObject.AllLoaded().Concat(SceneManager.AllObjects()).Distinct().ToList()) if (go.transform.parent == null) DestroyNow(go);
            behaviours.Clear(); pendingStart.Clear(); routines.Clear(); invokes.Clear(); scheduled.Clear();
            destroyQueue.Clear(); deferredAwake.Clear(); loadingDepth = 0; QuitRequested = false;
            time = unscaledTime = fixedTime = realtime = fixedAccumulator = levelLoadTime = 0f; frameCount = 0; timeScale = 1f;
            SceneManager.ResetScenes();
            // A fresh start, as a new process: what the old objects' awaits and requests post from now on is dropped.
            context = new LoopContext();
            Install();
            Volatile.Write(ref pendingWork, 0);
        }

        /// <summary>Makes the calling thread the loop thread: awaits made from it continue between frames.</summary>
        public static void Install() => SynchronizationContext.SetSynchronizationContext(context);

        /// <summary>Marks real work (an HTTP request, a service call) in flight: frames don't advance time until it ends.</summary>
        public static void BeginWork() => Interlocked.Increment(ref pendingWork);
        public static void EndWork() { if (Interlocked.Decrement(ref pendingWork) < 0) Interlocked.Increment(ref pendingWork); }
        public static void Track(System.Threading.Tasks.Task task)
        {
            BeginWork();
            task.ContinueWith(_ => EndWork(), System.Threading.Tasks.TaskScheduler.Default);
        }

        /// <summary>Waits on the loop thread for a task that ends through the loop's queue (a service's reply), running what is
        /// posted meanwhile; then throws what the task failed with, as Task.Wait does.</summary>
        public static void Await(System.Threading.Tasks.Task task) { while (!task.IsCompleted) if (!context.TryRun()) Thread.Sleep(1); task.Wait(); }
        public static T Await<T>(System.Threading.Tasks.Task<T> task) { Await((System.Threading.Tasks.Task)task); return task.Result; }

        /// <summary>Runs frames until the simulated seconds have passed or Application.Quit was called.</summary>
        public static void Run(float seconds)
        {
            float end = unscaledTime + seconds;
            do Step(); while (unscaledTime < end - 1e-5f && !QuitRequested);
        }
        /// <summary>Runs frames until the condition holds (true) or the simulated seconds run out (false).</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            float end = unscaledTime + seconds;
            while (!condition()) { if (unscaledTime >= end || QuitRequested) return false; Step(); }
            return true;
        }

        /// <summary>One frame: posted continuations, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame.</summary>
        public static void Step()
        {
            Install();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // A frame does not start while tracked work is pending: it runs posted callbacks and
            // sleeps, for up to 10 seconds of real time. Unity never holds a frame back for
            // outstanding tasks.
            while (Volatile.Read(ref pendingWork) > 0 && watch.ElapsedMilliseconds < 10000) { RunPosted(); Thread.Sleep(1); }
            RunPosted();
            frameCount++;
            // realtime grows by FrameTime, the same as unscaledTime, unlike Unity's
            // Time.realtimeSinceStartup, which follows the wall clock even when frames stall.
            unscaledDeltaTime = FrameTime; unscaledTime += FrameTime; realtime += FrameTime;
            deltaTime = Math.Min(FrameTime, maximumDeltaTime) * timeScale; time += deltaTime;
            RunStarts();
            fixedAccumulator += deltaTime;
            while (fixedAccumulator >= fixedDeltaTime && fixedDeltaTime > 0f)
            {
                fixedAccumulator -= fixedDeltaTime; fixedTime += fixedDeltaTime; inFixed = true;
                foreach (var mb in Live()) if (mb.started) Call(mb, "FixedUpdate");
                FixedStep?.Invoke();
                ResumeRoutines(Wait.Fixed);
                inFixed = false;
            }
            foreach (var mb in Live()) if (mb.started) Call(mb, "Update");
            RunTimers();
            ResumeRoutines(Wait.Frame);
            foreach (var mb in Live()) if (mb.started) Call(mb, "LateUpdate");
            ResumeRoutines(Wait.EndOfFrame);
            Input.EndFrame();
            RunPosted();
            ProcessDestroys();
            SceneManager.ProcessLoads();
        }

        static List<MonoBehaviour> Live() => behaviours.Where(b => !b.destroyed && b.enabledNotified).ToList();

        static void RunPosted() { int n = 0; while (n++ < 10000 && context.TryRun()) { } }

        /// <summary>Starts the scripts made since the last frame's Start calls, as a frame does before it handles input: the host
        /// calls it before a click, so a button made last frame has its listeners.</summary>
        public static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToList(); pendingStart.Clear();
                foreach (var mb in batch)
                    if (!mb.destroyed && !mb.started && mb.isActiveAndEnabled) { mb.started = true; Call(mb, "Start"); }
                    else if (!mb.destroyed && !mb.started) deferredStart.Add(mb);
            }
        }
        static readonly HashSet<MonoBehaviour> deferredStart = new HashSet<MonoBehaviour>();

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.gameObject.sceneData == SceneManager.prefabScene) return;
            behaviours.Add(mb);
            if (loadingDepth > 0) deferredAwake.Add(mb);
            else if (mb.gameObject.activeInHierarchy) Awaken(mb);
        }

        /// <summary>The scripts made since the last flush (during a scene build), wherever they now are, even kept across scenes.</summary>
        internal static List<MonoBehaviour> DeferredScripts() => deferredAwake.ToList();

        /// <summary>Ends a scene build or a prefab build: Awake and OnEnable for the components made meanwhile.</summary>
        internal static void FlushDeferred()
        {
            var list = deferredAwake.ToList(); deferredAwake.Clear();
            foreach (var mb in list) if (!mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy) Awaken(mb);
        }

        static void Awaken(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb.enabledNotified) Enable(mb);
        }
        static void Enable(MonoBehaviour mb)
        {
            mb.enabledNotified = true;
            Call(mb, "OnEnable");
            if (!mb.started) { deferredStart.Remove(mb); if (!pendingStart.Contains(mb)) pendingStart.Add(mb); }
        }
        static void Disable(MonoBehaviour mb) { mb.enabledNotified = false; Call(mb, "OnDisable"); }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled && !mb.enabledNotified) Enable(mb);
            else if (!mb.enabled && mb.enabledNotified) Disable(mb);
        }

        static IEnumerable<MonoBehaviour> Subtree(GameObject go) =>
            new[] { go }.Concat(go.transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).Where(g => g != go))
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (loadingDepth > 0) return;
            foreach (var mb in Subtree(go))
            {
                if (mb.destroyed) continue;
                if (nowActive && mb.gameObject.activeInHierarchy)
                {
                    if (!mb.awoken) Awaken(mb);
                    else if (mb.enabled && !mb.enabledNotified) Enable(mb);
                }
                else if (!nowActive && !mb.gameObject.activeInHierarchy)
                {
                    if (mb.enabledNotified) Disable(mb);
                    routines.RemoveAll(r => r.owner == mb);
                }
            }
            if (nowActive) foreach (var animator in go.GetComponentsInChildren<Animator>()) animator.StartDefaultClip();
        }

        internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }
        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToList(); destroyQueue.Clear();
                foreach (var o in list) if (!o.destroyed) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var subtree = go.transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                var mbs = Subtree(go);
                foreach (var mb in mbs) if (mb.enabledNotified && !mb.destroyed) Disable(mb);
                foreach (var mb in mbs) if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                foreach (var g in subtree) { foreach (var c in g.components.ToList()) Forget(c); g.OnObjectDestroyed(); }
                go.transform.OnObjectDestroyed();
            }
            else if (obj is Transform t) Debug.LogError($"Destroying the transform component is not permitted ({t.name}).");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) { if (mb.enabledNotified) Disable(mb); if (mb.awoken) Call(mb, "OnDestroy"); }
                Forget(c);
            }
            else obj.OnObjectDestroyed();
        }
        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb); pendingStart.Remove(mb); deferredStart.Remove(mb);
                routines.RemoveAll(r => r.owner == mb); invokes.RemoveAll(i => i.owner == mb);
            }
            c.OnObjectDestroyed();
        }

        /// <summary>Application.Quit: OnApplicationQuit on every live script, then every object is destroyed.</summary>
        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (var mb in behaviours.Where(b => !b.destroyed && b.awoken).ToList()) Call(mb, "OnApplicationQuit");
            Application.RaiseQuitting();
            foreach (var go in GameObject.AllLoaded().Where(g => g.transform.parent == null).ToList()) if (!go.destroyed) DestroyNow(go);
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int maxParams)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name + maxParams), out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; t != null && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= maxParams && !m.IsGenericMethodDefinition)
                        .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                return methodCache[(type, name + maxParams)] = found;
            }
        }

        static void Call(MonoBehaviour mb, string message)
        {
            var m = FindMethod(mb.GetType(), message, 0);
            if (m == null || m.GetParameters().Length != 0) return;
            object result = Invoke(mb, m, null);
            // Any parameterless message that returns IEnumerator is started as a coroutine here,
            // Update and Awake included. Unity accepts a coroutine only for some messages, such as
            // Start, and reports a script error for messages such as Update.
            if (result is IEnumerator e && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e, message);
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
            catch (ArgumentException e) { Debug.LogException(e, mb); }
            return null;
        }

        /// <summary>Calls a method by name with no argument or one, as SendMessage, Invoke and StartCoroutine(string) do.</summary>
        internal static object InvokeByName(MonoBehaviour mb, string name, object value)
        {
            var m = FindMethod(mb.GetType(), name, 1);
            if (m == null) { Debug.LogError($"Method {name} not found on {mb.GetType().Name}"); return null; }
            return Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
        }

        /// <summary>Sends a message such as OnTriggerEnter(Collider) to a script, as the engine does for contacts.</summary>
        public static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            var m = FindMethod(mb.GetType(), name, 1);
            if (m == null) return false;
            var result = Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            if (result is IEnumerator e) StartCoroutine(mb, e, name);
            return true;
        }

        /// <summary>Sends a message to every enabled script on the object, as the engine sends contacts.</summary>
        public static void SendToScripts(GameObject go, string name, object value)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (mb.isActiveAndEnabled) CallMessage(mb, name, value);
        }

        // ---- coroutines ----
        enum Wait { Frame, Fixed, EndOfFrame }
        sealed class Routine
        {
            public MonoBehaviour owner; public IEnumerator root; public string name; public Coroutine handle;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Wait kind; public int readyFrame; public float until = -1f; public Func<bool> ready; public bool done;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, root = routine, name = name, handle = new Coroutine() };
            r.handle.isDone = () => r.done;
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        static void Advance(Routine r)
        {
            while (!r.done)
            {
                var top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, r.owner); Finish(r); return; }
                if (!moved) { r.stack.Pop(); if (r.stack.Count == 0) { Finish(r); return; } continue; }
                var y = top.Current;
                r.until = -1f; r.ready = null; r.kind = Wait.Frame; r.readyFrame = frameCount + 1;
                switch (y)
                {
                    case IEnumerator nested: r.stack.Push(nested); continue;
                    case WaitForSeconds w: r.until = time + w.seconds; r.readyFrame = 0; break;
                    case WaitForEndOfFrame _: r.kind = Wait.EndOfFrame; r.readyFrame = frameCount; break;
                    // A routine that yields WaitForFixedUpdate during a fixed step gets frameCount
                    // + 1, so it resumes at most once per frame. In Unity it resumes after every
                    // fixed step, even when one frame runs several.
                    case WaitForFixedUpdate _: r.kind = Wait.Fixed; r.readyFrame = inFixed ? frameCount + 1 : frameCount; break;
                    case Coroutine c: r.ready = () => c.isDone == null || c.isDone(); r.readyFrame = 0; break;
                    case AsyncOperation op: r.ready = () => op.isDone; r.readyFrame = 0; break;
                    // A yielded Task is waited on here until it completes, and Track holds the
                    // frames for it. Unity does not treat a Task specially: it resumes the routine
                    // on the next frame, as for any unknown yield value.
                    case System.Threading.Tasks.Task task: r.ready = () => task.IsCompleted; r.readyFrame = 0; if (!task.IsCompleted) Track(task); break; // the frames wait for its thread
                }
                if (r.readyFrame == 0 && IsReady(r)) { r.readyFrame = frameCount + 1; r.ready = null; r.until = -1f; }
                return;
            }
        }
        static bool IsReady(Routine r) => (r.until < 0f || time >= r.until) && (r.ready == null || r.ready());
        static void Finish(Routine r) { r.done = true; routines.Remove(r); }

        static void ResumeRoutines(Wait kind)
        {
            foreach (var r in routines.ToList())
            {
                if (r.done || r.kind != kind) continue;
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { Finish(r); continue; }
                if (frameCount < r.readyFrame || !IsReady(r)) continue;
                Advance(r);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c)
        { foreach (var r in routines.Where(r => r.owner == owner && r.handle == c).ToList()) Finish(r); }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e)
        { foreach (var r in routines.Where(r => r.owner == owner && r.root == e).ToList()) Finish(r); }
        internal static void StopCoroutine(MonoBehaviour owner, string name)
        { foreach (var r in routines.Where(r => r.owner == owner && r.name == name).ToList()) Finish(r); }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        { foreach (var r in routines.Where(r => r.owner == owner).ToList()) Finish(r); }

        // ---- Invoke and timers ----
        sealed class InvokeEntry { public MonoBehaviour owner; public string name; public float at, rate; }
        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float rate) =>
            invokes.Add(new InvokeEntry { owner = owner, name = name, at = time + Math.Max(0f, delay), rate = rate });
        internal static void CancelInvoke(MonoBehaviour owner, string name) => invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour owner, string name) => invokes.Any(i => i.owner == owner && (name == null || i.name == name));
        internal static void Schedule(float delay, Action action) => scheduled.Add((time + delay, action));

        static void RunTimers()
        {
            foreach (var s in scheduled.Where(s => s.at <= time).ToList()) { scheduled.Remove(s); s.action(); }
            foreach (var i in invokes.OrderBy(i => i.at).ToList())
            {
                if (i.at > time || !invokes.Contains(i) || i.owner.destroyed) continue;
                if (i.rate > 0f) i.at += i.rate; else invokes.Remove(i);
                if (i.rate > 0f && !i.owner.isActiveAndEnabled) continue;
                InvokeByName(i.owner, i.name, null);
            }
        }

        // ---- loop-thread context ----
        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Current == this) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    queue.Enqueue((s => { try { d(s); } finally { done.Set(); } }, state));
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() => this;
            public bool TryRun()
            {
                if (!queue.TryDequeue(out var item)) return false;
                try { item.Item1(item.Item2); }
                catch (Exception e) { Debug.LogException(e); }
                return true;
            }
        }
    }
}

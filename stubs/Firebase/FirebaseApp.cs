// Stand-in for Firebase App (Firebase): named apps built from options, and the exception Firebase reports errors with: only what src/ calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Firebase
{
    /// <summary>The options an app is created with; LoadFromJsonConfig reads them from a flat json object with these property names.</summary>
    public sealed class AppOptions
    {
        public string ProjectId { get; set; }
        public string ApiKey { get; set; }
        public string AppId { get; set; }
        public string StorageBucket { get; set; }

        public static AppOptions LoadFromJsonConfig(string json) => JsonConvert.DeserializeObject<AppOptions>(json);
    }

    public enum DependencyStatus { Available }

    /// <summary>A named app; Auth, Firestore and Storage instances are kept per app.</summary>
    public sealed class FirebaseApp
    {
        static readonly Dictionary<string, FirebaseApp> apps = new Dictionary<string, FirebaseApp>();

        FirebaseApp(AppOptions options, string name) { Options = options; Name = name; }

        public AppOptions Options { get; }
        public string Name { get; }

        /// <summary>Creates the app of that name, or returns it when it exists already.</summary>
        public static FirebaseApp Create(AppOptions options, string name)
        {
            lock (apps)
            {
                if (!apps.TryGetValue(name, out FirebaseApp app)) apps[name] = app = new FirebaseApp(options, name);
                return app;
            }
        }

        /// <summary>Nothing to fix in process: always Available.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }

    /// <summary>The error a failed Firebase task holds (inside its AggregateException); ErrorCode is the service's error enum as an int.</summary>
    public class FirebaseException : Exception
    {
        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }

        public int ErrorCode { get; }
    }

    /// <summary>Runs a call at once and hands back its task, which ends (completed, or faulted with what it threw) later, as a
    /// reply over the network does: called on the player loop's thread, through the loop's queue, after the caller has looked at
    /// its task (EngineLoop.Await waits for it on that thread); called elsewhere (a server's thread), a moment later on another
    /// thread, and the loop's frames wait for it.</summary>
    internal static class FirebaseCall
    {
        internal static Task Run(Action action) => Run<bool>(() => { action(); return true; });

        internal static Task<T> Run<T>(Func<T> func)
        {
            var reply = new TaskCompletionSource<T>();
            Action answer;
            try { T result = func(); answer = () => reply.SetResult(result); }
            catch (Exception e) { answer = () => reply.SetException(e); }
            if (System.Threading.SynchronizationContext.Current is System.Threading.SynchronizationContext loop) loop.Post(_ => answer(), null);
            else UnityEngine.EngineLoop.Track(Task.Run(answer));
            return reply.Task;
        }
    }
}

// Stand-in for Unity Addressables and ResourceManagement (Unity Addressables package): loads by address or label from assets the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation { string PrimaryKey { get; } }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>The state shared by the copies of a handle; finished by the loader on a later frame.</summary>
    internal class Operation
    {
        public AsyncOperationStatus Status;
        public object Result;
        public bool IsDone, Released;
        public Exception OperationException;
        public Action Done;
        public readonly TaskCompletionSource<object> Source = new TaskCompletionSource<object>();
        public void Finish(AsyncOperationStatus status, object result, Exception error)
        {
            Status = status; Result = result; OperationException = error; IsDone = true;
            Source.TrySetResult(result);
            var done = Done; Done = null; done?.Invoke();
        }
    }

    /// <summary>A load's handle; a coroutine can yield it to wait for the load.</summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal Operation op;
        public AsyncOperationStatus Status => op?.Status ?? AsyncOperationStatus.None;
        public TObject Result => op != null && op.Result is TObject r ? r : default;
        public bool IsDone => op != null && op.IsDone;
        public Exception OperationException => op?.OperationException;
        public bool IsValid() => op != null && !op.Released;
        public Task<TObject> Task { get { var self = this; return op.Source.Task.ContinueWith(_ => self.Result, TaskContinuationOptions.ExecuteSynchronously); } }
        /// <summary>Raised when the load ends; at once if it has ended.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var self = this; if (op.IsDone) value(self); else op.Done += () => value(self); }
            remove { }
        }
        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle { op = handle.op };
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle
    {
        internal Operation op;
        public bool IsValid() => op != null && !op.Released;
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public enum MergeMode { None, UseFirst, Union, Intersection }

        /// <summary>Host: the loadable assets by address.</summary>
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        /// <summary>Host: the addresses that carry each label.</summary>
        public static readonly Dictionary<string, List<string>> Labels = new Dictionary<string, List<string>>();

        sealed class Location : IResourceLocation { public string PrimaryKey { get; set; } }

        static IEnumerable<string> Addresses(object key) =>
            (key is string s && Assets.ContainsKey(s) ? new[] { s } : new string[0])
                .Concat(key is string l && Labels.TryGetValue(l, out var list) ? list.Where(Assets.ContainsKey) : new string[0]).Distinct();

        /// <summary>Ends a load after the current scripts' turn (with the frame's timers), as the real loads end asynchronously.</summary>
        static AsyncOperationHandle<T> Later<T>(Func<(T result, Exception error)> load)
        {
            var op = new Operation();
            EngineLoop.Schedule(0f, () => { var (result, error) = load(); op.Finish(error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed, result, error); });
            return new AsyncOperationHandle<T> { op = op };
        }

        /// <summary>Loads the assets of type T found under the keys (addresses or labels), merged as the mode says; fails when none.</summary>
        public static AsyncOperationHandle<IList<T>> LoadAssetsAsync<T>(IEnumerable keys, Action<T> callback, MergeMode mode)
        {
            var sets = keys.Cast<object>().Select(k => Addresses(k).ToList()).ToList();
            return Later<IList<T>>(() =>
            {
                var addresses = sets.Count == 0 ? new List<string>()
                    : mode == MergeMode.Intersection ? sets.Aggregate((a, b) => a.Intersect(b).ToList())
                    : mode == MergeMode.Union ? sets.SelectMany(x => x).Distinct().ToList()
                    : sets.FirstOrDefault(x => x.Count > 0) ?? new List<string>();
                var found = addresses.Select(a => Assets[a]).OfType<T>().ToList();
                if (found.Count == 0) return (null, new KeyNotFoundException("No Location found for keys " + string.Join(", ", keys.Cast<object>())));
                foreach (var asset in found) callback?.Invoke(asset);
                return (found, null);
            });
        }

        /// <summary>The locations (addresses) under a key, of the given asset type when one is given.</summary>
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type) =>
            Later<IList<IResourceLocation>>(() => (Addresses(key).Where(a => type == null || type.IsInstanceOfType(Assets[a]))
                .Select(a => (IResourceLocation)new Location { PrimaryKey = a }).ToList(), null));

        public static void Release(AsyncOperationHandle handle) { if (handle.op != null) handle.op.Released = true; }
    }
}

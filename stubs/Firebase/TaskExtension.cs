// Stand-in for Firebase.Extensions.TaskExtension (Firebase Unity extensions): only what src/ calls.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>Runs the continuation on the SynchronizationContext of the caller (the player loop's thread), or like ContinueWith when there is none.</summary>
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation) => Continue(task, () => continuation(task));

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation) => Continue(task, () => continuation(task));

        static Task Continue(Task task, Action run)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context == null) return task.ContinueWith(_ => run());
            var done = new TaskCompletionSource<bool>();
            task.ContinueWith(_ => context.Post(__ =>
            {
                try { run(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            }, null), TaskContinuationOptions.ExecuteSynchronously);
            return done.Task;
        }
    }
}

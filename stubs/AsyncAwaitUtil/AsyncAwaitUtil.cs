// Stand-in for the async-await helpers for Unity (IEnumeratorAwaitExtensions, WaitForUpdate): awaiting a coroutine on the player loop.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;

public static class IEnumeratorAwaitExtensions
{
    /// <summary>Runs the IEnumerator as a coroutine on the player loop; the await completes when it ends
    /// (and throws what its own steps threw).</summary>
    public static CoroutineAwaiter GetAwaiter(this IEnumerator coroutine)
    {
        var awaiter = new CoroutineAwaiter();
        CoroutineRunner.Instance.StartCoroutine(Run(coroutine, awaiter));
        return awaiter;
    }

    static IEnumerator Run(IEnumerator routine, CoroutineAwaiter awaiter)
    {
        while (true)
        {
            object current;
            try
            {
                if (!routine.MoveNext()) break;
                current = routine.Current;
            }
            catch (Exception e) { awaiter.Complete(e); yield break; }
            yield return current;
        }
        awaiter.Complete(null);
    }

    public class CoroutineAwaiter : INotifyCompletion
    {
        Action continuation;
        Exception error;
        public bool IsCompleted { get; private set; }
        public CoroutineAwaiter GetAwaiter() => this;
        public void GetResult() { if (error != null) ExceptionDispatchInfo.Capture(error).Throw(); }
        public void OnCompleted(Action action) { if (IsCompleted) action(); else continuation += action; }

        internal void Complete(Exception e)
        {
            error = e; IsCompleted = true;
            var c = continuation; continuation = null; c?.Invoke();
        }
    }

    /// <summary>The hidden object that runs the awaited coroutines; it survives scene loads.</summary>
    class CoroutineRunner : MonoBehaviour
    {
        static CoroutineRunner instance;
        public static CoroutineRunner Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("CoroutineRunner") { hideFlags = HideFlags.HideAndDontSave };
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<CoroutineRunner>();
                }
                return instance;
            }
        }
    }
}

/// <summary>Yielded in a coroutine: waits for the next frame's update.</summary>
public class WaitForUpdate : CustomYieldInstruction
{
    int frame = -1;
    public override bool keepWaiting
    {
        get { if (frame < 0) frame = Time.frameCount; return Time.frameCount == frame; }
    }
}

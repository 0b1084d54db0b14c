// Stand-in for Unity's yield instructions, Coroutine and AsyncOperation (Unity engine).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal Func<bool> isDone; }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => predicate();
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        /// <summary>
        /// Setting waitTime does not change this wait, because its end is fixed in the constructor.
        /// Unity reads waitTime when the wait is first checked.
        /// </summary>
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    /// <summary>An operation that finishes on the player loop; yield it in a coroutine or read isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        Action<AsyncOperation> completedHandlers;
        public bool isDone => done;
        /// <summary>
        /// Stays 0 until Complete sets 1, with none of the in-between values Unity reports.
        /// </summary>
        public float progress { get; protected internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (done) value(this); else completedHandlers += value; }
            remove => completedHandlers -= value;
        }
        /// <summary>Finishes the operation and raises completed (called by the engine stand-in).</summary>
        protected internal void Complete()
        {
            if (done) return;
            progress = 1f; done = true;
            completedHandlers?.Invoke(this);
        }
    }

    public static class Time
    {
        public static float time => EngineLoop.time;
        public static float deltaTime => EngineLoop.deltaTime;
        public static float unscaledTime => EngineLoop.unscaledTime;
        public static float unscaledDeltaTime => EngineLoop.unscaledDeltaTime;
        public static float fixedTime => EngineLoop.fixedTime;
        public static float fixedDeltaTime { get => EngineLoop.fixedDeltaTime; set => EngineLoop.fixedDeltaTime = value; }
        public static float timeScale { get => EngineLoop.timeScale; set => EngineLoop.timeScale = Math.Max(0f, value); }
        public static float maximumDeltaTime { get => EngineLoop.maximumDeltaTime; set => EngineLoop.maximumDeltaTime = value; }
        public static float realtimeSinceStartup => EngineLoop.realtime;
        /// <summary>
        /// Gives the plain deltaTime in this stub, where Unity gives a smoothed value.
        /// </summary>
        public static float smoothDeltaTime => EngineLoop.deltaTime;
        public static float timeSinceLevelLoad => EngineLoop.time - EngineLoop.levelLoadTime;
        public static int frameCount => EngineLoop.frameCount;
    }
}

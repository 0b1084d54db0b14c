// Stand-in for UnityEngine.Animator (Unity engine): keeps the parameters and state the scripts set; nothing animates,
// but the animation events of the clip a parameter starts, or of the default state's clip when the object turns active,
// fire at their times, as the host lists them (ClipEvents).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float speed { get; set; } = 1f;
        /// <summary>The state last started with Play ("" after Rebind).</summary>
        public string CurrentState { get; private set; } = "";
        /// <summary>Host-side: the events of the clip that a parameter starts (a bool turning true, or a trigger; "" for the
        /// default state's clip, started when the object turns active). After time seconds, while the parameter is still set
        /// and the animator enabled, function is sent to the object's scripts.
        /// Not readonly, so that Instantiate copies them with a prefab's animator.</summary>
        public List<(string parameter, float time, string function)> ClipEvents = new List<(string, float, string)>();

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            if (value && !was) StartClip(name);
        }
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        /// <summary>Triggers stay set (no transitions consume them here); GetBool reads them.</summary>
        public void SetTrigger(string name) { bools[name] = true; StartClip(name); }
        public void Play(string stateName) => CurrentState = stateName;
        public void Rebind() { bools.Clear(); CurrentState = ""; }
        public void Update(float deltaTime) { }

        internal void StartDefaultClip() => StartClip("");

        void StartClip(string parameter)
        {
            foreach (var (p, time, function) in ClipEvents)
                if (p == parameter)
                    EngineLoop.Schedule(time, () => { if (this && isActiveAndEnabled && (p == "" || GetBool(p))) EngineLoop.SendToScripts(gameObject, function, null); });
        }
    }
}

// Stand-in for UnityEngine.Animator (Unity engine): keeps the parameters and state the scripts set; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float speed { get; set; } = 1f;
        /// <summary>The state last started with Play ("" after Rebind).</summary>
        public string CurrentState { get; private set; } = "";

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        /// <summary>Triggers stay set (no transitions consume them here); GetBool reads them.</summary>
        public void SetTrigger(string name) => bools[name] = true;
        public void Play(string stateName) => CurrentState = stateName;
        public void Rebind() { bools.Clear(); CurrentState = ""; }
        public void Update(float deltaTime) { }
    }
}

// Stand-in for Photon.Pun.Simple (Simple Network Sync): the net tick and its post-simulate callbacks, once per fixed step.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Photon.Pun.Simple
{
    public interface IOnPostSimulate { void OnPostSimulate(int frameId, int subFrameId, bool isNetTick); }

    public static class TickEngineSettings
    {
        /// <summary>Fixed steps per net tick.</summary>
        public static int sendEveryXTick { get; set; } = 3;
    }

    public static class NetMasterCallbacks
    {
        static readonly List<IOnPostSimulate> onPostSimulate = new List<IOnPostSimulate>();
        static int frameId, subFrameId;

        static NetMasterCallbacks() => EngineLoop.FixedStep += PostSimulate;

        /// <summary>Registers (or, with register false, unregisters) the callback interfaces the object implements.</summary>
        public static void RegisterCallbackInterfaces(object obj, bool register = true, bool delay = false)
        {
            if (!(obj is IOnPostSimulate c)) return;
            onPostSimulate.Remove(c);
            if (register) onPostSimulate.Add(c);
        }

        static void PostSimulate()
        {
            subFrameId = (subFrameId + 1) % Mathf.Max(1, TickEngineSettings.sendEveryXTick);
            bool isNetTick = subFrameId == 0;
            if (isNetTick) frameId++;
            foreach (var c in onPostSimulate.ToList())
                if (!(c is Object o) || o) c.OnPostSimulate(frameId, subFrameId, isNetTick);
        }
    }
}

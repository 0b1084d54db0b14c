using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Pool-specific objects of the rooms holding pool portals (NeoTokyoRoom, Pool Hall Interior): the pool area's file.</summary>
        static partial void PoolRoomExtras(Transform root);

        static partial void Hub() { }

        static partial void NeoTokyoRoom()
        {
            var root = Make("Room").transform;
            Launcher(root);
            PoolRoomExtras(root);
        }

        static partial void PoolHall()
        {
            var root = Make("Room").transform;
            Launcher(root);
            PoolRoomExtras(root);
        }

        /// <summary>The launcher objects (LauncherManager and its UI) under root; other scenes may call it.</summary>
        static void Launcher(Transform root) { }
    }
}

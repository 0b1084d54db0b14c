using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void Home()
        {
            Camera();
            EventSystem();
        }
    }
}

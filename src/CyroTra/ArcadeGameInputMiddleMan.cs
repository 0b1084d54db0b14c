/*
 * Maps arrow keys, letter keys, Space and Control keys to player actions through static queries
 * that callers poll each frame.
 */
using UnityEngine;

namespace CyroTra
{
    public class ArcadeGameInputMiddleMan : MonoBehaviour
    {
        public static bool PlayerMoveLeft()
        {
            return ( Input.GetKey ( KeyCode.LeftArrow ) || Input.GetKey ( KeyCode.A ) );
        }

        public static bool PlayerMoveRight()
        {
            return ( Input.GetKey ( KeyCode.RightArrow ) || Input.GetKey ( KeyCode.D ) );
        }

        /// <summary>
        /// GetKeyDown is true only on the frame a key goes down, so holding a key does not repeat
        /// fire, unlike the movement checks.
        /// </summary>
        public static bool PlayerFire()
        {
            return ( Input.GetKeyDown ( KeyCode.Space ) || Input.GetKeyDown ( KeyCode.LeftControl ) || Input.GetKeyDown ( KeyCode.RightControl ) );
        }
    }
}

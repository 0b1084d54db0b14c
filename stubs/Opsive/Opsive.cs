// Stand-in for Opsive's Ultimate Character Controller (character motor, its camera controller, its input): only what src/ calls.
using UnityEngine;

namespace Opsive.UltimateCharacterController.Character
{
    /// <summary>The character motor: the input and root-motion settings are kept; SetPosition moves the character.</summary>
    public class UltimateCharacterLocomotion : MonoBehaviour
    {
        public Vector2 InputVector { get; set; }
        public Vector2 RawInputVector { get; set; }
        public bool UseRootMotionPosition { get; set; }
        public float RootMotionSpeedMultiplier { get; set; } = 1f;

        public void SetPosition(Vector3 position) => transform.position = position;
    }
}

namespace Opsive.UltimateCharacterController.Camera
{
    /// <summary>The character's camera; TryZoom keeps the zoom state.</summary>
    public class CameraController : MonoBehaviour
    {
        public bool Zoom { get; private set; }
        public bool TryZoom(bool zoom) { Zoom = zoom; return true; }
    }
}

namespace Opsive.Shared.Input
{
    /// <summary>Reads the player's input for the character; here a component to enable or disable.</summary>
    public class UnityInput : MonoBehaviour { }
}

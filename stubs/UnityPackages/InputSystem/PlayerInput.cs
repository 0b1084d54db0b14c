// Stand-in for UnityEngine.InputSystem (Unity Input System package): PlayerInput, which src/ only enables and disables.
namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour { }
}

// src/ imports these namespaces without using anything from them; one type of each keeps the imports valid.
namespace UnityEngine.InputSystem.Controls { public class ButtonControl { } }
namespace UnityEngine.InputSystem.UI { public class InputSystemUIInputModule : MonoBehaviour { } }
namespace UnityEngine.InputSystem.Utilities { public struct ReadOnlyArray<TValue> { } }

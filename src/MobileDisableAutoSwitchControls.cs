using UnityEngine;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem.Utilities;

/// <summary>
/// Empty component that adds no behaviour.
/// </summary>
public class MobileDisableAutoSwitchControls : MonoBehaviour
{
}

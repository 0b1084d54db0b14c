/*
 * Caches the UnityInput component on this same GameObject when Awake runs.
 */
using Opsive.Shared.Input;
using UnityEngine;

public class MobileControlManager : MonoBehaviour
{
    private UnityInput _input;
    [SerializeField] private GameObject virtualControls;

    private void Awake()
    {
        this._input = this.GetComponent<UnityInput>();
    }
}

/*
 * Using it only unlocks the cursor; OnStart does not fire.
 */
using Cinemachine;
using UnityEngine;

public class QuickTravel : Interactable
{
    void Start()
    {
        
    }

    public override bool Interact(Interactor interactor)
    {
        Cursor.lockState = CursorLockMode.None;
        return true;
    }
}

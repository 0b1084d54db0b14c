/*
 * A pickup that, when used, starts picking up at once and fires OnStart after StartDelay seconds;
 * InteractionStarted blocks a second delayed start while one is pending.
 */
using System.Collections;
using UnityEngine;

public class PoolTableInteract : IPickUp
{
    [SerializeField] private float StartDelay;
    [SerializeField] private float FinishDelay;
    private bool InteractionStarted;

    public override bool Interact(Interactor interactor)
    {
        Debug.Log("interact");
        PickUp(interactor);
     
        if (!InteractionStarted)
        {
            InteractionStarted = true;
            StartCoroutine(StartInteract());
        }
      
            return true;
        
    }

    IEnumerator StartInteract()
    {
        Debug.Log("interact");
        yield return new WaitForSeconds(StartDelay);
        OnStart.Invoke();
        InteractionStarted = false;
    }

 
}

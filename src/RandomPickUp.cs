/*
 * A plain pickup: using it only calls PickUp and skips OnStart, and Start makes its own transform
 * the grab point if none is set.
 */
using Cinemachine;
using UnityEngine;

public class RandomPickUp : IPickUp
{
    [SerializeField] private float StartDelay;
    public override bool Interact(Interactor interactor)
    {
        PickUp(interactor);
       
        return true;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (GrabTransform == null)
        {
            GrabTransform = transform;
        }
    }
    private void OnDestroy()
    {
    }
   
}

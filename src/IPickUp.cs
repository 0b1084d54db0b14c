/*
 * Lets an interactor carry an object. PickUp marks it held and, after half a second, makes its
 * rigidbody kinematic and registers it as the interactor's held object. DropItem reparents it to
 * the parent it had at Awake, or to the scene root, clears the interactor's held slot and turns
 * physics back on.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class IPickUp : Interactable
{
    public BodyPartNames BodyPartParent;
    
    [SerializeField] public Vector3 ParentPosition;
    [SerializeField] public Vector3 ParentEuler;
    private Transform CurrentParent;
    
    [SerializeField] private Vector3 StartPosition;
    [SerializeField] private Vector3 StartEuler;
    [SerializeField] public Transform StartParent;
    
    public Rigidbody  PickuP_RB;
    [SerializeField] public bool isHeld;
    [SerializeField] private bool IsTwoHanded;

    public virtual bool DropItem(Interactor interactor)
    {
        Debug.Log("drop");
        isHeld = false;
        if (StartParent == null)
        {
            transform.SetParent(null);
            
           
           
        }
        else
        {
            transform.SetParent(StartParent);
         
        }
        
        interactor.CurrentHeldObject = null;
        if (PickuP_RB)
        {
            PickuP_RB.isKinematic = false;
            PickuP_RB.useGravity = true;
        }

        return true;

    }

    public bool PickUp(Interactor interactor)
    {
        isHeld = true;
        StartCoroutine(PickUpDelayed(interactor));
     return true;
    }

    System.Collections.IEnumerator PickUpDelayed(Interactor interactor)
    {
        yield return new WaitForSeconds(0.5f);
        // A drop during the delay clears isHeld, so the pickup is abandoned instead of registering
        // an object already let go.
        if (!isHeld) yield break;
        Debug.Log("pick up");
        
        if (PickuP_RB)
        {
            PickuP_RB.isKinematic = true;
            PickuP_RB.useGravity = false;
        }

        interactor.CurrentHeldObject = this;
    }

    void Awake()
    {
        // The parent is captured before any pickup, so a drop restores the original hierarchy.
        StartParent = transform.parent;
        StartPosition = transform.position;
        StartEuler =  transform.eulerAngles;
        PickuP_RB = GetComponent<Rigidbody>();
    }

    
}

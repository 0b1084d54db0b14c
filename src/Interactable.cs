/*
 * Base for anything the player can use: it holds the prompt, animation trigger, grab point, IK
 * effectors and the InteractionObject that Interactor passes to the interaction system. The base
 * Interact and EndInteract fire OnStart and OnFinish and return true; subclasses override them.
 */
using RootMotion.FinalIK;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class Interactable : MonoBehaviour, IIteractable
{
    
    public FullBodyBipedEffector[] BodyPartsActive;
    public InteractionObject interactorObj;
  [SerializeField] public string Prompt;
  [SerializeField]  public Transform GrabTransform;
  [SerializeField]  public string AnimationName;
    public UnityEvent OnStart;
    public UnityEvent OnFinish;

    private void Awake()
    {
        // Falls back to an InteractionObject on the same GameObject when none is assigned.
        if (interactorObj == null)
        {
            interactorObj = this.GetComponent<InteractionObject>();
        }
    }

    public virtual bool Interact(Interactor interactor)
    {
         OnStart.Invoke();
        
        return true;
    }

    public virtual bool EndInteract(Interactor interactor)
    {
        OnFinish.Invoke();
        return true;
    }

    public string InteractMessage { 
        get
        {
            return Prompt;
        } 
        set
        {
            Prompt = value;
        } 
    }




    public string AnimationTrigger {
        get
        {
            return AnimationName;
        }
    }

    public Transform GrabTarget {
        get
        {
            return GrabTransform;
        }
    }
}

/*
 * Drives the player's side of interaction. Entering and leaving triggers on the interaction layers
 * chooses the current Interactable, shows its prompt and fades look-at IK toward it. Each frame,
 * Update keeps the prompt in step with CanInteract and ramps the look weight. On E, it resumes
 * paused interactions, drops any held item, then starts the target's animation, IK interactions
 * and Interact call. A held pickup registers itself in CurrentHeldObject, which turns off look-at
 * and keeps the carried item from being targeted again.
 */
using RootMotion.FinalIK;
using TMPro;
using UnityEngine;

[System.Serializable]
public class BodyParts
{
    public Transform RightHand  ;
    public Transform LeftHand  ;
    public Transform BodyCenter  ;
}

public class Interactor : MonoBehaviour
{
    public BodyParts AllTransformRef;

    [SerializeField] private LookAtIK LookAtik;
    [SerializeField] private bool IsLookAt;
    [SerializeField] private Transform lookPoint;
    [SerializeField] private Transform RightHand;
    [SerializeField] private Transform LeftHand;
    [SerializeField] private Transform CenterHold;
    [SerializeField] private Transform RightHandTarget;
    [SerializeField] private Transform LeftHandTarget;
    [SerializeField] private Vector3 RightHandStartPos;
    [SerializeField] private Vector3 LeftHandStartPos;
    
    [SerializeField] public bool CanInteract;
    [SerializeField] private float interactDistance;
    [SerializeField] private LayerMask interactionMask;
    [SerializeField] public Animator PlayerAnimator;
    public TMP_Text MessagePrompter;
    public Fader MessagePrompterParent;
    [SerializeField] private bool IsGrabbing;
    [SerializeField] private bool HasGrabbed;
    public Interactable CurrentInteractObject;
    public IPickUp CurrentHeldObject;
    [SerializeField] private float CurrentLookWeight;
    public InteractionSystem interactionSystem;
    public FullBodyBipedIK ParentPart;

    // Start is called before the first frame update
    void Start()
    {
        RightHandStartPos = RightHand.localPosition;
        LeftHandStartPos = LeftHand.localPosition;
        interactionSystem = GetComponent<InteractionSystem>();
        if (LookAtik)
        {
            // The weight starts at 0, so the head does not turn until something comes into range.
            LookAtik.solver.SetLookAtWeight(0f);
        }
       
    }

    /// <summary>
    /// True when the two transforms are less than 0.1 units apart.
    /// </summary>
    private bool NearView(Transform s, Transform f){
         float distance= Vector3.Distance(s.position,f.position);
        Vector3 targetDir = s.position - f.position;
        if (distance  <.1f)
        {
            return true;
        }
        return false;
    }

    public void DisplayMessage(string Message)
    {
        if (MessagePrompterParent)
        {
            MessagePrompterParent.gameObject.SetActive(true);
        }
        if (MessagePrompter)
        {
            // The prompt shows the key on one line and the action below it, for example 'E' TO
            // followed by OPEN.
            MessagePrompter.text = "\'E\' TO \n"+Message;
        }
    }

    public void HideMessage()
    {
        if (MessagePrompter && MessagePrompter.text != "")
        {
            MessagePrompter.text = "";
        }
        if (MessagePrompterParent)
        {
            MessagePrompterParent.gameObject.SetActive(false);
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Drops the interact flag once there is neither a held object nor a target; a destroyed
        // target also compares equal to null here.
        if (CurrentHeldObject == null && CurrentInteractObject == null  && CanInteract)
        {
            CanInteract = false;
        }
        
        // Visibility is read from MessagePrompter but toggled on MessagePrompterParent, so both
        // references must be assigned for Update to run.
        if (!CanInteract && MessagePrompter.gameObject.activeSelf)
        {
           HideMessage();
        }
        else if (CanInteract  && !MessagePrompter.gameObject.activeSelf)
        {
            MessagePrompterParent.gameObject.SetActive(true);
        }
        
        // The weight moves by 0.5 per second, so a full fade takes about two seconds; it can pass
        // 1 or 0 by one frame's step before stopping.
        if (IsLookAt && CurrentLookWeight< 1.0f)
        {
            CurrentLookWeight += 0.5f * Time.deltaTime;
            if (LookAtik)
            {
                LookAtik.solver.SetLookAtWeight(CurrentLookWeight);
            }
        }else if (!IsLookAt && CurrentLookWeight> 0.0f)
        {
            CurrentLookWeight -= 0.5f * Time.deltaTime;
            if (LookAtik)
            {
                LookAtik.solver.SetLookAtWeight(CurrentLookWeight);
            }
        }
        
        if (Input.GetKeyDown(KeyCode.E))
        {
            if (interactionSystem.IsPaused())
            {
                interactionSystem.ResumeAll();
            }
            // The held item is dropped before any new interaction in the same key press.
            if (CurrentHeldObject != null)
            {
                CurrentHeldObject.DropItem(this);
            }

            if (CanInteract && !IsGrabbing)
            {
                Debug.Log(" interactable");
                // CanInteract is set back to true only in OnTriggerEnter, so another use needs the
                // player to re-enter a trigger.
                CanInteract = false;
                // IsGrabbing is set and cleared within this one frame, so it only guards this
                // block.
                IsGrabbing = true;
                if (CurrentInteractObject != null)
                {
                    if (CurrentInteractObject.AnimationTrigger != "")
                    {
                        PlayerAnimator.SetTrigger(CurrentInteractObject.AnimationTrigger);
                    }

                    // Starts an IK interaction for each listed effector, with interrupt set to
                    // false, and only when the object has effectors and an InteractionObject.
                    if (CurrentInteractObject.BodyPartsActive.Length != 0 && CurrentInteractObject.interactorObj != null)
                    {
                        for (int i = 0; i < CurrentInteractObject.BodyPartsActive.Length; i++)
                        {
                            interactionSystem.StartInteraction(CurrentInteractObject.BodyPartsActive[i],
                                CurrentInteractObject.interactorObj, false);
                        }
                    }
                }
               
                
                IsGrabbing = false;
                if (CurrentInteractObject)
                {
                    CurrentInteractObject.Interact(this);
                }
            }
        }
        

        // Holding an item ends look-at; the weight then fades out in later frames through the
        // branch above.
        if (CurrentHeldObject != null && IsLookAt )
        {
            IsLookAt = false;
            if (LookAtik)
            {
                LookAtik.solver.SetLookAtWeight(CurrentLookWeight);
            }
        }
        
    }
    
    private void OnTriggerEnter(Collider other)
    {
       // Tests the collider's layer bit in the mask; for example, layer 8 checks 1 << 8 = 256.
       if ((interactionMask.value & 1 <<other.transform.gameObject.layer) > 0)
      
        {
            // Ignores the collider of the item being carried, so it never becomes the target.
            if (CurrentHeldObject!= null&& other.gameObject == CurrentHeldObject.gameObject)
            {
                return;
            }
           
            
            lookPoint.position = other.transform.position;
            if (LookAtik)
            {
                IsLookAt = true;
                LookAtik.solver.SetLookAtWeight(CurrentLookWeight);
            }
            // The entered object must have an IIteractable component, or this line throws.
            DisplayMessage(other.transform.GetComponent<IIteractable>().InteractMessage);
            IsLookAt = true;
            CanInteract = true;
            CurrentInteractObject = other.transform.GetComponent<Interactable>();
            
        }
    }
    private void OnTriggerExit(Collider other)
    {
        // Exits from Vehicle-tagged colliders never clear the target.
        if (!other.CompareTag("Vehicle")){
        // Only the current target's exit clears state, so leaving a trigger entered earlier has no
        // effect.
        if ((interactionMask.value & 1 <<other.transform.gameObject.layer) > 0 && other.transform.GetComponent<Interactable>() == CurrentInteractObject)
        {
            CanInteract = false;
            HideMessage();
            if (CurrentInteractObject)
            {
                CurrentInteractObject.EndInteract(this);
            }

            CurrentInteractObject = null;

            IsLookAt = false;
            
        }
       }
    }
}

/*
 * Swings an object between two local rotations when it is used, and tracks whether it is open,
 * closed or locked. Interact fires the base start event, then TryOpenClose picks the target from
 * the current state, flips the state and prompt at once and starts a coroutine that turns the
 * transform; a new press stops any turn still running.
 */
using UnityEngine;

public class Door : Interactable
{
    [SerializeField] private Vector3 OpenRotation;
    [SerializeField] private Vector3 ClosedRotation;

    public enum DoorState
    {
        Open,
        Closed,
        Locked
    }

    public DoorState CurrentDoorState;

    private Coroutine DoorOnMove;
    [SerializeField] private float DoorSpeed;
    void Start()
    {
        // Starts closed, so the first prompt offers to open.
        CurrentDoorState = DoorState.Closed;
        Prompt = "OPEN";
        if (GrabTransform == null)
        {
            GrabTransform = transform;
        }
    }

    public override bool Interact(Interactor interactor)
    {
       base.Interact(interactor);
        TryOpenClose();
        Debug.Log("tryopen");
        return true;
    }

    private void TryOpenClose()
    {
        Debug.Log("tryopenclsoe");
        switch (CurrentDoorState)
        {
            case DoorState.Open:
                // The state flips here, before the turn finishes, so it names where the door is
                // heading rather than where it rests; stopping the old coroutine keeps two turns
                // from fighting over the transform.
                if (DoorOnMove != null)
                {
                    StopCoroutine(DoorOnMove);
                }
                Prompt = "OPEN";
                DoorOnMove= StartCoroutine(StartOpenClose(ClosedRotation));
                CurrentDoorState = DoorState.Closed;
                break;
            case DoorState.Closed:
                if (DoorOnMove != null)
                {
                    StopCoroutine(DoorOnMove);
                }
                Prompt = "CLOSE";
                DoorOnMove=  StartCoroutine(StartOpenClose(OpenRotation));
                CurrentDoorState = DoorState.Open;
               
                break;
            // A locked door ignores use: no turn starts, and the state and prompt stay as they
            // are.
            case DoorState.Locked:
              
                break;
            default:
                print("Incorrect intelligence level.");
                break;
        }
    }

    private System.Collections.IEnumerator StartOpenClose(Vector3 ToPositon)
    {
        yield return new WaitForSeconds(0.5f);
        float currentTime = 0;
        Vector3 currentRot = transform.localEulerAngles;
        // Each pass lerps from the already moved rotation by t = currentTime / DoorSpeed, so
        // motion eases; with DoorSpeed 1 and 0.1 s frames, the first pass covers 10% of the gap.
        // The test runs before the increment, so the last pass has t above 1, which LerpAngle
        // clamps to land exactly on the target.
        while (currentTime <= DoorSpeed)
        {
            // Move the object to the end point
            currentTime += Time.deltaTime;
            currentRot = new Vector3(Mathf.LerpAngle(currentRot.x, ToPositon.x, currentTime/DoorSpeed),
                Mathf.LerpAngle(currentRot.y, ToPositon.y, currentTime/DoorSpeed),
                Mathf.LerpAngle(currentRot.z, ToPositon.z, currentTime/DoorSpeed));
        
            transform.localEulerAngles =currentRot;

            yield return null;
        }
    }

}

/*
 * A sittable Interactable whose Interact only logs and reports success, and whose StartSitting
 * coroutine sets the interactor's position and rotation to the sit pose twice, once before and
 * once after StartDelay.
 */
using Opsive.UltimateCharacterController.Character;
using System.Collections;
using UnityEngine;

public class Seat : Interactable
{
    [SerializeField]
    private Transform SitPosition; 
    [SerializeField]
    private Vector3 SitRot;
    [SerializeField]
    private float StartDelay;
    void Start()
    {

    }
    public override bool Interact(Interactor interactor)
    {
        Debug.Log("interact");
        return true;

    }



    /// <summary>
    /// Applying the pose again after the delay puts the interactor back if something moved it
    /// during the wait.
    /// </summary>
    IEnumerator StartSitting (Interactor interactor)
    {
        interactor.transform.position = SitPosition.position;
        interactor.transform.eulerAngles = SitRot;

        Debug.Log("interact");

        yield return new WaitForSeconds(StartDelay);
        interactor.transform.position = SitPosition.position;
        interactor.transform.eulerAngles = SitRot;
    }

}

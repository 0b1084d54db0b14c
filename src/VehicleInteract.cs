/*
 * A pickup-based vehicle seat. Interact starts the vehicle and parents the player's avatar
 * controller to the vehicle at the seat position, and EndInteract stops the vehicle and returns
 * the controller to the avatar at the exit position.
 */
using Opsive.UltimateCharacterController.Character;
using UnityEngine;

public class VehicleInteract : IPickUp
{
    [SerializeField]
    private Transform PlayerPostion;
    [SerializeField]
    private Transform PlayerEndPostion;
    [SerializeField]
    private Vehicle2Wheel Vehicle;
    public PlayerAvatar playerAvatar;   
    void Start()
    {
        PickuP_RB = null;
    }
    public override bool Interact(Interactor interactor)
    {
        // The player's rig is spawned after the scene starts, so it is looked up when the vehicle is used.
        playerAvatar = FindObjectOfType<PlayerAvatar>();
        base.Interact(interactor);
        // This call first moves the controller back under the avatar at the end position, so the
        // parenting and placement below must come after it to seat the player.
        startStopVehicle(true);

        playerAvatar.AvatarController.transform.localEulerAngles = Vector3.zero;
        interactor.CurrentHeldObject = this;
        playerAvatar.AvatarController.transform.SetParent(transform);
        playerAvatar.AvatarController.transform.position = PlayerPostion.position;
        PickUp(interactor);

        return true;
    }

    public override bool EndInteract(Interactor interactor)
    {
        Debug.Log("EndInteract");
        OnFinish.Invoke();
        // Stopping the vehicle calls SetForVehicle(true), reparents the controller to the avatar
        // and moves it to the exit point.
        startStopVehicle(false);
        interactor.CurrentHeldObject = null;
        
        return true;
    }

    public void startStopVehicle(bool starts)
    {
        Vehicle.StopStartVehicle(starts);
        // The avatar's vehicle setting is the opposite of the vehicle state: starting the vehicle
        // passes false.
        playerAvatar.SetForVehicle(!starts);
        playerAvatar.AvatarController.transform.SetParent(playerAvatar.transform);
        playerAvatar.AvatarController.transform.position = PlayerEndPostion.position;
    }

}

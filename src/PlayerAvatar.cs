/*
 * Places the avatar at its start point and reacts to static events: enable and disable switch the
 * character controller's object on and off, and quick travel moves the controller object. Handlers
 * are added in Start and removed in OnDestroy, so events raised before Start are missed.
 */
using Photon.Pun.Simple;
using UnityEngine;
using Opsive.UltimateCharacterController.Camera;
using Opsive.UltimateCharacterController.Character;
using UnityEngine.InputSystem;
using StarterAssets;
using Cinemachine;
using System.Threading.Tasks;

public class PlayerAvatar : MonoBehaviour
{
    [field: SerializeField] public GameObject AvatarController { get; private set; }
    [SerializeField] private CharacterController AvatarCharacterController;
    [SerializeField] private PlayerInput playerInput;
    [SerializeField] private ThirdPersonController thirdPerson;
    public Transform StartPosition;
    [SerializeField] private GameObject MobileControlsHolder;

    private void Awake()
    {
        transform.position = StartPosition.position;
        // Replaces any serialized CharacterController with the first one found in the children.
        AvatarCharacterController = GetComponentInChildren<CharacterController>();
    }

    void Start()
    {
        QuickTravelManager.TravelToArea += TravelToArea;
        EventManager.EnablePlayer += EnablePlayer;
        EventManager.DisablePlayer += DisablePlayer;
    }

    /// <summary>
    /// Unsubscribing keeps the static events from calling into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        Destroy();
    }

    private void Destroy()
    {
        QuickTravelManager.TravelToArea -= TravelToArea;
        EventManager.DisablePlayer -= DisablePlayer;
        EventManager.EnablePlayer -= EnablePlayer;
    }

    public void DisablePlayer()
    {
        AvatarCharacterController.gameObject.SetActive(false);
    }

    public void EnablePlayer()
    {
        AvatarCharacterController.gameObject.SetActive(true);
    }

    /// <summary>
    /// Deactivates the controller object while toggling the character controller, input and
    /// third-person components, then always reactivates it, whatever onOff is.
    /// </summary>
    public void SetForVehicle(bool onOff)
    {
        AvatarCharacterController.gameObject.SetActive(false);
        AvatarCharacterController.enabled = onOff;
        playerInput.enabled = onOff;
        thirdPerson.enabled = onOff;
        AvatarCharacterController.gameObject.SetActive(true);
    }

    /// <summary>
    /// The CharacterController is off while the position is set and turned back on after
    /// Task.Delay(1), about one millisecond later. As async void, callers cannot await it and its
    /// exceptions do not reach them.
    /// </summary>
    public async void TravelToArea(Vector3 NewPosition)
    {
        AvatarCharacterController.enabled = false;
        Debug.Log("travel to" + NewPosition);
        AvatarController.transform.position = NewPosition;
        await Task.Delay(1);
        AvatarCharacterController.enabled = true;
    }
}

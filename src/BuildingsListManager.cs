/*
 * Teleports the player to a target's position, turning its CharacterController off for the move so
 * the controller does not override the new position.
 */
using UnityEngine;

public class BuildingsListManager : MonoBehaviour
{
    [SerializeField] private Transform player;
    public void GoTo(Transform target)
    {
        player.GetComponent<CharacterController>().enabled = false;
        player.transform.position = target.position;
        player.GetComponent<CharacterController>().enabled = true;

    }
}

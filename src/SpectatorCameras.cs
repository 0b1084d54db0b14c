/*
 * Holds an inspector-assigned array of Cinemachine virtual cameras and has no behaviour.
 */
using Cinemachine;
using UnityEngine;

public class SpectatorCameras : MonoBehaviour
{
    public CinemachineVirtualCamera[] V_Cameras;
}

/*
 * Gives other scripts one reachable set of Cinemachine virtual cameras through the static
 * instance. On Start it fetches the composer and transposer of CUE_CAM and CUE_CAM2, keeps their
 * starting offsets, and fetches the transposer of shotCam.
 */
using UnityEngine;
using Cinemachine;

public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is ready for other scripts' Start but not guaranteed in their Awake.
    /// </summary>
    public static CameraManager instance;
    public CinemachineVirtualCamera shotCam;
    public CinemachineVirtualCamera shotCam2;
    public CinemachineVirtualCamera AFTER_SHOT_CAM;
    public CinemachineVirtualCamera CUE_CAM;
    public CinemachineVirtualCamera CUE_CAM2;
    public CinemachineVirtualCamera CUE_CAM3;
    public CinemachineTransposer ShotCAMTransposer;
	public CinemachineVirtualCamera TOP_CAM2;
	public CinemachineVirtualCamera TOP_CAM;
	public CinemachineVirtualCamera MoveCueBallCam;

    #region CUE_CAM1

    public CinemachineComposer cueCamComposer;
    public CinemachineTransposer cueCamTransposer;
    /// <summary>
    /// Value copies of the offsets taken in Start; until then they are zero vectors.
    /// </summary>
    public Vector3 CamComposerStartPos;
    public Vector3 CamTransposerStartPos;

    #endregion

    #region CUE_CAM2

    public CinemachineComposer cueCamComposer2;
    public CinemachineTransposer cueCamTransposer2;
    public Vector3 CamComposerStartPos2;
    public Vector3 CamTransposerStartPos2;

    #endregion

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Each cue camera needs a Composer and a Transposer stage; otherwise
        // GetCinemachineComponent returns null and the next line throws.
        cueCamComposer = CUE_CAM.GetCinemachineComponent<CinemachineComposer>();
        CamComposerStartPos = cueCamComposer.m_TrackedObjectOffset;
        cueCamTransposer = CUE_CAM.GetCinemachineComponent<CinemachineTransposer>();
        CamTransposerStartPos = cueCamTransposer.m_FollowOffset;
        ShotCAMTransposer = shotCam.GetCinemachineComponent<CinemachineTransposer>();
        cueCamComposer2 = CUE_CAM2.GetCinemachineComponent<CinemachineComposer>();
        CamComposerStartPos2 = cueCamComposer2.m_TrackedObjectOffset;
        cueCamTransposer2 = CUE_CAM2.GetCinemachineComponent<CinemachineTransposer>();
        CamTransposerStartPos2 = cueCamTransposer2.m_FollowOffset;
    }
    void Update()
    {
     
    }
}

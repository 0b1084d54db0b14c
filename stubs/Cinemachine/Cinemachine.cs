// Stand-in for Cinemachine (Unity camera rigs): virtual cameras with priority, targets and pipeline components; nothing is rendered.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>A virtual camera. Its pipeline components (composer, transposer) sit on its object or children.</summary>
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
        public Transform m_Follow;
        public Transform m_LookAt;
        public Transform Follow { get => m_Follow; set => m_Follow = value; }
        public Transform LookAt { get => m_LookAt; set => m_LookAt = value; }

        /// <summary>The pipeline component of type T, or null if the camera has none.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponentInChildren<T>(true);
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    /// <summary>Aims at the LookAt target, offset by m_TrackedObjectOffset.</summary>
    public class CinemachineComposer : CinemachineComponentBase
    {
        public Vector3 m_TrackedObjectOffset;
    }

    /// <summary>Keeps the camera at m_FollowOffset from the Follow target.</summary>
    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset;
    }
}

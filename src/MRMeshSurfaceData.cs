/*
 * Holds a surface's type, bounce effect prefab and bounce sound, which MRMeshCollisionChecker
 * reads on contact.
 */
using UnityEngine;

public class MRMeshSurfaceData : MonoBehaviour
{
    [SerializeField] public CourseMeshData.EnumSurfaceTypes SurfaceType;
    [SerializeField] public GameObject BounceEffect;
    [SerializeField] public AudioClip BounceSound;
}

/*
 * Holds parallel inspector lists that pair each terrain texture with a surface type, a bounce
 * effect and a bounce sound, all by list position. Drag and bounciness come from SurfaceTypeLookup
 * tables keyed by the surface type at that position. TerrainCollisionChecker looks up entries by
 * texture position, so the other lists must be at least as long as Textures.
 */
using System.Collections.Generic;
using UnityEngine;

public class terrainCollisionData : MonoBehaviour
{
    [SerializeField]
    private List<Texture2D> Textures = new List<Texture2D>();

    [SerializeField]
    private List<CourseMeshData.EnumSurfaceTypes> Type = new List<CourseMeshData.EnumSurfaceTypes>();
    
    [SerializeField]
    private List<GameObject> BounceEffect = new List<GameObject>();

    [SerializeField]
    private List<AudioClip> BounceSound = new List<AudioClip>();

    public List<Texture2D> GetTextures()
    {
        return Textures;
    }

    public float GetDrag(int i)
    {
        return SurfaceTypeLookup.DragLookup[Type[i]];
    }
    
    public float GetBounciness(int i)
    {
        return SurfaceTypeLookup.BouncinessLookup[Type[i]];
    }
    
    public CourseMeshData.EnumSurfaceTypes GetType(int i)
    {
        return Type[i];
    }

    public AudioClip GetAudioClip(int i)
    {
        return BounceSound[i];
    }
    
    public GameObject GetEffect(int i)
    {
        return BounceEffect[i];
    }

    /// <summary>
    /// Returns the same entry as GetEffect.
    /// </summary>
    public GameObject GetBounceParticleEffect(int i)
    {
        return BounceEffect[i];
    }
}

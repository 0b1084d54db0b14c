/*
 * Stores surface data for each course mesh: a surface type, bounce and drag values, satellite
 * image settings, and ball-bounce audio and particle effect. The UpdateMaterial overloads write a
 * float, texture or vector property into the renderer's shared material, and UpdateSurface
 * overwrites the bounce and drag pair.
 */
using UnityEngine;

[System.Serializable]
public class CourseMeshData : MonoBehaviour
{
    public EnumSurfaceTypes SurfaceType;
    public float Bounciness;
    public float Drag;
    public float SatImagePercetage;
    public float SatImageRotationDegrees;
    public string SatFileName;
    public Vector4 ShaderSatVector;
    public Texture SatImage;
    public string Uid;
    public string ShapeFile;
    /// <summary>
    /// New meshes count as shooting surfaces unless this is cleared.
    /// </summary>
    public bool ShootingSurface = true;
    public AudioClip BallBounceAudioClip;
    public GameObject BallBounceParticleEffect;
    private Vector3 topRight;
    private Vector3 topLeft;
    private Vector3 bottomRight;
    private Vector3 bottomLeft;

    /// <summary>
    /// Unity saves enum fields by their integer value, so inserting or reordering entries changes
    /// what stored SurfaceType values mean.
    /// </summary>
    public enum EnumSurfaceTypes
    {
        Undefined,
        PenaltyAreaGrass,
        Rough,
        Bunker,
        Fairway,
        Green,
        FairwayFringe,
        GreenFringe,
        Tee,
        Dirt,
        Mulch,
        SemiRough,
        LongRough,
        Water,
        Concrete,
        Gravel,
        Sand,
        Shingle,
        Rock,
        Iron,
        Tree,
        Grass,
        Car, 
        Mud,
        Asphalt,
        Wood,
        Brick
    }

    public void UpdateMaterial(string prop, float value)
    {
        var r = GetComponent<Renderer>();
        // A shared material is used by every renderer that references it, so the change reaches
        // all of them, and in the editor it is saved into the material asset.
        var mat = r.sharedMaterial;
        mat.SetFloat(prop, value);
        r.sharedMaterial = mat;
    }

    public void UpdateMaterial(string prop, Texture tex)
    {
        var r = GetComponent<Renderer>();
        var mat = r.sharedMaterial;
        mat.SetTexture(prop, tex);
        r.sharedMaterial = mat;
    }

    public void UpdateMaterial(string prop, Vector4 value)
    {
        var r = GetComponent<Renderer>();
        var mat = r.sharedMaterial;
        mat.SetVector(prop, value);
        r.sharedMaterial = mat;
    }

    public void UpdateSurface(float bounce, float drag)
    {
        // Only stores the values; nothing here passes them to physics.
        Bounciness = bounce;
        Drag = drag;
    }
}

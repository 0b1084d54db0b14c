// Stand-in for Easy Decal (ch.sycoforge.Decal): decal components, their projectors and the mesh combiner; nothing is projected or drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using ch.sycoforge.Decal.Projectors;

namespace ch.sycoforge.Decal
{
    public enum SourceMode { Single, Atlas }

    /// <summary>Base of the decals; DecalRoot is the scene object holding generated decal meshes.</summary>
    public abstract class DecalBase : MonoBehaviour
    {
        static GameObject root;
        public static GameObject DecalRoot => root != null ? root : (root = new GameObject("Decal Root"));
    }

    /// <summary>A decal: its source (single texture or atlas), projector, distance from the surface and receiver mask.</summary>
    public class EasyDecal : DecalBase
    {
        public SourceMode Source;
        public DecalTextureAtlas Atlas;
        public float Distance;
        public LayerMask Mask;
        public Projector Projector { get; set; } = new BoxProjector();
        public Matrix4x4 LocalToWorldMatrix => transform.localToWorldMatrix;
    }

    /// <summary>A texture atlas of decals and its material.</summary>
    public class DecalTextureAtlas : ScriptableObject
    {
        public Material Material;
    }
}

namespace ch.sycoforge.Decal.Projectors
{
    /// <summary>Builds a decal's mesh on the surfaces it covers.</summary>
    public abstract class Projector
    {
        public Mesh Mesh { get; protected set; } = new Mesh();
    }

    /// <summary>A box-shaped projector; OnCandidatesProcessed lets listeners filter the receiving colliders.</summary>
    public class BoxProjector : Projector
    {
        public event Action<List<Collider>> OnCandidatesProcessed;
    }
}

namespace ch.sycoforge.Decal.Projectors.Geometry
{
    /// <summary>Gathers decal meshes (each with its matrices) into one mesh.</summary>
    public class DynamicMesh
    {
        readonly List<(Mesh mesh, Matrix4x4 toRoot)> parts = new List<(Mesh, Matrix4x4)>();

        public DynamicMesh(GameObject root) { }

        public void Add(Mesh mesh, Matrix4x4 localToWorld, Matrix4x4 worldToLocal) => parts.Add((mesh, worldToLocal * localToWorld));

        /// <summary>The combined mesh (the stand-in's meshes carry no vertices, so it is an empty mesh named after its part count).</summary>
        public Mesh ConvertToMesh() => new Mesh { name = $"Combined ({parts.Count})" };
    }
}

/*
 * Merges atlas-sourced decals that have a projector into one mesh object per texture atlas. The
 * public Combine groups decals by atlas, and the dictionary overload walks each group. The
 * per-atlas overload bakes every projector mesh into a new GameObject that uses the atlas
 * material, then deactivates each source decal. The caller gets back the created roots, which is
 * an empty list when no decal qualifies.
 */
using System.Collections.Generic;
using ch.sycoforge.Decal;
using ch.sycoforge.Decal.Projectors.Geometry;
using UnityEngine;

public class RuntimeDecalCombiner {
    public static List<GameObject> Combine(IList<EasyDecal> decals) {
        // Prepare mappings
        Dictionary<DecalTextureAtlas, List<EasyDecal>> mappings = new Dictionary<DecalTextureAtlas, List<EasyDecal>>();
        foreach (EasyDecal decal in decals) {
            // Only atlas decals with a projector
            if (decal.Source == SourceMode.Atlas && decal.Projector != null) {
                // A decal whose atlas is already a key joins that list, so all decals sharing an
                // atlas end up in one combined object.
                if (!mappings.ContainsKey(decal.Atlas))
                    mappings.Add(decal.Atlas, new List<EasyDecal>());

                // Index current decal
                mappings[decal.Atlas].Add(decal);
            }
        }

        // Combine
        return Combine(mappings);
    }

    private static List<GameObject> Combine(Dictionary<DecalTextureAtlas, List<EasyDecal>> mappings) {
        List<GameObject> roots = new List<GameObject>();
        if (mappings.Count > 0) {
            foreach (var key in mappings.Keys) {
                IList<EasyDecal> instances = mappings[key];
                GameObject root = Combine(instances, key);
                if (root != null) roots.Add(root);
            }
        }

        return roots;
    }

    private static GameObject Combine(IList<EasyDecal> decals, DecalTextureAtlas atlas) {
        if (decals.Count > 0) {
            DynamicMesh mesh = new DynamicMesh(DecalBase.DecalRoot);

            // Create combined root
            GameObject go = new GameObject(string.Format("Combined Decals Root [{0}]", atlas.name));
            MeshFilter mf = go.AddComponent<MeshFilter>();
            MeshRenderer mr = go.AddComponent<MeshRenderer>();

            // Update
            foreach (EasyDecal d in decals) {
                if (d.Source == SourceMode.Atlas && d.Projector != null) {
                    // Each projector mesh goes from the decal's local space into the new root's
                    // space, and the new root sits at the world origin.
                    mesh.Add(d.Projector.Mesh, d.LocalToWorldMatrix, go.transform.worldToLocalMatrix);
                    // The source decal is hidden so it does not draw alongside its baked copy.
                    d.gameObject.SetActive(false);
                }
            }

            mr.material = atlas.Material;
            mf.sharedMesh = mesh.ConvertToMesh();

            return go;
        }

        return null;
    }
}

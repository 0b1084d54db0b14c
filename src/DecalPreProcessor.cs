using ch.sycoforge.Decal;
using UnityEngine;

/// <summary>
/// Assigns a small random distance to a decal.
/// </summary>
[RequireComponent(typeof(EasyDecal))]
public class DecalPreProcessor : MonoBehaviour {
    /// <summary>
    /// Gives each decal a slightly different distance, between 0.0001 and 0.001.
    /// </summary>
    private void Awake() {
        // Set a small random distance value
        GetComponent<EasyDecal>().Distance = UnityEngine.Random.Range(0.0001f, 0.001f);
    }
}

using UnityEngine;

/// <summary>
/// This script is just for easy destroy of spark objects.
/// This can be replaced by code that returns instances to a pool.
/// </summary>
public class SparksExecutioner : MonoBehaviour {
    public float Lifetime = 1;

    private void Start() {
        // The method is looked up by its name string, so renaming Kill silently stops the destroy.
        // Lifetime is in seconds.
        Invoke("Kill", Lifetime);
    }
	
    private void Kill() {
        Destroy(this.gameObject);
	}
}

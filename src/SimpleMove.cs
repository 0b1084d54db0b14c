using UnityEngine;

public class SimpleMove : MonoBehaviour {
	public float AngularSpeed = 1;

	// Update is called once per frame
	void Update () {
        // Move around
		transform.RotateAround(new Vector3(0, 0, 0), Vector3.up, Time.deltaTime * AngularSpeed);

        // Raycast down to improve stability of the decal projection
        RaycastHit hit;
        // The ray starts one unit up so it still hits the ground when the object rests on it. If
        // nothing is hit, the position is kept.
        if (Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.down), out hit))
            transform.position = hit.point;
	}
}

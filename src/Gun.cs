/*
 * On each frame the left mouse button is held, raycasts from the camera through the cursor and
 * passes the hit to any EnergyShield on the struck object.
 */
using UnityEngine;

public class Gun : MonoBehaviour
{
	public Camera cam;

	private void Start()
	{
		cam = GetComponent<Camera>();
	}

	private void Update()
	{
		if (!Input.GetMouseButton(0))
			return;

		if (!Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit))
			return;

		var esh = hit.transform.GetComponent<EnergyShield>();
		if (esh != null)
			esh.GetHit(hit);
	}
}

/*
 * Turns the object at start to face world +Z, with world Y as up.
 */
using UnityEngine;

namespace CyroTra
{
	public class DaltaTor : MonoBehaviour
	{
		void Start()
		{
			Vector3 xMyPosition = transform.position;
			++ xMyPosition.z;

			transform.LookAt (xMyPosition, Vector3.up);
		}
	}
}

/*
 * Checks whether an object named Ball hit this collider but takes no action either way.
 */
using UnityEngine;

public class FlagCollider : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {

        if (collision.gameObject.name == "Ball")
        {
        }

    }
}

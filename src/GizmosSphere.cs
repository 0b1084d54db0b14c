/*
 * Draws a solid red sphere, with diameter equal to the x scale, when selected.
 */
using UnityEngine;

public class GizmosSphere : MonoBehaviour
{
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;

        Gizmos.DrawSphere(transform.position, 0.5f * transform.lossyScale.x);
    }
}

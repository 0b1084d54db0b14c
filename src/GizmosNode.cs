/*
 * Draws a yellow wire sphere, with diameter equal to the x scale, when selected.
 */
using UnityEngine;

public class GizmosNode : MonoBehaviour
{
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;

        Gizmos.DrawWireSphere(transform.position, 0.5f * transform.lossyScale.x);
    }
}

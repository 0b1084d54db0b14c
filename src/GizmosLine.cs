/*
 * Draws a blue gizmo for the selected object: a segment along its right axis that spans the x
 * scale, and a segment that runs backward, opposite forward, for the z-scale length.
 */
using UnityEngine;

public class GizmosLine : MonoBehaviour
{
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;

        DrawGizmosQuad(transform);
    }

    public static void DrawGizmosQuad(Transform quad)
    {
  
        Vector3 startPoint = quad.position;
        // These half-width offsets go to either side of the centre, so the full segment is
        // lossyScale.x long.
        Vector3 axisDirA= 0.5f * quad.lossyScale.x * quad.right;
        Vector3 axisDirB = (-1f) * 0.5f * quad.lossyScale.x * quad.right;
       
        Gizmos.DrawLine(startPoint + axisDirA, startPoint + axisDirB);

        Gizmos.DrawLine(quad.position, quad.position- quad.lossyScale.z*quad.forward);
    }
}

/*
 * Draws a cyan circle outline for the selected object in the editor. It uses nodeCounts straight
 * segments in the plane of the object's forward and right axes, with a radius of half the x scale.
 */
using UnityEngine;


public class GizmosCircle : MonoBehaviour
{   
    public int nodeCounts = 12;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;

        float radius = 0.5f * transform.lossyScale.x;
        Vector3 pos = transform.position;

        Vector3 dirA = transform.forward;
        Vector3 dirB = transform.right;

        // This is the angle step per segment, so the default of 12 gives 30 degrees, about 0.524
        // radians.
        float eachEdge = 2f * Mathf.PI / nodeCounts;
        float lastEdge = 2f * Mathf.PI;

        for (float th = 0; th < lastEdge; th += eachEdge)
        {
        
            float shiftAA = radius * Mathf.Sin(th);
            float shiftAB = radius * Mathf.Cos(th);        
            float shiftBA = radius * Mathf.Sin(th + eachEdge);
            float shiftBB = radius * Mathf.Cos(th + eachEdge);

            // Cosine runs along forward and sine along right, so th equal to 0 gives the
            // forward-most point.
            Vector3 pointA = pos + (shiftAA * dirB) + (shiftAB * dirA);
            Vector3 pointB = pos + (shiftBA * dirB) + (shiftBB * dirA);
           
            Gizmos.DrawLine(pointA, pointB);

        }
    }
}

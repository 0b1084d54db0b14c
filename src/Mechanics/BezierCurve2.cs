using UnityEngine;

namespace Mechanics
{
    /// <summary>
    /// Calculates the position of a point on a quadratic curve.
    /// </summary>
    public class BezierCurve2
    {
        /// <summary>
        /// Gets the new nodes depending on the magnitude.
        /// </summary>
        /// <param name="magnit">The magnitude in range [0; 1].</param>
        /// <param name="nodes">The nodes.</param>
        /// <returns>New nodes.</returns>
        static Vector3[] GetNewNodes(float magnit, Vector3[] nodes)
        {
            // A magnit in [0; 1] maps to [-3; 1], so the factor (1 + magnit) below lies in [-2;
            // 2]. At 0.5 the factor is 0 and the nodes stay unchanged. At 0.75 the factor is 1 and
            // each inner node moves fully to its computed point. Mathf.Lerp clamps magnit to [0;
            // 1].
            magnit = Mathf.Lerp(-3f, 1f, magnit);
            if (nodes == null || nodes.Length < 2)
            {
                // Null or single-node input is returned as the same array, not a copy.
                return nodes;
            }

            if (nodes.Length == 2)
            {
                return new[] { nodes[0], nodes[1] };
            }

            Vector3[] newnodes = new Vector3[nodes.Length];

            for (int i = 0; i < nodes.Length; i++)
            {
                if (i == 0)
                {


                    // The first and last nodes are never moved, so the path still starts and ends
                    // at the given points.
                    newnodes[i] = nodes[i];
                    continue;
                }

                if (i == nodes.Length - 1)
                {
                    newnodes[i] = nodes[i];
                    continue;
                }

                // The point is the node plus the average of two offsets. One points away from the
                // next node, scaled by half the previous segment's length. The other points away
                // from the previous node, scaled by half the next segment's length. A neighbour
                // equal to the node gives a zero direction, so it adds no offset.
                Vector3 point = 0.5f * (nodes[i] + 0.5f * Vector3.Distance(nodes[i - 1], nodes[i]) * (nodes[i] - nodes[i + 1]).normalized + nodes[i] + 0.5f * Vector3.Distance(nodes[i], nodes[i + 1]) * (nodes[i] - nodes[i - 1]).normalized);

                newnodes[i] = nodes[i] + (1f + magnit) * (point - nodes[i]);
            }

            return newnodes;
        }

        /// <summary>
        /// Calculates the position of a point on a quadratic curve.
        /// </summary>
        /// <param name="magnit">The magnitude in range [0; 1].</param>
        /// <param name="time01">The time in range [0; 1].</param>
        /// <param name="nodes">The nodes of curve.</param>
        /// <returns>The position of a point on a curve.</returns>
        public static Vector3 CalculateValue(float magnit, float time01, Vector3[] nodes)
        {
            return BezierCurve.CalculateValue(time01, GetNewNodes(magnit, nodes));
        }

        /// <summary>
        /// Calculates the length of a quadratic curve.
        /// </summary>
        /// <param name="magnit">The magnitude in range [0; 1].</param>
        /// <param name="smoothDivisions">The smooth divisions.</param>
        /// <param name="nodes">The nodes of curve.</param>
        /// <returns>The length of a quadratic curve.</returns>
        public static float CalculateLength(float magnit, int smoothDivisions, Vector3[] nodes)
        {
            return BezierCurve.CalculateLength(smoothDivisions, GetNewNodes(magnit, nodes));
        }
    }
}

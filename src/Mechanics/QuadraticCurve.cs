using UnityEngine;

namespace Mechanics
{
    /// <summary>
    /// Calculates the position of a point on a quadratic curve.
    /// </summary>
    public class QuadraticCurve
    {
        /// <summary>
        /// Calculates the length of a quadratic curve.
        /// </summary>
        /// <param name="smoothDivisions">The smooth divisions.</param>
        /// <param name="nodes">The nodes of curve.</param>
        /// <returns>The length of a quadratic curve.</returns>
        public static float CalculateLength(int smoothDivisions, Vector3[] nodes)
        {
            if (nodes == null || nodes.Length < 2)
            {
                return 0;
            }

            // The step is 1 / ((segments × clamped divisions) × 2). For example, 3 nodes with 10
            // divisions give 1 / (2 × 10 × 2) = 1/40. Divisions are clamped to [1; 100].
            float step = 1f / (((nodes.Length - 1) * Mathf.Clamp(smoothDivisions, 1, 100)) * 2f);
            float length = 0f;
            // The length is the sum of chord lengths between samples taken one step apart. The
            // last pair sampled ends short of time01 = 1.
            for (float time01 = 0f; time01 < 1f - step; time01 += step)
            {
                Vector3 point1 = CalculateValue(time01, nodes);
                Vector3 point2 = CalculateValue(time01 + step, nodes);
                length += Vector3.Distance(point1, point2);
            }

            return length;
        }

        /// <summary>
        /// Calculates the distances between nodes of quadratic curve.
        /// </summary>
        /// <param name="nodes">The nodes of quadratic curve.</param>
        /// <returns>The length of quadratic curve.</returns>
        public static float CalculateLength(Vector3[] nodes)
        {
            // This is the plain polyline length: 0 for one node and for an empty array.
            float length = 0;
            for (int i = 0; i < nodes.Length - 1; i++)
            {
                length += Vector3.Distance(nodes[i], nodes[i + 1]);
            }

            return length;
        }

        /// <summary>
        /// Calculates the position of a point on a quadratic curve.
        /// </summary>
        /// <param name="time01">The time in range [0; 1].</param>
        /// <param name="nodes">The nodes of curve.</param>
        /// <returns>The position of a point on a curve.</returns>
        public static Vector3 CalculateValue(float time01, Vector3[] nodes)
        {
            if (nodes == null || nodes.Length == 0)
            {
                return Vector3.zero;
            }

            if (nodes.Length == 1)
            {
                return nodes[0];
            }

            if (nodes.Length == 2)
            {
                return Vector3.Lerp(nodes[0], nodes[1], time01);
            }

            float curveLenth = 0;
            for (int i = 0; i < nodes.Length - 1; i++)
            {
                curveLenth += Vector3.Distance(nodes[i], nodes[i + 1]);
            }

            // time01 is scaled to distance along the polyline. For example, nodes (0,0,0), (3,0,0)
            // and (3,4,0) give a length of 7, so time01 0.5 becomes 3.5.
            float time = time01 * curveLenth;

            if (nodes.Length == 3)
            {
                // With three nodes, a single parabola runs through all of them.
                return CalculateValue(0f, time, nodes[0], nodes[1], nodes[2]);
            }

            // Inside the first segment, only the first parabola is used.
            if (time <= Vector3.Distance(nodes[0], nodes[1]))
            {
                return CalculateValue(0f, time, nodes[0], nodes[1], nodes[2]);
            }

            // Inside the last segment, only the last parabola is used. Its start time is the
            // distance up to the third-from-last node.
            if (time >= curveLenth - Vector3.Distance(nodes[nodes.Length - 2], nodes[nodes.Length - 1]))
            {
                return CalculateValue(
                    curveLenth -
                        Vector3.Distance(nodes[nodes.Length - 2], nodes[nodes.Length - 1]) -
                        Vector3.Distance(nodes[nodes.Length - 3], nodes[nodes.Length - 2]),
                    time,
                    nodes[nodes.Length - 3],
                    nodes[nodes.Length - 2],
                    nodes[nodes.Length - 1]);
            }

            float time0 = 0;
            Vector3 result = Vector3.zero;
            // In the middle, each parabola returns zero outside its own span. Two neighbouring
            // parabolas overlap there, and halving their sum averages them.
            for (int i = 0; i < nodes.Length - 2; i++)
            {
                result += CalculateValue(time0, time, nodes[i], nodes[i + 1], nodes[i + 2]);
                time0 += Vector3.Distance(nodes[i], nodes[i + 1]);
            }

            return 0.5f * (result);
        }

        /// <summary>
        /// Calculates the position of a point on a quadratic curve.
        /// </summary>
        /// <param name="time0">The time offset.</param>
        /// <param name="time">The time.</param>
        /// <param name="node1">The node1.</param>
        /// <param name="node2">The node2.</param>
        /// <param name="node3">The node3.</param>
        /// <returns>The position of a point on a quadratic curve.</returns>
        private static Vector3 CalculateValue(float time0, float time, Vector3 node1, Vector3 node2, Vector3 node3)
        {
            float time1 = time0 + Vector3.Distance(node1, node2);
            float time2 = time1 + Vector3.Distance(node2, node3);
            // The zero returned outside [time0; time2] is what lets the caller's sum pick only the
            // parabolas that cover this time.
            if (time < time0 || time > time2)
            {
                return Vector3.zero;
            }

            Vector3 a;
            Vector3 b;
            Vector3 c;
            GetABC(time0, node1, node2, node3, out a, out b, out c);
            // The parabola is written in absolute time. It passes through node1, node2 and node3
            // at time0, time1 and time2.
            return a * time * time + b * time + c;
        }

        /// <summary>
        /// Gets the A, B and C of quadratic curve.
        /// </summary>
        /// <param name="time0">The t0.</param>
        /// <param name="node1">The node1.</param>
        /// <param name="node2">The node2.</param>
        /// <param name="node3">The pos3.</param>
        /// <param name="A">A.</param>
        /// <param name="B">B.</param>
        /// <param name="C">C.</param>
        private static void GetABC(float time0, Vector3 node1, Vector3 node2, Vector3 node3, out Vector3 A, out Vector3 B, out Vector3 C)
        {
            // These coefficients fit a parabola through the three nodes at those times.
            // Consecutive nodes must differ: equal nodes make time1 - time0 zero, and the division
            // gives infinite or NaN values.
            float time1 = time0 + Vector3.Distance(node1, node2);
            float time2 = time1 + Vector3.Distance(node2, node3);

            A = (-(time2 * (node2 - node1) + time1 * node1 - time0 * node2) / (time1 - time0) + node3) / (time2 * (time2 - time0 - time1) + time0 * time1);
            B = (node2 - node1) / (time1 - time0) - A * (time0 + time1);
            C = ((time1 * node1 - time0 * node2) / (time1 - time0)) + A * time0 * time1;
        }
    }
}

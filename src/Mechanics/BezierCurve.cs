using UnityEngine;

namespace Mechanics
{
    /// <summary>
    /// A Bezier curve of any degree through its control nodes (De Casteljau).
    /// </summary>
    public static class BezierCurve
    {
        /// <summary>
        /// The point at time01 in [0; 1]; one node gives that node, none gives zero.
        /// </summary>
        public static Vector3 CalculateValue(float time01, Vector3[] nodes)
        {
            if (nodes == null || nodes.Length == 0)
            {
                return Vector3.zero;
            }
            Vector3[] points = (Vector3[])nodes.Clone();
            for (int n = points.Length - 1; n > 0; n--)
            {
                for (int i = 0; i < n; i++)
                {
                    points[i] = Vector3.Lerp(points[i], points[i + 1], time01);
                }
            }
            return points[0];
        }

        /// <summary>
        /// The length as the sum of chords over smoothDivisions samples per segment (clamped to [1; 100]).
        /// </summary>
        public static float CalculateLength(int smoothDivisions, Vector3[] nodes)
        {
            if (nodes == null || nodes.Length < 2)
            {
                return 0f;
            }
            int steps = (nodes.Length - 1) * Mathf.Clamp(smoothDivisions, 1, 100);
            float length = 0f;
            Vector3 previous = nodes[0];
            for (int i = 1; i <= steps; i++)
            {
                Vector3 point = CalculateValue((float)i / steps, nodes);
                length += Vector3.Distance(previous, point);
                previous = point;
            }
            return length;
        }
    }
}

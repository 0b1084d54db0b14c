// Stand-in for UnityEngine.Vector4, Vector3Int and Resolution (Unity engine): only what src/ calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
    }

    [Serializable]
    public struct Vector3Int
    {
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

        public override string ToString() => $"({x}, {y}, {z})";
    }

    /// <summary>A screen mode (what Screen.resolutions lists).</summary>
    public struct Resolution
    {
        public int width;
        public int height;

        /// <summary>
        /// Unity's Resolution.ToString also appends the refresh rate ("@ 60Hz"); this stub has no
        /// refresh rate and prints only width x height.
        /// </summary>
        public override string ToString() => $"{width} x {height}";
    }
}

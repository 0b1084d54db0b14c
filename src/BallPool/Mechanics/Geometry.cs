using UnityEngine;

namespace BallPool.Mechanics
{
    /// <summary>
    /// Table geometry helpers. A cube is a Transform whose position is its centre and whose
    /// lossyScale is its size.
    /// </summary>
    public static class Geometry
    {
        /// <summary>
        /// Keeps a ball of the given radius inside the cube on x and z; y is left as given.
        /// </summary>
        public static Vector3 ClampPositionInCube(Vector3 position, float radius, Transform cube)
        {
            Vector3 half = 0.5f * cube.lossyScale;
            float x = Mathf.Clamp(position.x, cube.position.x - half.x + radius, cube.position.x + half.x - radius);
            float z = Mathf.Clamp(position.z, cube.position.z - half.z + radius, cube.position.z + half.z - radius);
            return new Vector3(x, position.y, z);
        }
    }
}

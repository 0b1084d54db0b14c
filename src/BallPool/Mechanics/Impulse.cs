using UnityEngine;

namespace BallPool.Mechanics
{
    /// <summary>
    /// A cue stroke: the point struck on the cue ball and the impulse vector (mass times velocity).
    /// </summary>
    public class Impulse
    {
        public Vector3 point;
        public Vector3 impulse;

        public Impulse()
        {
        }

        public Impulse(Vector3 point, Vector3 impulse)
        {
            this.point = point;
            this.impulse = impulse;
        }
    }
}

using UnityEngine;

namespace BallPool
{
    /// <summary>
    /// The 2D spin target: a marker over the cue ball picture showing where the cue strikes.
    /// </summary>
    public class Targeting2DManager : MonoBehaviour
    {
        public Transform target;

        /// <summary>
        /// Puts the marker back on the centre of the ball.
        /// </summary>
        public void Resset()
        {
            if (target)
            {
                target.localPosition = Vector3.zero;
            }
        }
    }
}

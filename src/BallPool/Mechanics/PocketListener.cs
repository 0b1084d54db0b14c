using UnityEngine;

namespace BallPool.Mechanics
{
    /// <summary>
    /// A pocket's trigger (tag "Pocket"). ColourID is the ball id this pocket takes in Colour Pool.
    /// </summary>
    public class PocketListener : MonoBehaviour
    {
        public int id;
        public int ColourID;
    }
}

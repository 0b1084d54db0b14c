using System.Collections.Generic;

namespace BallPool.Mechanics
{
    /// <summary>
    /// Keeps the impulses of the shots played this session, so a Replay match can play them again.
    /// </summary>
    public class ReplayManager
    {
        private static readonly List<Impulse> impulses = new List<Impulse>();

        public void SaveImpulse(Impulse impulse)
        {
            impulses.Add(impulse);
        }

        /// <summary>
        /// The saved impulse at index; an empty impulse when there is none.
        /// </summary>
        public Impulse GetImpulse(int index)
        {
            return index >= 0 && index < impulses.Count ? impulses[index] : new Impulse();
        }

        public int GetReplayDataCount()
        {
            return impulses.Count;
        }
    }
}

/*
 * Abstract base holding two flags, both false at construction: game complete, turn change needed.
 */
namespace BallPool
{
    public abstract class GameState
    {
        public bool gameIsComplete;

        public bool needToChangeTurn;

        public GameState()
        {
            gameIsComplete = false;
            needToChangeTurn = false;
        }
    }
}

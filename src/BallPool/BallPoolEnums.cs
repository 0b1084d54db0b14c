namespace BallPool
{
    /// <summary>
    /// What a Ball is told to do: SetState places it at its position, ExitFromPocket puts it back
    /// in play, Move and MoveInPocket follow a replayed motion on or off the table.
    /// </summary>
    public enum BallState
    {
        SetState,
        Move,
        MoveInPocket,
        ExitFromPocket
    }

    /// <summary>
    /// How a ball left a pocket: put back on the cloth.
    /// </summary>
    public enum BallExitType
    {
        Reactivate
    }

    /// <summary>
    /// The primary mouse button as InputOutput reports it each frame.
    /// </summary>
    public enum MouseState
    {
        Down,
        Press,
        Move,
        Up
    }
}

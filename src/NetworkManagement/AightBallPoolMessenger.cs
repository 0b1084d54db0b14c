namespace NetworkManagement
{
    /// <summary>
    /// Marks an engine that carries the eight-ball messages (Pun2network).
    /// </summary>
    public interface AightBallPoolMessenger
    {
    }
}

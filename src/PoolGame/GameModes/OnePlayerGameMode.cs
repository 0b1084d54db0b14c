namespace PoolGame.GameModes
{
    /// <summary>
    /// Base class for all game modes which has only 1 player.
    /// Ball Roll 
    /// </summary>
    public abstract class OnePlayerGameMode : GameMode
    {
    }
}

/// <summary>
/// Holds the string keys for per-player state: ready, loaded the match, spectator, current
/// opponent, ball type and ball IDs.
/// </summary>
public class PoolPlayerGame
{
    public const string PLAYER_READY = "IsPlayerReady";
    public const string PLAYER_LOADED_MATCH = "PlayerLoadedMatch";
    public const string JOINED_AS_SPECTATOR = "IsSpectator";
    public const string CURRENT_OPPONENT = "Opponent";
    public const string BallType = "0";
    public const string BallIDs = "0";
}

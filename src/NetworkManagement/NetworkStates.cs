namespace NetworkManagement
{
    /// <summary>
    /// The connection as NetworkEngine.OnNetwork reports it; None before anything happened.
    /// </summary>
    public enum NetworkState
    {
        None,
        Connected,
        FiledToConnect,
        LostConnection,
        CreatedRoom,
        JoinedToRoom,
        LeftRoom,
        OpponentReadToPlay,
        PlayerDisconnected
    }

    /// <summary>
    /// Where this player is in finding, playing and leaving an online match.
    /// </summary>
    public enum CurrentPlayerState
    {
        None,
        LookingForMatch,
        HostingMatch,
        JoinedMatch,
        RecievingFromPlayer,
        Disconnected,
        PlayerDisconnected,
        GameFinished,
        LeftGame,
        LeftRoom,
        Booted
    }

    /// <summary>
    /// Whether the opponent is still heard from.
    /// </summary>
    public enum CurrentOpponetState
    {
        Connected,
        Disconnected
    }

    /// <summary>
    /// A player profile's state: None at home, Playing once a match is being started.
    /// </summary>
    public enum PlayerState
    {
        None,
        Playing
    }
}

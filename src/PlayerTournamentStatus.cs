/// <summary>
/// Where the player stands in a tournament. None and NotInTournament are the same state (the
/// default): networking code checks the one, the tournament room code the other.
/// </summary>
public enum PlayerTournamentStatus
{
    None,
    NotInTournament = None,
    OnTheLobby,
    WaitingForMatch,
    WaitingForNewOpponent,
    NotInterested
}

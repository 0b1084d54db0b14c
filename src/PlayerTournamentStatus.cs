/// <summary>
/// The player's place in the tournament flow. NotInTournament comes first, so a player who never
/// joined one starts in it.
/// </summary>
public enum PlayerTournamentStatus
{
    NotInTournament,
    OnTheLobby,
    WaitingForMatch,
    WaitingForNewOpponent,
    NotInterested
}

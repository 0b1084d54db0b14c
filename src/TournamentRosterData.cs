/*
 * One pairing inside a tournament: round level, both player ids, the winner's id and whether play
 * has begun; TournamentManager stores it under the two ids joined.
 */
using System;
using Firebase.Firestore;

[Serializable]
[FirestoreData]
public class TournamentRosterData
{
    [FirestoreProperty]
    public int TournamentLevel { get; set; }
    [FirestoreProperty]
    public string UserID { get; set; }
    [FirestoreProperty]
    public string OpponentID { get; set; }
    [FirestoreProperty]
    public string WinnerID { get; set; }
    [FirestoreProperty]
    public bool IsMatchStarted { get; set; }
}

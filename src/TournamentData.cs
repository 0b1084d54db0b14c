/*
 * One tournament document: id, name, player limits, start time, three prize amounts, entry fee,
 * prize pool, current players and a started flag. TournamentManager converts each document in the
 * Tournaments collection to this type, skips those with an empty TournamentName and uses the name
 * as document id.
 */
using System;
using Firebase.Firestore;

[Serializable]
[FirestoreData]
public class TournamentData
{
    [FirestoreProperty]
    public int TournamentID { get; set; }
    [FirestoreProperty]
    public string TournamentName { get; set; }
    [FirestoreProperty]
    public int MaxPlayers { get; set; }
    [FirestoreProperty]
    public int MinPlayers { get; set; }
    [FirestoreProperty]
    public Timestamp TournamentTime { get; set; }
    [FirestoreProperty]
    public float Win1 { get; set; }
    [FirestoreProperty]
    public float Win2 { get; set; }
    [FirestoreProperty]
    public float Win3 { get; set; }
    [FirestoreProperty]
    public float EntryFee { get; set; }
    [FirestoreProperty]
    public int ActivePlayers { get; set; }
    [FirestoreProperty]
    public float TournamentPrize { get; set; }
    [FirestoreProperty]
    public System.Collections.Generic.List<string> ActiveUsers { get; set; }
    [FirestoreProperty]
    public bool IsTournamentStarted { get; set; }
}

/*
 * A player's entry in a tournament: id, name, level, equipped cue and card titles, tournament
 * round and whether they are in a match. TournamentManager fills it from the profile on each
 * account load.
 */
using System;
using Firebase.Firestore;

[Serializable]
[FirestoreData]
public class TournamentUserData
{
    [FirestoreProperty]
    public string UserID { get; set; }
    [FirestoreProperty]
    public bool IsOnTheMatch { get; set; }
    [FirestoreProperty]
    public string UserName { get; set; }
    [FirestoreProperty]
    public string UserCueName { get; set; }
    [FirestoreProperty]
    public string UserCardName { get; set; }
    [FirestoreProperty]
    public int UserLevel { get; set; }
    [FirestoreProperty]
    public int TournamentLevel { get; set; }

}

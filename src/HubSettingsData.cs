/*
 * Two Firestore flags for the hub: whether tournaments are available and whether the swing cheat
 * system is on.
 */
using System;
using Firebase.Firestore;
using UnityEngine;

[Serializable]
[FirestoreData]
public class HubSettingsData
{
    [FirestoreProperty]
    public bool IsTournamentAvailable { get; set; }
    
    [FirestoreProperty]
    public bool IsSwingCheatSystemEnabled { get; set; }

}

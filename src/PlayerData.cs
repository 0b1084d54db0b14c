/*
 * Two Firestore flags telling whether the player uses a SolriLia profile picture and a SolriLia
 * wallet.
 */
using System;
using Firebase.Firestore;
using UnityEngine;

[Serializable]
[FirestoreData]
public class PlayerData
{
    [FirestoreProperty]
    public bool UsingSolriLiaPFP { get; set; }
    
    [FirestoreProperty]
    public bool UsingSolriLiaWallet { get; set; }
}

/*
 * Carries one Firestore string array, ActiveTokens, whose backing field Unity also serializes.
 */
using System;
using Firebase.Firestore;
using UnityEngine;

[Serializable]
[FirestoreData]
public class ActiveTokensOnFirebase
{
    [FirestoreProperty][field: SerializeField]
    public string[] ActiveTokens { get; set; }
}

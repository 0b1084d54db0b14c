/*
 * Minimum and maximum wager amounts as floats, mapped to a Firestore document and serialized by
 * Unity.
 */
using System;
using Firebase.Firestore;

[Serializable]
[FirestoreData]
public class MinMaxUsdWagers
{
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public float MinWager { get; set; }
    
    [FirestoreProperty][field: UnityEngine.SerializeField]
    public float MaxWager { get; set; }
}

/*
 * Four Firestore string settings: a general API address, a transaction API address and storage
 * paths for cue photos and user photos.
 */
using System;
using UnityEngine;
using Firebase.Firestore;

[Serializable]
[FirestoreData]
public class BlockchainData
{
    [FirestoreProperty]
    public string API { get; set; }
    [FirestoreProperty]
    public string TransactionAPI { get; set; }
    [FirestoreProperty]
    public string CuePhotosPath { get; set; }
    [FirestoreProperty]
    public string UserPhotosPath { get; set; }
}

/*
 * Firestore document shape for a level, mapping its levelname and prize fields.
 */
using UnityEngine;
using Firebase.Firestore;

[FirestoreData]
[System.Serializable]
public class Leveldata 
{
    [FirestoreProperty]
    public string levelname { get; set; }  
    [FirestoreProperty]
    public int prize { get; set; }


}

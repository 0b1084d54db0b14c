/*
 * Four integer player stats stored in Firestore, matched to document fields by their exact,
 * mixed-case property names.
 */
using System;
using Firebase.Firestore;

[Serializable]
[FirestoreData]
public class PlayerAttributes
{
    [FirestoreProperty]
    public int strength { get; set; }
    [FirestoreProperty]
    public int Accuracy { get; set; }
    [FirestoreProperty]
    public int Control { get; set; }
    [FirestoreProperty]
    public int luck { get; set; }
}

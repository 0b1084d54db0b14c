using UnityEngine;
using Firebase.Firestore;

[FirestoreData]
public class TableData
{
    [FirestoreProperty]
    public string TableName { get; set; }
    [FirestoreProperty]
    public int stamina { get; set; }
    [FirestoreProperty]
    public int Accuracy { get; set; }
    [FirestoreProperty]
    public int Control { get; set; }
    [FirestoreProperty]
    public int Consistency { get; set; }
    [FirestoreProperty]
    public int luck { get; set; }
}

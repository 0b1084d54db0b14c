/*
 * Friend data shapes: a Firestore-mapped record with a user name, and a serializable friend entry
 * with level and XP.
 */
using System.Data.Common;
using Firebase.Firestore;
using UnityEngine;

[FirestoreData]
public class AllFriends
{
    [FirestoreProperty]
    public string userName { get; set; }
}


[System.Serializable]
public class FriendList
{
    public string friendUserName;
    public string friendUserid;
    public int friendLevel;
    public int friendXP;
}

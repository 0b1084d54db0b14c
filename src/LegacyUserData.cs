/*
 * Holds one user's record, with email, creation time and password-reset flags, mapped property by
 * property to and from a Firestore document and also marked serializable.
 */
using System;
using Firebase.Firestore;

[Serializable]
[FirestoreData]
public class LegacyUserData
{
    [FirestoreProperty] public string uid { get; set; }
    [FirestoreProperty] public string email { get; set; }
    [FirestoreProperty] public Timestamp creationTime { get; set; }
    [FirestoreProperty] public bool hasResetPassword { get; set; }
    [FirestoreProperty] public bool isLegacyUser { get; set; }
    [FirestoreProperty] public Timestamp markedAt { get; set; }
    /// <summary>
    /// This is a string rather than a Timestamp, so code that reads it must parse the value itself.
    /// </summary>
    [FirestoreProperty] public string passwordResetAt { get; set; }
}

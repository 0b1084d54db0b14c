/*
 * Per-platform version strings and download links for Android, iOS and Windows read from
 * Firestore; the class is sealed, so no subclass can extend this mapping.
 */
using System;
using Firebase.Firestore;
using UnityEngine;

[Serializable]
[FirestoreData]
public sealed class ClientVersion
{
    [FirestoreProperty]
    public string AndroidDownloadLink { get; set; }
    
    [FirestoreProperty]
    public string AndroidVersion { get; set; }
    
    [FirestoreProperty]
    public string IosDownloadLink { get; set; }
    
    [FirestoreProperty]
    public string IosVersion { get; set; }
   
    [FirestoreProperty]
    public string WindowsDownloadLink { get; set; }
    
    [FirestoreProperty]
    public string WindowsVersion { get; set; }
}

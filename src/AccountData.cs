/*
 * Maps a user's account document in Firestore to Accountdata, with the social handles nested as a
 * Social object. The FirestoreData and FirestoreProperty attributes let the Firebase SDK convert
 * each property by its own name in both directions, so renaming a property changes which stored
 * field it reads.
 */
using System;
using Firebase.Firestore;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
[FirestoreData]
public class Accountdata
{
    /// <summary>
    /// An int rather than a bool, so the stored online flag is read and written as a number.
    /// </summary>
    [FirestoreProperty]
    public int IsOnline { get; set; }

    [FirestoreProperty]
    public string birthDay { get; set; }

    [FirestoreProperty]
    public string dorveMexKey { get; set; }

    [FirestoreProperty]
    public string dorveMexWalletAddress { get; set; }

    /// <summary>
    /// Kept as a nested map inside the account document and converted through the Social class
    /// below.
    /// </summary>
    [FirestoreProperty]
    public Social social { get; set; }
    



    [FirestoreProperty]
    public string stats_coming_soon { get; set; }

    [FirestoreProperty]
    public string userName { get; set; }

    [FirestoreProperty]
    public string userid { get; set; }
    
    [FirestoreProperty]
    public string bio { get; set; }

    [FirestoreProperty]
    public string walletAddress { get; set; }


}

/// <summary>
/// Social handles for one account, each a separate string in the nested map under
/// Accountdata.social.
/// </summary>
[Serializable]
[FirestoreData]
public class Social
{
    [FirestoreProperty]
    public string DiscordID { get; set; }

    [FirestoreProperty]
    public string Facebook { get; set; }

    [FirestoreProperty]
    public string Instagram { get; set; }

    [FirestoreProperty]
    public string Opensea { get; set; }

    [FirestoreProperty]
    public string TikTok { get; set; }

    [FirestoreProperty]
    public string Twitch { get; set; }

    [FirestoreProperty]
    public string Twitter { get; set; }

    [FirestoreProperty]
    public string YouTube { get; set; }
}

/*
 * Lists of URL strings per game scene (golf, pool, karting) and for avatar apparel, filled from
 * one Firestore document through the property attributes.
 */
using System;
using System.Collections.Generic;
using Firebase.Firestore;
using UnityEngine;

[Serializable]
[FirestoreData]
public class AssetBundleData
{
    [FirestoreProperty]
    public List<string> GolfSceneUrls { get; set; }
    [FirestoreProperty]
    public List<string> PoolSceneUrls { get; set; }
    [FirestoreProperty]
    public List<string> AvatarApparelUrls { get; set; }
    [FirestoreProperty]
    public List<string> KartingSceneUrls { get; set; }

}

/*
 * Firestore record of one NFT by ID and type, with flags for being new and being unavailable; not
 * marked Serializable.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Firestore;

[FirestoreData]
public class NFTdata
{
    [FirestoreProperty]
    public string ID { get; set; }

    [FirestoreProperty]
    public bool isNew { get; set; }

    [FirestoreProperty]
    public string type { get; set; }

    [FirestoreProperty]
    public bool unavailable { get; set; }
}
